/*
 * Drives a list screen that can switch between a list pane and a map pane. It keeps the list
 * controls in step with their item collections and filters the items through a search box. Typing
 * in the search entry rebuilds ItemsSource from Items or GroupItems. It then calls
 * toggleListAndMap with forceReload, so the visible pane is redrawn. Switching to the map trims
 * the map data to the titles currently in ItemsSource and raises OnSwitchContent. The two
 * CollectionChanged handlers fill in missing images from currentMenuItem and show either the list
 * control or slNoEntries, using collectionvItems when it exists and lvItems otherwise.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;
using gem2go.data.sql;

namespace Gem2Go.views {
    public abstract partial class MasterListView : ViewContainer {

        #region MultiSelect Filter Refresh for iOS only
        /// <summary>
        /// Runs only on iOS and walks slFilterContent exactly three levels deep: Grid, then a
        /// nested Grid, then FilterCombo children with IsMultiselect set, which get ReloadValues.
        /// The checks compare exact types with GetType(), so subclasses of Grid or FilterCombo, and
        /// combos nested at any other depth, are skipped.
        /// </summary>
        private void ReloadMultiselectDD() {
            if (Device.RuntimePlatform == Device.iOS && slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any()) {
                foreach (var filtercontent in slFilterContent.Children) {
                    if (filtercontent.GetType() == typeof(Grid) && ((Grid)filtercontent).Children != null) {
                        foreach (var filtergrid in ((Grid)filtercontent).Children) {
                            if (filtergrid.GetType() == typeof(Grid) && ((Grid)filtergrid).Children != null) {
                                foreach (var filtergridchild in ((Grid)filtergrid).Children) {
                                    if (filtergridchild.GetType() == typeof(FilterCombo) && ((FilterCombo)filtergridchild).IsMultiselect) {
                                        ((FilterCombo)filtergridchild).ReloadValues();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region CollectionChanged

        /// <summary>
        /// Handler for the grouped collection, so sender must be an
        /// ObservableCollection&lt;groupItem&gt; or the casts below throw. Default images are
        /// filled in only for Add actions, only when OnRequestCurrentMenuItem has a subscriber and
        /// only when the list image type is Foto. The visibility update runs for every action.
        /// </summary>
        private void GroupItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add && this.OnRequestCurrentMenuItem!=null) {
                if (this.ListPicturesTyp() == eListImageTyp.Foto) {
                    for (int i = 0; i < e.NewItems.Count; i++) {
                        // Each new element is a groupItem that is itself enumerated. An item with
                        // a null or empty Image gets the menu icon: the font-awesome character
                        // when HasFontAwesomeIcon is set, the menu image otherwise.
                        foreach (var item in (groupItem)e.NewItems[i]) {
                            if (string.IsNullOrEmpty(item.Image)) {
                                if (currentMenuItem != null) {
                                    if (currentMenuItem.HasFontAwesomeIcon) {
                                        item.setDefaultFAImage(currentMenuItem.FontChar);
                                    }
                                    else {
                                        item.setDefaultImage(currentMenuItem.Image);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // After any change the list is shown if it has at least one element and slNoEntries is
            // shown if it has none; a Reset to an empty collection, for example, swaps the list
            // for the no-entries panel.
            if (collectionvItems != null) {
                collectionvItems.IsVisible = ((ObservableCollection<groupItem>)sender).Count > 0 ? true : false;
                slNoEntries.IsVisible = collectionvItems.IsVisible ? false : true;
            }
            else {
                lvItems.IsVisible = ((ObservableCollection<groupItem>)sender).Count > 0 ? true : false;
                slNoEntries.IsVisible = lvItems.IsVisible ? false : true;
            }
        }
        #endregion

        #region BarItemsMethods
        /// <summary>
        /// The active mode is read from the last child of each icon's parent AbsoluteLayout, where
        /// a visible child marks the current mode. If the requested mode is already active and
        /// forceReload is false, the method returns before anything, colours included, is updated.
        /// If either icon is null, nothing happens. An ActionType other than List or Map skips both
        /// branches but still recolours.
        /// </summary>
        public void toggleListAndMap(ActionType actionType,bool forceReload=false) {

            if (imgListIcon != null && imgMapIcon != null) {
                if (actionType == ActionType.List) {
                    if (((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().IsVisible && !forceReload)
                        return;

                    ((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().IsVisible = true;
                    ((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().IsVisible = false;
                    ShowList();
                }
                else if (actionType == ActionType.Map) {
                    if (((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().IsVisible && !forceReload)
                        return;

                    ((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().IsVisible = true;
                    ((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().IsVisible = false;
                    SwitchToMap();
                }

                // Runs after the branch, so the colours reflect the new state: the icon and its
                // indicator use ColorHighlightFilterAction when the indicator is visible and
                // ColorHighlightFilterInaktiv otherwise.
                if (Tools.IsBonusWorld) {
                    imgMapIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().IsVisible ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                    ((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((AbsoluteLayout)imgMapIcon.Parent).Children.LastOrDefault().IsVisible ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                    imgListIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().IsVisible ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                    ((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((AbsoluteLayout)imgListIcon.Parent).Children.LastOrDefault().IsVisible ? "ColorHighlightFilterAction" : "ColorHighlightFilterInaktiv"));
                }
            }
        }

        /// <summary>
        /// The hidden pane is both made invisible and shifted left by appContainerOutOfBounds, and
        /// the shown pane is moved back to a translation of 0.
        /// </summary>
        private void ShowList() {
            slList.TranslationX = 0;
            slList.IsVisible = true;
            slMap.IsVisible = false;
            slMap.TranslationX = -LayoutSettings.appContainerOutOfBounds;
        }

        /// <summary>
        /// Mirror of ShowList. The Map branch of toggleListAndMap calls SwitchToMap, not this
        /// method.
        /// </summary>
        public void ShowMap() {
            slList.IsVisible = false;
            slList.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            slMap.TranslationX = 0;
            slMap.IsVisible = true;
        }

        /// <summary>
        /// The filtered map data travels in LoadContentEventArgs with target ListMap. Afterwards
        /// the active-search bar button is added when slSearch is visible and removed otherwise, so
        /// the bar matches the search state.
        /// </summary>
        private void SwitchToMap() {

            var mapData = GetMapPins();

            this.OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.ListMap, MapData = mapData });

            if (slSearch.IsVisible)
                this.OnBarButtons(MainPage.BarButtons.ButtonSearchActive, true);
            else
                this.OnBarButtonsRemove(MainPage.BarButtons.ButtonSearchActive);
        }

        /// <summary>
        /// Takes the data from getOnMapClickData and keeps only the pins and route entries whose
        /// PinTitle, or non-null PinIconDesc, equals the Title of an item currently in ItemsSource.
        /// For example, after a search leaves only "Stadtpark", a pin titled "Rathaus" is dropped.
        /// A null result is returned unchanged.
        /// </summary>
        private mapViewData GetMapPins() {

            mapViewData mapData;
            mapData = this.getOnMapClickData();
            // The comparison uses exact, case-sensitive Equals, unlike the case-insensitive
            // search. The cast is chosen by GroupItems.Any(), so ItemsSource must hold groupItem
            // collections when GroupItems is non-empty and itemBase otherwise.
            if (mapData != null) {
                //checken ob itemSource grouping ist
                if (GroupItems.Any()) {
                    //do with grouping
                    if (mapData.Pins != null && mapData.Pins.Any())
                        mapData.Pins = mapData.Pins.Where(w => ((ObservableCollection<groupItem>)this.ItemsSource).Any(a => a.Any(b => b.Title.Equals(w.PinTitle) || (w.PinIconDesc != null && b.Title.Equals(w.PinIconDesc))))).ToList();
                    if (mapData.Route != null && mapData.Route.Any())
                        mapData.Route = mapData.Route.Where(w => ((ObservableCollection<groupItem>)this.ItemsSource).Any(a => a.Any(b => b.Title.Equals(w.PinTitle) || (w.PinIconDesc != null && b.Title.Equals(w.PinIconDesc))))).ToList();
                }
                else {
                    //do without grouping
                    if (mapData.Pins != null && mapData.Pins.Any())
                        mapData.Pins = mapData.Pins.Where(w => ((ObservableCollection<itemBase>)this.ItemsSource).Any(a => a.Title.Equals(w.PinTitle) || (w.PinIconDesc != null && a.Title.Equals(w.PinIconDesc)))).ToList();
                    if (mapData.Route != null && mapData.Route.Any())
                        mapData.Route = mapData.Route.Where(w => ((ObservableCollection<itemBase>)this.ItemsSource).Any(a => a.Title.Equals(w.PinTitle) || (w.PinIconDesc != null && a.Title.Equals(w.PinIconDesc)))).ToList();
                }
            }

            return mapData;
        }



        #endregion

        /// <summary>
        /// Keeps the map view in the map field and places its Content in slMap. Each call adds
        /// another content view to slMap.
        /// </summary>
        public void AddMap(mapView mv) {
            this.map = mv;
            this.slMap.Children.Add(this.map.Content);
            this.map.Content.VerticalOptions = LayoutOptions.FillAndExpand;
        }


        protected void addViewBeforeList(View view) {
            this.slBeforeList.Children.Add(view);
        }

        protected void RemoveViewBeforeList(View view) {
            this.slBeforeList.Children.Remove(view);
        }

        /// <summary>
        /// The view goes into slList itself, so it is hidden and shifted together with the list
        /// whenever the map is shown.
        /// </summary>
        protected void addViewAfterList(View view) {
            this.slList.Children.Add(view);
        }

        /// <summary>
        /// Ungrouped counterpart of GroupItems_CollectionChanged: sender must be an
        /// ObservableCollection&lt;itemBase&gt; and each new element is cast to itemBase directly,
        /// following the same Add, subscriber and Foto conditions.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.Action == NotifyCollectionChangedAction.Add && this.OnRequestCurrentMenuItem!=null) {

                //für alle neuen Items checken ob Image leer ist und dann ggf. einsetzen
                if (this.ListPicturesTyp() == eListImageTyp.Foto) {
                    for (int i = 0; i < e.NewItems.Count; i++) {
                        //nur für Items ohne Grouping
                        if (string.IsNullOrEmpty(((itemBase)e.NewItems[i]).Image)) {
                            if (currentMenuItem != null) {

                                if (currentMenuItem.HasFontAwesomeIcon)
                                    ((itemBase)e.NewItems[i]).setDefaultFAImage(currentMenuItem.FontChar);
                                else
                                    ((itemBase)e.NewItems[i]).setDefaultImage(currentMenuItem.Image);
                            }
                        }
                    }
                }
            }
            if (collectionvItems != null) {
                collectionvItems.IsVisible = ((ObservableCollection<itemBase>)sender).Count > 0 ? true : false;
                slNoEntries.IsVisible = collectionvItems.IsVisible ? false : true;
            }
            else {
                lvItems.IsVisible = ((ObservableCollection<itemBase>)sender).Count > 0 ? true : false;
                slNoEntries.IsVisible = lvItems.IsVisible ? false : true;
            }
        }

        /// <summary>
        /// Builds a shadowed frame holding the entry and a clear icon inside a padded grid, wrapped
        /// in a themed StackLayout. It also assigns the entrySearch field and attaches
        /// EntrySearch_TextChanged, which RebindListSource later relies on when reading
        /// entrySearch.Text.
        /// </summary>
        protected StackLayout getSearchBar() {
            var grid = new Grid {
                RowSpacing = 0,
                ColumnSpacing = 0,
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5d * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5d * LayoutSettings.reduzeFaktor);
            RedCorners.Forms.Frame2 sFrame1 = new RedCorners.Forms.Frame2();
            sFrame1.SetBinding(RedCorners.Forms.Frame2.ShadowColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            // The shadow radius is 1 on iOS and 10 on other platforms.
            if (Device.RuntimePlatform == Device.iOS) {
                sFrame1.ShadowRadius = 1;
            }
            else {
                sFrame1.ShadowRadius = 10;
            }
            sFrame1.HasShadow = true;
            sFrame1.Padding = new Thickness(5d * LayoutSettings.reduzeFaktor, 5d * LayoutSettings.reduzeFaktor, 5d * LayoutSettings.reduzeFaktor, 5d * LayoutSettings.reduzeFaktor);
            sFrame1.CornerRadius = 0;
            sFrame1.SetBinding(Frame.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            sFrame1.SetBinding(Frame.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            var slProcessSearch = new StackLayout();
            slProcessSearch.Spacing = 0;
            slProcessSearch.Orientation = StackOrientation.Horizontal;
            slProcessSearch.VerticalOptions = LayoutOptions.CenterAndExpand;
            slProcessSearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            entrySearch = new EntryRender() { ShowBorder = false };
            entrySearch.SetBinding(Entry.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            entrySearch.TextChanged += EntrySearch_TextChanged;
            entrySearch.Placeholder = AppResourceTexts.searchInList;
            entrySearch.VerticalOptions = LayoutOptions.CenterAndExpand;
            entrySearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            slProcessSearch.Children.Add(entrySearch);
            var clearSearch = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
            clearSearch.Text = FontAwesome.FATimes;
            clearSearch.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            clearSearch.WidthRequest = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons);
            clearSearch.VerticalTextAlignment = TextAlignment.Center;
            clearSearch.HorizontalTextAlignment = TextAlignment.Center;
            clearSearch.AltText = AppResourceTexts.sprcleartextfield;
            slProcessSearch.Children.Add(clearSearch);
            sFrame1.Content = slProcessSearch;
            grid.Children.Add(sFrame1, 0, 0);
            // On reduced layouts the entry width is the container width minus four 5*factor
            // paddings and two icon font sizes. For example, width 360, factor 0.8 and font size
            // 20 give 360 - 16 - 40 = 304.
            if (LayoutSettings.reduzeFaktor < 1) {
                entrySearch.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor - (4 * (5d * LayoutSettings.reduzeFaktor)) - (2 * clearSearch.CustomFontSize);
            }
            var tgrClearSearch = new TapGestureRecognizer();
            // Setting the text to empty raises TextChanged, which restores the unfiltered source.
            // Focus is posted to the main thread so the entry is focused again after the tap.
            tgrClearSearch.Tapped += (s, e) => {
                entrySearch.Text = "";
                Device.BeginInvokeOnMainThread(() => {
                    entrySearch.Focus();
                });
            };
            clearSearch.GestureRecognizers.Add(tgrClearSearch);

            var parent = new StackLayout() { Spacing = 0 };
            parent.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            parent.Children.Add(grid);
            grid.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);
            return parent;
        }

        /// <summary>
        /// Matching is a case-insensitive substring test on Title or, when present, Suchbegriffe.
        /// In grouped mode, each group with at least one match is copied under the same Name,
        /// holding only its matching items. The filter uses the untrimmed text, while the blank
        /// test trims it; so "  " restores everything, but " park" only matches text containing "
        /// park".
        /// </summary>
        private void EntrySearch_TextChanged(object sender, TextChangedEventArgs e) {

            ObservableCollection<groupItem> newgroupitemsource;
            if (this.GroupItems.Any()) {
                newgroupitemsource = new ObservableCollection<groupItem>();
                foreach (var g in this.GroupItems.Where(c => c.Any(a => a.Title.ToLower().Contains(e.NewTextValue.ToLower()) || (a.Suchbegriffe != null && a.Suchbegriffe.ToLower().Contains(e.NewTextValue.ToLower()))))) {
                    var groupItem = new groupItem(g.Name);
                    foreach (var item in g.Where(w => w.Title.ToLower().Contains(e.NewTextValue.ToLower()) || (w.Suchbegriffe != null && w.Suchbegriffe.ToLower().Contains(e.NewTextValue.ToLower())))) {
                        groupItem.Add(item);
                    }
                    newgroupitemsource.Add(groupItem);
                }

                // The filtered groups are built even when the text is blank, but are then
                // discarded in favour of GroupItems.
                this.ItemsSource = e.NewTextValue.Trim() == "" ? this.GroupItems : newgroupitemsource;
            }
            else {


                this.ItemsSource = e.NewTextValue.Trim() == "" ? this.Items : new ObservableCollection<itemBase>(this.Items.Where(x => x.Title.ToLower().Contains(e.NewTextValue.ToLower()) || (x.Suchbegriffe != null && x.Suchbegriffe.ToLower().Contains(e.NewTextValue.ToLower()))));
                // Only the ungrouped branch rebinds the slList background to ColorWhite.
                slList.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            }

            // Forcing the toggle redraws whichever pane is visible, so the map pins are filtered
            // again against the new ItemsSource.
            toggleListAndMap(slMap.IsVisible ? ActionType.Map : ActionType.List, true);
        }

        /// <summary>
        /// Configures grouping on whichever list control exists, then sets ItemsSource and
        /// reapplies an active search. Unlike EntrySearch_TextChanged, the grouped search here
        /// keeps whole groups with all their items whenever any item matches. Empty search text
        /// matches everything but still yields a new collection copy.
        /// </summary>
        protected void RebindListSource(bool isGrouped=false) {


            if (isGrouped) {
                if (this.collectionvItems != null) {
                    this.collectionvItems.IsGrouped = true;
                    this.collectionvItems.GroupHeaderTemplate = getHeaderTemplate();
                }
                else {
                    this.lvItems.IsGroupingEnabled = true;
                    // On the ListView, each group header text is bound to the group's Name.
                    this.lvItems.GroupDisplayBinding = new Binding("Name");
                    this.lvItems.GroupHeaderTemplate = getHeaderTemplate();
                }

                // entrySearch is only dereferenced when the search bar exists and is visible,
                // which assumes getSearchBar has created it.
                if (IsSearchActive && entrySearch.Text != null) {
                    this.ItemsSource = new ObservableCollection<groupItem>( this.GroupItems.Where(x => x.Any(a=>a.Title.ToLower().Contains(entrySearch.Text.ToLower()) || (a.Suchbegriffe != null && a.Suchbegriffe.ToLower().Contains(entrySearch.Text.ToLower())))));
                }
                else
                    this.ItemsSource = this.GroupItems;
            }
            else {


                if (IsSearchActive && entrySearch.Text != null)
                    this.ItemsSource = new ObservableCollection<itemBase>(Items.Where(x => x.Title.ToLower().Contains(entrySearch.Text.ToLower()) || (x.Suchbegriffe != null && x.Suchbegriffe.ToLower().Contains(entrySearch.Text.ToLower()))));
                else
                    this.ItemsSource = this.Items;
            }
        }
        #region public properties

        /// <summary>
        /// True only when slSearch exists and is visible, so text left in a hidden search bar does
        /// not filter the list.
        /// </summary>
        protected bool IsSearchActive {
            get { return this.slSearch != null && this.slSearch.IsVisible;  }
        }
        #endregion
    }
}
