/*
 * Loads the details of one decision record from the server by its document id, turns the single
 * JSON result into a BeschluesseSolnorenItem and then fills the detail page on the main thread.
 * The page gets an optional file button, a title block, and label/value blocks for number, date,
 * posting period and department. Each block appears only when its value is present, with a
 * separator line between blocks. Attachments become tappable rows, each of which asks the host to
 * open that file.
 */
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using RedCorners.Forms;
using Syncfusion.Licensing;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views
{
	internal class beschluesseSolnorenDetailView : MasterDetailView
	{
		private BeschluesseSolnorenItem itemData;
		private StackLayout slAnhaenge = new StackLayout();

		public beschluesseSolnorenDetailView()
		{
		}

		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			// Blocks on `.Result` until the request finishes. The cast means SourceItem must be a
			// BeschluesseSolnorenItem, and its DokumentId is sent as the "documentId" parameter.
			List<jsonBeschluesseSolnorenItem> jsonResult = connection.getDataList<jsonBeschluesseSolnorenItem>(data.Funktion.ToString(), 
				new KeyValuePair<string, string>("documentId", ((BeschluesseSolnorenItem)data.SourceItem).DokumentId)).Result;

			// A null result, an empty list or more than one entry leaves the page unbuilt; nothing
			// else happens in that case.
			if (jsonResult != null && jsonResult.Count == 1)
			{
				bool hasContent = false;

				itemData = new BeschluesseSolnorenItem();
				// The list view calls the same loader with `true`; here it is `false`.
				itemData.loadFromJson(connection.Gnr, false, jsonResult[0]);
				// All control creation runs inside this callback, so the method returns before the
				// page is filled; `hasContent` and `itemData` are read when the callback runs.
				Device.BeginInvokeOnMainThread(() =>
				{
					if (!string.IsNullOrEmpty(itemData.Datei))
					{
						// The display name is the part after the last "/": "a/b/c.pdf" gives
						// "c.pdf". With no slash, LastIndexOf returns -1, +1 gives 0, and the
						// whole string is used.
						addActionBarItem(ActionType.File, new FileData() { FileBez = itemData.Datei.Substring(itemData.Datei.LastIndexOf("/") + 1), FileUrl = itemData.Datei, FileSize = "unknown", FileExtension = itemData.DateiTyp });
					}

					// The last argument is true only when no file button was added just above. The
					// subtitle, when present, is prefixed with the date label.
					LoadStartElements(null, itemData.Bezeichnung, (itemData.SubTitle != null ? AppResourceTexts.lblDatum + ": " + itemData.SubTitle : null), !hasActionBarItems());
					addActionsGrid(false);

					// A number of 0 counts as absent and gets no block.
					if (itemData.Nr != 0)
					{
						// `hasContent` puts a separator line only between blocks, never before the
						// first one; each block below repeats this pattern.
						if (hasContent)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

						hasContent = true;

						TextLabel labelLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						labelLine1.Text = AppResourceTexts.lblNummer;

						TextLabel valueLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
						valueLine1.Text = itemData.Nr.ToString();

						addContainer(ContainerType.Content, valueLine1, labelLine1);
					}
					if ((itemData.SubTitle != null))
					{
						if (hasContent)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

						hasContent = true;

						TextLabel labelLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						labelLine1.Text = AppResourceTexts.lblDatum;

						TextLabel valueLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
						valueLine1.Text = itemData.SubTitle;

						addContainer(ContainerType.Content, valueLine1, labelLine1);
					}
					// Both ends are required; with "A" and "B" the text is "A - B". If only one is
					// set, the block is skipped.
					if (!string.IsNullOrEmpty(itemData.DatumVon) && !string.IsNullOrEmpty(itemData.DatumBis))
					{
						if (hasContent)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

						hasContent = true;

						TextLabel labelLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						labelLine1.Text = AppResourceTexts.lblAushaengedatum;

						TextLabel valueLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
						valueLine1.Text = itemData.DatumVon + " - " + itemData.DatumBis;

						addContainer(ContainerType.Content, valueLine1, labelLine1);
					}
					if (!string.IsNullOrEmpty(itemData.Abteilung))
					{
						if (hasContent)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

						hasContent = true;

						TextLabel labelLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						labelLine1.Text = AppResourceTexts.lblKommision;

						TextLabel valueLine1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
						valueLine1.Text = itemData.Abteilung;

						addContainer(ContainerType.Content, valueLine1, labelLine1);
					}
					if ((itemData.Anhaenge != null) && (itemData.Anhaenge.Count > 0))
					{
						if (hasContent)
							addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

						hasContent = true;

						TextLabel labelLine = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
						labelLine.Text = AppResourceTexts.lblAnlagen;

						foreach (SolnorenAnhaenge anhang in itemData.Anhaenge)
						{
							// Column 0 is auto-sized for the icon and column 1 takes the rest for
							// the name; the second row adds bottom spacing.
							Grid grdAnhang = new Grid
							{
								ColumnDefinitions =
									{
										new ColumnDefinition{ Width = GridLength.Auto },
										new ColumnDefinition(),
									},
								RowDefinitions =
									{
										new RowDefinition(),
										new RowDefinition{ Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot) },
									}
							};

							TextLabel labFileBezeichnung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
							labFileBezeichnung.Text = anhang.Bezeichnung;
							labFileBezeichnung.VerticalTextAlignment = TextAlignment.Center;

							TapGestureRecognizer tgFileClickListeners = new TapGestureRecognizer();
							// `anhang` is the foreach variable, which C# gives a fresh copy on
							// each pass, so every row's handler opens its own attachment.
							tgFileClickListeners.Tapped +=
								(s, e) =>
								{
									OnSwitchContent(this, new ActionLoadEventArgs
									{
										TypeOfAction = ActionType.File,
										ActionValue = new FileData() { FileBez = anhang.Datei.Substring(anhang.Datei.LastIndexOf("/") + 1), FileUrl = anhang.Datei, FileSize = AppResourceTexts.lblUnknown, FileExtension = anhang.DateiTyp }
									});
								};

							grdAnhang.Children.Add(labFileBezeichnung, 1, 0);

							AbsoluteLayout absoluteLayout = new AbsoluteLayout();

							CircledImage imageButtonToCircle = new CircledImage();
							imageButtonToCircle.AltText = AppResourceTexts.spriconfor + " " + labFileBezeichnung.Text;
							LayoutSettings.setLayoutImage(imageButtonToCircle, LayoutSettings.LayoutImage.ListImage);
							imageButtonToCircle.BorderColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
							// Width and height of -1 mean auto size. With PositionProportional,
							// (.5, .5) centers the element inside the AbsoluteLayout.
							AbsoluteLayout.SetLayoutBounds(imageButtonToCircle, new Rectangle(.5, .5, -1, -1));
							AbsoluteLayout.SetLayoutFlags(imageButtonToCircle, AbsoluteLayoutFlags.PositionProportional);

							FontAwesomeIconTextLabel labFileIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigIcon);
							labFileIcon.Text = FontAwesome.FAFileDownload;
							// The icon glyph is sized to 60% of the circle's requested width, e.g.
							// a width of 40 gives 24.
							labFileIcon.CustomFontSize = imageButtonToCircle.WidthRequest * 0.6;
							AbsoluteLayout.SetLayoutBounds(labFileIcon, new Rectangle(.5, .5, -1, -1));
							AbsoluteLayout.SetLayoutFlags(labFileIcon, AbsoluteLayoutFlags.PositionProportional);

							absoluteLayout.Children.Add(labFileIcon);

							StackLayout stlFileWrap = new StackLayout()
							{
								VerticalOptions = LayoutOptions.Center,
								HorizontalOptions = LayoutOptions.Start,
								Children = { absoluteLayout }
							};

							// Added without a column or row, so it goes to column 0, row 0, the
							// auto-width cell left of the name.
							grdAnhang.Children.Add(absoluteLayout);

							// The recognizer sits on the whole grid, so a tap anywhere on the row
							// opens the file.
							grdAnhang.GestureRecognizers.Add(tgFileClickListeners);

							// `slAnhaenge` is a field that collects all attachment rows; it is
							// added to the page as one content block under the attachments header.
							slAnhaenge.Children.Add(grdAnhang);
						}

						addContainer(ContainerType.Content, slAnhaenge, labelLine);
					}
				});
			}
		}
	}
}
