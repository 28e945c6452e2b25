/*
 * Shows the detail page of one gemeindebetrieb entry. loadDetailData fetches the record by
 * DetailOnr and DetailOnrGnr, then on the main thread fills itemData and builds the page from it.
 * Phone, mail and contact action bar items are added first, because LoadStartElements needs to
 * know whether any exist. The address block, opening times, HTML text, persons list, extra HTML
 * and map are then appended in turn. The local flag hadWidhContent puts a separator line before
 * the address, text and persons blocks only when something came before them. getOnMapClickData
 * reads the same itemData, and tapping a person goes through DoSwitchContent.
 */
using System;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.sql;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class gemeindebetriebDetailView : MasterDetailView
    {
        /// <summary>
        /// Assigned only inside the main-thread callback of loadDetailData; until then it is null
        /// and getOnMapClickData returns null.
        /// </summary>
        private gemeindebetriebItem itemData { get; set; }
        public gemeindebetriebDetailView() : base()
        {
            itemData = null;
        }

        public override bool CanShare()
        {
            return true;
        }
        /// <summary>
        /// Navigates only for list taps; any other event args are ignored. The tapped item is cast
        /// to itemBase and becomes the source of a GenericView load for the given function.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            if (e is ItemTappedEventArgs)
            {
                this.OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item
                });
            }
        }
        /// <summary>
        /// Returns a single pin built from itemData, or null while no record has been loaded.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            if (itemData == null)
                return null;

            mapViewData mapData = new mapViewData() { Pins = new List<mapViewDataPin>() };
            mapData.Pins.Add(new mapViewDataPin()
            {
                Latitude = itemData.Latitude,
                Longitude = itemData.Longitude,
                PinTitle = itemData.Title,
                PinFoto = itemData.Foto,
                PinIcon = itemData.MapIcon,
                PinIconDesc = itemData.MapIconDesc,
            });
            return mapData;
        }
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Waits synchronously on the request through Result; the record is selected by its
            // detail onr and onrgnr, sent as the parameters detailonr and onrgnr.
            List<jsonGemeindeBetriebListItem> gemeindeBetrieblist = connection.getDataList<jsonGemeindeBetriebListItem>(
                   data.Funktion.ToString(),
                   new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                   new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;

            // The page is built only for a result of exactly one record; a null, empty or
            // multi-entry list leaves the page unbuilt and itemData null.
            if (gemeindeBetrieblist != null && gemeindeBetrieblist.Count == 1)
            {
                // The itemData assignment and all view changes run on the UI thread.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // Becomes true once the address, text, persons or map block has been added, so
                    // later blocks know to insert a separator line before themselves.
                    bool hadWidhContent = false;

                    this.itemData = new gemeindebetriebItem();
                    // Fills the item from the single JSON record using the connection's Gnr; the
                    // list view passes true where this passes false.
                    this.itemData.loadFromJson(connection.Gnr, false, gemeindeBetrieblist[0]);


                   
                    // Actionbuttons
                    if (!String.IsNullOrEmpty(this.itemData.AdrTel1))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Telefon,
                            new ContactData() 
                            { 
                                Telefon1 = this.itemData.AdrTel1,
                                Nachname = this.itemData.Title
                            },
                            null, null, null, false);
                    else if (!String.IsNullOrEmpty(this.itemData.AdrTel2))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Telefon,
                            new ContactData()
                            {
                                Telefon1 = this.itemData.AdrTel2,
                                Nachname = this.itemData.Title
                            },
                            null, null, null, false);
                    else if (!String.IsNullOrEmpty(this.itemData.KonTel1))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Telefon,
                            new ContactData()
                            {
                                Telefon1 = this.itemData.KonTel1,
                                Vorname = this.itemData.KonVorname,
                                Nachname = this.itemData.KonNachname,
                                TitelVorangestellt = this.itemData.KonTitel,
                                TitelNachgestellt = this.itemData.KonHTitel
                            },
                            null, null, null, false);

                    // The phone action above uses the first non-empty number of AdrTel1, AdrTel2
                    // and KonTel1, so at most one phone action is added. Mail works the same way:
                    // the entry's own address is preferred over the contact person's, and at most
                    // one mail action is added.
                    if (!String.IsNullOrEmpty(this.itemData.AdrEmail))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Mail,
                            new ContactData() { EMail = this.itemData.AdrEmail, Nachname = this.itemData.Title },
                            null, null, null, false);
                    else if (!String.IsNullOrEmpty(this.itemData.KonEmail))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Mail,
                            new ContactData()
                            {
                                EMail = this.itemData.KonEmail,
                                Vorname = this.itemData.KonVorname,
                                Nachname = this.itemData.KonNachname,
                                TitelVorangestellt = this.itemData.KonTitel,
                                TitelNachgestellt = this.itemData.KonHTitel
                            },
                            null, null, null,false);

                    // The contact action uses the entry's address data when a street or first
                    // phone number is set. Otherwise it falls back to the contact person's data if
                    // that person has a first or last name. With neither, no contact action is
                    // added.
                    if (!String.IsNullOrEmpty(this.itemData.AdrStrasse) || !String.IsNullOrEmpty(this.itemData.AdrTel1))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Contact,
                            new ContactData()
                            {
                                Nachname = this.itemData.Title,
                                Telefon1 = this.itemData.AdrTel1,
                                Mobile = this.itemData.AdrTel2,
                                Strasse = this.itemData.AdrStrasse,
                                Hausnummer = this.itemData.AdrHNr,
                                Plz = this.itemData.AdrPlz,
                                Ort = this.itemData.AdrOrt,
                                EMail = this.itemData.AdrEmail,
                                Web = this.itemData.AdrLink,
                            },
                            null, null, null, false);
                    else if (!String.IsNullOrEmpty(this.itemData.KonVorname) || !String.IsNullOrEmpty(this.itemData.KonNachname))
                        this.addActionBarItem(
                            MasterDetailView.ActionType.Contact,
                            new ContactData()
                            {
                                Vorname = this.itemData.KonVorname,
                                Nachname = this.itemData.KonNachname,
                                TitelVorangestellt = this.itemData.KonTitel,
                                TitelNachgestellt = this.itemData.KonHTitel,
                                Telefon1 = this.itemData.KonTel1,
                                Strasse = this.itemData.KonAdress,
                                EMail = this.itemData.KonEmail
                            },
                            null, null, null, false);

                    // Must follow all addActionBarItem calls, because its last argument is true
                    // only when none was added, e.g. for an entry with no phone, mail, street or
                    // contact name.
                    this.LoadStartElements(
                        this.itemData.Image,
                        this.itemData.Title,
                        null,
                        !this.hasActionBarItems());

                    //Actions hinzufügen
                    addActionsGrid(false);

                    // The address block is built here but placed later: before the HTML text when
                    // Darstellungkontakttypid is 4200, after it otherwise. A null result is
                    // treated as no block.
                    StackLayout adressContainer = this.addContactBlock(
                        AppResourceTexts.contactAdress,
                        new MasterDetailView.ContactBlockData()
                        {
                            Strasse = itemData.AdrStrasse,
                            Hausnummer = itemData.AdrHNr,
                            Plz = itemData.AdrPlz,
                            Ort = itemData.AdrOrt,
                            Telefon1 = itemData.AdrTel1,
                            Telefon2 = itemData.AdrTel2,
                            EMail = itemData.AdrEmail,
                            Web = itemData.AdrLink,
                            WebBez = itemData.AdrLinkBez,
                        });

                    // The later checks compare against the same value, so the address block and
                    // opening times are each added exactly once, either here or after the text.
                    if (this.itemData.Darstellungkontakttypid == 4200)
                    {
                        if (adressContainer != null)
                        {
                            // hadWidhContent is always false at this point, so no line is added
                            // above the address block here.
                            if(hadWidhContent)
                                this.addContainer(
                                              MasterDetailView.ContainerType.Line,
                                               LayoutSettings.getLayoutLine());
                            hadWidhContent = true;
                            this.addContainer(
                                 MasterDetailView.ContainerType.Content,
                                 adressContainer,
                                 true, true);
                        }
                        // AddOeffnungszeiten renders Zeiten too, when it is set.
                        this.AddOeffnungszeiten();
                    }

                    //HTML-Text
                    if (!String.IsNullOrEmpty(this.itemData.Text))
                    {
                        // The body text is shown full width with bouncing turned off.
                        WebViewRender webView = new WebViewRender(false, false, true)
                        {
                            NoBounces = true
                        };

                        // On iOS, NoWebViewResize is set and the view is told to fill and expand
                        // in both directions.
                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            webView.NoWebViewResize = true;
                            webView.VerticalOptions = LayoutOptions.FillAndExpand;
                            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
                        }

                        if (hadWidhContent)
                            this.addContainer(
                                          MasterDetailView.ContainerType.Line,
                                           LayoutSettings.getLayoutLine());
                        hadWidhContent = true;

                        this.addContainer(
                                  MasterDetailView.ContainerType.FullWidth,
                                  webView);

                        webView.HtmlBodyContent = this.itemData.Text;
                    }

                    // In every layout other than 4200, opening times and then the address follow
                    // the text.
                    if (this.itemData.Darstellungkontakttypid != 4200)
                    {
                        this.AddOeffnungszeiten();
                    }
                    if (adressContainer != null && this.itemData.Darstellungkontakttypid != 4200)
                    {
                        if (hadWidhContent)
                            this.addContainer(
                                          MasterDetailView.ContainerType.Line,
                                           LayoutSettings.getLayoutLine());
                        hadWidhContent = true;
                        this.addContainer(
                             MasterDetailView.ContainerType.Content,
                             adressContainer,
                             true, true);
                    }

                    //Fuehrungspersonen
                    List<fuehrungspersonItem> personen = new List<fuehrungspersonItem>();
                    // Persons are collected in a fixed order: Person1 to Person3, then all
                    // Mitarbeiter. Null slots and a null or empty Mitarbeiter list are skipped, so
                    // an entry without anyone adds neither a list nor a separator.
                    if (this.itemData.Person1 != null)
                        personen.Add(this.itemData.Person1);
                    if (this.itemData.Person2 != null)
                        personen.Add(this.itemData.Person2);
                    if (this.itemData.Person3 != null)
                        personen.Add(this.itemData.Person3);
                    if (this.itemData.Mitarbeiter != null && this.itemData.Mitarbeiter.Count > 0)
                        personen.AddRange(this.itemData.Mitarbeiter);



                    if (personen.Count > 0)
                    {
                        TorreviaListView lvPersons = new TorreviaListView(false);
                        // Scrolling is off and the height below is set to fit every row, so the
                        // whole list is shown at full height.
                        lvPersons.CanScroll = false;
                        lvPersons.ItemsSource = new ObservableCollection<itemBase>(personen);
                        // Tapping a person opens its FHRPERSON view; SelectedItem is then cleared
                        // so the row does not stay selected.
                        lvPersons.ItemTapped += (object sender, ItemTappedEventArgs e) =>
                        {
                            DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.FHRPERSON);
                            lvPersons.SelectedItem = null;
                        };

                        lvPersons.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        // E.g. a row height of 60 and 3 persons give 60 * 3 + 5 = 185.
                        lvPersons.HeightRequest = (lvPersons.RowHeight * personen.Count) + 5;
                       
                        AlternateColorDataTemplateSelector personenTamplate = new AlternateColorDataTemplateSelector();
                        // Even and odd rows use alternating templates. The third flag is false
                        // only when the app runs as FensaRen.
                        personenTamplate.EvenTemplate = getPersonItemTemplateItem(true, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
                        personenTamplate.OddTemplate = getPersonItemTemplateItem(false, false, (App.ApplicationRunAs != App.AppRunAs.FensaRen));
                        lvPersons.ItemTemplate = personenTamplate;


                        if (hadWidhContent)
                            this.addContainer(
                                          MasterDetailView.ContainerType.Line,
                                           LayoutSettings.getLayoutLine());
                        hadWidhContent = true;

                        this.addContainer(
                            MasterDetailView.ContainerType.ListOnDetail,
                            lvPersons);
                    }

                    //HTML-Text
                    if (!String.IsNullOrEmpty(this.itemData.VorHtml))
                    {
                        // The extra HTML block is added without a separator line and does not set
                        // hadWidhContent.
                        WebViewRender webView = new WebViewRender(true, false, true);

                        // Link clicks are enabled only in kiosk mode, when KioskGnr is above zero;
                        // each navigation is then passed to OnNavigateTo.
                        if (App.KioskGnr > 0)
                        {
                            webView.AllowLinkKlick = true;
                            webView.OnNavigateTo += (s, u) =>
                            {
                                var url = u.ToString();
                                // URLs starting with http, which includes https, are opened inside
                                // the app as a GnrICEXY generic view carrying the URL, and the
                                // handler returns true.
                                if (url.StartsWith("http"))
                                {
                                    this.OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        SourceItemData = new htmlLinkItem() { Url = url },
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.GnrICEXY,
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                                    });
                                    return true;
                                }
                                // Any other URL also returns true, except about:blank, which
                                // returns false.
                                return url != "about:blank";
                            };
                        }

                        webView.HtmlBodyContent = this.itemData.VorHtml;
                        
                        this.addContainer(
                            MasterDetailView.ContainerType.FullWidth,
                            webView);
                    }

                    //Map
                    if (!double.IsNaN(this.itemData.Latitude) && !double.IsNaN(this.itemData.Longitude))
                    {
                        // The map always gets a separator line, whatever hadWidhContent holds.
                        this.addContainer(
                                      MasterDetailView.ContainerType.Line,
                                       LayoutSettings.getLayoutLine());

                        this.addContainer(
                            MasterDetailView.ContainerType.FullWidth,
                            ViewContainer.GetMap(
                            new mapViewDataPin()
                            {
                                Latitude = itemData.Latitude,
                                Longitude = itemData.Longitude,
                                PinTitle = itemData.Title,
                                PinFoto = itemData.Foto,
                                PinIcon = itemData.MapIcon,
                                PinIconDesc = itemData.MapIconDesc,
                                ClickInfo = null
                            },
                            connection, this, null), true, true);

                        // The map bar button is enabled only here, when both coordinates are set.
                        this.OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                        
                        hadWidhContent = true;
                    }
                });
            }
        }
        /// <summary>
        /// Adds the opening-times section. A green or red now-open/closed header, together with the
        /// overview text, is added only for the isOpen and isClosed statuses; other statuses add no
        /// status header. The HTML of Oeffnungszeiten and Zeiten then goes into one full-width
        /// container. When Oeffnungszeiten is empty, Zeiten gets its own container under a generic
        /// header. Nothing is added when both HTML parts are empty and there is no open/closed
        /// status.
        /// </summary>
        private void AddOeffnungszeiten()
        {
            WebViewRender webView = null;
            WebViewRender webViewIntro = null;
            TextLabel headerViews = null;

            if (!String.IsNullOrEmpty(this.itemData.Oeffnungszeiten) || this.itemData.Oeffnungsstatus != Oeffnungsstatus.none)
            {
                TextLabel headerUebersicht = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                headerUebersicht.Text = this.itemData.Oeffnungszeitenue;

                TextLabel headerOeffngsStatus = null;
                switch (this.itemData.Oeffnungsstatus)
                {
                    case Oeffnungsstatus.isOpen:
                        headerOeffngsStatus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        headerOeffngsStatus.Text = AppResourceTexts.lblNowOpen;
                        headerOeffngsStatus.TextColor = Xamarin.Forms.Color.Green;
                        this.addContainer(
                            MasterDetailView.ContainerType.Content,
                            headerOeffngsStatus, headerUebersicht);
                        break;
                    case Oeffnungsstatus.isClosed:
                        headerOeffngsStatus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        headerOeffngsStatus.Text = AppResourceTexts.lblNowClosed;
                        headerOeffngsStatus.TextColor = Xamarin.Forms.Color.Red;
                        this.addContainer(
                            MasterDetailView.ContainerType.Content,
                            headerOeffngsStatus, headerUebersicht);
                        break;
                }

                // Built here but added at the end, so that Zeiten can join the same container.
                if (!string.IsNullOrEmpty(this.itemData.Oeffnungszeiten))
                {
                    webView = new WebViewRender(true, false, true);
                    webView.HtmlBodyContent = this.itemData.Oeffnungszeiten;
                }
            }


            if (!String.IsNullOrEmpty(this.itemData.Zeiten))
            {
                // The generic open-times label is used only when there is no Oeffnungszeiten HTML;
                // otherwise headerViews stays null.
                if (String.IsNullOrEmpty(this.itemData.Oeffnungszeiten))
                {
                    headerViews = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                    headerViews.Text = AppResourceTexts.lblOpenTimes;
                }
                    
                
                webViewIntro = new WebViewRender(true, false, true);
                webViewIntro.HtmlBodyContent = this.itemData.Zeiten;
            }
            // E.g. with Oeffnungszeiten empty, status isOpen and Zeiten set, the green header has
            // already been added, webView stays null, and webViewIntro is added with the
            // open-times label. With both HTML parts set, webView, null, webViewIntro and
            // headerViews are passed in that order.
            if(webView != null)
                this.addContainer(
                    MasterDetailView.ContainerType.FullWidth,
                    webView, null,
                    webViewIntro,
                    headerViews);
            else if (webViewIntro != null)
                this.addContainer(
                    MasterDetailView.ContainerType.FullWidth,
                    webViewIntro, headerViews);
        }
    }
}
