/*
 * Builds the detail page for one gebuehrItem. loadDetailData asks the connection for the entry by
 * detail number and group number and waits for the reply. On the main thread it fills itemData
 * from the first returned record and adds the page blocks in a fixed order: an optional file
 * action, the start elements and actions grid, the exclusive amount, the inclusive amount, the
 * text, and the linked persons. A local flag places separator lines only between blocks that are
 * actually shown. Tapping a person goes through DoSwitchContent and opens a generic view.
 */
namespace Gem2Go.views
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	using Gem2Go.Contracts;

	using gem2go.data;
	using gem2go.data.json;
	using gem2go.data.sql;

	using Xamarin.Forms;

	public class gebuehrDetailView : MasterDetailView
	{
		/// <summary>
		/// Shared by both amount blocks; each block replaces it with a new label before use, so
		/// afterwards it refers to the last label created.
		/// </summary>
		private TextLabel lbl;

		private gebuehrItem itemData { get; set; }

		public gebuehrDetailView()
		{
		}

		public override bool CanShare()
		{
			return true;
		}

		/// <summary>
		/// Only tap events switch content; any other event args are ignored. If the tapped item is
		/// not an itemBase, SourceItemData is null.
		/// </summary>
		protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
		{
			if (e is ItemTappedEventArgs)
			{
				this.OnSwitchContent(sender, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, SourceItemData = ((ItemTappedEventArgs)e).Item as itemBase });
			}
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
		{
			// Reading Result blocks the calling thread until the request completes. A null or
			// empty result builds nothing; when there are several records, only the first is used.
			var result = connection.getDataList<jsonGebuehrListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

			if (result != null && result.Count > 0)
			{
				// All control creation and container additions run in this main-thread callback,
				// after the fetch has finished.
				Device.BeginInvokeOnMainThread(
					() =>
						{
							// Stays false until the first block is added, so that block has no
							// leading separator line; every later block gets one.
							Boolean ThereIsData = false;

							itemData = new gebuehrItem();
							itemData.loadFromJson(connection.Gnr, false, result[0]);

							// Verbundene Datei
							if (!string.IsNullOrEmpty(itemData.datei))
							{
								// Added before LoadStartElements, because the argument
								// !hasActionBarItems() depends on whether this action already
								// exists.
								addActionBarItem(
									MasterDetailView.ActionType.File,
									new MasterDetailView.FileData { FileUrl = itemData.datei, FileSize = itemData.dateisize, FileBez = itemData.dateibez, FileExtension = itemData.dateiExtension },
									AppResourceTexts.lblFile);
							}


							// Elemente aufbauen
							this.LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems(), false, true, false);
							this.addActionsGrid(false);

							if (!string.IsNullOrEmpty(itemData.euroexclusive))
							{
								if (ThereIsData) addContainer(
									MasterDetailView.ContainerType.Line,
									LayoutSettings.getLayoutLine());
								ThereIsData = true;

								String str = "";

								if (itemData.shownachkomma)
								{
									// When shownachkomma is set, a value without a comma gets
									// ",00" appended: "12" becomes "12,00 €". "12,5" splits into
									// two parts and becomes "12,5 €".
									if (itemData.euroexclusive.Split(',').Length == 1)
									{
										str += itemData.euroexclusive + ",00 €";
									}
									else
									{
										str += itemData.euroexclusive + " €";
									}
								}
								else
								{
									str += itemData.euroexclusive + " €";
								}

								if (itemData.zusatzeuroexcl != "")
								{
									str = str + " " + itemData.zusatzeuroexcl;
								}

								// The header label carries the descriptive text, and the web view
								// below it renders the formatted amount as HTML body content.
								lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
								lbl.Text = itemData.euroexclusiveText;

								WebViewRender OrtMap = new WebViewRender();
								OrtMap.HtmlBodyContent = str;

								addContainer(
									MasterDetailView.ContainerType.FullWidth,
									OrtMap,
									lbl);
							}

							// Formatted the same way as the exclusive amount, but uses the
							// inclusive fields and its own header text.
							if (!string.IsNullOrEmpty(itemData.euroinclusive))
							{
								if (ThereIsData) addContainer(
									MasterDetailView.ContainerType.Line,
									LayoutSettings.getLayoutLine());
								ThereIsData = true;

								String str = "";
								if (itemData.shownachkomma)
								{
									if (itemData.euroinclusive.Split(',').Length == 1)
									{
										str += itemData.euroinclusive + ",00 €";
									}
									else
									{
										str += itemData.euroinclusive + " €";
									}
								}
								else
								{
									str += itemData.euroinclusive + " €";
								}

								if (itemData.zusatzeuroincl != "")
								{
									str = str + " " + itemData.zusatzeuroincl;
								}

								lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
								lbl.Text = itemData.euroinclusiveText;

								WebViewRender OrtMap = new WebViewRender();
								OrtMap.HtmlBodyContent = str;

								addContainer(
									MasterDetailView.ContainerType.FullWidth,
									OrtMap,
									lbl);
							}

							// Text
							if (!string.IsNullOrEmpty(itemData.text))
							{
								if (ThereIsData) addContainer(
									MasterDetailView.ContainerType.Line,
									LayoutSettings.getLayoutLine());
								ThereIsData = true;

								// The text field is passed straight through as HTML body content,
								// with no header label.
								WebViewRender OrtMap = new WebViewRender(false);
								OrtMap.HtmlBodyContent = itemData.text;

								addContainer(
									MasterDetailView.ContainerType.FullWidth,
									OrtMap);
							}

							// Personen
							if (itemData.personen.Count > 0)
							{
								var lvPersons = new TorreviaListView(false);
								lvPersons.CanScroll = false;
								// After the switch is requested, the selection is cleared so that
								// the tapped row does not stay selected.
								lvPersons.ItemTapped += (sender, e) =>
									{
										DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.getItemSuchePerson);
										lvPersons.SelectedItem = null;
									};

								lvPersons.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
								AlternateColorDataTemplateSelector templateSelectorPerson = new AlternateColorDataTemplateSelector();
								// Rows alternate between even and odd templates; the third
								// argument is false only when running as FensaRen.
								templateSelectorPerson.EvenTemplate = getPersonItemTemplateItem(true, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
								templateSelectorPerson.OddTemplate = getPersonItemTemplateItem(false, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
								lvPersons.ItemTemplate = templateSelectorPerson;
								// The persons are copied into a new collection, so later changes
								// to itemData.personen are not picked up by the list.
								lvPersons.ItemsSource = new ObservableCollection<itemBase>(itemData.personen);

								// The separator is added after the list is configured but before
								// its container, so it still sits between the previous block and
								// the list.
								if (ThereIsData) addContainer(
									MasterDetailView.ContainerType.Line,
									LayoutSettings.getLayoutLine());
								ThereIsData = true;

								addContainer(
									MasterDetailView.ContainerType.ListOnDetail,
									lvPersons);
							}
						});
			}
		}
	}
}
