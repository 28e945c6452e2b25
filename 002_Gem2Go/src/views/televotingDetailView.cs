/*
 * Shows one televoting poll as a detail page: it fetches the poll from the server, then on the
 * main thread builds the intro text, the answer choices with vote and show-result buttons, an
 * already-voted note, or a results chart. `itemData` is rebuilt on each load. The button handlers
 * post through `setTelevoting`, set `_loaderData.PageReload` and call `LoadDetailData` again.
 * Whether that reload shows the success text or the results is chosen by `PageReload` together
 * with `ButtonShowResultClicked`.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs.Configurations;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class televotingDetailView : MasterDetailView
	{
		/// <summary>
		/// Spinner supplied by the constructor; the button handlers switch it on, and switch it off
		/// themselves only when the server call fails.
		/// </summary>
		busyIndicatorView busyLoader;
		private televotingItem itemData { get; set; }
		/// <summary>
		/// StackLayout with Televoting Cells
		/// </summary>
		StackLayout slValues;
		/// <summary>
		/// The selected Item to get the "Voted" state if only 1 Vote is allowed
		/// </summary>
		int selectedIndex = -1;
		/// <summary>
		/// Button Show Result Clicked
		/// </summary>
		bool ButtonShowResultClicked;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="biv"></param>
		public televotingDetailView(busyIndicatorView biv)
		{
			// Stores the spinner for the vote and show-result button handlers.
			busyLoader = biv;
		}
		/// <summary>
		/// override the sharing button/field in the appviewbar
		/// </summary>
		/// <returns>true</returns>
		public override bool CanShare()
		{
			// Always enables sharing for this page.
			return true;
		}
		/// <summary>
		/// overrides the loadDetailData event
		/// </summary>
		/// <param name="connection">Connection</param>
		/// <param name="data">the loader data</param>
		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			//load data from connection (preferences-items) by the loaded data (like from the item => the data of the preferences item will be loaded)
			List<jsonTelevotingListItem> televotinglist = connection.getDataList<jsonTelevotingListItem>(data.Funktion.ToString()
				, new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString())
				, new KeyValuePair<string, string>("ts", DateTime.Now.Ticks.ToString())
				, new KeyValuePair<string, string>("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? Gem2GoHttpConnection.AppDeviceId))
				, new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
			// A null or empty list adds no content at all; only the first entry describes the
			// poll, and its `Werte` are the choices.
			if (televotinglist != null && televotinglist.Count > 0)
			{
				//sets the change of the elements to the main thread to avoid different colors and starttexts in the element
				Device.BeginInvokeOnMainThread(() =>
				{
					// Reused for both the vote button and the optional show-result button.
					Button btn;
					//load startdata (preferences element will be loaded into the mainview, like image and text)
					bool hasvote = false;
					// Becomes true once a section has been added, so that a separator line is
					// placed only between sections.
					bool hascontainer = false;
					itemData = new televotingItem();
					// A fresh item on each load, so the tap and click handlers created below refer
					// to the current poll data.
					itemData.loadFromJson(connection.Gnr, false, televotinglist[0]);

					// An empty date is passed as null.
					LoadStartElements(itemData.Image, itemData.Title, string.IsNullOrEmpty(itemData.datum) ? null : itemData.datum);
					//add the allready voted information
					string htmlText = _loaderData.PageReload ? (!ButtonShowResultClicked ? itemData.textvotesuccess : null) : itemData.text;
					// On a reload after voting this shows `textvotesuccess`; after the show-result
					// button it is null and nothing is shown; on a first load it shows `text`.
					if (!string.IsNullOrEmpty(htmlText))
					{
						if (hascontainer)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						hascontainer = true;
						WebViewRender wvr = new WebViewRender(false, false, true);
						wvr.HtmlBodyContent = htmlText;
						addContainer(ContainerType.FullWidth, wvr);
					}
					// Voting controls are possible when `sicherheitsstufe` is below 2 or above 3,
					// or when the server reports `canvote`; for levels 2 and 3 without `canvote`,
					// the already-voted text is used instead.
					if (itemData.sicherheitsstufe < 2 || itemData.sicherheitsstufe > 3 || itemData.canvote)
					{
						// Expired polls and any reload skip the controls, which lets the results
						// section below appear.
						if (!itemData.abgelaufen && !_loaderData.PageReload)
						{
							// Marks that controls were built, which suppresses the results section
							// for this load.
							hasvote = true;
							//add the televote information
							if (hascontainer)
								addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
							hascontainer = true;
							slValues = new StackLayout();
							addContainer(ContainerType.Content, slValues, true, true);
							// Rows are added in the same order as `Werte`, so child index i of
							// `slValues` matches `Werte[i]`; the vote button relies on this.
							foreach (televotingItemWert wert in itemData.Werte)
							{
								Grid gValue = new Grid();
								// The fixed 60-wide first column holds the check icon and the
								// second column holds the choice text.
								gValue.ColumnDefinitions.Add(new ColumnDefinition() { Width = 60 });
								gValue.ColumnDefinitions.Add(new ColumnDefinition());

								TextLabel lblvalue;
								//create CheckBox or Radiobutton defined by votingtype
								FontAwesomeIconTextLabel lblboxvalue = new FontAwesomeIconTextLabel()
								{
									CustomFont = TextLabel.FontStyle.FontAwesomeRegular,
									CustomFontSize = LayoutSettings.appContainerHeight * 0.041,
									Text = itemData.votingtyp == 160 ? FontAwesome.FASquare : FontAwesome.FACircle
								};
								//shows Checkmark if checked, bind textcolor
								lblboxvalue.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
								// The icon's `Tag` carries the selected state as a bool and is
								// read back when the vote is sent.
								lblboxvalue.Tag = false;
								lblvalue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
								lblvalue.Text = wert.Bezeichnung;
								lblvalue.VerticalOptions = LayoutOptions.Center;
								gValue.Children.Add(new AbsoluteLayout() { Children = { lblboxvalue } }, 0, 0);
								gValue.Children.Add(lblvalue, 1, 0);
								slValues.Children.Add(gValue);
								//create Gesturerecognizer Tapped for the grid
								TapGestureRecognizer gesr = new TapGestureRecognizer();
								gValue.GestureRecognizers.Add(gesr);
								gesr.Tapped += (sender, e) =>
                {
										// Index of the tapped row inside `slValues`.
										selectedIndex = slValues.Children.IndexOf((Grid)sender);

									// Voting type 160 uses square boxes that toggle independently,
									// so several choices can be selected.
									if (itemData.votingtyp == 160)
									{
										FontAwesomeIconTextLabel boxvalue = (FontAwesomeIconTextLabel)((AbsoluteLayout)((Grid)slValues.Children[selectedIndex]).Children[0]).Children[0];
										boxvalue.Tag = !((bool)(boxvalue.Tag));
										boxvalue.Text = (bool)boxvalue.Tag ? FontAwesome.FACheckSquare : FontAwesome.FASquare;
									}
									else//one win
                                {
										// For any other type, every row is reset so that only the
										// tapped row stays checked, which works like radio
										// buttons.
										foreach (Grid prbtn in slValues.Children)
										{
											FontAwesomeIconTextLabel rb = (FontAwesomeIconTextLabel)((AbsoluteLayout)prbtn.Children[0]).Children[0];
											rb.Tag = prbtn == (Grid)sender;
											rb.Text = (bool)rb.Tag ? FontAwesome.FACheckCircle : FontAwesome.FACircle;
										}
									}
								};
							}
							btn = LayoutSettings.getLayoutButton();
							btn.Text = AppResourceTexts.lblTvVote;
							btn.Clicked += async (sender, e) =>
							{
								busyLoader.setLoading(true);
								List<int> onrs = new List<int>();
								for (int i = 0;i < itemData.Werte.Count;i++)
								{
									// Collects the ids of all checked rows; if none is checked, an
									// empty list is still sent.
									if ((bool)((FontAwesomeIconTextLabel)((AbsoluteLayout)((Grid)slValues.Children[i]).Children[0]).Children[0]).Tag)
										onrs.Add(itemData.Werte[i].onrAsInt);
								}

								try
								{
									// On success the page reloads with `PageReload` set, which
									// hides the controls and shows the success text.
									await connection.setTelevoting(itemData.onrAsInt, onrs);
									_loaderData.PageReload = true;
									LoadDetailData(connection, _loaderData, false);
								}
								catch (Exception ex)
								{
									// On failure an error dialog is shown and the spinner is
									// switched off; `PageReload` stays unchanged, so the choices
									// remain usable.
									App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotSaveTv, App.MessageBoxButtons.Ok,null);
									Logger.Log(ex.ToString());
									busyLoader.setLoading(false);
								}
							};
							addContainer(ContainerType.Content, btn);

								if (itemData.showergebnis)
								{
									btn = LayoutSettings.getLayoutButton();
									btn.Text = AppResourceTexts.lblTvShowResult;
									btn.Clicked += async (sender, e) =>
							{
										busyLoader.setLoading(true);

										try
										{
											// A null choice list asks the server for results
											// without casting a vote.
											await connection.setTelevoting(itemData.onrAsInt, null);
											_loaderData.PageReload = true;
											// Makes the reload leave out the vote-success text and
											// show only the results.
											ButtonShowResultClicked = true;
											LoadDetailData(connection, _loaderData, false);
										}
										catch (Exception er)
										{
											App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok, null);
											Logger.Log(er.ToString());
											busyLoader.setLoading(false);
										}
									};
									addContainer(ContainerType.Content, btn);
								}
						}
					}
					else if (!_loaderData.PageReload)
					{
						//content error-unjoin without vote already done
						if (hascontainer)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						hascontainer = true;
						WebViewRender wvr = new WebViewRender(false, false, true);
						// Shown on first load when the security level blocks voting.
						wvr.HtmlBodyContent = itemData.textalreadyvoted;
						addContainer(ContainerType.FullWidth, wvr);
					}

					//add the televote results
					if (itemData.showergebnis && !hasvote)
					{
						if (hascontainer)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
						hascontainer = true;
						TextLabel lbl;
						int gridrow = 0;
						// A double, so that `Anzahl / votecount` gives a fraction instead of
						// integer division.
						double votecount = 0;
						if(itemData.Werte!=null)
						{
							foreach (televotingItemWert wert in itemData.Werte)
								votecount += wert.Anzahl;
						}
						Grid gValue = new Grid();
						gValue.ColumnDefinitions.Add(new ColumnDefinition() { Width = 60 });
						gValue.ColumnDefinitions.Add(new ColumnDefinition());
						gValue.RowSpacing = 2;
						gValue.ColumnSpacing = 2;
						// `gridrow` tracks the next free row, and a `RowDefinition` is added
						// alongside each step.
						addContainer(ContainerType.Content, gValue, true, true);
						lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
						lbl.Text = AppResourceTexts.lblTvErgebnis;
						gValue.Children.Add(lbl, 0, gridrow);
						Grid.SetColumnSpan(lbl, 2);
						gValue.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
						gridrow++;
						// With zero votes, only the heading and the total are shown, which also
						// avoids dividing by zero.
						if (votecount > 0)
						{
							foreach (televotingItemWert wert in itemData.Werte)
							{
								// A 5-high spacer row between the choices.
								gValue.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(5) });
								gridrow++;
								lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
								lbl.Text = wert.Bezeichnung;
								gValue.Children.Add(lbl, 0, gridrow);
								Grid.SetColumnSpan(lbl, 2);
								gValue.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
								gridrow++;
								lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
								// The share is formatted as a whole percent, e.g. 3 of 12 votes
								// gives 0.25, shown as "25%".
								lbl.Text = string.Format("{0:0%}", wert.Anzahl / votecount);
								gValue.Children.Add(lbl, 0, gridrow);
								AbsoluteLayout absl = new AbsoluteLayout();
								BoxView bv = new BoxView();
								bv.Color = wert.getColor(wert.Farbe);
								// Width and height are proportional, so the bar fills that share
								// of the column (a quarter for 3 of 12) and its full height.
								AbsoluteLayout.SetLayoutBounds(bv, new Rectangle(0, 0, wert.Anzahl / votecount, 1));
								AbsoluteLayout.SetLayoutFlags(bv, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
								absl.Children.Add(bv);
								gValue.Children.Add(absl, 1, gridrow);
								gValue.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
								gridrow++;
							}
						}
						lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
						// The total vote count is placed into the `lblTvTotal` format text.
						lbl.Text = string.Format(AppResourceTexts.lblTvTotal, votecount);
						gValue.Children.Add(lbl, 0, gridrow);
						Grid.SetColumnSpan(lbl, 2);
						gValue.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
						gridrow++;
					}
				});
			}
		}
	}
}
