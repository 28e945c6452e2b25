/*
 * Shows one existing request in detail, or builds the form for writing a new request or a reply,
 * using the container helpers of MasterDetailView. loadDetailData is the entry point. With a
 * positive DetailOnr it fetches one request and lays out its category, HTML text, location, file
 * list and answers, and each answer gets a reply button that opens this view again with an
 * AnfrageAntwortHelper source. Otherwise it fetches categories, an intro text and a privacy
 * target, then builds the input form on the main thread. The form controls are kept in fields so
 * the send handler, addFoto and ClearAnfrageForm can read and reset them after the build. Sending
 * validates through isInputInvalid, stores profile values, posts through setAnfrage and then moves
 * to the own-requests list through SwitchToMeineAnfragen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Gem2Go.views
{
    /// <summary>
    /// Relies on the base class for addContainer, LoadStartElements, addActionBarItem,
    /// OnSwitchContent and scrollView; the form fields declared at the end of the class are only
    /// filled once loadDetailData has built the compose form.
    /// </summary>
    public class anfrageDetailView : MasterDetailView
    {
        /// <summary>
        /// Stored by loadDetailData because the button and tap handlers registered there run after
        /// the method has returned and still need the connection and its Gnr.
        /// </summary>
        private Gem2GoHttpConnection httpConnection;
        /// <summary>
        /// When true, no category drop-down is built even with several categories, and the send
        /// handler takes the category from data.TypoId instead, if that id matches a fetched
        /// category.
        /// </summary>
        private bool usedForTypo;

        public object AutoResetEvent { get; private set; }

        /// <summary>
        /// Only a change of width counts; curWidth starts at 0, so the first real allocation always
        /// passes. For example, a turn from 400 to 800 wide with height 400 sets the map to 200
        /// high, while a change of height alone at the same width changes nothing.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (curWidth != width)
            {
                curWidth = width;
                // map is only assigned by the extended compose form, so in the detail display and
                // the basic form this step is skipped.
                if (map != null)
                {
                    map.HeightRequest = height / 2;
                }
            }
        }

        /// <summary>
        /// Extra load parameters for the compose form: latitude and longitude set the first map
        /// centre, erweiterteAnfrage turns on categories, photos, the map and the own-requests
        /// button, and adresseRequired makes the address field mandatory both in its label and in
        /// validation.
        /// </summary>
        public class AnfrageDetailLoadingData : DetailLoadingData
        {
            public double latitude;
            public double longitude;
            public bool erweiterteAnfrage;
            public bool adresseRequired;
            public jsonAnfrageListItem anfrage;
            public int antwortOnr = 0;
        }

        /// <summary>
        /// Adds nothing to the base behaviour; the result of the base class is passed straight
        /// through.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        /// <summary>
        /// The busy indicator is kept so that the GPS lookup and the send handler can show and hide
        /// it around their work; usedForTypo is fixed for the lifetime of the view.
        /// </summary>
        public anfrageDetailView(busyIndicatorView biv, bool usedForTypo = false)
        {
            busyLoader = biv;
            this.usedForTypo = usedForTypo;
        }

        /// <summary>
        /// Reacts only when the event is an ItemTappedEventArgs whose item is a dateiItem; it
        /// copies the description, URL, size and extension into a FileData and raises a File
        /// action. Other events are ignored, and fnkt is not used to decide anything.
        /// </summary>
        protected virtual void DoSwitchContent (object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs && ((ItemTappedEventArgs)e).Item is dateiItem)
            {
                OnSwitchContent(sender, new ActionLoadEventArgs()
                {
                    TypeOfAction = ActionType.File,
                    ActionValue = new FileData()
                    {
                        FileBez = ((dateiItem)((ItemTappedEventArgs)e).Item).dateibez,
                        FileUrl = ((dateiItem)((ItemTappedEventArgs)e).Item).datei,
                        FileSize = ((dateiItem)((ItemTappedEventArgs)e).Item).dateisize,
                        FileExtension = ((dateiItem)((ItemTappedEventArgs)e).Item).fileextenstion
                    }
                });
            }
        }


        /// <summary>
        /// Waits synchronously on each network Task through Result, so it is meant to run away from
        /// the UI thread; every change to the view is queued with Device.BeginInvokeOnMainThread.
        /// Data of any other type than AnfrageDetailLoadingData makes the method do nothing at all.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Set before any branch so the handlers created below, including the send handler,
            // work against the same connection that loaded the data.
            httpConnection = connection;

            AnfrageDetailLoadingData loadingData = data as AnfrageDetailLoadingData;

            if (loadingData != null)
            {
                // A positive DetailOnr selects the read-only display of one request; zero or a
                // negative number builds the compose form instead.
                if (loadingData.DetailOnr > 0)
                {
                    // The device id is sent URL-escaped, taking the unique id and falling back to
                    // AppDeviceId only when it is null; the detail number and its municipality
                    // number select the entry.
                    List<jsonAnfrageListItem> jsonList = connection.getDataList<jsonAnfrageListItem>(Gem2GoHttpConnection.Gem2GoFunktion.AnfrageView.ToString(), new KeyValuePair<string, string>("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? Gem2GoHttpConnection.AppDeviceId)),
                                                                                    new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                                                                                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

                    // Only exactly one result is shown; null, an empty list or several entries
                    // leave the view empty without a message.
                    if (jsonList != null && jsonList.Count == 1)
                    {
                        var itemData = new anfrageItem();
                        // The JSON is turned into an anfrageItem here, off the main thread, so the
                        // queued UI block below only has to lay out ready values.
                        itemData.loadFromJson(httpConnection.Gnr, false, jsonList[0]);

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // addLine records whether a section has already been placed, so a
                            // separator line goes between two sections but never before the first.
                            bool addLine = false;

                            if (!string.IsNullOrEmpty(itemData.datei))
                            {
                                addLine = false;

                                // The main attached file becomes an action bar entry; this has to
                                // come before LoadStartElements, because hasActionBarItems() is
                                // read there to fill its fourth argument.
                                addActionBarItem(ActionType.File,
                                                 new FileData()
                                                 {
                                                     FileUrl = itemData.datei,
                                                     FileExtension = itemData.dateiExtension
                                                 },
                                                 AppResourceTexts.lblFile);
                            }

                            // The fourth argument is true only when no action bar item was added
                            // above.
                            LoadStartElements(null, itemData.Title, itemData.SubTitle, !hasActionBarItems());

                            // Placed before the content sections, so the action grid sits right
                            // under the title area.
                            addActionsGrid();

                            if (!string.IsNullOrEmpty(itemData.typobez))
                            {
                                if (addLine)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                addLine = true;

                                // Two-column row: the bold caption takes only its own width in the
                                // Auto column and the category name fills the rest.
                                Grid typoGrid = new Grid();
                                typoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                                typoGrid.ColumnDefinitions.Add(new ColumnDefinition());

                                TextLabel lbkt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                                lbkt.Text = AppResourceTexts.lblKategorie;
                                typoGrid.Children.Add(lbkt, 0, 0);

                                TextLabel lbktText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                lbktText.Text = itemData.typobez;
                                typoGrid.Children.Add(lbktText, 1, 0);
                                addContainer(ContainerType.Content, typoGrid, true, true, null, null,true);
                            }

                            if (!string.IsNullOrEmpty(itemData.text))
                            {
                                if (addLine)
                                {
                                    addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                }
                                addLine = true;

                                // The request text is HTML, so it goes into a web view across the
                                // full width rather than into a label.
                                WebViewRender infotext = new WebViewRender(false, false, true);
                                infotext.HtmlBodyContent = itemData.text;
                                addContainer(ContainerType.FullWidth, infotext);
                            }

                            // A NaN in either coordinate means the request has no location and no
                            // map is shown; this section sets addLine but places no separator line
                            // above itself.
                            if (!double.IsNaN(itemData.latitude) && !double.IsNaN(itemData.longitude))
                            {
                                addLine = true;

                                // This map is a local variable, separate from the map field, so
                                // OnSizeAllocated never resizes it and its height stays at the
                                // fixed 350.
                                View map =  ViewContainer.GetMap(new mapViewDataPin{Latitude = itemData.latitude,
                                                                                    Longitude = itemData.longitude,
                                                                                    PinTitle = itemData.bez }, connection, this);
                                map.HeightRequest = 350;

                                addContainer(MasterDetailView.ContainerType.Content, map);
                            }

                            // The file list always gets a separator line above it, whatever
                            // addLine says, and it does not change addLine itself.
                            if (itemData.dateien != null && itemData.dateien.Count > 0)
                            {
                                addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());

                                TorreviaListView itemList = new TorreviaListView(false);
                                // Clearing SelectedItem after forwarding the tap removes the
                                // highlight and lets the same row be tapped again.
                                itemList.ItemTapped += (sender, e) =>
                                {
                                    DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.DateiView);
                                    itemList.SelectedItem = null;
                                };
                                itemList.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                                // Rows alternate between the even and odd templates from
                                // getListItemTemplate, which gives the list its striped
                                // backgrounds.
                                AlternateColorDataTemplateSelector alternateColorSelector = new AlternateColorDataTemplateSelector();
                                alternateColorSelector.EvenTemplate = getListItemTemplate(true);
                                alternateColorSelector.OddTemplate = getListItemTemplate(false);
                                itemList.ItemTemplate = alternateColorSelector;
                                // The list is given a new ObservableCollection filled from the
                                // files, so it holds its own collection separate from
                                // itemData.dateien.
                                itemList.ItemsSource = new ObservableCollection<itemBase>(itemData.dateien);
                                addContainer(ContainerType.ListOnDetail, itemList);
                            }

                            // Every answer gets a date row, its HTML text and its own reply
                            // button, with a separator line before each answer once any earlier
                            // section exists.
                            if (itemData.antworten != null)
                            {
                                foreach (anfrageItem.anfrageAntwortItem answer in itemData.antworten)
                                {
                                    if (addLine)
                                    {
                                        addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                                    }
                                    addLine = true;

                                    Grid grDatum = new Grid();
                                    grDatum.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                                    grDatum.ColumnDefinitions.Add(new ColumnDefinition());

                                    TextLabel lbdt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                                    lbdt.Text = AppResourceTexts.lblDatum;
                                    grDatum.Children.Add(lbdt, 0, 0);

                                    TextLabel lbdtText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                    // The stored time is turned into local time and shown as
                                    // day.month.year hours:minutes, for example 03.07.2021 14:05.
                                    lbdtText.Text = answer.datum.ToLocalTime().ToString("dd.MM.yyyy HH:mm");
                                    grDatum.Children.Add(lbdtText, 1, 0);

                                    addContainer(ContainerType.FormInput, grDatum, true, true, null, null, true);

                                    WebViewRender infotext = new WebViewRender(false, false, true);
                                    infotext.HtmlBodyContent = answer.text;
                                    addContainer(ContainerType.FullWidth, infotext);

                                    Button antwBtn = LayoutSettings.getLayoutButton();
                                    antwBtn.Text = AppResourceTexts.btnAntworten;
                                    addContainer(ContainerType.FormInput, antwBtn);

                                    // The handler captures itemData and this loop's answer, so
                                    // each button replies to its own answer. It opens AnfrageView
                                    // again with an AnfrageAntwortHelper as source item, which the
                                    // compose branch detects to prefill the fields and to send the
                                    // request and answer numbers along.
                                    antwBtn.Clicked += (s, e) =>
                                    {
                                        OnSwitchContent(this, new LoadContentEventArgs()
                                        {
                                            SourceItemData = new AnfrageAntwortHelper()
                                            {
                                                anfrage = itemData,
                                                antwortOnr = answer.onrAsInt
                                            },
                                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.AnfrageView,
                                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                                        });
                                    };
                                }
                            }

                        });
                    }
                }
                else
                {
                    //suche nach FAVORITEN, erweiterter Anfrage (mit allen Gemeinden), KATEGORIEN für TypoFilter
                    List<jsonTypoListItem> kategorien = null;
                    // Stays null unless a drop-down is needed; the form builder uses null to leave
                    // out the category row completely.
                    List<ListBoxHelper.ListBoxEntry> typoFilter = null;

                    //Anfrage TYpo holen
                    if (loadingData.erweiterteAnfrage)
                    {
                        // Categories are only fetched for the extended form; the same list is read
                        // again at send time when usedForTypo is set, so it must stay alive in
                        // this closure.
                        kategorien = connection.getDataList<jsonTypoListItem>(Gem2GoHttpConnection.Gem2GoFunktion.TypoList.ToString(), new KeyValuePair<string, string>("katid", "ANFRAGE")).Result;

                        //use Filterlist
                        if (kategorien != null && kategorien.Count() > 1 && !usedForTypo)
                        {
                            // Built only for more than one category and when not usedForTypo. For
                            // example three categories give four entries, the first being the
                            // no-selection entry with value 0, followed by each category's number
                            // and name.
                            typoFilter = new List<ListBoxHelper.ListBoxEntry>();
                            typoFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = 0, Text = AppResourceTexts.lblKeineAuswahl });
                            foreach (jsonTypoListItem item in kategorien)
                            {
                                typoFilter.Add(new ListBoxHelper.ListBoxEntry() { Value = item.onrAsInt, Text = item.bez });
                            }
                        }
                    }

                    //Anfrage TEXT holen
                    List<jsonTextListItem> jsonTextList = connection.getDataList<jsonTextListItem>(Gem2GoHttpConnection.Gem2GoFunktion.AnfrageEinleitungView.ToString(), null).Result;
                    // The intro text fetch takes no parameters; only a single result is converted,
                    // anything else leaves itemDataAnfrageText null and the intro shows only the
                    // fixed label.
                    textItem itemDataAnfrageText = null;

                    if (jsonTextList != null && jsonTextList.Count == 1)
                    {
                        itemDataAnfrageText = new textItem();
                        itemDataAnfrageText.loadFromJson(httpConnection.Gnr, false, jsonTextList[0]);
                    }

                    //DS - Link holen
                    datenschutzItem datenschutzItem = null;

                    // The list only serves to find an entry for the connection's municipality,
                    // which decides whether a privacy link appears in the intro text.
                    List<gemeindeFavorite> myGemeindeFavoriten = new List<gemeindeFavorite>();

                    // A kiosk municipality number wins over everything else; each special run mode
                    // that follows reads one fixed municipality number from the local database,
                    // and only the normal mode builds the list from the saved favourites. A
                    // missing database entry leaves the list empty.
                    if (App.KioskGnr > 0)
                    {
                        gemeindeKonfig _gc = SqlDatabase.gemeindeKonfigGet(App.KioskGnr);
                        if (_gc != null)
                        {
                            myGemeindeFavoriten.Add(new gemeindeFavorite
                            {
                                Gnr = _gc.Gnr,
                                Name = _gc.MobileName,
                                HasApp = true
                            });
                        }
                    }
                    else if (App.ApplicationRunAs == App.AppRunAs.TalroNo)
                    {
                        gemeindeKonfig _gc = SqlDatabase.gemeindeKonfigGet(2182);
                        if (_gc != null)
                        {
                            myGemeindeFavoriten.Add(new gemeindeFavorite
                            {
                                Gnr = _gc.Gnr,
                                Name = _gc.MobileName,
                                HasApp = true
                            });
                        }
                    }
                    else if (App.ApplicationRunAs == App.AppRunAs.IxraLio)
                    {
                        gemeindeKonfig _gc = SqlDatabase.gemeindeKonfigGet(3091);
                        if (_gc != null)
                        {
                            myGemeindeFavoriten.Add(new gemeindeFavorite
                            {
                                Gnr = _gc.Gnr,
                                Name = _gc.MobileName,
                                HasApp = true,
                                Width = LayoutSettings.appContainerWidthCurrent
                            });
                        }
                    }
                    else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                    {
                        gemeindeKonfig _gc = SqlDatabase.gemeindeKonfigGet(3108);
                        if (_gc != null)
                        {
                            myGemeindeFavoriten.Add(new gemeindeFavorite
                            {
                                Gnr = _gc.Gnr,
                                Name = _gc.MobileName,
                                HasApp = true,
                                Width = LayoutSettings.appContainerWidthCurrent
                            });
                        }
                    }
                    else if (App.ApplicationRunAs == App.AppRunAs.CompanyGreen)
                    {
                        gemeindeKonfig _gc = SqlDatabase.gemeindeKonfigGet(20112);
                        if (_gc != null)
                        {
                            myGemeindeFavoriten.Add(new gemeindeFavorite
                            {
                                Gnr = _gc.Gnr,
                                Name = _gc.MobileName,
                                HasApp = true
                            });
                        }
                    }
                    else
                    {
                        // In the default mode the list is the join of the loaded municipalities
                        // with the saved favourites, most recently used first. The flags are made
                        // exclusive: HasAmtswege is only set when there is no app, and
                        // HasMapfinder only when there is neither an app nor Amtswege.
                        var _gemeinden = FavoritenView.gemeinden;
                        if (_gemeinden != null && _gemeinden.Any())
                        {
                            myGemeindeFavoriten = new List<gemeindeFavorite>(from gmd in _gemeinden
                                                                             join fav in SqlDatabase.gemeindeFavoriteGetList() on gmd.Gnr equals fav.Gnr
                                                                             orderby fav.LastUsed descending
                                                                             select new gemeindeFavorite
                                                                             {
                                                                                 Gnr = gmd.Gnr,
                                                                                 Name = gmd.Name,
                                                                                 LastUsed = fav.LastUsed,
                                                                                 HasApp = gmd.HasApp,
                                                                                 HasAmtswege = gmd.HasAmtswege && !gmd.HasApp,
                                                                                 HasMapfinder = gmd.HasMapfinder && !gmd.HasAmtswege && !gmd.HasApp,
                                                                                 Width = LayoutSettings.appContainerWidthCurrent
                                                                             });
                        }
                    }

                    // A datenschutzItem is built only when the connection's municipality is among
                    // the entries; otherwise the intro text is shown without a privacy link and
                    // that link target stays null.
                    if (myGemeindeFavoriten != null && myGemeindeFavoriten.Any(a => a.Gnr == connection.Gnr))
                    {
                        var fav = myGemeindeFavoriten.FirstOrDefault(a => a.Gnr == connection.Gnr);
                        datenschutzItem = new datenschutzItem()
                        {
                            Bezeichnung = fav.Name.Trim(),
                            Text = AppResourceTexts.txtDatenschutzInfo,
                            Gnr = fav.Gnr,
                            onrgnr = fav.Gnr.ToString(),
                            HasApp = fav.HasApp
                        };
                    }


                    //Form rendern

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        //StartElemente
                        if (loadingData != null && loadingData.SourceItem != null)
                        {
                            // Only the title of the source item is shown in the header, without
                            // subtitle or image.
                            LoadStartElements(null, loadingData.SourceItem.Title, null, false, false, false, true);
                        }

                        //Anfrageitem prüfen
                        AnfrageAntwortHelper srcAnfrage = null;
                        // A source item of type AnfrageAntwortHelper means this form is a reply;
                        // srcAnfrage then prefills fields, preselects the category and supplies
                        // the request and answer numbers at send time.
                        if (loadingData.SourceItem is AnfrageAntwortHelper)
                        {
                            srcAnfrage = loadingData.SourceItem as AnfrageAntwortHelper;
                        }

                        // The own-requests button belongs to the extended form when it is not a
                        // reply, and it is only placed outside kiosk mode.
                        if (loadingData.erweiterteAnfrage && srcAnfrage == null)
                        {
                            //meine ANfragen
                            Button btnAnfragen = LayoutSettings.getLayoutButton();
                            btnAnfragen.Text = AppResourceTexts.btnMeineAnfragen;
                            btnAnfragen.Clicked += (s, e) =>
                            {
                                SwitchToMeineAnfragen(btnAnfragen.Text);
                            };

                            if (App.KioskGnr <= 0)
                            {
                                addContainer(MasterDetailView.ContainerType.FormInput, btnAnfragen);
                            }
                        }

                        //Formular
                        #region Hinweise / Info / Text

                        WebViewRender wvText = new WebViewRender(true, false, true)
                        {
                            AllowLinkKlick = true,
                            NoWebViewResize = true,
                            NoBounces = true,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        // Link handling in the intro text: http, mailto and tel links are passed
                        // on as a Web action and return true; a gem2go link containing
                        // datenschutzlist opens the privacy view with datenschutzItem; about:blank
                        // returns false; any other address also returns true.
                        wvText.OnNavigateTo += (s, u) =>
                        {
                            string scheme = u.ToString();
                            if (scheme.StartsWith("http") || scheme.StartsWith("mailto") || scheme.StartsWith("tel"))
                            {
                                OnSwitchContent(this, new ActionLoadEventArgs()
                                {
                                    TypeOfAction = ActionType.Web,
                                    ActionValue = scheme
                                });
                                return true;
                            }
                            else if (scheme.StartsWith("gem2go"))
                            {
                                if (scheme.IndexOf("datenschutzlist") >= 0)
                                {
                                    OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.DatenschutzView,
                                        SourceItemData = datenschutzItem
                                    });
                                }
                            }
                            else if (scheme.StartsWith("about:blank"))
                            {
                                return false;
                            }

                            return true;
                        };

                        TextLabel lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                        lblText.Text = AppResourceTexts.lblAnfrageEinleitungstext;

                        // With a privacy item the HTML combines the intro label, a link with the
                        // app's own gem2go scheme that the navigation handler above catches, and
                        // the optional fetched text; without one only the label and the optional
                        // text are used.
                        if (datenschutzItem != null)
                        {
                            wvText.HtmlBodyContent = "<p>" + lblText.Text +
                                                     "<br/ >" +
                                                     "<a href=\"gem2go://datenschutzlist\">" + AppResourceTexts.txtDatenschutzInfo + "</a>" +
                                                     "</p>" +
                                                     (itemDataAnfrageText != null && !string.IsNullOrEmpty(itemDataAnfrageText.Text) ? "<br />" + itemDataAnfrageText.Text : "");
                        }
                        else
                        {
                            wvText.HtmlBodyContent = lblText.Text + (itemDataAnfrageText != null && !string.IsNullOrEmpty(itemDataAnfrageText.Text) ? "<br />" + itemDataAnfrageText.Text : "");
                        }

                        addContainer(ContainerType.FormInput, wvText);

                        // A one-pixel spacer between the intro text and the form.
                        StackLayout slSpacer = LayoutSettings.getLayoutSpacer();
                        slSpacer.Spacing = 0;
                        slSpacer.HeightRequest = 1;
                        addContainer(ContainerType.FullWidth, slSpacer, false, false, null, null, true);

                        // slForm holds every form row in order; the delayed focus step at the end
                        // looks rows up by their index in this layout.
                        StackLayout slForm = new StackLayout { Spacing = 0 };
                        addContainer(ContainerType.FullWidth, slForm, true, true, null, null, false);

                        #endregion

                        #region name

                        // The name is prefilled from the stored profile value, which each send
                        // outside kiosk mode overwrites with what was entered.
                        entryName = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.phName, Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileVorname, "") };

                        // Top padding of the input rows: DetailSpacingTop on iOS and 0 on every
                        // other platform.
                        int dp = 0;
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            dp = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop);
                        }

                        StackLayout slName = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), dp, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slName.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        // The asterisk marks a field that the send handler always checks.
                        lblText.Text = AppResourceTexts.frmName + "*";

                        slName.Children.Add(entryName);
                        slName.Children.Add(lblText);

                        slForm.Children.Add(slName);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        #endregion
                        #region anschrift

                        entryAnschrift = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.phAddress, Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileAnschrift, "") };

                        StackLayout slAnsch = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), dp, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slAnsch.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        // The asterisk appears only when adresseRequired is set, matching the only
                        // case in which the send handler validates the address.
                        lblText.Text = AppResourceTexts.frmAnschrift + (loadingData.adresseRequired ? "*" : "");

                        slAnsch.Children.Add(entryAnschrift);
                        slAnsch.Children.Add(lblText);

                        slForm.Children.Add(slAnsch);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        #endregion
                        #region eMail

                        // The e-mail is prefilled from the profile and at send time must match
                        // ContactData.emailValidationRegex.
                        entryEMail = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.phEmail, Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileEmail, "") };

                        StackLayout slMail = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), dp, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slMail.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        lblText.Text = AppResourceTexts.frmEMail + "*";

                        slMail.Children.Add(entryEMail);
                        slMail.Children.Add(lblText);

                        slForm.Children.Add(slMail);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        #endregion
                        #region telefon

                        // The phone number is read from and written back to the profilAT setting.
                        entryTelefon = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.phTel, Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profilAT, "") };
                        entryTelefon.Keyboard = Keyboard.Telephone;

                        StackLayout slTel = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), dp, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slTel.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        // No asterisk: an empty phone number is accepted, but a filled one must
                        // pass ContactData.isTelefonValid.
                        lblText.Text = (AppResourceTexts.frmTelefon ?? "");

                        slTel.Children.Add(entryTelefon);
                        slTel.Children.Add(lblText);

                        slForm.Children.Add(slTel);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        #endregion
                        #region betreff

                        // Only in the normal run mode does the subject placeholder append the
                        // title of the configured instance.
                        if (App.ApplicationRunAs == App.AppRunAs.Normal)
                        {
                            entryBetreff = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.frmBetreffPh + ", " + ((itemBase)Tools.instanceConfig).Title };
                        }
                        else
                        {
                            entryBetreff = new EntryRender() { ShowBorder = false, HorizontalTextAlignment = TextAlignment.Center, Placeholder = AppResourceTexts.frmBetreffPh };
                        }

                        StackLayout slBetreff = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), dp, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slBetreff.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        lblText.Text = AppResourceTexts.frmBetreff + "*";

                        slBetreff.Children.Add(entryBetreff);
                        slBetreff.Children.Add(lblText);

                        slForm.Children.Add(slBetreff);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        #endregion
                        #region kategorie

                        // The category row exists only when typoFilter was built; comboKategorie
                        // then stays set and the send handler reads its selected value.
                        if (typoFilter != null)
                        {
                            StackLayout slKat = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                                                            (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                                                                            LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                                                            (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                            slKat.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));
                            slKat.HorizontalOptions = LayoutOptions.FillAndExpand;

                            comboKategorie = new FilterCombo(AppResourceTexts.lblKategorie, true, false,null,null,true);
                            comboKategorie.comboBox.WidthRequest = LayoutSettings.appContainerWidth*0.75;
                            comboKategorie.ComboBoxSource = typoFilter;

                            TextLabel lbKategorie = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                            lbKategorie.VerticalOptions = LayoutOptions.Center;
                            lbKategorie.Text = AppResourceTexts.lblKategorie + "";
                            lbKategorie.HorizontalTextAlignment = TextAlignment.Center;

                            comboKategorie.HorizontalOptions = LayoutOptions.CenterAndExpand;

                            slKat.Children.Add(comboKategorie);
                            slKat.Children.Add(lbKategorie);

                            slForm.Children.Add(slKat);
                            slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                            //update list nach filter
                            ListBoxHelper.ListBoxEntry sel = null;
                            // For a reply the original request's category is preselected if it is
                            // in the list; otherwise the first entry, the no-selection entry, is
                            // used. For example a reply to a request with typoonr 12 selects the
                            // entry whose Value is 12 when one exists.
                            if (srcAnfrage != null && srcAnfrage.anfrage != null && srcAnfrage.anfrage.typoonr > 0)
                            {
                                //Antwort
                                if (typoFilter.Any(a => (int)a.Value == srcAnfrage.anfrage.typoonr))
                                {
                                    sel = typoFilter.FirstOrDefault(a => (int)a.Value == srcAnfrage.anfrage.typoonr);
                                }
                            }
                            if (sel == null)
                            {
                                sel = typoFilter.FirstOrDefault();
                            }

                            // The chosen entry is turned back into a position in ComboBoxSource,
                            // because the combo is driven by SelectedIndex.
                            comboKategorie.SelectedIndex = comboKategorie.ComboBoxSource.IndexOf(sel);
                        }

                        #endregion
                        #region anfrage

                        StackLayout slAn = new StackLayout() { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                                                                            (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                                                                            LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                                                                            (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };

                        slAn.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));

                        lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel);
                        lblText.HorizontalTextAlignment = TextAlignment.Center;
                        lblText.Text = AppResourceTexts.frmAnfrage + "*";

                        // The request text editor is required; on iOS it grows with its text,
                        // elsewhere it keeps the fixed height of 180 set below.
                        editorAnfrage = new EditorRender() { Placeholder = AppResourceTexts.lblPlaceholderAnfrageText, ShowBorder = false };
                        editorAnfrage.SetBinding(Editor.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBlack)));
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            editorAnfrage.AutoSize = EditorAutoSizeOption.TextChanges;
                        }

                        // For a reply, name, phone, e-mail and subject come from the original
                        // request instead of the profile, and the subject gets the prefix "AW: ".
                        // The address keeps its profile value.
                        if (srcAnfrage != null)
                        {
                            entryName.Text = srcAnfrage.anfrage.absender;
                            entryTelefon.Text = srcAnfrage.anfrage.tel;
                            entryEMail.Text = srcAnfrage.anfrage.email;
                            entryBetreff.Text = "AW: " + srcAnfrage.anfrage.bez;
                        }
                        editorAnfrage.HeightRequest = 180;

                        slAn.Children.Add(lblText);
                        slAn.Children.Add(editorAnfrage);

                        slForm.Children.Add(slAn);
                        slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                        // Photos and the map exist only in the extended form outside kiosk mode;
                        // otherwise fotoFiles, slFiles and map stay unset, which the send handler
                        // and ClearAnfrageForm check for.
                        if (loadingData.erweiterteAnfrage && App.KioskGnr == 0)
                        {
                            #region Erweierte Anfrage
                            // A new list per form build; addFoto appends to it and the send
                            // handler reads it in order.
                            fotoFiles = new List<App.FotoData>();

                            Button btnCamera = LayoutSettings.getLayoutButton();
                            Button btnFotoFiles = LayoutSettings.getLayoutButton();

                            // The thumbnail strip stays hidden until addFoto adds the first
                            // picture and is hidden again when the last one is removed.
                            slFiles = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.Center };
                            slFiles.HeightRequest = 70;
                            slFiles.IsVisible = false;
                            slFiles.Padding = new Thickness(0, 0, 0, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot));
                            slFiles.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));

                            slForm.Children.Add(btnFotoFiles);
                            slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                            slForm.Children.Add(btnCamera);
                            slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                            slForm.Children.Add(slFiles);

                            btnFotoFiles.Text = AppResourceTexts.btnFotoFile;
                            // The gallery and camera launchers both deliver their results to
                            // addFoto, which enforces the file limit and skips duplicates.
                            btnFotoFiles.Clicked += (s, e) =>
                            {
                                App.GetFotoLauncher.Invoke(true, addFoto);
                            };

                            btnCamera.Text = AppResourceTexts.btnCamera;
                            btnCamera.Clicked += (s, e) =>
                            {
                                App.GetCameraLauncher.Invoke(addFoto);
                            };

                            #region Karte

                            Button btnClearMarker = LayoutSettings.getLayoutButton();
                            Button btnGetGPS = LayoutSettings.getLayoutButton();

                            StackLayout slMarkerCnt = new StackLayout();
                            AbsoluteLayout.SetLayoutBounds(slMarkerCnt, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(slMarkerCnt, AbsoluteLayoutFlags.SizeProportional);

                            // A small icon laid over the map's top-left corner that switches
                            // between street and satellite view.
                            ActionImage actionKartenTyp = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FARoad, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                            AbsoluteLayout.SetLayoutBounds(actionKartenTyp, new Rectangle(0.05, 0.09, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(actionKartenTyp, AbsoluteLayoutFlags.PositionProportional);
                            actionKartenTyp.VerticalOptions = LayoutOptions.CenterAndExpand;
                            AbsoluteLayout.SetLayoutBounds(actionKartenTyp, new Rectangle(0.05, 0.09, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(actionKartenTyp, AbsoluteLayoutFlags.PositionProportional);
                            // The second renderer argument is 16 when offline mode is enabled and
                            // 19 otherwise.
                            bool allowOfflineMaps = HttpRequest.EnableOfflineMode;
                            // Which renderer is built depends on which mobile map services the
                            // device provides; both are MapViewRender, so the rest of the code
                            // treats them the same way.
                            if (Gem2GoHttpConnection.IsHuaweiMobileServicesAvailable)
                            {
                                map = new HuaweiMapViewRender(true, allowOfflineMaps ? 16: 19);
                            }
                            else
                            {
                                map = new TorreviaMapViewRender(true, allowOfflineMaps ? 16 : 19);
                            }
                            map.UseMapMarker = true;
                            map.HeightRequest = LayoutSettings.appContainerHeightCurrent / 2;
                            map.ZoomControlsEnabled = true;

                            slForm.Children.Add(btnGetGPS);

                            TapGestureRecognizer mapTapRecog = new TapGestureRecognizer();
                            // Each tap swaps Street and Satellite and stores the choice in the
                            // mapType setting, so the next form opens with it; the icon and its
                            // accessibility text then offer the other view.
                            mapTapRecog.Tapped += (s, e) =>
                            {
                                map.MapType = map.MapType == MapType.Street ? MapType.Satellite : MapType.Street;
                                SqlDatabase.setSetting<string>(0, userSetting.SettingType.mapType, map.MapType.ToString());

                                if (map.MapType == MapType.Satellite)
                                {
                                    actionKartenTyp.FAText = FontAwesome.FARoad;
                                    actionKartenTyp.AltText = AppResourceTexts.sprmapstandard;
                                }
                                else
                                {
                                    actionKartenTyp.FAText = FontAwesome.FAAfrika;
                                    actionKartenTyp.AltText = AppResourceTexts.sprmapsatellit;
                                }
                            };
                            actionKartenTyp.GestureRecognizers.Add(mapTapRecog);

                            MapType mType = MapType.Street;
                            // Restores the stored map type; if the stored text cannot be parsed,
                            // the renderer keeps its own type. The icon is then set to match
                            // whichever type the map now has.
                            if (Enum.TryParse(SqlDatabase.getSetting<string>(0, userSetting.SettingType.mapType, MapType.Street.ToString()), out mType))
                            {
                                map.MapType = mType;
                            }
                            if (map.MapType == MapType.Satellite)
                            {
                                actionKartenTyp.FAText = FontAwesome.FARoad;
                                actionKartenTyp.AltText = AppResourceTexts.sprmapstandard;
                            }
                            else
                            {
                                actionKartenTyp.FAText = FontAwesome.FAAfrika;
                                actionKartenTyp.AltText = AppResourceTexts.sprmapsatellit;
                            }

                            AbsoluteLayout.SetLayoutBounds(map, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(map, AbsoluteLayoutFlags.SizeProportional);

                            // The AbsoluteLayout stacks the icon over the map, whose container
                            // fills the full area through the proportional size of 1 by 1.
                            AbsoluteLayout al = new AbsoluteLayout();

                            slMarkerCnt.Children.Add(map);

                            al.Children.Add(slMarkerCnt);
                            al.Children.Add(actionKartenTyp);

                            slForm.Children.Add(al);
                            slForm.Children.Add(btnClearMarker);
                            slForm.Children.Add(LayoutSettings.getLayoutSpacer(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                            btnClearMarker.Text = AppResourceTexts.lblClearMarker;
                            btnClearMarker.Clicked += (s, e) =>
                            {
                                // Without markerData the send handler sends NaN coordinates, so
                                // this removes the location from the request.
                                map.markerData = null;
                            };

                            btnGetGPS.Text = AppResourceTexts.btnGetPosition;
                            // Asks for location permission first; if granted, the position is read
                            // on a background task, then back on the main thread either an error
                            // dialog is shown or a marker is set and the map moves to a 500 m
                            // radius around it. The busy indicator is cleared in both cases.
                            btnGetGPS.Clicked += (s, e) =>
                            {
                                if (App.CheckPermission.Invoke(new App.AppPermission[] { App.AppPermission.Location }, true, null))
                                {
                                    busyLoader.setLoading(true);

                                    Task.Run(() =>
                                    {
                                        App.GpsLocation loc = App.GetGpsLocation.Invoke(false);

                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            if (loc == null)
                                            {
                                                App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgGpsError, App.MessageBoxButtons.Ok, null);
                                            }
                                            else
                                            {
                                                map.markerData = new mapViewDataPin
                                                {
                                                    Latitude = loc.lat,
                                                    Longitude = loc.lng,
                                                    PinTitle = AppResourceTexts.lblMarker
                                                };
                                                map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(loc.lat, loc.lng), Distance.FromMeters(500)));
                                            }

                                            busyLoader.setLoading(false);
                                        });

                                    });
                                }
                            };

                            // The first view is centred on the coordinates given in loadingData
                            // with a 500 m radius; no marker is placed here, so a request carries
                            // coordinates only after a marker has been set.
                            map.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(loadingData.latitude, loadingData.longitude), Distance.FromMeters(500)));

                            #endregion

                            #endregion
                        }

                        #endregion

                        #region absenden

                        StackLayout slBtnSendCont = new StackLayout { Spacing = 0 };
                        // The fixed colour is set first, and the theme binding on the next line
                        // then supplies the background of the send bar.
                        slBtnSendCont.BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
                        slBtnSendCont.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorActionBar)));

                        slBtnSendCont.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        slBtnSendCont.HorizontalOptions = LayoutOptions.FillAndExpand;
                        slBtnSendCont.VerticalOptions = LayoutOptions.CenterAndExpand;

                        TextLabel lbSenden = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionSubmit);
                        lbSenden.LineBreakMode = LineBreakMode.TailTruncation;
                        lbSenden.VerticalTextAlignment = TextAlignment.Center;
                        lbSenden.HorizontalTextAlignment = TextAlignment.Center;
                        lbSenden.VerticalOptions = LayoutOptions.CenterAndExpand;
                        lbSenden.HorizontalOptions = LayoutOptions.Center;
                        lbSenden.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorActionBarText)));
                        lbSenden.Text = AppResourceTexts.frmSend;

                        slBtnSendCont.Children.Add(lbSenden);

                        TapGestureRecognizer tapRecog = new TapGestureRecognizer();
                        // Validation runs every check rather than stopping at the first, so every
                        // bad field turns red; on any failure the page scrolls to the top and
                        // returns before anything is stored, sent or shown as busy.
                        tapRecog.Tapped += async (s, e) =>
                        {
                            bool invalid = false;
                            string sName;
                            string sEMail;
                            string sBetreff;
                            string sAnfrage;
                            // Address and phone are read directly because they are optional; the
                            // address is read again through isInputInvalid when it is required.
                            string sAnschrift = (entryAnschrift.Text ?? "").Trim();
                            string sTelefon = (entryTelefon.Text ?? "").Trim();

                            if (!string.IsNullOrEmpty(sTelefon) && !ContactData.isTelefonValid(sTelefon))
                            {
                                entryTelefon.BackgroundColor = ThemeColor.Instance.ColorRed;
                                invalid = true;
                            }
                            else
                            {
                                entryTelefon.BackgroundColor = Color.Transparent;
                            }

                            // The |= keeps invalid true once any check fails, while the later
                            // checks still run and colour their fields.
                            invalid |= isInputInvalid(entryName, "\\w+", out sName);

                            if (loadingData.adresseRequired)
                            {
                                invalid |= isInputInvalid(entryAnschrift, "\\w+", out sAnschrift);
                            }

                            invalid |= isInputInvalid(entryEMail, ContactData.emailValidationRegex, out sEMail);
                            invalid |= isInputInvalid(entryBetreff, "\\w+", out sBetreff);
                            invalid |= isInputInvalid(editorAnfrage, "\\w+", out sAnfrage);

                            if (invalid)
                            {
                                await scrollView.ScrollToAsync(0, 0, true);

                                return; // Stop upon error
                            }

                            // NaN marks a request without a location; it is replaced only when the
                            // extended form has a marker.
                            double lat = double.NaN;
                            double lng = double.NaN;

                            busyLoader.setLoading(true);

                            // Outside kiosk mode the entered values become profile defaults for
                            // the next form, and this happens before the send succeeds.
                            if (App.KioskGnr == 0)
                            {
                                SqlDatabase.setSetting(0, userSetting.SettingType.profileVorname, sName);
                                SqlDatabase.setSetting(0, userSetting.SettingType.profileAnschrift, sAnschrift);
                                SqlDatabase.setSetting(0, userSetting.SettingType.profilAT, sTelefon);
                                SqlDatabase.setSetting(0, userSetting.SettingType.profileEmail, sEMail);
                            }

                            // Only a marker set by GPS or by the map itself provides coordinates.
                            if (loadingData.erweiterteAnfrage && map != null && map.markerData != null)
                            {
                                lat = map.markerData.Latitude;
                                lng = map.markerData.Longitude;
                            }

                            try
                            {
                                // Fallback category for the case without a drop-down; 0 unless
                                // usedForTypo finds a matching category id.
                                int setType = 0;

                                if (usedForTypo)
                                {
                                    //fix typoonr holen für folgerequest mit antwortonr
                                    if (kategorien != null && data.SourceItem != null && data.TypoId > 0)
                                    {
                                        // data.TypoId is used only when it matches a category that
                                        // was actually fetched; kategorien is only filled for the
                                        // extended form.
                                        if (kategorien.Any(a => a.onrAsInt == data.TypoId))
                                        {
                                            setType = data.TypoId;
                                        }
                                    }
                                }

                                // Photos are passed as two arrays in the same order, one of
                                // streams and one of file names. The request and answer numbers
                                // are 0 unless this is a reply. The category comes from the
                                // drop-down when one exists, else from setType. The returned
                                // number is the new request's id, used below for the notification
                                // tag.
                                int onr = await httpConnection.setAnfrage(sName,
                                                                sEMail,
                                                                sTelefon,
                                                                sAnschrift,
                                                                sBetreff,
                                                                sAnfrage,
                                                                lat,
                                                                lng,
                                                                (fotoFiles == null) ? null : fotoFiles.Select<App.FotoData, MemoryStream>(f => f.msFileData).ToArray(),
                                                                (fotoFiles == null) ? null : fotoFiles.Select<App.FotoData, string>(f => f.FileName).ToArray(),
                                                                (srcAnfrage != null) ? srcAnfrage.anfrage.onrAsInt : 0,
                                                                (srcAnfrage != null) ? srcAnfrage.antwortOnr : 0,
                                                                (comboKategorie != null) ? (int)comboKategorie.SelectedItem.Value : setType);

                                // Resets the form only after a successful send; the subject field
                                // and the category choice are not touched by it.
                                ClearAnfrageForm();

                                // The basic form shows a plain confirmation and switches to the
                                // own-requests list when it is closed; the extended form instead
                                // asks whether to subscribe to notifications for this request.
                                if (!loadingData.erweiterteAnfrage)
                                {
                                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgSucAnfrageSent, App.MessageBoxButtons.Ok, (dlg, eb) =>
                                    {
                                        SwitchToMeineAnfragen(AppResourceTexts.btnMeineAnfragen);
                                    });
                                }
                                else
                                {
                                    // The button pair is chosen per platform, and the same
                                    // per-platform choice picks which button counts as the
                                    // positive answer below.
                                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgSucAnfrageSentGetPush,
                                                                   DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                                                                               App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                                                                               App.MessageBoxButtons.Ok | App.MessageBoxButtons.Cancel),
                                                                   (dlg, eb) =>
                                                                   {
                                                                       if (eb.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes,
                                                                                                                           App.MessageBoxButtons.Yes,
                                                                                                                           App.MessageBoxButtons.Ok))
                                                                       {
                                                                           // The positive answer adds a push tag for the new
                                                                           // request number under the connection's
                                                                           // municipality, with the subject in its label and no
                                                                           // delay; with either answer the view then switches
                                                                           // to the own-requests list.
                                                                           OnSwitchContent(this, new ActionLoadEventArgs()
                                                                           {
                                                                               ActionValue = new pushTags()
                                                                               {
                                                                                   Gnr = httpConnection.Gnr,
                                                                                   Onr = onr,
                                                                                   OnrGnr = httpConnection.Gnr,
                                                                                   FunktionTypId = 7167,
                                                                                   Bez = "Anfrage:" + sBetreff,
                                                                                   PushDelay = 0
                                                                               },
                                                                               TypeOfAction = ActionType.PushTagAdd
                                                                           });
                                                                       }
                                                                       SwitchToMeineAnfragen(AppResourceTexts.btnMeineAnfragen);
                                                                   });
                                }

                                //ANALYTICS
                                Dictionary<string, string> parameters = new Dictionary<string, string>();
                                // The analytics event carries only the mobile name of the
                                // configured municipality.
                                parameters.Add("gemeinde", Tools.instanceConfig.MobileName);

                                App.LogEvent.Invoke("sentInquiry", parameters);
                            }
                            catch (Exception ex)
                            {
                                // A failed send is logged and reported with a generic error; the
                                // form keeps its content so it can be sent again.
                                Logger.Log(ex.ToString());

                                App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotSaveAnfrage, App.MessageBoxButtons.Ok, null);
                            }
                            finally
                            {
                                // Runs on success and on failure alike, so the busy indicator set
                                // above never stays on.
                                busyLoader.setLoading(false);
                            }
                        };
                        slBtnSendCont.GestureRecognizers.Add(tapRecog);

                        addContainer(ContainerType.FullWidth, slBtnSendCont, false, false, null, null, false);

                        #endregion

                        // Waits 250 ms so the form is in place, then, if name, address and e-mail
                        // are all filled, scrolls so that the row before the subject row is at the
                        // top. The scroll itself is queued back onto the main thread.
                        new Task(async () =>
                        {
                            await Task.Delay(250);

                            if (entryBetreff != null)
                            {
                                // nextFocusIfFilled becomes the subject entry only when all three
                                // earlier fields have text; otherwise it is null and no scroll
                                // happens.
                                EntryRender nextFocusIfFilled = (entryName != null && !string.IsNullOrEmpty(entryName.Text) &&
                                                                 entryAnschrift != null && !string.IsNullOrEmpty(entryAnschrift.Text) &&
                                                                 entryEMail != null && !string.IsNullOrEmpty(entryEMail.Text)) ? entryBetreff : null;

                                if (nextFocusIfFilled != null && nextFocusIfFilled.Parent != null)
                                {
                                    // The subject entry's parent is its row in slForm; index - 1
                                    // is the spacer after the phone row, so scrolling to it puts
                                    // the subject row near the top.
                                    int index = slForm.Children.IndexOf((View)nextFocusIfFilled.Parent);
                                    if (index > 0)
                                    {
                                        var scrollItem = slForm.Children[index - 1];
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            await scrollView.ScrollToAsync(scrollItem, ScrollToPosition.Start, false);
                                        });
                                    }
                                }
                            }
                        }).Start();
                    });
                }
            }
        }

        /// <summary>
        /// Each row has a single column with an even or odd theme background, the padding of the
        /// content area, a word-wrapped title bound to the item's Title property, and the arrow
        /// added by AddArrowToList.
        /// </summary>
        protected Xamarin.Forms.DataTemplate getListItemTemplate(bool even)
        {
            return new Xamarin.Forms.DataTemplate(() =>
            {
                Grid grid = new Grid()
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition()
                    }
                };
                grid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.Instance.ColorBackgroundEven) : nameof(ThemeColor.Instance.ColorBackgroundOdd)));
                grid.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0,
                                             LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                StackLayout slTxt = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };

                TextLabel tlTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                tlTitle.LineBreakMode = LineBreakMode.WordWrap;
                tlTitle.SetBinding(Label.TextProperty, "Title");
                slTxt.Children.Add(tlTitle);

                grid.Children.Add(slTxt, 0, 0);

                AddArrowToList(grid);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Adds picked files until four are held. When the limit is reached the message is shown
        /// and the rest of this batch is dropped. Duplicates are found by file name only. For
        /// example, with three held and three new files, the first is added, the second triggers
        /// the message and the third is never looked at.
        /// </summary>
        private void addFoto(App.FotoData[] files)
        {
            //max 4 Files
            int maxFilesCount = 4;

            foreach (App.FotoData file in files)
            {
                Logger.Log("> " + file.FileName);

                if (fotoFiles.Count >= maxFilesCount)
                {
                    App.GetMessageBoxDialog.Invoke(AppResourceTexts.dlgTitleNote, string.Format(AppResourceTexts.dlgErrMaxFotos, maxFilesCount), App.MessageBoxButtons.Ok, null);
                    return;
                }

                // A file with a name already in the list is skipped silently, even if its content
                // differs.
                if (!fotoFiles.Where(s => s.FileName == file.FileName).Any())
                {
                    //last item add picture in picturefield
                    fotoFiles.Add(file);
                    {
                        // Shows the strip on the first added picture; the tap handler below hides
                        // it again when none are left.
                        slFiles.IsVisible = true;

                        TaggedImage img = new TaggedImage
                        {
                            Source = ImageSource.FromStream(() =>
                            {
                                // Each call copies the file data into a new stream, rewinding the
                                // source first and the copy afterwards, so the image loader gets
                                // its own stream at position 0 while msFileData remains for the
                                // upload.
                                MemoryStream ms = new MemoryStream();
                                file.msFileData.Seek(0, SeekOrigin.Begin);
                                file.msFileData.CopyTo(ms);
                                ms.Seek(0, SeekOrigin.Begin);

                                return ms;
                            })
                        };
                        img.WidthRequest = 60;
                        img.HeightRequest = 60;
                        img.Aspect = Aspect.AspectFit;
                        // Accessibility text for the thumbnail; the leading phrase is left out on
                        // iOS.
                        img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") +
                                      " " + file.FileName + ". " + AppResourceTexts.sprclicktoopenpic;

                        slFiles.Children.Add(img);

                        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                        // The FotoData rides along as CommandParameter, so the tap handler can
                        // remove exactly the matching list entry.
                        tapGestureRecognizer.CommandParameter = file;

                        tapGestureRecognizer.Tapped += (st, et) =>
                        {
                            // Removes both the thumbnail and its file, so what is shown and what
                            // is sent stay in step.
                            slFiles.Children.Remove((Image)st);
                            fotoFiles.Remove((App.FotoData)((TappedEventArgs)et).Parameter);
                            if (fotoFiles.Count == 0)
                            {
                                slFiles.IsVisible = false;
                            }

                        };
                        img.GestureRecognizers.Add(tapGestureRecognizer);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the text of an EditorRender or an EntryRender, trimmed, into Value; empty or null
        /// text leaves Value null and counts as invalid, and so does any other input type. The
        /// field is then coloured red when invalid and transparent otherwise.
        /// </summary>
        private bool isInputInvalid(InputView input, string validationExpression, out string Value)
        {
            Value = null;
            if (input is EditorRender && !string.IsNullOrEmpty(((EditorRender)input).Text))
            {
                Value = ((EditorRender)input).Text.Trim();
            }
            if (input is EntryRender && !string.IsNullOrEmpty(((EntryRender)input).Text))
            {
                Value = ((EntryRender)input).Text.Trim();
            }

            // Regex.IsMatch only needs a match somewhere in the text, so "\w+" accepts any value
            // that contains at least one word character; for example " - a" is trimmed to "- a"
            // and passes because of the "a".
            if (string.IsNullOrEmpty(Value) || !Regex.IsMatch(Value, validationExpression))
            {
                input.BackgroundColor = ThemeColor.Instance.ColorRed;
                return true;
            }
            else
            {
                input.BackgroundColor = Color.Transparent;
                return false;
            }
        }

        /// <summary>
        /// Refills name, e-mail, address and phone from the profile settings, which the send
        /// handler has just written outside kiosk mode, and empties the request text.
        /// </summary>
        private void ClearAnfrageForm()
        {
            entryName.Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileVorname, "");
            entryEMail.Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileEmail, "");
            editorAnfrage.Text = "";
            entryAnschrift.Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profileAnschrift, "");
            entryTelefon.Text = SqlDatabase.getSetting<string>(0, userSetting.SettingType.profilAT, "");

            // The thumbnails and their files are cleared together only when the photo area exists,
            // that is in the extended form outside kiosk mode.
            if (slFiles != null)
            {
                slFiles.Children.Clear();
                slFiles.IsVisible = false;
                if (fotoFiles != null)
                {
                    fotoFiles.Clear();
                }
            }

            // Removing the marker means the next request is sent without coordinates unless a new
            // one is set.
            if (map != null && map.markerData != null)
            {
                map.markerData = null;
            }
        }

        /// <summary>
        /// Opens the request list with a menu item that carries the given text; in kiosk mode
        /// nothing happens, so the view stays where it is.
        /// </summary>
        private void SwitchToMeineAnfragen(string text)
        {
            if (App.KioskGnr <= 0)
            {
                OnSwitchContent(this, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.AnfrageList,
                    SourceItemData = new menuItem() { Text = text, KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.AnfrageList }
                });
            }
        }

        /// <summary>
        /// Set in the constructor and toggled by the GPS lookup and the send handler.
        /// </summary>
        private busyIndicatorView busyLoader;

        /// <summary>
        /// Null whenever no category drop-down was built; the send handler then uses setType
        /// instead.
        /// </summary>
        FilterCombo comboKategorie;

        /// <summary>
        /// Photos chosen for the next send, at most four, in the order they were added; null unless
        /// the extended form was built.
        /// </summary>
        List<App.FotoData> fotoFiles;
        /// <summary>
        /// Holds one thumbnail per entry in fotoFiles; its visibility follows whether any are left.
        /// </summary>
        StackLayout slFiles;

        /// <summary>
        /// Only the extended compose form assigns this; the detail display uses its own local map.
        /// </summary>
        private MapViewRender map;

        /// <summary>
        /// The entry fields are created anew by each form build and read by the send handler, the
        /// delayed focus step and ClearAnfrageForm.
        /// </summary>
        EntryRender entryName;
        EntryRender entryAnschrift;
        EntryRender entryEMail;
        EntryRender entryTelefon;
        EntryRender entryBetreff;
        EditorRender editorAnfrage;

        /// <summary>
        /// Last width seen by OnSizeAllocated; starts at 0 so the first allocation always updates
        /// the map height.
        /// </summary>
        double curWidth = 0;

        /// <summary>
        /// Carries the request being answered and the answer number from a reply button into a new
        /// compose form; it has no own display content and loads no JSON, so every override returns
        /// null or false.
        /// </summary>
        public class AnfrageAntwortHelper : itemBase
        {
            /// <summary>
            /// The request being answered; its number, category, sender, phone, e-mail and title
            /// are used to prefill and link the reply.
            /// </summary>
            public anfrageItem anfrage;
            /// <summary>
            /// Number of the answer being replied to; 0 when none, and sent to setAnfrage together
            /// with the request number.
            /// </summary>
            public int antwortOnr = 0;

            protected override string getImage()
            {
                return null;
            }

            protected override string getSubTitle()
            {
                return null;
            }

            protected override string getTitle()
            {
                return null;
            }

            protected override bool loadJsonData(bool jsonIsList, jsonDataItem source)
            {
                return false;
            }
        }
    }
}
