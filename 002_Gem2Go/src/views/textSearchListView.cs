/*
 * Shows a full-text search screen: a search box, a bar that opens a panel of per-tile filter
 * switches, a loading strip and a result list. The constructor builds both panels and starts a 100
 * ms timer that acts as a debounce. Text edits of three or more trimmed characters and switch
 * changes set textChangedTimeout to 8, and the timer counts it down. When it reaches zero, the
 * timer runs the HTTP search on a worker task and marshals the results back to the main thread.
 * Picking a result either raises LoadContentByUrl or switches to the matching menu tile through
 * OnSwitchContent.
 */
using Gem2Go.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class textSearchListView : ViewContainer
    {
        /// <summary>
        /// Handlers receive only the link of the chosen result; the sender passed to
        /// OnLoadContentByUrl is dropped.
        /// </summary>
        public delegate void loadContentByUrlDelegate(string url);
        public event loadContentByUrlDelegate LoadContentByUrl;
        protected void OnLoadContentByUrl(object sender, string url)
        {
            LoadContentByUrl?.Invoke(url);
        }
        /// <summary>
        /// Root layout holding gSearchBoxAndResult and, once the filter bar is first tapped,
        /// gFilterView on top of it with the same full-size bounds.
        /// </summary>
        Xamarin.Forms.AbsoluteLayout alMainContainer;

        TorreviaListView lvSearchResult;
        
        /// <summary>
        /// Strip in grid row 2 holding the spinner; it is visible only while a search request is
        /// pending.
        /// </summary>
        Xamarin.Forms.AbsoluteLayout alLoading;
        Xamarin.Forms.ActivityIndicator loading;

        EntryRender entrySearch;
        /// <summary>
        /// Debounce counter in 100 ms timer ticks. A value of 0 means idle, 1 to 8 means a pause is
        /// counting down, and int.MaxValue is set when a search starts. That keeps it far above 8,
        /// so the countdown cannot reach zero again while the request runs.
        /// </summary>
        int textChangedTimeout = 0;

        /// <summary>
        /// Holds the most recently started search task; nothing waits on it, and a new search
        /// simply replaces the reference.
        /// </summary>
        System.Threading.Tasks.Task taskSearch;
        TorreviaGrid gFilterView;
        TorreviaGrid gSearchBoxAndResult;
        /// <summary>
        /// One entry per shown menu tile, keyed by KachelId; the active entries become the
        /// kachelids parameter of each search.
        /// </summary>
        List<SucheFilterSetting> lFilters;
        gem2go.data.Gem2GoHttpConnection connection;
        public textSearchListView(gem2go.data.Gem2GoHttpConnection connection, List<gem2go.data.sql.menuItem> menuItems)
        {
            // Tiles offered as filters and as navigation targets. In the bonus world, only tiles
            // with KachelId up to 2 or equal to 7 are kept. Otherwise every tile is kept except
            // the contact and settings functions.
            var menu = menuItems.Where(w => Tools.IsBonusWorld ? w.KachelId <= 2 || w.KachelId == 7 : w.KachelFunktion != gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.contact && w.KachelFunktion != gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.settings).ToList();

            this.connection = connection;

            // Rows top to bottom are the search bar, the filter bar, the loading strip and the
            // result list; only the last one takes the remaining height.
            gSearchBoxAndResult = new TorreviaGrid
            {
                RowSpacing = 0,
                RowDefinitions = {
                    new Xamarin.Forms.RowDefinition{Height = Xamarin.Forms.GridLength.Auto },
                    new Xamarin.Forms.RowDefinition{Height = Xamarin.Forms.GridLength.Auto },
                    new Xamarin.Forms.RowDefinition{Height = Xamarin.Forms.GridLength.Auto },
                    new Xamarin.Forms.RowDefinition()
                }
            };
            // Fills the whole main container; gFilterView uses the same bounds so it can cover
            // this grid completely.
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(gSearchBoxAndResult, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(gSearchBoxAndResult, Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);

            gSearchBoxAndResult.Children.Add(getSearchBar(), 0, 0);

#region Loading 
            // The spinner stays stopped until the timer starts a search; the strip around it is
            // hidden as well.
            loading = new Xamarin.Forms.ActivityIndicator { IsRunning = false };
            alLoading = new Xamarin.Forms.AbsoluteLayout
            {
                IsVisible = false,
                HeightRequest = DeviceExtensions.OnPlatform(30,30,4),
                HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
            };
            // The spinner is centred in its strip. Its size and flags come from
            // DeviceExtensions.OnPlatform, which picks per-platform values or actions.
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(loading, new Xamarin.Forms.Rectangle(0.5, 0.5, DeviceExtensions.OnPlatform(30, 30, 1), DeviceExtensions.OnPlatform(30, 30, 1)));
            DeviceExtensions.OnPlatform((Action)null, (Action)null, () => {
                Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(loading, Xamarin.Forms.AbsoluteLayoutFlags.All);
            }, () => {
                Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(loading, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
            });

            alLoading.Children.Add(loading);
            gSearchBoxAndResult.Children.Add(alLoading, 0, 2);
            #endregion

            lvSearchResult = new TorreviaListView();
            // The result list background follows the theme colour binding, so it changes along
            // with the theme.
            lvSearchResult.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            var tSearchResult = new AlternateColorDataTemplateSelector();

            // The selector alternates between the two templates so neighbouring rows get the even
            // and odd background colours.
            tSearchResult.EvenTemplate = GetTemplate(true);
            tSearchResult.OddTemplate = GetTemplate(false);
            lvSearchResult.ItemTemplate = tSearchResult;
            lvSearchResult.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
            // A result with a non-empty Link is opened by URL. Otherwise the view looks up the
            // menu tile with the same KachelId and switches to it as a generic view; a result
            // whose tile was filtered out of menu does nothing.
            lvSearchResult.ItemSelected += (s, e) =>
            {
                // Resetting SelectedItem at the end raises this handler again with null, which
                // this check ignores.
                if (e.SelectedItem != null)
                {
                    if (!String.IsNullOrEmpty(((gem2go.data.sql.sucheItem)e.SelectedItem).Link))
                    {
                        OnLoadContentByUrl(s, ((gem2go.data.sql.sucheItem)e.SelectedItem).Link);
                    }
                    else
                    {
                        var res = menu.Where(w => w.KachelId.Equals(((gem2go.data.sql.sucheItem)e.SelectedItem).KachelId)).FirstOrDefault();
                        if (res != null)
                        {
                            OnSwitchContent(s, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = res.KachelFunktion,
                                SourceItemData = res
                            });
                        }
                    }
                }
                ((TorreviaListView)s).SelectedItem = null;
            };
            Xamarin.Forms.StackLayout slList = new Xamarin.Forms.StackLayout { Padding = new Xamarin.Forms.Thickness(0, 0, 0, 0) };
            slList.Children.Add(lvSearchResult);
            gSearchBoxAndResult.Children.Add(slList, 0, 3);

            // Every filter starts active, so the first search covers all tiles in menu.
            lFilters = menu.Select(x => new SucheFilterSetting { FilterName = x.Text, FilterId = x.KachelId, FilterAktiv = true }).ToList();

            
            // Filter panel: a header row and a scrolling list of one switch row per filter. It
            // starts hidden and is added to alMainContainer only on the first tap of the filter
            // bar.
            gFilterView = new TorreviaGrid { Padding = 0, RowDefinitions = { new Xamarin.Forms.RowDefinition { Height = Xamarin.Forms.GridLength.Auto }, new Xamarin.Forms.RowDefinition() }, IsVisible = false };
            gFilterView.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(gFilterView, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(gFilterView, Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);

            Xamarin.Forms.AbsoluteLayout alHeader = new Xamarin.Forms.AbsoluteLayout
            {
                Padding = new Xamarin.Forms.Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
            };
            alHeader.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            TextLabel lblSheader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListHeader);
            lblSheader.Text = AppResourceTexts.lblSearchIn;
            alHeader.Children.Add(lblSheader);
            gFilterView.Children.Add(alHeader, 0, 0);

            Xamarin.Forms.ScrollView sFilterValues = new Xamarin.Forms.ScrollView
            {
                Orientation = Xamarin.Forms.ScrollOrientation.Vertical,
                IsClippedToBounds = false
            };
            gFilterView.Children.Add(sFilterValues,0,1);

            Xamarin.Forms.Grid gFilterValues = new Xamarin.Forms.Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Xamarin.Forms.Thickness(0, 0, 0, 0),
                ColumnDefinitions = {
                    new Xamarin.Forms.ColumnDefinition
                    {
                        Width = Xamarin.Forms.GridLength.Star,
                    }
                }
            };
            sFilterValues.Content = gFilterValues;

            // even alternates with the row index; row 0 gets the even colour and row 1 the odd
            // one, matching the result list.
            Boolean even = false;
            int i = 0;
            foreach (var f in lFilters)
            {
                even = i % 2 == 0;
                // Adds one fixed-height row per filter; the new row's index is
                // RowDefinitions.Count - 1, where this filter's row grid is placed below.
                gFilterValues.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) });

                Xamarin.Forms.Grid gFilterValue = new Xamarin.Forms.Grid
                {
                    ColumnDefinitions = {
                        new Xamarin.Forms.ColumnDefinition {  },
                        new Xamarin.Forms.ColumnDefinition { Width = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons) }
                    },
                    RowDefinitions = { new Xamarin.Forms.RowDefinition { Height = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) } }
                };
                gFilterValue.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                gFilterValue.Padding = new Xamarin.Forms.Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                Xamarin.Forms.StackLayout slValues = new Xamarin.Forms.StackLayout { Spacing = 0 };
                slValues.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;

                TextLabel lblvalue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblvalue.Text = f.FilterName;
                lblvalue.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
                slValues.Children.Add(lblvalue);

                gFilterValue.Children.Add(slValues, 0, 0);

                // The switch carries its filter's KachelId in Tag so the shared handler can find
                // the filter it belongs to.
                PushSwitch sw = new PushSwitch(f.FilterName + " Suchfilter");
                sw.Tag = f.FilterId;
                sw.IsSwitchOn = f.FilterAktiv ? gem2go.data.sql.itemBase.SwitchStatus.status1 : gem2go.data.sql.itemBase.SwitchStatus.status2;
                // Updates the filter with the matching id and restarts the 8-tick pause, so the
                // current text is searched again with the new kachelids. If two filters share an
                // id, only the first one is updated.
                sw.OnSwitchStatusChanged += (s, e) => {
                    lFilters.Where(x => x.FilterId == (int)((PushSwitch)s).Tag).FirstOrDefault().FilterAktiv = e.NewState;
                    textChangedTimeout = 8;
                };
                gFilterValue.Children.Add(sw, 1, 0);

                gFilterValues.Children.Add(gFilterValue, 0, gFilterValues.RowDefinitions.Count - 1);
                i++;
            }


            // Filter bar in grid row 1: a translucent black box with a label on top, both of which
            // open the filter panel.
            Xamarin.Forms.AbsoluteLayout alClose = new Xamarin.Forms.AbsoluteLayout();

            Xamarin.Forms.BoxView boxclose = new Xamarin.Forms.BoxView { Opacity = 0.15 };
            boxclose.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(boxclose, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(boxclose, Xamarin.Forms.AbsoluteLayoutFlags.SizeProportional);
            alClose.Children.Add(boxclose);

            TextLabel close = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            // The label's X is an absolute left margin while its Y is proportional, which centres
            // it vertically; -1 width and height let it size itself.
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(close, new Xamarin.Forms.Rectangle(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0.5, -1, -1));
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(close, Xamarin.Forms.AbsoluteLayoutFlags.YProportional);
            close.Text = AppResourceTexts.lblToSearchFilter;
            close.AltText = close.Text;

            Xamarin.Forms.TapGestureRecognizer tg = new Xamarin.Forms.TapGestureRecognizer();
            // The panel is added lazily and then shown. EnableDisableAccessibility(false) then
            // moves the search grid aside by the out-of-bounds offset, and ForceLayout makes the
            // newly shown panel lay out its children.
            tg.Tapped += (s, e) => {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    
                    if (!alMainContainer.Children.Contains(gFilterView))
                    {
                        alMainContainer.Children.Add(gFilterView);
                    }
                    gFilterView.IsVisible = true;
                    EnableDisableAccessibility(false);
                    gFilterView.ForceLayout();
                });
            };
            boxclose.GestureRecognizers.Add(tg);
            close.GestureRecognizers.Add(tg);

            alClose.Children.Add(close);

            gSearchBoxAndResult.Children.Add(alClose, 0, 1);

            // alMainContainer is created after the tap handler is attached; that handler reads the
            // field only when it runs, by which time the field is set.
            alMainContainer = new Xamarin.Forms.AbsoluteLayout { };
            alMainContainer.Children.Add(gSearchBoxAndResult);
            Content = alMainContainer;



            this.OnBarButtons(MainPage.BarButtons.ButtonSearchActive, false);

            // Focus is posted to the main thread so it runs after construction, once the entry has
            // been added to the page.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                entrySearch.Focus();
            });

            // Debounce loop run every 100 ms. Each tick while the counter is positive decrements
            // it. On the tick where it reaches 0 with at least three trimmed characters, the
            // search starts. For example, typing "abc" sets 8, so the search begins about 800 ms
            // after the last qualifying keystroke.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(100), () => {
                // Returning false ends the timer for good; it keeps running only while the view
                // sits at least two levels deep in a visual tree.
                if (Parent == null || Parent.Parent == null)
                {
                    return false;
                }

                // Logs only while a pause is counting down or idle, not while the counter holds
                // the in-flight value.
                if (textChangedTimeout < 10)
                {
                    gem2go.data.Logger.Log( String.Format("Timeout: {0}", textChangedTimeout));
                }

                if (textChangedTimeout > 0)
                {
                    textChangedTimeout--;

                    var search = entrySearch.Text != null ? entrySearch.Text.Trim() : "";
                    // If the text was trimmed below three characters, for example by the clear
                    // button, the countdown still runs to 0 but no request is made and the old
                    // results stay in the list.
                    if (textChangedTimeout == 0 && search.Length >= 3)
                    {
                        textChangedTimeout = int.MaxValue;
                        alLoading.IsVisible = true;
                        loading.IsRunning = true;
                        // Clearing the list before the request means no stale results stay visible
                        // while the new search runs.
                        lvSearchResult.ItemsSource = null;

                        taskSearch = new Task(new Action(() =>
                        {
                            try
                            {
                                List<gem2go.data.json.jsonSuche> searchResult = null;
                                // The search text is URL-escaped here. kachelids joins the ids of
                                // active filters with commas: with filters 1, 2 and 7 and switch 2
                                // off, it is "1,7". world is the numeric value of Tools.eWorlds.
                                var parameters = new[] {
                                        new KeyValuePair<string, string>("search", Uri.EscapeDataString(search)),
                                        new KeyValuePair<string, string>("kachelids", String.Join(",",lFilters.Where(x => x.FilterAktiv == true).Select(x => x.FilterId))),
                                        new KeyValuePair<string, string>("world", ((int)Tools.eWorlds).ToString())
                                    };
                                // Blocks this worker thread on the request. A failed request
                                // gives null and any other failure ends up in the catch below;
                                // both hide the loading indicator and set the counter back to
                                // idle unless an edit has restarted the pause.
                                searchResult = connection.getDataList<gem2go.data.json.jsonSuche>("suche", parameters).Result;

                                // If the text changed while the request ran, the result is
                                // discarded and the pause restarts at 8. The timer then searches
                                // again for the new text even if the edit did not fire a
                                // qualifying TextChanged.
                                if (search != entrySearch.Text.Trim())
                                {
                                    textChangedTimeout = 8;
                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                                        alLoading.IsVisible = false;
                                        loading.IsRunning = false;
                                    });
                                    return;
                                }

                                if (searchResult != null)
                                {
                                    // Building the items and assigning ItemsSource happens on the
                                    // main thread because they feed bound UI; the counter is left
                                    // at its high value until the next edit or switch change.
                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                                        List<gem2go.data.sql.sucheItem> lSucheItems = new List<gem2go.data.sql.sucheItem>();

                                        foreach (var s in searchResult)
                                        {
                                            var si = new gem2go.data.sql.sucheItem();
                                            // Each JSON hit becomes a sucheItem, loaded with the
                                            // connection's Gnr.
                                            si.loadFromJson(connection.Gnr, true, s);

                                            // The subtitle shows the title of the tile the hit
                                            // belongs to; hits whose tile is not in menu keep the
                                            // subtitle loadFromJson gave them.
                                            var mi = menu.Where(x => x.KachelId == si.KachelId).FirstOrDefault();
                                            if (mi != null)
                                            {
                                                si.SubTitle = mi.Title;
                                            }

                                            lSucheItems.Add(si);
                                        }
                                        lvSearchResult.ItemsSource = new ObservableCollection<gem2go.data.sql.itemBase>(lSucheItems);
                                        alLoading.IsVisible = false;
                                        loading.IsRunning = false;
                                    });
                                }
                                else
                                {
                                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                                        // Resets the counter only while it still holds the
                                        // in-flight value, so a pause restarted by an edit during
                                        // the request is not cut short.
                                        if (textChangedTimeout == int.MaxValue)
                                        {
                                            textChangedTimeout = 0;
                                        }
                                        alLoading.IsVisible = false;
                                        loading.IsRunning = false;
                                    });
                                }
                            }
                            catch (Exception e)
                            {
                                gem2go.data.Logger.Log(e.ToString());
                                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                                    if (textChangedTimeout == int.MaxValue)
                                    {
                                        textChangedTimeout = 0;
                                    }
                                    alLoading.IsVisible = false;
                                    loading.IsRunning = false;
                                });
                            }
                        }));
                        taskSearch.Start();
                    }
                }

                return true;
            });
        }

        /// <summary>
        /// Builds one result row: a title and subtitle stack in a star column and a chevron in an
        /// auto column. The even flag selects which theme background colour the row binds to.
        /// </summary>
        private Xamarin.Forms.DataTemplate GetTemplate(Boolean even)
        {
            var cellTemplate = new Xamarin.Forms.DataTemplate(() =>
            {
                Xamarin.Forms.Grid gListItem = new Xamarin.Forms.Grid
                {
                    ColumnDefinitions = {
                                new Xamarin.Forms.ColumnDefinition {  },
                            },
                    RowDefinitions = { new Xamarin.Forms.RowDefinition { } }
                };

                gListItem.Padding = new Xamarin.Forms.Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                gListItem.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                Xamarin.Forms.StackLayout slListItem = new Xamarin.Forms.StackLayout();
                slListItem.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;

                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                // Title and SubTitle bind by name to the properties of each sucheItem in
                // ItemsSource.
                lblTitle.SetBinding(Xamarin.Forms.Label.TextProperty, "Title");
                slListItem.Children.Add(lblTitle);

                TextLabel lblSTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblSTitle.SetBinding(Xamarin.Forms.Label.TextProperty, "SubTitle");
                slListItem.Children.Add(lblSTitle);

                gListItem.Children.Add(slListItem, 0, 0);

                // The chevron column is appended after the text column, so it is the last column;
                // the chevron is added to index ColumnDefinitions.Count - 1.
                gListItem.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = Xamarin.Forms.GridLength.Auto });
                FontAwesomeIconTextLabel lblChevron = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge);
                lblChevron.Text = FontAwesome.FAChevronRight;
                // The chevron is decorative and is kept out of the accessibility tree so screen
                // readers read only the title and subtitle.
                lblChevron.SetValue(Xamarin.Forms.AutomationProperties.IsInAccessibleTreeProperty, false);

                lblChevron.SetBinding(Xamarin.Forms.Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));

                lblChevron.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                lblChevron.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                lblChevron.Padding = new Xamarin.Forms.Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
                gListItem.Children.Add(lblChevron, gListItem.ColumnDefinitions.Count - 1, 0);

                return new Xamarin.Forms.ViewCell { View = gListItem };
            });

            return cellTemplate;
        }

        /// <summary>
        /// Builds the search box: a shadowed frame holding the entry and a clear icon. It also
        /// assigns the entrySearch field, which the constructor's focus call and the timer read, so
        /// it must run before them.
        /// </summary>
        protected Xamarin.Forms.StackLayout getSearchBar()
        {
            Xamarin.Forms.Grid gSearch = new Xamarin.Forms.Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions = {
                    new Xamarin.Forms.ColumnDefinition
                    {
                        Width = Xamarin.Forms.GridLength.Star
                    }
                },
                Padding = new Xamarin.Forms.Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
            };

            RedCorners.Forms.Frame2 frSearchbox = new RedCorners.Forms.Frame2();
            frSearchbox.SetBinding(RedCorners.Forms.Frame2.ShadowColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            // Uses a different shadow radius on iOS than on other platforms.
            if (Xamarin.Forms.Device.RuntimePlatform == "iOS")
            {
                frSearchbox.ShadowRadius = 1;
            }
            else
            {
                frSearchbox.ShadowRadius = 10;
            }
            frSearchbox.HasShadow = true;
            frSearchbox.Padding = new Xamarin.Forms.Thickness(5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
            frSearchbox.CornerRadius = 0;
            frSearchbox.SetBinding(Xamarin.Forms.Frame.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            frSearchbox.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            Xamarin.Forms.StackLayout slSearchbox = new Xamarin.Forms.StackLayout { Spacing = 0, Orientation = Xamarin.Forms.StackOrientation.Horizontal, VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand, HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand };

            entrySearch = new EntryRender();
            entrySearch.ShowBorder = false;
            entrySearch.SetBinding(Xamarin.Forms.Entry.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            entrySearch.TextChanged += EntrySearch_TextChanged;
            entrySearch.Placeholder = AppResourceTexts.searchInList;
            entrySearch.VerticalOptions = Xamarin.Forms.LayoutOptions.CenterAndExpand;
            entrySearch.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
            slSearchbox.Children.Add(entrySearch);

            FontAwesomeIconTextLabel lblcross = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
            lblcross.Text = FontAwesome.FATimes;
            lblcross.SetBinding(Xamarin.Forms.Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            lblcross.WidthRequest = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons);
            lblcross.VerticalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            lblcross.HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center;
            lblcross.AltText = AppResourceTexts.sprcleartextfield;
            slSearchbox.Children.Add(lblcross);

            // On reduced layouts the entry gets an explicit width: container width minus four
            // 5-unit paddings scaled by the factor, minus twice the icon font size. With factor
            // 0.8, width 300 and font size 20, that is 300 - 16 - 40 = 244.
            if (LayoutSettings.reduzeFaktor < 1)
            {
                entrySearch.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor - (4 * (5 * LayoutSettings.reduzeFaktor)) - (2 * lblcross.CustomFontSize);
            }

            frSearchbox.Content = slSearchbox;
            gSearch.Children.Add(frSearchbox, 0, 0);

            Xamarin.Forms.TapGestureRecognizer tgClear = new Xamarin.Forms.TapGestureRecognizer();
            // Clearing sets empty text, which fires TextChanged below the three-character limit.
            // The counter is left alone, so no new search is triggered and the current results
            // remain.
            tgClear.Tapped += (s, e) =>
            {
                entrySearch.Text = "";
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    entrySearch.Focus();
                });
            };
            lblcross.GestureRecognizers.Add(tgClear);

            Xamarin.Forms.StackLayout slSearch = new Xamarin.Forms.StackLayout { Spacing = 0 };
            slSearch.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            slSearch.Children.Add(gSearch);

            // Minimum height of the search area comes from the shared SearchStack layout height.
            gSearch.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);

            return slSearch;
        }

        /// <summary>
        /// Only text of three or more trimmed characters restarts the 8-tick pause. Shorter text,
        /// such as "ab", leaves the counter as it is, so a pause already counting down still ends
        /// and then skips the request because the text is too short.
        /// </summary>
        private void EntrySearch_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            if (e.NewTextValue.Trim().Length >= 3)
            {
                textChangedTimeout = 8;
            }
        }
        /// <summary>
        /// While the filter panel is shown, Back closes it and moves the search grid back into
        /// place, and the event is marked handled; otherwise the base class decides.
        /// </summary>
        public override Boolean OnBackButtonPressed()
        {
            if (alMainContainer.Children.Contains(gFilterView) && gFilterView.IsVisible)
            {
                gFilterView.IsVisible = false;
                EnableDisableAccessibility(false);
                return true;
            }
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Places the two panels horizontally so only the visible one sits on screen. The hidden
        /// one is shifted left by appContainerOutOfBounds and the other stays at 0. With reset,
        /// both are first set to -1, so the final assignments always change the value.
        /// </summary>
        public void EnableDisableAccessibility(Boolean reset = true)
        {
            if (reset)
            {
                gFilterView.TranslationX = -1;
                gSearchBoxAndResult.TranslationX = -1;
            }

            if (gFilterView.IsVisible)
            {
                gFilterView.TranslationX = 0;
                gSearchBoxAndResult.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            }
            else
            {
                gFilterView.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                gSearchBoxAndResult.TranslationX = 0;
            }
        }
    }
}
