/*
 * Provides a street search screen: typing two or more characters sends the text to the server, and
 * an answer with a single entry fills a list of streets whose rows open a follow-up view.
 * loadDetailData builds the page. It stores the connection first and calls getSearchBar, which
 * creates the entry and wires its text handler, before the header label and list exist. It then
 * adds the body to the inherited root layout on the main thread. Requests run on a background task
 * while the shared busy indicator is switched on the main thread, and tapping a row passes the
 * street name, its onr and the connection's Gnr to the next view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using RedCorners.Forms;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Keeps the search field, list and header label as fields so the text handler, wired in
    /// getSearchBar, can reach controls built in loadDetailData.
    /// </summary>
    internal class strassenSearchView : MasterDetailView
    {
        EntryRender entrySearch;
        TorreviaListView lvStrassen;
        TextLabel lblStrassenPushHeader;
        Gem2GoHttpConnection conn;
        /// <summary>
        /// Last accepted server answer; it is only assigned when an answer with exactly one element
        /// is shown.
        /// </summary>
        List<jsonPushStrassen> StrassenItem;
        /// <summary>
        /// Loading overlay passed in from outside; each request turns it on and then off again on
        /// the main thread.
        /// </summary>
        busyIndicatorView busyView;

        /// <summary>
        /// Only stores the busy indicator; the connection and all controls are created later in
        /// loadDetailData.
        /// </summary>
        public strassenSearchView(busyIndicatorView view)
        {
            busyView = view;
        }
        void EntryRender_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Texts shorter than two characters send nothing and leave list and header as they
            // are, so clearing the field with the cross keeps the last results visible.
            if (entrySearch.Text.Length >= 2)
            {
                string searchText = entrySearch.Text;
                // The request blocks on Result, so it runs on a pool task to keep the UI thread
                // free; every control change is sent back through BeginInvokeOnMainThread.
                Task.Factory.StartNew(() =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        busyView.setLoading(true);
                    });

                    // The search text is read when the key was pressed, and each keystroke of two
                    // or more characters starts its own request.
                    var result = conn.getDataList<jsonPushStrassen>(Gem2GoHttpConnection.Gem2GoFunktion.setPushStrassen.ToString(),
                                                                      new KeyValuePair<string, string>("search", searchText)).Result;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The hint text is hidden once any answer arrives, even an empty one or
                        // one for an older text.
                        lblStrassenPushHeader.IsVisible = false;

                        // Only an answer for the text still in the field with exactly one entry fills
                        // the list from that entry's streets; other answers leave the current list in place.
                        if (searchText == entrySearch.Text && result != null && result.Count == 1)
                        {
                            StrassenItem = result;
                            // A new ObservableCollection replaces the list source on each accepted
                            // answer, built from the streets of the single returned entry.
                            lvStrassen.ItemsSource = new ObservableCollection<jsonDataItem>(StrassenItem[0].strassen.ToList());
                        }

                        // Runs whether or not the answer was taken into the list.
                        busyView.setLoading(false);
                    });
                });
            }
        }
        
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // The connection is stored before getSearchBar wires the text handler, which uses conn
            // for its requests.
            conn = connection;
            lvStrassen = new TorreviaListView();

            var gBody = new Grid
            {
                RowSpacing = 0
            };

            // Row 0 sizes itself to the search bar; row 1 takes the remaining height for the hint
            // and the list.
            gBody.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition { Height = GridLength.Auto },
                new RowDefinition { Height = GridLength.Star }
            };

            // Bounds 0,0,1,1 with all proportional flags make the body fill the whole root
            // AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(gBody, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(gBody, AbsoluteLayoutFlags.All);

            StackLayout searchBar = getSearchBar();
            searchBar.Padding = new Thickness(0, 0, 0, 0);

            gBody.Children.Add(searchBar, 0, 0);

            lvStrassen.HorizontalOptions = LayoutOptions.Center;

            var stSearch = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0),
            };

            lblStrassenPushHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
            lblStrassenPushHeader.Text = AppResourceTexts.lblStrassenSucheHinweis;

            stSearch.Children.Add(lblStrassenPushHeader);
            stSearch.Children.Add(lvStrassen);

            gBody.Children.Add(stSearch, 0, 1);

            // Rows alternate between the two templates, which differ only in the bound background
            // color.
            AlternateColorDataTemplateSelector lvDataTemplate = new AlternateColorDataTemplateSelector();
            lvDataTemplate.EvenTemplate = getDataTemplate(true);
            lvDataTemplate.OddTemplate = getDataTemplate(false);

            lvStrassen.ItemTemplate = lvDataTemplate;
            lvStrassen.BackgroundColor = Color.Transparent;

            lvStrassen.ItemTapped += delegate (object s, ItemTappedEventArgs e)
            {
                // The casts expect each shown item to be a jsonMuellkalenderStrassen; its bez and
                // onr plus conn.Gnr form the saved street item, and an address search leads to the
                // object view while any other function leads to the push message layout.
                OnSwitchContent(this, new LoadContentEventArgs
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.getAdresssuche) ? Gem2GoHttpConnection.Gem2GoFunktion.getAdresssucheObjekteJA : Gem2GoHttpConnection.Gem2GoFunktion.getPushNachrichtenLayout,
                    SourceItemData = new pushStrassenSaveItem { Gnr = conn.Gnr, StrBezeichnung = ((jsonMuellkalenderStrassen)lvStrassen.SelectedItem).bez, onr = ((jsonDataItem)((jsonMuellkalenderStrassen)lvStrassen.SelectedItem)).onr, } 
                });
                // The selection has to be read above before this reset; clearing it removes the
                // highlight so the list shows no selected row after the switch.
                lvStrassen.SelectedItem = null;
            };
            
            // Both calls change the inherited layout and are queued on the main thread, the header
            // title first and then the body.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStartElements(null, headerTitle: AppResourceTexts.lblStrasseWaehlen);
                alRootLayout.Children.Add(gBody);
            });
        }
        /// <summary>
        /// Returns a row factory; even picks the ColorBackgroundEven or ColorBackgroundOdd theme
        /// binding for the row background.
        /// </summary>
        protected DataTemplate getDataTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                var gItem = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0
                };

                // Listview Hintergrund
                gItem.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                gItem.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                // Column 0 stretches for the street text; column 1 has the fixed icon width used
                // for the plus sign.
                gItem.ColumnDefinitions = new ColumnDefinitionCollection {
                                                                new ColumnDefinition { Width = GridLength.Star },
                                                                new ColumnDefinition { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons) }
                                                            };
                gItem.RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } };

                //Text
                var stSucheInfos = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, null);
                // Shows bezWithFraktion of the row's item, while the tap handler passes bez on.
                lblTitle.SetBinding(Label.TextProperty, "bezWithFraktion");

                stSucheInfos.Children.Add(lblTitle);
                gItem.Children.Add(stSucheInfos, 0, 0);
                
                //add (plus) icon
                var fabPlus = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon, null);
                fabPlus.Text = FontAwesome.FAPlusCircle;

                // The text arrives through the binding after the template is built, so the
                // accessibility texts are rebuilt on each text change: for a title T the label
                // reads T, a space and spradd, and the icon reads spriconfor, a space and that
                // label text.
                lblTitle.PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs ev)
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        lblTitle.AltText = lblTitle.Text + " " + AppResourceTexts.spradd;
                        fabPlus.AltText = AppResourceTexts.spriconfor + " " + lblTitle.AltText;
                    }
                };
                var stNotSelected = new StackLayout { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Padding = new Thickness(0, 0, 0, 0) };
                AbsoluteLayout.SetLayoutBounds(stNotSelected, new Rectangle(0, 0, 1, 1));
                // SizeProportional makes width and height 1 mean the full parent size while the
                // position 0,0 stays absolute.
                AbsoluteLayout.SetLayoutFlags(stNotSelected, AbsoluteLayoutFlags.SizeProportional);

                AbsoluteLayout.SetLayoutBounds(fabPlus, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(fabPlus, AbsoluteLayoutFlags.SizeProportional);

                stNotSelected.Children.Add(fabPlus);
                gItem.Children.Add(stNotSelected, 1, 0);

                return new ViewCell { View = gItem };
            });
        }
        /// <summary>
        /// Builds the framed entry with a clear icon; it also assigns entrySearch and hooks
        /// EntryRender_TextChanged, so the field reacts to typing only after this has run.
        /// </summary>
        protected StackLayout getSearchBar()
        {
            var gSearchBar = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            gSearchBar.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            gSearchBar.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5);

            var frameSearch = new Frame2() { };

            frameSearch.SetBinding(Frame2.ShadowColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            if (Device.RuntimePlatform == Device.iOS)
                frameSearch.ShadowRadius = 1;
            else
                frameSearch.ShadowRadius = 10;
            frameSearch.HasShadow = true;
            frameSearch.Padding = new Thickness(5, 5, 5, 5);
            frameSearch.CornerRadius = 0;
            frameSearch.SetBinding(Frame.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            frameSearch.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            var stSuche = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // The border is hidden on the entry itself because the surrounding frame draws the
            // border and shadow.
            entrySearch = new EntryRender { ShowBorder = false };
            entrySearch.SetBinding(Entry.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            entrySearch.TextChanged += EntryRender_TextChanged;
            entrySearch.Placeholder = AppResourceTexts.searchInList;
            entrySearch.VerticalOptions = LayoutOptions.CenterAndExpand;
            entrySearch.HorizontalOptions = LayoutOptions.FillAndExpand;

            stSuche.Children.Add(entrySearch);

            var fabSearch = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge, null);
            fabSearch.Text = FontAwesome.FATimes;
            fabSearch.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            fabSearch.WidthRequest = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons);
            fabSearch.VerticalTextAlignment = TextAlignment.Center;
            fabSearch.HorizontalTextAlignment = TextAlignment.Center;
            fabSearch.AltText = AppResourceTexts.sprcleartextfield;

            stSuche.Children.Add(fabSearch);
            frameSearch.Content = stSuche;

            gSearchBar.Children.Add(frameSearch, 0, 0);

            var tapEmptyEntries = new TapGestureRecognizer();
            tapEmptyEntries.Tapped += delegate
            {
                // An empty text raises TextChanged with length 0, which sends no request and
                // leaves the list unchanged.
                entrySearch.Text = "";

                // Focus is queued on the main thread so it follows the text change.
                Device.BeginInvokeOnMainThread(() =>
                {
                    entrySearch.Focus();
                });
            };

            fabSearch.GestureRecognizers.Add(tapEmptyEntries);

            var stCenter = new StackLayout { Spacing = 0 };

            // The outer stack supplies the ColorBackgroundEven backdrop around the padded grid,
            // and the minimum height is set on the inner grid.
            stCenter.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            stCenter.Children.Add(gSearchBar);
            gSearchBar.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);

            return stCenter;
        }
    }
}
