/*
 * Builds the detail page for one Förderung entry. loadDetailData fetches the entry by its detail
 * numbers, then on the UI thread fills itemData and appends sections in a fixed order: file
 * action, start header, HTML text, a tappable person list and grouped form links. A section is
 * added only when its data is present, and a separator line goes before every section after the
 * first one shown. Person taps go through DoSwitchContent to a person detail view, while form link
 * taps raise file or web actions directly.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using System.Collections.ObjectModel;
using static Gem2Go.ListBoxHelper;

namespace Gem2Go.views
{
	/// <summary>
	///  Ansicht des Förderung Details
	/// </summary>
	public class foerderungDetailView : MasterDetailView
	{
		private foerderungItem itemData { get; set; }

		public foerderungDetailView() : base()
		{
		}

		/// <summary>
		/// Sharing ist erlaubt
		/// </summary>
		public override Boolean CanShare()
		{
			return (true);
		}


		/// <summary>
		/// Ignores any event that is not an item tap. Otherwise the tapped row, cast to itemBase,
		/// becomes the source item for a generic view loaded with the given function, so list items
		/// must derive from itemBase.
		/// </summary>
		protected virtual void DoSwitchContent(object sender, EventArgs e, gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion fnkt)
		{
			if (e is Xamarin.Forms.ItemTappedEventArgs data)
			{
				OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, SourceItemData = (itemBase)data.Item });
			}
		}


		protected override void loadDetailData(gem2go.data.Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			// Blocks the loading thread on .Result until the request finishes; the entry is
			// addressed by both DetailOnr and DetailOnrGnr.
			List<jsonFoerderungListItem> foerderunglist = connection.getDataList<jsonFoerderungListItem>(data.Funktion.ToString(),
						new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
						new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
						).Result;

			// A null or empty result builds no content; when several entries come back, only the
			// first is used.
			if (foerderunglist != null && foerderunglist.Count > 0)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					// Set once a section is added, so separator lines appear only between sections
					// and never before the first.
					bool first = false;

					itemData = new foerderungItem();
					itemData.loadFromJson(connection.Gnr, false, foerderunglist[0]);

					#region Action-Bar
					// The file action is registered before LoadStartElements so that
					// hasActionBarItems already reflects it.
					if (!String.IsNullOrEmpty(itemData.datei))
					{
						addActionBarItem(ActionType.File, new FileData() { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension }, AppResourceTexts.lblFile);
					}

					#endregion

					#region StartContainer
					// The last argument is true only when no action bar item was added, which here
					// means the entry has no file.
					LoadStartElements(this.itemData.Image, this.itemData.Title, null, !hasActionBarItems());

					addActionsGrid();
					#endregion

					#region FÖRDERUNG TEXT 

					if (!String.IsNullOrEmpty(itemData.text))
					{
						if (first)
						{
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						}

						first = true;
						WebViewRender wv = new WebViewRender(false, false, true) { NoBounces = true };
						if (Device.RuntimePlatform == Device.iOS)
						{
							wv.NoWebViewResize = true;
							wv.VerticalOptions = LayoutOptions.FillAndExpand;
							wv.HorizontalOptions = LayoutOptions.FillAndExpand;
						}
						addContainer(ContainerType.FullWidth, wv);

						wv.HtmlBodyContent = itemData.text;
					}
					#endregion

					#region FÖRDERUNG PERSONEN
					if (itemData.personen != null && itemData.personen.Count > 0)
					{
						if (first)
						{
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						}

						first = true;
						// Scrolling is off so the list sits inside the detail page; its height is
						// set explicitly below.
						TorreviaListView itemList = new TorreviaListView(false);
						itemList.CanScroll = false;
						itemList.ItemTapped += (object sender, ItemTappedEventArgs e) =>
						{
							DoSwitchContent(sender, e, gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.b30_ohg_person_detail);
							// Clearing the selection after each tap lets the same person be tapped
							// again.
							itemList.SelectedItem = null;
						};
						itemList.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
						AlternateColorDataTemplateSelector tempSelect = new AlternateColorDataTemplateSelector();
						tempSelect.EvenTemplate = getPersonItemTemplateItem(true, false, App.ApplicationRunAs != App.AppRunAs.FensaRen);
						tempSelect.OddTemplate = getPersonItemTemplateItem(false, false, App.ApplicationRunAs != App.AppRunAs.FensaRen);
						itemList.ItemTemplate = tempSelect;

						itemList.ItemsSource = new ObservableCollection<itemBase>(itemData.personen);
						// The height covers every row plus 5 units: with a RowHeight of 60 and 3
						// persons, the request is 185.
						itemList.HeightRequest = (itemList.RowHeight * itemData.personen.Count) + 5;

						addContainer(ContainerType.ListOnDetail, itemList);
					}
					#endregion

					#region FÖRDERUNG FORMULARE
					if (itemData.formulare != null && itemData.formulare.Count > 0)
					{
						if (first)
						{
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						}

						first = true;

						TextLabel lbl0 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						lbl0.Text = AppResourceTexts.lblFormulare;
						addContainer(ContainerType.Content, lbl0);

						// Each top-level form item acts as a group. Entries without a nested
						// formulare list are skipped; the rest get a header label and a stack of
						// tappable links.
						foreach (formularItem itm in itemData.formulare)
						{
							if (itm.formulare != null)
							{
								TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
								lbl.Text = itm.Bezeichnung;

								StackLayout stk = new StackLayout();

								foreach (formularItem itm1 in itm.formulare)
								{
									TextLabel lbl1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
									lbl1.Text = itm1.Bezeichnung;
									lbl1.HorizontalTextAlignment = TextAlignment.Start;
									lbl1.LineBreakMode = LineBreakMode.WordWrap;
									TapGestureRecognizer tap = new TapGestureRecognizer();
									tap.CommandParameter = itm1;
									tap.Tapped += (object sender, EventArgs e) =>
									{
										if (((TappedEventArgs)e).Parameter is formularItem pr)
										{
											String url = pr.Url;

											if (url != null)
											{
												// The URL is lower-cased first, so getdocument.ashx
												// matches in any letter case and opens as a file
												// with the form's name, size and extension. Any
												// other URL opens as a web action, and a null URL
												// does nothing.
												if (url.ToLower().Contains("getdocument.ashx"))
												{
													OnSwitchContent(this, new ActionLoadEventArgs() { TypeOfAction = ActionType.File, ActionValue = new FileData() { FileBez = ((formularItem)((TappedEventArgs)e).Parameter).Bezeichnung, FileUrl = url, FileSize = ((formularItem)((TappedEventArgs)e).Parameter).Dateisize, FileExtension = ((formularItem)((TappedEventArgs)e).Parameter).Dateiextension } });
												}
												else
												{
													OnSwitchContent(this, new ActionLoadEventArgs() { TypeOfAction = ActionType.Web, ActionValue = url });
												}
											}
										}
									};
									lbl1.GestureRecognizers.Add(tap);
									stk.Children.Add(lbl1);
								}

								addContainer(ContainerType.ListOnDetail, stk, lbl);
							}
						}
					}
					#endregion
				});
			}
		}
	}
}
