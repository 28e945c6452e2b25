/*
 * Loads municipal data over Gem2GoHttpConnection and turns it into two Xamarin.Forms views: a list
 * of official appointments and a notice-board view. The list view fetches its records for a tile,
 * wraps each one in an item and adds it to Items on the main thread. The notice-board view has two
 * modes. Opened from a menu tile, it keeps entries with a photo that have not expired, builds an
 * optional category filter and fills a wrapping photo grid. Otherwise it shows one entry's texts,
 * file and posting period. In tile mode, the search box and the category combo share itemData,
 * searchText and selTypoOnr, and both rebuild the grid through FillList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using static Gem2Go.ListBoxHelper;
using Newtonsoft.Json;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Shimmer;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace Gem2Go.views
{
    /// <summary>
    /// Lists official appointments. Only the tap function and the data loading are overridden;
    /// everything else comes from MasterListView.
    /// </summary>
    public class amtlicherTerminListView : MasterListView
    {
        public amtlicherTerminListView() : base()
        {
        }

        /// <summary>
        /// Tells the base class which server function belongs to a tapped entry. Here that is
        /// always amtlicherTermin.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.amtlicherTermin;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Requests the records for the tile's guid and blocks on .Result until the call
            // returns. A null result adds nothing and shows no message.
            List<jsonAmtlicherTermin> amtlTermine = connection.getDataList<jsonAmtlicherTermin>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            if (amtlTermine != null)
            {
                // The JSON records are converted on the main thread, and the items are added to
                // Items there in server order.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var amtlicherTermin in amtlTermine)
                    {
                        amtlicherTerminItem item = new amtlicherTerminItem();
                        item.loadFromJson(connection.Gnr, true, amtlicherTermin);
                        Items.Add(item);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Shows the notice board in one of two modes. From a menu tile it shows a photo grid with
    /// search and an optional category filter. For a single entry it shows that entry's details.
    /// </summary>
    public class amtstafelDetailView : MasterDetailView
    {
        /// <summary>
        /// Entries that passed the photo and expiry checks in tile mode. This is the unfiltered
        /// source for every FillList call.
        /// </summary>
        private List<amtstafelItem> itemData = new List<amtstafelItem>();
        /// <summary>
        /// Lower-cased, trimmed search text. An empty value means that no text filter applies.
        /// </summary>
        private string searchText = "";
        /// <summary>
        /// Created on the first tile-mode load only. Its null check stops the header, filter and
        /// action bar from being built a second time.
        /// </summary>
        private FlexLayout fotoContainer;

        /// <summary>
        /// Selected category number. The value 0 matches every entry and is also the value of the
        /// 'Alle' combo entry, so before any selection all categories pass.
        /// </summary>
        private int selTypoOnr;

        /// <summary>
        /// Tile width, recomputed for every item in FillList.
        /// </summary>
        private double dokumentWidth;
        /// <summary>
        /// Created only when the filter list holds more than two entries.
        /// </summary>
        private FilterCombo comboAmtstafelFilter;

        /// <summary>
        /// In preview mode the scroll view's Scrolled event is connected to ScrollView_Scrolled.
        /// </summary>
        public amtstafelDetailView(bool IsVorschau = false)
        {
            if (IsVorschau)
            {
                this.itemData = new List<amtstafelItem>();
                this.scrollView.Scrolled += this.ScrollView_Scrolled;
            } 
        }

        /// <summary>
        /// Sharing is always offered for this view.
        /// </summary>
        public override bool CanShare()
        {
            return true;
        }

        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// Reacts only to TappedEventArgs. Its Parameter is the amtstafelItem that FillList set as
        /// CommandParameter. The item's file data is passed on as a file action, and other event
        /// types are ignored.
        /// </summary>
        protected override void DoSwitchContent(Object sender, EventArgs e)
        {
            if (e is TappedEventArgs)
            {
                amtstafelItem amtstafel = (amtstafelItem)((TappedEventArgs)e).Parameter;
                OnSwitchContent(sender, new ActionLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.File, ActionValue = new MasterDetailView.FileData() { FileUrl = amtstafel.Datei, FileSize = amtstafel.DateiSize, FileBez = amtstafel.DateiBez, FileExtension = amtstafel.DateiExtension, Item = amtstafel } });
            }
        }

        /// <summary>
        /// A menuItem source means a tile click, which lists all entries. Any other source,
        /// including null, loads a single entry by DetailOnr and DetailOnrGnr.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            if (data.SourceItem != null && data.SourceItem is menuItem)
            {
                // Kachel im Menu geklickt
                List<jsonAmtstafelListItem> jsonAmtstafelListe = connection.getDataList<jsonAmtstafelListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelid", ((menuItem)data.SourceItem).KachelId.ToString()), new KeyValuePair<string, string>("isslideshow", "true")).Result;
                // A null or empty server answer skips the filter logic and shows only the title
                // and a "no entries" label.
                if (jsonAmtstafelListe != null && jsonAmtstafelListe.Count > 0)
                {
                    string amtstafelText = "";
                    List<ListBoxEntry> filterList = new List<ListBoxEntry>();
                    itemData.Clear();
                    foreach (jsonAmtstafelListItem amtstafel in jsonAmtstafelListe)
                    {
                        // Entries without a photo are dropped because the grid shows photos only.
                        if (!String.IsNullOrEmpty(amtstafel.foto))
                        {
                            // DateTime.MinValue counts as "no end date". Any other end date must
                            // not lie before the current UTC time, so an entry whose datumbis was
                            // yesterday is left out.
                            if (amtstafel.datumbis == DateTime.MinValue || amtstafel.datumbis >= DateTime.UtcNow)
                            {
                                amtstafelItem item = new amtstafelItem();
                                item.loadFromJson(connection.Gnr, false, amtstafel);

                                if (amtstafel.typolist != null)
                                {
                                    // lade die Typoliste für die Filter-Combobox
                                    foreach (jsonTypoListItem typo in amtstafel.typolist)
                                    {
                                        // Categories are de-duplicated by onrAsInt, and the first
                                        // name seen wins. Two entries both tagged with category 5
                                        // give a single combo entry.
                                        ListBoxEntry entry = new ListBoxEntry() { Text = typo.bez, Value = typo.onrAsInt };
                                        if (!filterList.Any(a => a.Value.Equals(typo.onrAsInt)))
                                        {
                                            filterList.Add(entry);
                                        }
                                    }
                                }

                                // übernehme den Amtsstafeltext
                                if (!String.IsNullOrEmpty(amtstafel.amtstafelText) && String.IsNullOrEmpty(amtstafelText))
                                {
                                    amtstafelText = amtstafel.amtstafelText;
                                }

                                itemData.Add(item);
                            }
                        }
                    }
                    // füge den 'Alle'-Eintrag in die Filter-Combobox ein
                    if (filterList.Count > 1)
                    {
                        // 'Alle' is inserted only when there are at least two categories. Two
                        // categories then give three entries and pass the check below, while a
                        // single category stays at one entry and gets no combo.
                        filterList.Insert(0, new ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblAlle });
                    }
                    // The UI is built on the main thread after all data has been collected off it.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Later loads skip this block and only refill the grid from the new
                        // itemData.
                        if (this.fotoContainer == null)
                        {
                            this.fotoContainer = new FlexLayout();
                            this.fotoContainer.AlignItems = FlexAlignItems.Start;
                            this.fotoContainer.AlignContent = FlexAlignContent.Start;
                            this.fotoContainer.Direction = FlexDirection.Row;
                            this.fotoContainer.FlowDirection = FlowDirection.LeftToRight;
                            this.fotoContainer.JustifyContent = FlexJustify.SpaceEvenly;
                            this.fotoContainer.Wrap = FlexWrap.Wrap;
                            this.fotoContainer.HorizontalOptions = LayoutOptions.StartAndExpand;
                            this.fotoContainer.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                            LoadStartElements(null, ((menuItem)data.SourceItem).Title, null, false, false, false, true);

                            // More than two entries means at least two real categories plus
                            // 'Alle'.
                            if (filterList != null && filterList.Count > 2)
                            {
                                // Kategorien vorhanden, baue die Filter-Combobox auf
                                this.comboAmtstafelFilter = new FilterCombo(AppResourceTexts.lblKategorie);
                                this.comboAmtstafelFilter.ComboBoxSource = filterList;
                                this.addActionBarItem(ActionType.Filter, null, AppResourceTexts.lblFilter, new List<View>() { comboAmtstafelFilter }, FontAwesome.FAFilter);

                                if (!String.IsNullOrEmpty(amtstafelText))
                                {
                                    // The info action is added next to the filter only when a
                                    // notice-board text was found.
                                    this.addActionBarItem(ActionType.Info, amtstafelText);
                                }

                                // The action grid is added after all action bar items, so it is
                                // created with the filter and info entries already in place.
                                this.addActionsGrid(false);

                                // lade die Kacheln entsprechend der gewählten Kategorie
                                this.comboAmtstafelFilter.SelectedIndex = 0;
                                this.comboAmtstafelFilter.SelectionChanged += (s, e) =>
                                {
                                    // The Value is the boxed int from the ListBoxEntry. The same
                                    // predicate as in EntrySearch_TextChanged applies: the name
                                    // contains the search text (or the search is empty), and the
                                    // entry lists the selected category (or the selection is 0).
                                    this.selTypoOnr = (int)this.comboAmtstafelFilter.SelectedItem.Value;
                                    this.FillList(itemData.Where(w => (w.Bezeichnung.ToLower().Contains(searchText) || String.IsNullOrEmpty(searchText)) &&
                                                                     ((w.Typolist != null && w.Typolist.Any(a => a.onrAsInt.Equals(this.selTypoOnr))) || this.selTypoOnr == 0)));
                                };
                            }
                            else if (!String.IsNullOrEmpty(amtstafelText))
                            {
                                this.addActionBarItem(ActionType.Info, amtstafelText);
                                this.addActionsGrid(false);
                            }

                            // The grid is added full width, and only after this is the search
                            // button enabled.
                            this.addContainer(ContainerType.FullWidth, this.fotoContainer, false, true);

                            OnBarButtons(MainPage.BarButtons.ButtonSearch, true);
                        }
                        // Runs on every tile-mode load and shows all kept entries without applying
                        // search or category.
                        this.FillList(this.itemData);
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        LoadStartElements(null, ((menuItem)data.SourceItem).Title);

                        TextLabel titelDetails = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                        titelDetails.Text = AppResourceTexts.lblNoEntries;
                        titelDetails.Margin = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0);
                        addContainer(ContainerType.Content, titelDetails);
                    });
                }
            }
            else if (data.SourceItem == null || !(data.SourceItem is menuItem))
            {
                // Only the first returned record is used.
                List<jsonAmtstafelListItem> amtstafellist = connection.getDataList<jsonAmtstafelListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
                if (amtstafellist != null && amtstafellist.Count > 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        amtstafelItem item = new amtstafelItem();
                        item.loadFromJson(connection.Gnr, false, amtstafellist[0]);

                        // The file action is offered only when App.KioskGnr is zero or below and
                        // the entry has a file.
                        if (App.KioskGnr <= 0 && !string.IsNullOrEmpty(item.Datei))
                        {
                            addActionBarItem(ActionType.File, new FileData() { FileUrl = item.Datei, FileSize = item.DateiSize, FileBez = item.DateiBez, FileExtension = item.DateiExtension }, AppResourceTexts.lblFile);
                        }
                        // This runs after the optional file action because it reads
                        // hasActionBarItems(), so the two calls must stay in this order.
                        LoadStartElements(null, item.Title, null, !hasActionBarItems(), false, true, false);
                        addActionsGrid(false);
                        // Records whether anything has been shown yet, so that a separator line is
                        // drawn only between blocks.
                        bool inhaltExisiert = false;
                        if ((!String.IsNullOrEmpty(item.KurzText)) || (!String.IsNullOrEmpty(item.Text)))
                        {
                            inhaltExisiert = true;
                            if (!String.IsNullOrEmpty(item.KurzText))
                            {
                                WebViewRender wvKurztext = new WebViewRender(false, false, true)
                                {
                                    NoBounces = true
                                };
                                // On iOS the web view's own resizing is turned off and it fills
                                // the available space instead.
                                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                                {
                                    wvKurztext.NoWebViewResize = true;
                                    wvKurztext.VerticalOptions = LayoutOptions.FillAndExpand;
                                    wvKurztext.HorizontalOptions = LayoutOptions.FillAndExpand;
                                }
                                wvKurztext.HtmlBodyContent = item.KurzText;

                                addContainer(ContainerType.FullWidth, wvKurztext);
                            }
                            if (!String.IsNullOrEmpty(item.Text))
                            {
                                WebViewRender wvText = new WebViewRender(false, false, true)
                                { 
                                    NoBounces = true
                                };
                                if (Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                                {
                                    wvText.NoWebViewResize = true;
                                    wvText.VerticalOptions = LayoutOptions.FillAndExpand;
                                    wvText.HorizontalOptions = LayoutOptions.FillAndExpand;
                                }
                                wvText.HtmlBodyContent = item.Text;

                                addContainer(ContainerType.FullWidth, wvText);
                            }
                        }

                        // The subtitle is shown as the posting period under its own header.
                        string termin = item.SubTitle;
                        if (!String.IsNullOrEmpty(termin))
                        {
                            if (inhaltExisiert)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                            }

                            inhaltExisiert = true;
                            TextLabel labelAusgehangenTitel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            labelAusgehangenTitel.Text = AppResourceTexts.blockHdrAushaengezeitraum;
                            TextLabel labelAusgehangen = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                            labelAusgehangen.Text = termin;
                            addContainer(ContainerType.Content, labelAusgehangen, labelAusgehangenTitel);
                        }
                    });
                }
                else
                {
                    // The "no entries" case here adds the label without a margin.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        TextLabel titelDetails = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                        titelDetails.Text = AppResourceTexts.lblNoEntries;
                        addContainer(ContainerType.Content, titelDetails);
                    });
                }
            }
        }

        /// <summary>
        /// Clears the photo grid and rebuilds it on the main thread. Each entry becomes a tappable
        /// image layered over a shimmer placeholder. A null sequence leaves the grid empty.
        /// </summary>
        private void FillList(IEnumerable<amtstafelItem> filteredItemData)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                fotoContainer.Children.Clear();

                if (filteredItemData != null)
                {
                    foreach (amtstafelItem item in filteredItemData)
                    {
                        // The item rides along as CommandParameter, which is what DoSwitchContent
                        // reads back from TappedEventArgs.Parameter.
                        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.CommandParameter = item;
                        tapGestureRecognizer.Tapped += (object sender, EventArgs e) =>
                        {
                            this.DoSwitchContent(sender, e);
                        };

                        AbsoluteLayout abslayout = new AbsoluteLayout() { Padding = new Thickness(1, 1, 1, 1) };
                        CachedImageFF image = new CachedImageFF() { };
                        image.GestureRecognizers.Add(tapGestureRecognizer);
                        // Tiles are two per row, or three in kiosk landscape after subtracting
                        // menuFaktor. A 1000-wide container gives 500 per tile, an image width of
                        // 498 and a height of 705 (500 × 1.41).
                        this.dokumentWidth = (LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0)) / (LayoutSettings.isKioskLandscape ? 3 : 2);
                        image.WidthRequest = this.dokumentWidth - (LayoutSettings.isKioskLandscape ? 3 : 2);
                        image.Aspect = Aspect.AspectFill;
                        image.HeightRequest = (this.dokumentWidth * 1.41);

                        SfShimmer shimmer = new SfShimmer();
                        Grid childBoxView = new Grid
                        {
                            ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = GridLength.Star } },
                            RowDefinitions = new RowDefinitionCollection() { new RowDefinition { Height = GridLength.Star } }
                        };
                        BoxView boxView = new BoxView() { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                        // The colour choice depends on the parity of containerBlocks.Count, so
                        // every tile in one call gets the same background.
                        boxView.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 1 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        childBoxView.Children.Add(boxView, 0, 0);
                        shimmer.CustomView = childBoxView;
                        shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 1 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        shimmer.WidthRequest = image.WidthRequest;
                        shimmer.HeightRequest = image.HeightRequest;

                        // The placeholder is stopped and hidden once the image has finished
                        // loading.
                        image.AfterLoading += (object sender, EventArgs ev) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                shimmer.IsActive = false;
                                shimmer.IsVisible = false;
                            });
                        };

                        // The shimmer is added first so that the image is drawn on top of it.
                        abslayout.Children.Add(shimmer);
                        abslayout.Children.Add(image);

                        // The server image is requested in device pixels. With an image width of
                        // 498 and a density of 2, the request is 996 × 1408 (996 × 1.414,
                        // truncated).
                        int width = (int)(image.WidthRequest * LayoutSettings.appDisplayDensity);
                        image.UrlSource = item.getResizedImageUrl(item.Foto, width, (int)(width * 1.414));
                        image.AltText = item.Bezeichnung;

                        // The order is set to the current child count, so tiles keep the order of
                        // the filtered sequence.
                        FlexLayout.SetOrder(abslayout, fotoContainer.Children.Count);
                        fotoContainer.Children.Add(abslayout);
                    }
                }
            });
        }

        protected override void EntrySearch_TextChanged(System.Object sender, TextChangedEventArgs e)
        {
            // A null new value is treated as empty, which clears the text filter. The grid is then
            // rebuilt with the current category.
            this.searchText = e.NewTextValue != null ? e.NewTextValue.ToLower().Trim() : "";
            if (this.searchText == null)
            {
                this.searchText = "";
            }
            this.FillList(itemData.Where(w => (w.Bezeichnung.ToLower().Contains(searchText) || String.IsNullOrEmpty(searchText)) && ((w.Typolist != null && w.Typolist.Any(a => a.onrAsInt.Equals(this.selTypoOnr))) || this.selTypoOnr == 0)));
        }

        /// <summary>
        /// Does nothing. It exists only as the target of the preview-mode Scrolled subscription.
        /// </summary>
        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
        }
    }
}
