/*
 * Builds the detail page for an election district (sprengel) from one JSON result fetched from the
 * server. `loadDetailData` requests a list of election records, turns the first record into a
 * `wahlItem` and builds, on the UI thread, an optional HTML text block and two tables. The first
 * table shows turnout and the second shows per-party results, each with an optional reference
 * election row or column. Each table is split into a fixed left grid and a horizontally scrolling
 * right grid that share row positions, so their rows must stay aligned. `DoSwitchContent` forwards
 * list taps to a generic view, and the loaded record is kept in `itemData`.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using System.Threading.Tasks;

namespace Gem2Go.views
{
	public class sprengelDetailView : MasterDetailView
	{
		public sprengelDetailView() : base()
		{
		}

		/// <summary>
		/// Does nothing unless a load descriptor is given and its source item is a `sprengelItem`,
		/// because the election number for the request is read from that item. Nothing is shown
		/// when the server returns null or an empty list.
		/// </summary>
		protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
		{
			if (data != null && data.SourceItem is sprengelItem)
			{
				// Blocks on `.Result` until the HTTP request finishes, so this method returns only
				// after the data has arrived. The endpoint name is the `Funktion` value as text,
				// and the three query parameters are the detail number, the sprengel's election
				// number and `DetailOnrGnr`.
				List<jsonWahlListItem> wahllist = connection.getDataList<jsonWahlListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("wahlonr", ((sprengelItem)data.SourceItem).WahlOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

				if (wahllist != null && wahllist.Count > 0)
				{
					// All view construction below is posted to the main thread, so it can still
					// run after this method has returned.
					Device.BeginInvokeOnMainThread(() =>
					{
						bool tInitSep = false;

						// Only the first returned record is used, and any further entries in the
						// list are ignored. `itemData` is replaced on every load.
						itemData = new wahlItem();
						itemData.loadFromJson(connection.Gnr, false, (jsonDataItem)wahllist[0]);

						LoadStartElements(null, itemData.Title, null, !hasActionBarItems(), false, true, false);

						addActionsGrid();

						// The HTML text block is added only when the record carries text. It is
						// rendered full width in a web view.
						if (!string.IsNullOrEmpty(itemData.Text))
						{
							if (tInitSep)
							{
								addContainer(ContainerType.Line, LayoutSettings.getLayoutLine(), null, null, null);
							}
							tInitSep = true;

							WebViewRender wr = new WebViewRender(false, false, true);

							wr.HtmlBodyContent = itemData.Text;

							addContainer(ContainerType.FullWidth, wr, null, null, null);
						}

						// Turnout section: a bold header label, then one table built from a fixed
						// date grid on the left and a scrolling grid of counts on the right.
						TextLabel lblWahlLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock, null);

						lblWahlLabel.Text = "Wahlbeteiligung";

						addContainer(ContainerType.Content, lblWahlLabel, null, null, null);

						// Holds the count grid so that its six columns can scroll sideways while
						// the date column stays in place.
						ScrollView sBeteiligungView = new ScrollView();

						sBeteiligungView.HorizontalOptions = LayoutOptions.FillAndExpand;
						sBeteiligungView.Orientation = ScrollOrientation.Horizontal;

						// Column 0 is sized to the fixed date part and column 1 takes the
						// remaining width for the scroll view.
						Grid gdResult = new Grid()
						{
							ColumnDefinitions = new ColumnDefinitionCollection()
							{
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Star }
							},
							ColumnSpacing = 0
						};

						StackLayout slData = new StackLayout()
						{
							Padding = new Thickness(0, 0, 0, 0),
							HorizontalOptions = LayoutOptions.FillAndExpand
						};

						StackLayout slDataBeteiligung = new StackLayout()
						{
							Padding = new Thickness(0, 0, 0, 0),
							HorizontalOptions = LayoutOptions.FillAndExpand,
							Orientation = StackOrientation.Horizontal
						};

						// The white wrapper behind the date grid. `btnSkaliertBeteiligung` below
						// is configured the same way but never gets children or a parent.
						StackLayout btnBeteiligung = new StackLayout()
						{
							HorizontalOptions = LayoutOptions.EndAndExpand,
							Padding = new Thickness(0, 0, 0, 0)
						};
						btnBeteiligung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

						StackLayout btnSkaliertBeteiligung = new StackLayout()
						{
							HorizontalOptions = LayoutOptions.StartAndExpand,
							Padding = new Thickness(0, 0, 0, 0)
						};
						btnSkaliertBeteiligung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

						// Date grid, with one column and rows for the header, the current election
						// and, when present, the reference election. The black background shows
						// through the 1-unit padding and spacing as cell borders wherever labels
						// cover the rest.
						Grid glBeteiligung = new Grid()
						{
							ColumnDefinitions = new ColumnDefinitionCollection()
							{
								new ColumnDefinition{ Width = GridLength.Auto }
							},
							Padding = new Thickness(1, 1, 1, 1),
							HorizontalOptions = LayoutOptions.CenterAndExpand,
							RowDefinitions = new RowDefinitionCollection()
							{
								new RowDefinition{ Height = GridLength.Auto },
								new RowDefinition{ Height = GridLength.Auto }
							},
							ColumnSpacing = 1,
							RowSpacing = 1
						};
						glBeteiligung.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

						// Count grid with fixed column slots: 0 Berechtigt, 1 Abgegeben, 2 Gültig,
						// 3 Ungültig, 4 Fremd Wahlkarten (optional) and 5 Wahlkarten. Column 4 is
						// always defined, so when it is hidden it stays empty instead of shifting
						// column 5 left.
						Grid glWahlNr = new Grid()
						{
							ColumnDefinitions = new ColumnDefinitionCollection()
							{
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Auto },
								new ColumnDefinition{ Width = GridLength.Auto }
							},
							Padding = new Thickness(1, 1, 1, 1),
							RowDefinitions = new RowDefinitionCollection()
							{
								new RowDefinition{ Height = GridLength.Auto },
								new RowDefinition{ Height = GridLength.Auto }
							},
							ColumnSpacing = 1,
							RowSpacing = 1
						};
						glWahlNr.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

						// A third row is added to both grids only when a reference election
						// exists. This keeps the row counts equal so the two halves of the table
						// line up.
						if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
						{
							glWahlNr.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
							glBeteiligung.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
						}

						TextLabel lblWahlTableHeadDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
						lblWahlTableHeadDatum.Text = " Datum ";
						glBeteiligung.Children.Add(lblWahlTableHeadDatum, 0, 0);

						TextLabel lblWahlTableHeadBerechtigt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
						lblWahlTableHeadBerechtigt.Text = " Berechtigt ";
						glWahlNr.Children.Add(lblWahlTableHeadBerechtigt, 0, 0);

						TextLabel lblWahlTableHeadAbgeben = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold,null);
						lblWahlTableHeadAbgeben.Text = " Abgegeben ";
						glWahlNr.Children.Add(lblWahlTableHeadAbgeben, 1, 0);

						TextLabel lblWahlTableHeadGueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
						lblWahlTableHeadGueltig.Text = " Gültig ";
						glWahlNr.Children.Add(lblWahlTableHeadGueltig, 2, 0);

						TextLabel lblWahlTableHeadUngueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
						lblWahlTableHeadUngueltig.Text = " Ungültig ";
						glWahlNr.Children.Add(lblWahlTableHeadUngueltig, 3, 0);

						// The foreign ballot card header and its values in column 4 are filled
						// only when the record asks for them.
						if (itemData.ShowFremdWahlkarten)
						{
							TextLabel lblWahlTableHeadWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
							lblWahlTableHeadWahlkarten.Text = " Fremd Wahlkarten ";
							glWahlNr.Children.Add(lblWahlTableHeadWahlkarten, 4, 0);
						}

						TextLabel lblWahlTableHeadWahlkarten2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
						lblWahlTableHeadWahlkarten2.Text = " Wahlkarten ";
						glWahlNr.Children.Add(lblWahlTableHeadWahlkarten2, 5, 0);

						TextLabel lblWahlTableDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
						// `DateTime.MinValue` and `MaxValue` are treated as "no date" and give an
						// empty cell. Any other date is converted to local time and shown as
						// dd.MM.yyyy.
						if (itemData.Datum != DateTime.MinValue && itemData.Datum != DateTime.MaxValue)
						{
							lblWahlTableDatum.Text = " " + itemData.Datum.ToLocalTime().ToString("dd.MM.yyyy") + " ";
						}
						else
						{
							lblWahlTableDatum.Text = "";
						}
						glBeteiligung.Children.Add(lblWahlTableDatum, 0, 1);

						TextLabel lblWahlTableBerechtigt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
						// `int.MinValue` is the marker for a missing number throughout this
						// method, and it is shown as "-".
						lblWahlTableBerechtigt.Text = itemData.Berechtigt != int.MinValue ? itemData.Berechtigt.ToString() : "-";
						glWahlNr.Children.Add(lblWahlTableBerechtigt, 0, 1);

						TextLabel lblWahlTableAbgeben = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);

						string percent = "-";

						if (itemData.Abgegeben != int.MinValue)
						{
							try
							{
								// Turnout percentage is cast votes divided by eligible voters,
								// times 100, formatted with two decimals in the current culture.
								// For example, 450 of 600 gives 75 and is shown as "75.00%" or
								// "75,00%", depending on the culture.
								percent = string.Format("{0:f}", (((Convert.ToDouble(itemData.Abgegeben) / Convert.ToDouble(itemData.Berechtigt)) * 100))) + "%";
							}
							catch
							{
								percent = "-";
							}
						}

						// The cell reads "count (percent)", for example " 450 (75.00%) ", or " -
						// (-) " when the cast count is missing.
						lblWahlTableAbgeben.Text = itemData.Abgegeben != int.MinValue ? " " + itemData.Abgegeben.ToString() + " (" + percent + ") " : " - (-) ";
						glWahlNr.Children.Add(lblWahlTableAbgeben, 1, 1);

						TextLabel lblWahlTableGueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
						lblWahlTableGueltig.Text = itemData.Gueltig != int.MinValue ? " " + itemData.Gueltig.ToString() + " " : " - ";
						glWahlNr.Children.Add(lblWahlTableGueltig, 2, 1);

						TextLabel lblWahlTableUngueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
						lblWahlTableUngueltig.Text = itemData.Ungueltig != int.MinValue ? " " + itemData.Ungueltig.ToString() + " " : " - ";
						glWahlNr.Children.Add(lblWahlTableUngueltig, 3, 1);

						if (itemData.ShowFremdWahlkarten)
						{
							TextLabel lblWahlTableWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
							lblWahlTableWahlkarten.Text = itemData.FremdWahlkarten != int.MinValue ? " " + itemData.FremdWahlkarten.ToString() + " " : " - ";
							glWahlNr.Children.Add(lblWahlTableWahlkarten, 4, 1);
						}

						TextLabel lblWahlTableWahlkarten2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
						lblWahlTableWahlkarten2.Text = itemData.Wahlkarten != int.MinValue ? " " + itemData.Wahlkarten.ToString() + " " : " - ";
						glWahlNr.Children.Add(lblWahlTableWahlkarten2, 5, 1);

						TextLabel tbDetailRefBeteiligingDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);

						// Reference row (row 2 of both grids), filled from the first reference
						// election only. It uses the same missing-value and percentage rules as
						// the current election row.
						if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
						{
							// Any further entries in `Refwahl` are not shown.
							wahlItem tDItem = itemData.Refwahl[0];

							if (tDItem.Datum != DateTime.MinValue && tDItem.Datum != DateTime.MaxValue)
							{
								tbDetailRefBeteiligingDatum.Text = " " + tDItem.Datum.ToLocalTime().ToString("dd.MM.yyyy") + " ";
							}
							else
							{
								tbDetailRefBeteiligingDatum.Text = "";
							}
							// This label is created even without a reference election. Its text is
							// reused later as the date header of the reference columns in the
							// results table.
							glBeteiligung.Children.Add(tbDetailRefBeteiligingDatum, 0, 2);

							TextLabel tbDetailRefBeteiligungBerecht = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
							tbDetailRefBeteiligungBerecht.Text = tDItem.Berechtigt != int.MinValue ? " " + tDItem.Berechtigt.ToString() + " " : " - ";
							glWahlNr.Children.Add(tbDetailRefBeteiligungBerecht, 0, 2);

							TextLabel tbDetailRefBeteiligingAbgegen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);

							string tsProzent = "-";

							if (tDItem.Abgegeben != int.MinValue)
							{
								try
								{
									tsProzent = string.Format("{0:f}", (((Convert.ToDouble(tDItem.Abgegeben) / Convert.ToDouble(tDItem.Berechtigt)) * 100))) + "%";
								}
								catch
								{
									tsProzent = "-";
								}
							}

							tbDetailRefBeteiligingAbgegen.Text = tDItem.Abgegeben != int.MinValue ? " " + tDItem.Abgegeben.ToString() + " (" + tsProzent + ") " : " - (-) ";
							glWahlNr.Children.Add(tbDetailRefBeteiligingAbgegen, 1, 2);

							TextLabel tbDetailRefBeteiligingGueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
							tbDetailRefBeteiligingGueltig.Text = tDItem.Gueltig != int.MinValue ? " " + tDItem.Gueltig.ToString() + " " : " - ";
							glWahlNr.Children.Add(tbDetailRefBeteiligingGueltig, 2, 2);

							TextLabel tbDetailRefBeteiligingUngueltig = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
							tbDetailRefBeteiligingUngueltig.Text = tDItem.Ungueltig != int.MinValue ? " " + tDItem.Ungueltig.ToString() + " " : " - ";
							glWahlNr.Children.Add(tbDetailRefBeteiligingUngueltig, 3, 2);

							if (itemData.ShowFremdWahlkarten)
							{
								TextLabel tbDetailRefBeteiligingWahlkarten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
								tbDetailRefBeteiligingWahlkarten.Text = tDItem.FremdWahlkarten != int.MinValue ? " " + tDItem.FremdWahlkarten.ToString() + " " : " - ";
								glWahlNr.Children.Add(tbDetailRefBeteiligingWahlkarten, 4, 2);
							}

							TextLabel tbDetailRefBeteiligingWahlkarten2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
							tbDetailRefBeteiligingWahlkarten2.Text = tDItem.Wahlkarten != int.MinValue ? " " + tDItem.Wahlkarten.ToString() + " " : " - ";
							glWahlNr.Children.Add(tbDetailRefBeteiligingWahlkarten2, 5, 2);
						}

						//Zusammenstellung

						btnBeteiligung.Children.Add(glBeteiligung);

						// Assembles the turnout table: the wrapped date grid goes into the left
						// column of `gdResult`, and the count grid goes into a horizontal stack
						// that becomes the scroll view's content.
						slData.Children.Add(btnBeteiligung);

						slDataBeteiligung.Children.Add(glWahlNr);

						gdResult.Children.Add(slData, 0, 0);
						gdResult.Children.Add(sBeteiligungView, 1, 0);

						// The container is added while the scroll view is still empty. Its content
						// is set in the step that follows.
						addContainer(ContainerType.Content, gdResult, true, true, null, null, true);

						// Sets the scroll content in a separate main-thread callback queued from a
						// background task. The count grid is therefore attached only after this
						// callback, which has already added the container, has finished.
						Task.Run(() =>
						{
							Device.BeginInvokeOnMainThread(() =>
							{
								sBeteiligungView.Content = slDataBeteiligung;
							});
						});

						// Results section, shown only when the record has at least one party
						// result. Its layout mirrors the turnout table, with party names fixed on
						// the left and numbers in a scrolling grid on the right.
						if (itemData.Ergebniss != null && itemData.Ergebniss.Count > 0)
						{
							TextLabel lblResultLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock, null);

							lblResultLabel.Text = "Ergebnis";

							addContainer(ContainerType.Content, lblResultLabel, null, null, null);

							ScrollView sWahlResultView = new ScrollView();

							sWahlResultView.HorizontalOptions = LayoutOptions.FillAndExpand;
							sWahlResultView.Orientation = ScrollOrientation.Horizontal;

							Grid gdResult2 = new Grid()
							{
								ColumnDefinitions = new ColumnDefinitionCollection()
								{
									new ColumnDefinition{ Width = GridLength.Auto },
									new ColumnDefinition{ Width = GridLength.Star }
								},
								ColumnSpacing = 0
							};

							StackLayout slResult = new StackLayout()
							{
								Padding = new Thickness(0, 0, 0, 0),
								HorizontalOptions = LayoutOptions.EndAndExpand
							};

							StackLayout slDataWahlErg = new StackLayout()
							{
								Padding = new Thickness(0, 0, 0, 0),
								HorizontalOptions = LayoutOptions.StartAndExpand,
								Orientation = StackOrientation.Horizontal
							};

							// Party name grid: a blank row 0, "Partei" in row 1, then one row per
							// party starting at row 2. This matches the row layout of the numbers
							// grid.
							Grid glResult = new Grid()
							{
								Padding = new Thickness(1, 1, 1, 1),
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								RowDefinitions = new RowDefinitionCollection()
								{
									new RowDefinition{ Height = GridLength.Auto },
									new RowDefinition{ Height = GridLength.Auto }
								},
								ColumnDefinitions = new ColumnDefinitionCollection()
								{
									new ColumnDefinition{ Width = GridLength.Auto }
								},
								ColumnSpacing = 1,
								RowSpacing = 1,
							};
							glResult.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

							// Numbers grid. Its column set is chosen below from whether a
							// reference election exists and which mandate columns have data.
							Grid glResult2 = new Grid()
							{
								ColumnDefinitions = new ColumnDefinitionCollection(),
								Padding = new Thickness(1, 1, 1, 1),
								HorizontalOptions = LayoutOptions.CenterAndExpand,
								RowDefinitions = new RowDefinitionCollection()
								{
									new RowDefinition{ Height = GridLength.Auto },
									new RowDefinition{ Height = GridLength.Auto }
								},
								ColumnSpacing = 1,
								RowSpacing = 1
							};
							glResult2.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

							// `bHasDifferenz` turns on the reference election columns and the +/-
							// column. It becomes true only when `Refwahl` has entries.
							bool bHasDifferenz = false;
							// True when at least one party has 1 or more mandates. Despite its
							// name, it controls the current election's Mandate column, not
							// anything about the reference election.
							bool bHasRefWahl = !itemData.Ergebniss.All(a => a.Mandate < 1);
							// True when at least one party has 1 or more reference mandates. It
							// controls the reference Mandate column, which is shown only together
							// with the reference columns.
							bool bHasRefMandat = !itemData.Ergebniss.All(a => a.RefMandate < 1);

							// With a reference election there are three base columns (Stimmen,
							// reference Stimmen, +/-) plus up to two mandate columns. Without one
							// there is only Stimmen plus the optional Mandate column.
							if (itemData.Refwahl != null && itemData.Refwahl.Count > 0)
							{
								glResult2.ColumnDefinitions = new ColumnDefinitionCollection()
								{
									new ColumnDefinition{ Width = GridLength.Auto },
									new ColumnDefinition{ Width = GridLength.Auto },
									new ColumnDefinition{ Width = GridLength.Auto }
								};

								if (bHasRefWahl)
								{
									glResult2.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
								}
								if (bHasRefMandat)
								{
									glResult2.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
								}

								bHasDifferenz = true;
							}
							else
							{
								glResult2.ColumnDefinitions = new ColumnDefinitionCollection()
								{
									new ColumnDefinition{ Width = GridLength.Auto }
								};

								if (bHasRefWahl)
								{
									glResult2.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
								}
							}

							// Adds one row per party to both grids, on top of the two header rows.
							// With 4 parties each grid has 6 rows, and parties occupy rows 2 to 5.
							foreach (var tResItem in itemData.Ergebniss)
							{
								glResult.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
								glResult2.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
							}

							TextLabel lblWahlErgHeadNull = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
							lblWahlErgHeadNull.Text = " ";
							glResult.Children.Add(lblWahlErgHeadNull, 0, 0);

							TextLabel lblWahlErgHeadParteiPartei = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
							lblWahlErgHeadParteiPartei.Text = " Partei ";
							glResult.Children.Add(lblWahlErgHeadParteiPartei, 0, 1);

							TextLabel lblWahlErgHeadParteiWahl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
							// Row 0 of the first numbers column repeats the current election date
							// from the turnout table, so each column group is labelled with its
							// election.
							lblWahlErgHeadParteiWahl.Text = lblWahlTableDatum.Text;
							glResult2.Children.Add(lblWahlErgHeadParteiWahl, 0, 0);

							// `iColNumber` tracks the next free column. The header code and the
							// per-party loop must advance it in exactly the same way, or values
							// land under the wrong header.
							int iColNumber = 0;

							TextLabel lblWahlErgHeadParteiWahlStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
							lblWahlErgHeadParteiWahlStimmen.Text = " Stimmen ";
							glResult2.Children.Add(lblWahlErgHeadParteiWahlStimmen, iColNumber, 1);

							if (bHasRefWahl)
							{
								iColNumber++;
								TextLabel lblWahlErgHeadWahlNull = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								lblWahlErgHeadWahlNull.Text = " ";
								glResult2.Children.Add(lblWahlErgHeadWahlNull, iColNumber, 0);

								TextLabel lblWahlErgHeadWahlMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								lblWahlErgHeadWahlMandate.Text = " Mandate ";
								glResult2.Children.Add(lblWahlErgHeadWahlMandate, iColNumber, 1);
							}

							// This step always moves past the current election's columns, even
							// when there is no reference election. In that case nothing further is
							// placed.
							iColNumber++;
							if (bHasDifferenz)
							{
								TextLabel lblWahlErgHeadRefWahlDatum = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								// Worked column layout with a reference election and both mandate
								// flags true: 0 Stimmen, 1 Mandate, 2 reference Stimmen, 3
								// reference Mandate, 4 +/-. With neither flag: 0 Stimmen, 1
								// reference Stimmen, 2 +/-.
								lblWahlErgHeadRefWahlDatum.Text = tbDetailRefBeteiligingDatum.Text;
								glResult2.Children.Add(lblWahlErgHeadRefWahlDatum, iColNumber, 0);

								TextLabel lblWahlErgHeadRefWahlStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								lblWahlErgHeadRefWahlStimmen.Text = " Stimmen ";
								glResult2.Children.Add(lblWahlErgHeadRefWahlStimmen, iColNumber, 1);

								if (bHasRefMandat)
								{
									iColNumber++;

									TextLabel lblWahlErgHeadNullStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
									lblWahlErgHeadNullStimmen.Text = " ";
									glResult2.Children.Add(lblWahlErgHeadNullStimmen, iColNumber, 0);

									TextLabel lblWahlErgHeadRefWahlMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
									lblWahlErgHeadRefWahlMandate.Text = " Mandate ";
									glResult2.Children.Add(lblWahlErgHeadRefWahlMandate, iColNumber, 1);
								}

								iColNumber++;

								TextLabel lblWahlErgHeadRefWahlStimmenSpace = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								lblWahlErgHeadRefWahlStimmenSpace.Text = " ";
								glResult2.Children.Add(lblWahlErgHeadRefWahlStimmenSpace, iColNumber, 0);

								TextLabel lblWahlErgHeadRefWahlStimmenPlusMinus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTableBold, null);
								lblWahlErgHeadRefWahlStimmenPlusMinus.Text = " +/- ";
								glResult2.Children.Add(lblWahlErgHeadRefWahlStimmenPlusMinus, iColNumber, 1);
							}

							// Fills one row per party at row i + 2, below the two header rows. It
							// restarts at column 0 and follows the same column steps as the
							// headers above.
							for (int i = 0; i < itemData.Ergebniss.Count; i++)
							{
								iColNumber = 0;

								TextLabel tbDetailErgTableStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
								tbDetailErgTableStimmen.VerticalTextAlignment = TextAlignment.Center;
								// The percentage comes ready-formatted from the result item in
								// `sProzent` and is shown as is. A missing vote count gives " -
								// (-) ".
								tbDetailErgTableStimmen.Text = itemData.Ergebniss[i].Stimmen != int.MinValue ? " " + itemData.Ergebniss[i].Stimmen.ToString() + " (" + itemData.Ergebniss[i].sProzent + ") " : " - (-) ";
								glResult2.Children.Add(tbDetailErgTableStimmen, iColNumber, i + 2);

								TextLabel tbDetailErgTablePartei = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
								tbDetailErgTablePartei.Text = " " + itemData.Ergebniss[i].Bezeichnung + " ";
								tbDetailErgTablePartei.VerticalTextAlignment = TextAlignment.Center;

								// Party names measured wider than 40% of the container width are
								// limited to that width. For example, a container 400 wide caps
								// the label at 160, so the label grows taller instead of wider.
								if (App.CalculateTextWidth(tbDetailErgTablePartei.Text, tbDetailErgTablePartei.CustomFontSize, null) > (LayoutSettings.appContainerWidth / 2.5))
								{
									tbDetailErgTablePartei.WidthRequest = LayoutSettings.appContainerWidth / 2.5;
								}

								// The name and numbers sit in separate grids, so their rows do not
								// size together. Copying the name label's height to the votes cell
								// makes the Auto-height row in the numbers grid match. The other
								// cells in that row follow because a row takes the height of its
								// tallest cell.
								tbDetailErgTablePartei.PropertyChanged += (s, e) =>
								{
									if (e.PropertyName == HeightProperty.PropertyName)
									{
										tbDetailErgTableStimmen.HeightRequest = tbDetailErgTablePartei.Height;
									}
								};

								glResult.Children.Add(tbDetailErgTablePartei, 0, i + 2);

								if (bHasRefWahl)
								{
									iColNumber++;

									TextLabel tbDetailErgTableStimmenMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
									tbDetailErgTableStimmenMandate.VerticalTextAlignment = TextAlignment.Center;
									tbDetailErgTableStimmenMandate.Text = itemData.Ergebniss[i].Mandate != int.MinValue ? " " + itemData.Ergebniss[i].Mandate.ToString() + " " : " - ";
									glResult2.Children.Add(tbDetailErgTableStimmenMandate, iColNumber, i + 2);
								}

								// Moves past the current election's columns whether or not the
								// Mandate column was placed, matching the header step.
								iColNumber++;

								if (bHasDifferenz)
								{
									TextLabel tbDetailRefErgTableStimmen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
									tbDetailRefErgTableStimmen.VerticalTextAlignment = TextAlignment.Center;
									tbDetailRefErgTableStimmen.Text = itemData.Ergebniss[i].RefStimmen != int.MinValue ? " " + itemData.Ergebniss[i].RefStimmen.ToString() + " (" + itemData.Ergebniss[i].sRefProzent + ") " : " - (-) ";
									glResult2.Children.Add(tbDetailRefErgTableStimmen, iColNumber, i + 2);

									if (bHasRefMandat)
									{
										iColNumber++;

										TextLabel tbDetailRefErgTableStimmenMandate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable, null);
										tbDetailRefErgTableStimmenMandate.VerticalTextAlignment = TextAlignment.Center;
										tbDetailRefErgTableStimmenMandate.Text = itemData.Ergebniss[i].RefMandate != int.MinValue ? " " + itemData.Ergebniss[i].RefMandate.ToString() + " " : " - ";
										glResult2.Children.Add(tbDetailRefErgTableStimmenMandate, iColNumber, i + 2);
									}
									iColNumber++;

									TextLabel tbDetailRefErgTableDiff = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTable,null);
									tbDetailRefErgTableDiff.VerticalTextAlignment = TextAlignment.Center;
									// The +/- cell shows the item's preformatted `sDiffProzent`
									// text with no missing-value check.
									tbDetailRefErgTableDiff.Text = " " + itemData.Ergebniss[i].sDiffProzent + " ";
									glResult2.Children.Add(tbDetailRefErgTableDiff, iColNumber, i + 2);
								}
							}

							slResult.Children.Add(glResult);
							slDataWahlErg.Children.Add(glResult2);

							ScrollView sWahlErgView = new ScrollView();

							sWahlErgView.HorizontalOptions = LayoutOptions.FillAndExpand;
							sWahlErgView.Orientation = ScrollOrientation.Horizontal;

							// Assembles the results table like the turnout table, with names fixed
							// in column 0 and the numbers grid in a horizontal scroll view in
							// column 1.
							gdResult2.Children.Add(slResult, 0, 0);

							gdResult2.Children.Add(sWahlErgView, 1, 0);

							addContainer(ContainerType.Content, gdResult2, true, true, null, null, true);

							// As with the turnout table, the scroll content is attached in a later
							// main-thread callback, after the container has been added.
							Task.Run(() =>
							{
								Device.BeginInvokeOnMainThread(() =>
								{
									sWahlErgView.Content = slDataWahlErg;
								});
							});
						}
					});
				}
			}
		}

		/// <summary>
		/// Only `ItemTappedEventArgs` are handled, and any other event arguments are ignored. The
		/// tapped item is cast to `itemBase`, which throws `InvalidCastException` for items of
		/// another type. A tap opens the generic view for the given server function, with the
		/// tapped item as its source.
		/// </summary>
		protected virtual void DoSwitchContent(Object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
		{
			if (e is ItemTappedEventArgs t)
			{
				OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, SourceItemData = (itemBase)t.Item });
			}

			return;
		}

		/// <summary>
		/// The election record built from the first JSON entry of the last load. It is written and
		/// read only inside the main-thread callback in `loadDetailData`.
		/// </summary>
		private wahlItem itemData { get; set; }
	}
}
