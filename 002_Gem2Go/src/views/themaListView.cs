/*
 * Loads a list of theme entries from the server and shows them as rows, a map and optional
 * filters. loadListData fetches jsonThemaKatListItem data and takes one of two paths: list
 * functions add each entry as a themaKatListItem, while the four detail functions gather poiItem
 * and routesListListItem objects into one sorted list. On the main thread that second path builds
 * a FilterCombo for Gnr values and another for the object kind, and their SelectionChanged
 * handlers rebuild Items. The handlers write selFilterVal and selFilterValObj, and
 * getOnMapClickData reads the same two fields so that map pins match the filtered list.
 * DoSwitchContent and ItemTappedFunction decide where a tapped row leads, and GetTemplate builds
 * each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Transformations;
using FFImageLoading.Forms;
using Syncfusion.XForms.ComboBox;
using static Syncfusion.XForms.ComboBox.SfComboBox;
using Syncfusion.XForms.Shimmer;
using gem2go.data.json;
using gem2go.data.sql;
using gem2go.data;
using Console = System.Diagnostics.Debug;

namespace Gem2Go.views
{
	public class themaListView : MasterListView
	{
		/// <summary>
		/// Created in loadListData only when more than one onrGnrAsInt value matches a
		/// FavoritenView.gemeinden entry; its entries carry a Gnr as Value, and it stays null
		/// otherwise.
		/// </summary>
		FilterCombo comboRoutesFilter;
		/// <summary>
		/// Created only when the result holds both pois and routes; its entries carry Value 0, 1 or
		/// 2.
		/// </summary>
		FilterCombo comboObjFilter;
		/// <summary>
		/// Values selected in comboRoutesFilter; null means no restriction, and otherwise only
		/// items whose onrGnrAsInt is in the list are listed and pinned.
		/// </summary>
		List<int> selFilterVal;
		/// <summary>
		/// Object kind filter: 0 keeps both kinds, 1 keeps routes only, 2 keeps pois only. It
		/// starts at 0, so both kinds show until comboObjFilter changes it.
		/// </summary>
		int selFilterValObj;

		public themaListView () : base(true, false)
		{
		}

		protected override bool ListHasSubtitle ()
		{
			return false;
		}

		public override bool OnBackButtonPressed()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Maps each of the three list functions to its matching detail function; any other
		/// function, the detail functions included, falls back to locWegbeschreibung.
		/// </summary>
		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
			if (_loaderData.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.thmWerbeangebote_liste)
				return Gem2GoHttpConnection.Gem2GoFunktion.thmWerbeangebote_detail;
			else if (_loaderData.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.thmServiceeinrichtungen_liste)
				return Gem2GoHttpConnection.Gem2GoFunktion.thmServiceeinrichtungen_detail;
			else if (_loaderData.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.thmVeranstaltungen_liste)
				return Gem2GoHttpConnection.Gem2GoFunktion.thmVeranstaltungen_detail;

			return Gem2GoHttpConnection.Gem2GoFunktion.locWegbeschreibung;
        }

		/// <summary>
		/// Only ItemTappedEventArgs are handled; any other event is dropped without calling the
		/// base. Pois and routes open a GenericView here, and every other item type goes to the
		/// base.
		/// </summary>
		protected override void DoSwitchContent(object sender, EventArgs e)
		{
			if (e is ItemTappedEventArgs)
			{
				if(((ItemTappedEventArgs)e).Item is poiItem)
				{
					var poiItem = (poiItem)((ItemTappedEventArgs)e).Item;
					LoadContentEventArgs args = new LoadContentEventArgs();
					args.Target = LoadContentEventArgs.SwitchTarget.GenericView;
					args.TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.poiSpeisen_beschreibung;
					args.SourceItemData = poiItem;
					// The default target is replaced after it is set, so a "GELBESEITE" cross
					// reference opens link instead. getOnMapClickData uses the same rule, so a row
					// tap and a pin tap lead to the same place.
					if (poiItem.querverweisobjekttyp == "GELBESEITE")
						args.TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.link;
					OnSwitchContent(sender, args);

				}
				else if (((ItemTappedEventArgs)e).Item is routesListListItem)
				{
					var routesItem = (routesListListItem)((ItemTappedEventArgs)e).Item;
					LoadContentEventArgs args = new LoadContentEventArgs();
					args.Target = LoadContentEventArgs.SwitchTarget.GenericView;
					args.TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.locWegbeschreibung;
					args.SourceItemData = routesItem;
					OnSwitchContent(sender, args);
				}
				else
					base.DoSwitchContent(sender, e);
			}
		}
	    /// <summary>
	    /// Builds pins from the current Items, not from the full loaded lists, so a filtered list
	    /// gives filtered pins. Routes are kept when they have a polygon or both coordinates; pois
	    /// need both coordinates.
	    /// </summary>
	    public override mapViewData getOnMapClickData()
        {
            mapViewData mapData = new mapViewData();
            mapData.Pins = new List<mapViewDataPin>();

            // A null list, chosen by selFilterValObj, skips that kind entirely. For example, a
            // value of 2 leaves routeListItems null, so only poi pins are added.
            var routeListItems = selFilterValObj == 2 ? null : Items.Where(w => w is routesListListItem).Select(x => (routesListListItem)x).Where(w=> (w.polygon != null || (!Double.IsNaN(w.Latitude) && !Double.IsNaN(w.Longitude))) && (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt))).ToList();
            var poiItems = selFilterValObj == 1 ? null : Items.Where(w => w is poiItem).Select(x => (poiItem)x).Where(w => (!Double.IsNaN(w.Latitude) && !Double.IsNaN(w.Longitude)) && (selFilterVal == null || selFilterVal.Any(a => a == w.onrGnrAsInt))).ToList();
            if (routeListItems != null)
            {
                foreach (var item in routeListItems)
                {
                    // Each coordinate falls back on its own to the first polygon point when it is
                    // NaN. A route with Latitude NaN but a valid Longitude gets the polygon
                    // latitude and its own longitude.
                    mapData.Pins.Add(new mapViewDataPin()
                    {
                        Latitude = (!Double.IsNaN(item.Latitude)) ? item.Latitude : item.polygon.FirstOrDefault().Latitude,
                        Longitude = (!Double.IsNaN(item.Longitude)) ? item.Longitude : item.polygon.FirstOrDefault().Longitude,
                        PinTitle = item.Title,
                        PinFoto = item.foto,
                        PinIcon = item.MapIcon,
                        PinIconDesc = item.MapIconDesc,
                        ClickInfo = item.Title,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.locWegbeschreibung,
                            SourceItemData = item,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }
            if (poiItems != null)
            {
                foreach (poiItem item in poiItems)
                {
                    // A poi pin reads its title through the itemBase cast, and its click text
                    // comes from text rather than from the title.
                    mapData.Pins.Add(new mapViewDataPin()
                    {
                        Latitude = item.Latitude,
                        Longitude = item.Longitude,
                        PinTitle = ((itemBase)item).Title,
                        PinFoto = item.foto,
                        PinIconDesc = item.mapIconDesc,
                        PinIcon = item.mapIcon,
                        ClickInfo = item.text,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = (item.querverweisobjekttyp == "GELBESEITE") ? Gem2GoHttpConnection.Gem2GoFunktion.link : Gem2GoHttpConnection.Gem2GoFunktion.poiSpeisen_beschreibung,
                            SourceItemData = item,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
                }
            }
            return mapData;
        }

		/// <summary>
		/// even picks the background key for alternating rows. The first column holds the image
		/// slot when ListPicturesTyp is not None and only left spacing otherwise. The result is a
		/// bare Grid for collectionvItems and a ViewCell for the list view.
		/// </summary>
		protected override DataTemplate GetTemplate(bool even)
		{
			return new DataTemplate(() =>
			{
				Grid grid = new Grid
				{
					RowSpacing = 0,
					ColumnSpacing = 0
				};
				grid.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
				grid.Padding = new Xamarin.Forms.Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

				grid.ColumnDefinitions = new ColumnDefinitionCollection { 
				new ColumnDefinition{Width = ListPicturesTyp() != eListImageTyp.None ?  LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)},
				new ColumnDefinition { }};
				// With collectionvItems the row height is fixed at the ListItem height when
				// setRowHeight is set, and Auto otherwise; the list view uses a single star row.
				if (collectionvItems != null)
					grid.RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition
						{
							Height = collectionvItems.setRowHeight ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto
						}
					};
				else
					grid.RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition(){Height = new GridLength(1, GridUnitType.Star) }
					};

				TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

				if (ListPicturesTyp() != eListImageTyp.None)
				{
					CachedImageFF img = new CachedImageFF();
					LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);

					img.HeightRequest = img.HeightRequest - 1;

					// The shimmer sits in the same AbsoluteLayout as the image and at the image's
					// size. It acts as a placeholder and is switched off on the main thread once
					// AfterLoading fires.
					SfShimmer shimmer = new SfShimmer();
					Grid grdCustomView = new Grid();
					grdCustomView.ColumnDefinitions = new ColumnDefinitionCollection
					{
						new ColumnDefinition { Width = GridLength.Star }
					};
					grdCustomView.RowDefinitions = new RowDefinitionCollection
					{
						new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
					};
					var boxShimmer = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
					boxShimmer.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
					grdCustomView.Children.Add(boxShimmer, 0, 0);

					shimmer.CustomView = grdCustomView;

					shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
					shimmer.SetBinding (SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
					shimmer.WidthRequest = img.WidthRequest;
					shimmer.HeightRequest = img.HeightRequest;

					AbsoluteLayout imgLayout = new AbsoluteLayout() {
						Children =
						{
							shimmer,
							img
						}
					};
					img.AfterLoading += (object sender, EventArgs ev) => {
						Device.BeginInvokeOnMainThread(() =>
						{
							shimmer.IsActive = false;
							shimmer.IsVisible = false;
						});
					};
					// HasImage drives the image and the shimmer together, so rows without an image
					// show neither.
					shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
					img.SetBinding(Image.IsVisibleProperty, "HasImage");
					img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, imageSrcConverter);
					shimmer.SetBinding(Image.IsVisibleProperty, "HasImage");
					// A width and height of -1 let the layout size itself, and the YProportional
					// flag with Y 0.5 centres it vertically in the row.
					AbsoluteLayout.SetLayoutBounds(imgLayout, new Rectangle(0.0, 0.5, -1, -1));
					AbsoluteLayout.SetLayoutFlags(imgLayout, AbsoluteLayoutFlags.YProportional);

	                // The alt text follows the bound title. On non-iOS platforms it becomes
	                // sprbildfor plus two spaces plus the title, and on iOS it is one space plus
	                // the title.
	                lblTitle.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs ev) => {
						if (ev.PropertyName == Label.TextProperty.PropertyName)
							img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") +" " + lblTitle.Text;
	                };

					grid.Children.Add
					(
						new AbsoluteLayout
						{
							Children = {
							imgLayout
							}
						}, 0, 0);
				}

				StackLayout stackTitle = new StackLayout();
				stackTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
				lblTitle.SetBinding(Label.TextProperty, "Title");
				stackTitle.Children.Add(lblTitle);


				// The rating value and the star sit together in a horizontal stack, and the grid
				// and both labels are hidden unless HasRatings is true.
				Grid gdRanking = new Grid();
				gdRanking.ColumnDefinitions = new ColumnDefinitionCollection
				{
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Auto }
				};

				gdRanking.VerticalOptions = LayoutOptions.CenterAndExpand;

				StackLayout slRanking = new StackLayout();
				slRanking.Orientation = StackOrientation.Horizontal;

				var lblRatingValue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
				lblRatingValue.SetBinding(Label.TextProperty, "RatingValue");
				lblRatingValue.SetBinding(IsVisibleProperty, "HasRatings");



				var lblRatingStar = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFontAwesomeSolidSubList);
				lblRatingStar.TextColor = Color.FromRgb(255, 195, 0); ;
				lblRatingStar.Text = FontAwesome.FAStar;
				lblRatingStar.SetBinding(IsVisibleProperty, "HasRatings");


				slRanking.Children.Add(lblRatingValue);
				slRanking.Children.Add(lblRatingStar);
				gdRanking.Children.Add(slRanking, 0, 0);
				gdRanking.SetBinding(IsVisibleProperty, "HasRatings");
				stackTitle.Children.Add(gdRanking);

				grid.Children.Add(stackTitle, 1, 0);

				AddArrowToList(grid);

				if (collectionvItems != null)
            		return grid;
				else	
					return new ViewCell { View = grid };
			}
			);

		}



		/// <summary>
		/// getDataList is awaited with .Result, so this method waits for the response on the
		/// calling thread. Every change to Items or views is posted to the main thread.
		/// </summary>
		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{

			// List functions (everything except the four detail functions) only add one
			// themaKatListItem per entry, with no filters and no map.
			if (data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmWerbeangebote_detail && 
			    data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmKacheloffrierte_detail &&
			    data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmServiceeinrichtungen_detail &&
			    data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmVeranstaltungen_detail)
			{
				// typ sends TypoId when it is positive and TypId otherwise; for example, TypoId 0
				// and TypId 5 send "5".
				var themenKatList = connection.getDataList<jsonThemaKatListItem>(data.Funktion.ToString(),
				new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
				new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()),
				new KeyValuePair<string, string>("typ", data.TypoId > 0 ? data.TypoId.ToString() : data.TypId.ToString())).Result;
				if (themenKatList != null)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						foreach (var u in themenKatList)
						{
							var itemList = new themaKatListItem();
							itemList.loadFromJson(connection.Gnr, true, u);
							Items.Add(itemList);
						}
					});
				}
			}
			else
			{
				var themenKatList = connection.getDataList<jsonThemaKatListItem>(data.Funktion.ToString(),
				 new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
				 new KeyValuePair<string, string>("kachelid", data.KachelId.ToString()),
				 new KeyValuePair<string, string>("typ", data.TypoId > 0 ? data.TypoId.ToString() : data.TypId.ToString())).Result;

				List<ListBoxHelper.ListBoxEntry> gmdFilter = null;
				List<ListBoxHelper.ListBoxEntry> objFilter = null;
				// Stays 0 unless a Gnr filter is built; -1 later means neither stored setting
				// existed.
				var lastUsedGnr = 0;

				// A null or empty result adds nothing, so no list, map button or filter is shown.
				if (themenKatList != null && themenKatList.Count() > 0)
				{
					// A ListAndMap action is added as soon as there is any result, before the
					// filter actions that are added later on the main thread.
					addActionBarItem(ActionType.ListAndMap, null, null, null);
					List<poiItem> poiItemList = new List<poiItem>();
					List<routesListListItem> routesItemList = new List<routesListListItem>();
					foreach (var u in themenKatList)
					{
						var itemList = new themaKatListItem();
						itemList.loadFromJson(connection.Gnr, true, u);

						// Only items[0] of each entry is read. Pois are skipped for
						// thmVeranstaltungen_detail and routes for thmServiceeinrichtungen_detail.
						if (data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmVeranstaltungen_detail)
						{
							var poiListItem = itemList.items[0].Pois;
							if (poiListItem != null)
								poiItemList.AddRange(poiListItem);
						}
						if (data.Funktion != Gem2GoHttpConnection.Gem2GoFunktion.thmServiceeinrichtungen_detail)
						{
							var routesListItem = itemList.items[0].Routes;
							if (routesListItem != null)
								routesItemList.AddRange(routesListItem);
						}
					}
					// Tuple fields: Item1 onrAsInt, Item2 onrGnrAsInt, Item3 bez, Item4
					// themaReihung, Item5 true for a poi. Lists sort by Item4 then Item3, and
					// Distinct drops tuples that are equal in every field.
					var combinedList = new List<Tuple<int, int, string, int, bool>>();
					if (poiItemList != null)
					{
						combinedList.AddRange(poiItemList.Select(s => new Tuple<int, int, string, int, bool>(s.onrAsInt, s.onrGnrAsInt, s.bez, s.themaReihung, true)));
					}
					if (routesItemList != null)
					{
						combinedList.AddRange(routesItemList.Select(s => new Tuple<int, int, string, int, bool>(s.onrAsInt, s.onrGnrAsInt, s.bez, s.themaReihung, false)));
					}

					// Groups pois and routes by onrGnrAsInt. The Gnr filter is built only when
					// more than one group exists and the group key matches a
					// FavoritenView.gemeinden Gnr; entries are sorted by Name.
					var filterList = poiItemList.Select(x => new { x.onrGnrAsInt }).Union(routesItemList.Select(x => new { x.onrGnrAsInt })).GroupBy(x => new { x.onrGnrAsInt });
					if (FavoritenView.gemeinden != null && filterList != null && filterList.Count() > 1)
					{
						var predGemeinden = FavoritenView.gemeinden.Where(w => filterList != null && filterList.Any(a => a.Key.onrGnrAsInt.Equals(w.Gnr)));
						var gemeinden = predGemeinden != null ? predGemeinden.OrderBy(o => o.Name).ToList() : null;
						if (gemeinden != null && gemeinden.Any())
						{
							// The stored LetzteGemeindeFilter setting comes first, then
							// LocationNearestGemeinde, then -1 when neither is stored.
							lastUsedGnr = 	SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LetzteGemeindeFilter, 
										   		SqlDatabase.getSetting<int>(connection.Gnr, userSetting.SettingType.LocationNearestGemeinde, -1));
							gmdFilter = new List<ListBoxHelper.ListBoxEntry>();
							foreach (var gemeinde in gemeinden)
							{
								if (filterList.Any(a => a.Key.onrGnrAsInt.Equals(gemeinde.Gnr)))
								{
									gmdFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = gemeinde.Gnr, Text = gemeinde.Name });
								}
							}
						}
					}

					// The object kind filter is offered only when both pois and routes are
					// present, because with one kind its choices would not change the list.
					if (poiItemList != null && poiItemList.Any() && routesItemList != null && routesItemList.Any())
					{
						objFilter = new List<ListBoxHelper.ListBoxEntry>();
						objFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
						objFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 1, Text = AppResourceTexts.lblRoute });
						objFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 2, Text = AppResourceTexts.lblPoi });
					}

					Device.BeginInvokeOnMainThread(() =>
					{
						List<View> filterViews = new List<View>();

						if (gmdFilter != null)
						{
							comboRoutesFilter = new FilterCombo(AppResourceTexts.lblGemeinde, false, true, AppResourceTexts.lblKeineAuswahl, null, true);
							comboRoutesFilter.ComboBoxSource = gmdFilter;
							filterViews.Add(comboRoutesFilter);
						}
						if (objFilter != null)
						{
							comboObjFilter = new FilterCombo(AppResourceTexts.lblThema, false, false, null, null, true);
							comboObjFilter.ComboBoxSource = objFilter;
							filterViews.Add(comboObjFilter);
						}

						if (filterViews.Any())
						{
							addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, filterViews);
							addActionsGrid(false);
							// The handler is attached before any selection is set, so the
							// selection made below is what first fills Items.
							if (comboRoutesFilter != null)
							{
								comboRoutesFilter.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
									{
										// Only the first selected Gnr is stored, or 0 when there
										// is no selection, and it becomes lastUsedGnr on the next
										// load.
										selFilterVal = comboRoutesFilter.SelectedItems;
										SqlDatabase.setSetting<int>(connection.Gnr, userSetting.SettingType.LetzteGemeindeFilter, selFilterVal != null ? selFilterVal.FirstOrDefault() : 0);
										Items.Clear();
										if (combinedList != null && combinedList.Any())
										{
											// Rebuilds Items from combinedList, filtered by Gnr
											// and sorted. Each tuple is then kept by
											// selFilterValObj: with value 1 poi tuples are
											// skipped, and with value 2 route tuples are skipped.
											// Each kept tuple is resolved to the first object with
											// that onrAsInt.
											foreach (var combinedItem in combinedList.Where(w => selFilterVal == null || selFilterVal.Any(a => a == w.Item2)).OrderBy(o => o.Item4).ThenBy(t => t.Item3).Distinct())
											{
												if (combinedItem.Item5)
												{
													if (selFilterValObj == 0 || selFilterValObj == 2)
													{
														var resultForOnr = poiItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));
														if (resultForOnr != null)
														{
															this.SetGemeindename(gmdFilter, resultForOnr);
															Items.Add(resultForOnr);
														}
													}
												}
												else
												{
													if (selFilterValObj == 0 || selFilterValObj == 1)
													{
														var resultForOnr = routesItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));

														if (resultForOnr != null)
														{
															this.SetGemeindename(gmdFilter, resultForOnr);
															Items.Add(resultForOnr);
														}
													}
												}
											}
										}
									};

								// A stored Gnr is preselected only when it is among the offered
								// entries; otherwise OnSelectionChange is called directly so that
								// Items is still filled.
								ListBoxHelper.ListBoxEntry selGmd = null;
								if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
									selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);

								if (selGmd != null)
									comboRoutesFilter.SelectedIndices = new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) };
								else
									comboRoutesFilter.OnSelectionChange(this, null);

								// When neither setting exists, GetNearestGemeindeForFilter
								// searches the offered Gnr values. Its callback selects the found
								// Gnr if it is offered, and a result of -1 becomes 0, which leaves
								// the selection unchanged.
								if (lastUsedGnr == -1)
								{
									GetNearestGemeindeForFilter(gmdFilter.Select(g => (int)g.Value), (object sender, int foundGnr) =>
									{
										lastUsedGnr = foundGnr != -1 ? foundGnr : 0;
										if (lastUsedGnr > 0 && gmdFilter.Any(a => (int)a.Value == lastUsedGnr))
											selGmd = gmdFilter.FirstOrDefault(x => (int)x.Value == lastUsedGnr);

										if (selGmd != null)
											comboRoutesFilter.SelectedIndices = new List<int>() { comboRoutesFilter.ComboBoxSource.IndexOf(selGmd) };
									}, true);
								}
							}
							if (comboObjFilter != null)
							{
								// Stores the Value of the chosen entry (0, 1 or 2) and rebuilds
								// Items using the current selFilterVal, the same way the Gnr
								// handler does.
								comboObjFilter.SelectionChanged += (object s, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e) =>
									{
										int selIndex = (int)comboObjFilter.SelectedItem.Value;
										selFilterValObj = selIndex;
										Items.Clear();
										if (combinedList != null && combinedList.Any())
										{
											foreach (var combinedItem in combinedList.Where(w => selFilterVal == null || selFilterVal.Any(a => a == w.Item2)).OrderBy(o => o.Item4).ThenBy(t => t.Item3).Distinct())
											{
												if (combinedItem.Item5)
												{
													if (selFilterValObj == 0 || selFilterValObj == 2)
													{
														var resultForOnr = poiItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));
														if (resultForOnr != null)
														{
															this.SetGemeindename(gmdFilter, resultForOnr);
															Items.Add(resultForOnr);
														}
													}
												}
												else
												{
													if (selFilterValObj == 0 || selFilterValObj == 1)
													{
														var resultForOnr = routesItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));

														if (resultForOnr != null)
														{
															this.SetGemeindename(gmdFilter, resultForOnr);
															Items.Add(resultForOnr);
														}
													}
												}
											}
										}
							};
								// Starts on the Value 0 entry, which keeps both kinds.
								comboObjFilter.SelectedIndex = 0;
							}
						}
						else
						{
							// Without any filter, every combined item is listed in sorted order,
							// and selFilterValObj is not consulted.
							addActionsGrid(false);
							if (combinedList != null && combinedList.Any())
							{
								foreach (var combinedItem in combinedList.OrderBy(o => o.Item4).ThenBy(t => t.Item3).Distinct())
								{
									if (combinedItem.Item5)
									{
										var resultForOnr = poiItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));
										if (resultForOnr != null)
										{
											this.SetGemeindename(gmdFilter, resultForOnr);
											Items.Add(resultForOnr);
										}
									}
									else
									{
										var resultForOnr = routesItemList.FirstOrDefault(f => f.onrAsInt.Equals(combinedItem.Item1));
										if (resultForOnr != null)
										{
											this.SetGemeindename(gmdFilter, resultForOnr);
											Items.Add(resultForOnr);
										}
									}
								}
							}
						}
						// The map button and the map are switched on only on this detail path,
						// after Items has been filled.
						OnBarButtons(MainPage.BarButtons.ButtonMap, true);
						OnShowMap(true);
					});
				}
			}
		}
	}
}
