/*
 * Shows notice-board entries. The list view either fetches category entries from the server or
 * shows notice items it is handed. Tapping a category opens another list for that category's type
 * id, and tapping a notice opens the detail view. The detail view fetches one notice by type id
 * and document id and builds its page section by section. Both views wait on the request with
 * .Result and then post every UI change through Device.BeginInvokeOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Syncfusion.SfPdfViewer.XForms;
using FFImageLoading;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Gem2Go.views;

namespace Gem2Go.views {

	// AMTSTAFEL
	internal class amtstafelSolnorenDetailView : MasterDetailView {

        /// <summary>
        /// Sent to the server as the "typeIds" parameter together with the tapped item's document
        /// id.
        /// </summary>
        private string TypeId;
		/// <summary>
		/// Filled only when the detail request returns exactly one entry; the main-thread lambda
		/// reads it from there.
		/// </summary>
		private AmtstafelSolnorenItem itemData;

		/// <summary>
		/// Gets one grid row per attachment and is then added as a single content container under
		/// the attachments header.
		/// </summary>
		private StackLayout slAnhaenge = new StackLayout ();

		public amtstafelSolnorenDetailView(string typeId) : base() {
			TypeId = typeId;
		}

		/// <summary>
		/// data.SourceItem must be an AmtstafelSolnorenItem, or the cast throws. A null result or
		/// any count other than one builds nothing, so the page stays empty.
		/// </summary>
		protected override void loadDetailData (Gem2GoHttpConnection connection, DetailLoadingData data) {

			List<jsonAmtstafelSolnorenItem> load = connection.getDataList<jsonAmtstafelSolnorenItem> (data.Funktion.ToString (), new KeyValuePair<string, string> ("typeIds", TypeId), new KeyValuePair<string, string> ("documentId", ((AmtstafelSolnorenItem)data.SourceItem).DokumentId)).Result;
			if (load != null && load.Count == 1) {
				// Captured by the lambda below. Each section checks it so that a divider line is
				// drawn only between sections and never above the first one.
				bool hasContent = false;

				itemData = new AmtstafelSolnorenItem ();
				itemData.loadFromJson (connection.Gnr, false, load [0]);

				Device.BeginInvokeOnMainThread (() => {
					// Datei / Attachment
					if (!string.IsNullOrEmpty(itemData.Datei)) {
						// The file name is the text after the last '/': "x/y/a.pdf" gives "a.pdf".
						// With no slash, LastIndexOf returns -1, so the whole string is used.
						this.addActionBarItem (ActionType.File, new FileData () { FileBez = itemData.Datei.Substring(itemData.Datei.LastIndexOf ("/") + 1), FileUrl = itemData.Datei, FileSize = "unknown", FileExtension = itemData.DateiTyp });
					}

					// Must run after the file action is added, because the fourth argument depends
					// on whether that action bar item now exists. The subtitle is passed as "<date
					// label>: <value>", or null when there is none.
					this.LoadStartElements(null, itemData.Bezeichnung, (itemData.SubTitle != null ? AppResourceTexts.lblDatum + ": " + itemData.SubTitle : null), !this.hasActionBarItems(), false, true);
					this.addActionsGrid (false);

					// NUMMER
					if (itemData.Nr != 0) {
						// Reached only for a nonzero Nr, so a number of 0 is treated as absent.
						// This is the first section, so here hasContent can only be false.
						if(hasContent) {
							this.addContainer (ContainerType.Line, LayoutSettings.getLayoutLine (), null, null, null);
						}
						hasContent = true;
						TextLabel tlNrHeader = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						tlNrHeader.Text = AppResourceTexts.lblNummer;
						TextLabel tlNr = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
						tlNr.Text = itemData.Nr.ToString ();
						this.addContainer (ContainerType.Content, tlNr, tlNrHeader, null, null);
					}

					// DATUM
					if (itemData.SubTitle != null) {
						if(hasContent) {
							this.addContainer (ContainerType.Line, LayoutSettings.getLayoutLine (), null, null, null);
						}
						hasContent = true;
						TextLabel tlDatumHeader = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						tlDatumHeader.Text = AppResourceTexts.lblDatum;
						TextLabel tlDatum = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
						tlDatum.Text = itemData.SubTitle;
						this.addContainer (ContainerType.Content, tlDatum, tlDatumHeader, null, null);
					}

					//AUSHÄNGEDATUM
					if (!(string.IsNullOrEmpty (itemData.DatumVon) || string.IsNullOrEmpty(itemData.DatumBis))) {
						// The display period is shown only when both the start and end values are
						// non-empty, rendered as "start - end".
						if(hasContent) {
							this.addContainer (ContainerType.Line, LayoutSettings.getLayoutLine (), null, null, null);
						}
						hasContent = true;
						TextLabel tlDateHeader = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						tlDateHeader.Text = AppResourceTexts.lblAushaengedatum;
						TextLabel tlDate = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
						tlDate.Text = itemData.DatumVon + " - " + itemData.DatumBis;
						this.addContainer (ContainerType.Content, tlDate, tlDateHeader, null, null);
					}

					// KOMMISION
					if (!string.IsNullOrEmpty(itemData.Abteilung)) {
						// Uses the Abteilung value under the commission heading.
						if(hasContent) {
							this.addContainer (ContainerType.Line, LayoutSettings.getLayoutLine (), null, null, null);
						}
						hasContent = true;
						TextLabel tlKommiHeader = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						tlKommiHeader.Text = AppResourceTexts.lblKommision;
						TextLabel tlKommi = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
						tlKommi.Text = itemData.Abteilung;
						this.addContainer (ContainerType.Content, tlKommi, tlKommiHeader, null, null);
					}

					// ANLAGEN
					if (itemData.Anhaenge != null && itemData.Anhaenge.Count > 0) {
						if(hasContent) {
							this.addContainer (ContainerType.Line, LayoutSettings.getLayoutLine (), null, null, null);
						}
						hasContent = true;
						TextLabel tlAnhaengeHeader = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						tlAnhaengeHeader.Text = AppResourceTexts.lblAnlagen;
						// Each attachment becomes a grid with an auto-width icon column and a
						// label column. The second row only adds bottom spacing.
						foreach (var anhang in itemData.Anhaenge) {
							Grid gAnhang = new Grid ();
							gAnhang.ColumnDefinitions = new ColumnDefinitionCollection {
								new ColumnDefinition () { Width = Xamarin.Forms.GridLength.Auto },
								new ColumnDefinition ()
							};
							gAnhang.RowDefinitions = new RowDefinitionCollection {
								new RowDefinition (),
								new RowDefinition () { Height = (GridLength) LayoutSettings.getLayoutHeight (LayoutSettings.LayoutHeight.DetailSpacingBot)}
							};

							TextLabel tlAnhang = LayoutSettings.getLayoutLabel (LayoutSettings.LabelLayout.LabelDetailViewText);
							tlAnhang.Text = anhang.Bezeichnung;
							tlAnhang.VerticalTextAlignment = TextAlignment.Center;
							TapGestureRecognizer gestureTaped = new TapGestureRecognizer ();
							// The lambda captures the foreach variable. C# gives each iteration
							// its own copy, so every row opens its own attachment.
							gestureTaped.Tapped += (s, e) => {
								// The file name comes from the URL the same way as for the main
								// file. The size uses the localized "unknown" text rather than a
								// literal.
								OnSwitchContent (this, new ActionLoadEventArgs {TypeOfAction = ActionType.File, ActionValue = new FileData () { FileBez = anhang.Datei.Substring(anhang.Datei.LastIndexOf ("/") + 1), FileUrl = anhang.Datei, FileSize = AppResourceTexts.lblUnknown, FileExtension = anhang.DateiTyp }});
							};
							// The label goes to column 1, row 0. The icon stack added later
							// without a position lands in column 0, row 0.
							gAnhang.Children.Add(tlAnhang, 1, 0);

							AbsoluteLayout newImage = new AbsoluteLayout ();
							CircledImage anhangFile = new CircledImage ();
                            anhangFile.AltText = AppResourceTexts.spriconfor + " " + tlAnhang.Text;
							LayoutSettings.setLayoutImage (anhangFile, LayoutSettings.LayoutImage.ListImage);
							anhangFile.BorderColor = LayoutSettings.getLayoutColor (LayoutSettings.LayoutColor.ColorAction);
							AbsoluteLayout.SetLayoutBounds (anhangFile, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
							AbsoluteLayout.SetLayoutFlags (anhangFile, AbsoluteLayoutFlags.PositionProportional);
							FontAwesomeIconTextLabel faIconFile = LayoutSettings.getFontAwesomeIconsLabel (LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigIcon);
							faIconFile.Text = FontAwesome.FAFileDownload;
							// Scales the glyph to 60% of the circle's width request, as set by
							// setLayoutImage. For example, a width of 40 gives a font size of 24.
							faIconFile.CustomFontSize = anhangFile.WidthRequest * 0.6;
							AbsoluteLayout.SetLayoutBounds (faIconFile, new Rectangle (0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
							AbsoluteLayout.SetLayoutFlags (faIconFile, AbsoluteLayoutFlags.PositionProportional);
							newImage.Children.Add (faIconFile);
							StackLayout newStack = new StackLayout ();
							newStack.VerticalOptions = LayoutOptions.Center;
							newStack.HorizontalOptions = LayoutOptions.Start;
							newStack.Children.Add (newImage);
							gAnhang.Children.Add (newStack);

							// The recognizer is attached to the whole grid, so tapping either the
							// icon or the label opens the file.
							gAnhang.GestureRecognizers.Add (gestureTaped);

							slAnhaenge.Children.Add (gAnhang);
						}
						// All attachment rows share one container and one header.
						this.addContainer (ContainerType.Content, slAnhaenge, tlAnhaengeHeader, null, null);
					}
				});
			}
		}
	}

	public class amtstafelSolnorenListView : MasterListView {

		/// <summary>
		/// Set to true only on the path that shows handed-in notice items; ListHasSubtitle reports
		/// it to the base view.
		/// </summary>
		bool hasSubTitle = false;
        /// <summary>
        /// Type id forwarded when a notice is tapped. A category tap forwards that category's TypId
        /// instead.
        /// </summary>
        string typId = "";

		public amtstafelSolnorenListView(bool setRowHeight, string typId) : base(setRowHeight, true) { 
            this.typId = typId;
		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction () {
			return Gem2GoHttpConnection.Gem2GoFunktion.amtstafelSolnorenDetail;
		}

		protected override bool ListHasSubtitle () {
			return hasSubTitle;
		}

		/// <summary>
		/// Picks the target function: a category item opens the notice list for its own TypId, and
		/// anything else opens the detail function with this list's typId. The tapped item travels
		/// along as SourceItemData.
		/// </summary>
		protected override void DoSwitchContent (object sender, EventArgs e) {
			Gem2GoHttpConnection.Gem2GoFunktion funktion = ItemTappedFunction ();
            string typeIds = typId;

			if (((ItemTappedEventArgs)e).Item is AmtstafelSolnorenListItem) {
				funktion = Gem2GoHttpConnection.Gem2GoFunktion.amtstafelSolnorenList;
				typeIds = ((AmtstafelSolnorenListItem)((ItemTappedEventArgs)e).Item).TypId;
			}

			if (e is ItemTappedEventArgs) {
				OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = funktion, KachelId = _loaderData.KachelId, SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item, TypeIds = typeIds});
			}
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data) {

			// When the list function is requested with items already supplied, those items are
			// shown as they are and no request is made. The cast requires a
			// List<AmtstafelSolnorenItem>.
			if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafelSolnorenList && data.ListItems != null) {
				this.hasSubTitle = true;
				List<AmtstafelSolnorenItem> amtstafeln = (List<AmtstafelSolnorenItem>)data.ListItems;
				Device.BeginInvokeOnMainThread (() => {
					if (amtstafeln != null) {
						foreach (AmtstafelSolnorenItem tafel in amtstafeln) {
							this.Items.Add (tafel);
						}
					}
				});
			} else {
				// Otherwise the category entries are fetched with no parameters. A null result
				// adds no rows.
				List<jsonAmtstafelSolnorenListItem> amtstafelList = connection.getDataList<jsonAmtstafelSolnorenListItem>(data.Funktion.ToString (), null).Result;
				Device.BeginInvokeOnMainThread (() => {
					if (amtstafelList != null) {
						foreach (jsonAmtstafelSolnorenListItem jTafel in amtstafelList) {
							AmtstafelSolnorenListItem tafel = new AmtstafelSolnorenListItem ();
							// Each JSON entry is wrapped in a list item, so DoSwitchContent can
							// recognise it by type and read its TypId.
							tafel.loadFromJson (connection.Gnr, false, jTafel);
							this.Items.Add (tafel);
						}
					}
				});
			}
		}
	}
}
