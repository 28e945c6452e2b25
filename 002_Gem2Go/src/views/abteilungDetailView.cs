/*
 * Builds the detail page for one abteilung record and for the person, Verordnung and Gebuehr lists
 * linked to it. loadDetailData sends the record request and then three follow-up requests, one
 * after another, and waits on each result. It posts every UI change to the main thread with
 * Device.BeginInvokeOnMainThread. The first main-thread callback builds the header, action bar,
 * text, contact block, map and three hidden placeholder sections. Each later callback fills one
 * placeholder through locals captured in loadDetailData and makes it visible. Tapped list rows
 * raise OnSwitchContent with a target function chosen per list.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class abteilungDetailView : MasterDetailView
    {
        /// <summary>
        /// Sized from the ListImage layout width and height, each cast to int, so it requests
        /// images at list-thumbnail size.
        /// </summary>
        private ImageSourceValueConverter imageSrcConverter;

        /// <summary>
        /// Stays null until the first main-thread callback in loadDetailData runs, so
        /// getOnMapClickData can be called before loading finishes.
        /// </summary>
        private abteilungItem itemData { get; set; }

        public abteilungDetailView() : base()
        {
            this.imageSrcConverter = new ImageSourceValueConverter()
            {
                PreferedWidth = ((int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage)),
                PreferedHeight = ((int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage))
            };
            this.itemData = null;
        }

        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Acts only when e is an ItemTappedEventArgs; other event args are ignored without error.
        /// The tapped item is cast to itemBase and passed on with the given function as a
        /// GenericView target.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt)
        {
            ItemTappedEventArgs ev = (e as ItemTappedEventArgs);
            if (ev != null)
                this.OnSwitchContent(sender, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = fnkt,
                    SourceItemData = (itemBase)ev.Item
                });
        }

        public override mapViewData getOnMapClickData()
        {
            // Before the record has loaded there is nothing to pin, so callers receive null.
            if (this.itemData == null)
                return null;

            mapViewData ret = new mapViewData()
            {
                Pins = new List<mapViewDataPin>()
            };
            // Always exactly one pin: the loaded record's coordinates, with its title as the
            // label.
            ret.Pins.Add(new mapViewDataPin()
            {
                Latitude = this.itemData.Latitude,
                Longitude = this.itemData.Longitude,
                PinTitle = this.itemData.Title,
            });

            return ret;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Waits synchronously via .Result. The record is looked up by the detail onr and its
            // onrgnr, passed as strings.
            List<jsonAbteilungListItem> abteilunglist = connection.getDataList<jsonAbteilungListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
            }).Result;
            // Builds the page only when exactly one record comes back; an empty, null or multi-row
            // result leaves the page empty.
            if (abteilunglist != null && abteilunglist.Count == 1)
            {
                // Declared outside the callback so the later list callbacks can reach the
                // placeholders created inside it. They stay null until that callback runs, which
                // is why each later callback checks them.
                StackLayout slPerson = null;
                TorreviaListView lvPersons = null;
                BoxView personLine = null;
                StackLayout slVerordnung = null;
                TorreviaListView lvVerordnung = null;
                BoxView verordnungLine = null;
                StackLayout slGebuehr = null;
                TorreviaListView lvGebuehr = null;
                BoxView gebuehrLine = null;

                Device.BeginInvokeOnMainThread(() =>
                {
                    bool bContentAdded = false;
                    this.itemData = new abteilungItem();
                    this.itemData.loadFromJson(connection.Gnr, false, abteilunglist[0]);
                    // Each action is added only if its field is non-empty; for example, a record
                    // with a phone number but no email gets only the Telefon action.
                    if(!String.IsNullOrEmpty(this.itemData.Tel))
                        this.addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = this.itemData.Tel }, null, null, null, false);
                    if (!String.IsNullOrEmpty(this.itemData.Email))
                        this.addActionBarItem(ActionType.Mail, new ContactData() { EMail = this.itemData.Email }, null, null, null, false);
                    if (!String.IsNullOrEmpty(this.itemData.Title))
                    {
                        // The Contact action needs a title and at least one of phone or email. It
                        // bundles the address fields with them.
                        if (!String.IsNullOrEmpty(this.itemData.Tel) || !String.IsNullOrEmpty(this.itemData.Email))
                            this.addActionBarItem(ActionType.Contact, new ContactData() { Nachname = this.itemData.Title, Telefon1 = this.itemData.Tel, Strasse = this.itemData.Strasse, Hausnummer = this.itemData.HNr, Plz = this.itemData.Plz, Ort = this.itemData.Ort, EMail = this.itemData.Email }, null, null, null, false);
                    }

                    // Must come after all addActionBarItem calls, because it passes true only when
                    // hasActionBarItems finds none.
                    this.LoadStartElements(this.itemData.Foto, this.itemData.Title, null, !this.hasActionBarItems(), false, true, false);
                    this.addActionsGrid(false);

                    if (!String.IsNullOrEmpty(this.itemData.Text) || !String.IsNullOrEmpty(this.itemData.Zimmer) || !String.IsNullOrEmpty(this.itemData.Amtsgebaeude))
                    {
                        // bContentAdded is still false at this point, so no separator is ever
                        // placed above the text block.
                        if (bContentAdded)
                            this.addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine(), null, null, null);
                        bContentAdded = true;
                        WebViewRender ctlText = new WebViewRender(false, false, true);
                        string htmlText = this.itemData.Text;
                        // Appends labelled lines to the HTML text, with a <br /> only when
                        // something is already there. Example: empty Text, Amtsgebaeude "A" and
                        // Zimmer "3" give "<b>{AmtsgebaeudeUe}:</b> A<br /><b>{lblZimmer}:</b> 3".
                        // A whitespace-only value passes the outer check but is skipped here.
                        if (!String.IsNullOrWhiteSpace(this.itemData.Amtsgebaeude))
                            htmlText += (!String.IsNullOrEmpty(htmlText) ? "<br />" : "") + "<b>" + this.itemData.AmtsgebaeudeUe + ":</b> " + this.itemData.Amtsgebaeude;
                        if (!String.IsNullOrWhiteSpace(this.itemData.Zimmer))
                            htmlText += (!String.IsNullOrEmpty(htmlText) ? "<br />" : "") + "<b>" + AppResourceTexts.lblZimmer + ":</b> " + this.itemData.Zimmer;

                        ctlText.HtmlBodyContent = htmlText;
                        this.addContainer(ContainerType.FullWidth, ctlText);
                    }
                    // A null result adds nothing and leaves bContentAdded unchanged.
                    StackLayout slContactData = this.addContactBlock(AppResourceTexts.contactAdress, new ContactBlockData() { Plz = this.itemData.Plz, Ort = this.itemData.Ort, Strasse = this.itemData.Strasse, Hausnummer = this.itemData.HNr, Telefon1 = this.itemData.Tel, EMail = this.itemData.Email });
                    if (slContactData != null)
                    {
                        if (bContentAdded)
                            this.addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine(), null, null, null);
                        bContentAdded = true;
                        this.addContainer(ContainerType.Content, slContactData);
                    }

                    // This starts the person placeholder. It and the later placeholders are added
                    // hidden and empty, so their position on the page is fixed now even though
                    // their data arrives later.
                    slPerson = new StackLayout();
                    slPerson.IsVisible = false;
                    lvPersons = new TorreviaListView();
                    lvPersons.CanScroll = false;
                    // Rows open function fnkt030. Clearing SelectedItem afterwards lets the same
                    // row be tapped again.
                    lvPersons.ItemTapped += (sender, e) => { this.DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.fnkt030); lvPersons.SelectedItem = null; };
                    lvPersons.RowHeight = ((int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem));
                    AlternateColorDataTemplateSelector personselector = new AlternateColorDataTemplateSelector();
                    // The third argument is false only when the app runs as FensaRen.
                    personselector.EvenTemplate = base.getPersonItemTemplateItem(true, false, !(App.ApplicationRunAs == App.AppRunAs.FensaRen));
                    personselector.OddTemplate = base.getPersonItemTemplateItem(false, false, !(App.ApplicationRunAs == App.AppRunAs.FensaRen));
                    lvPersons.ItemTemplate = personselector;
                    // personLine is created only if text or a contact block came first, so it may
                    // remain null. After this point bContentAdded is always true, so the
                    // Verordnung and Gebuehr separators are always created.
                    if (bContentAdded)
                    {
                        this.addContainer(MasterDetailView.ContainerType.Line, personLine = LayoutSettings.getLayoutLine(), null, null, null);
                        personLine.IsVisible = false;
                    }
                    bContentAdded = true;
                    this.addContainer(ContainerType.ListOnDetail, slPerson);

                    slVerordnung = new StackLayout();
                    slVerordnung.IsVisible = false;
                    lvVerordnung = new TorreviaListView();
                    lvVerordnung.CanScroll = false;
                    // Verordnung rows open function fnkt117 and are then deselected.
                    lvVerordnung.ItemTapped += (sender, e) => { this.DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.fnkt117); lvVerordnung.SelectedItem = null; };
                    lvVerordnung.RowHeight = ((int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem));
                    AlternateColorDataTemplateSelector selector = new AlternateColorDataTemplateSelector();
                    selector.EvenTemplate = base.getSimpleItemTemplate(true);
                    selector.OddTemplate = base.getSimpleItemTemplate(false);
                    lvVerordnung.ItemTemplate = selector;
                    if (bContentAdded)
                    {
                        this.addContainer(MasterDetailView.ContainerType.Line, verordnungLine = LayoutSettings.getLayoutLine(), null, null, null);
                        verordnungLine.IsVisible = false;
                    }
                    bContentAdded = true;
                    this.addContainer(ContainerType.ListOnDetail, slVerordnung);

                    slGebuehr = new StackLayout();
                    slGebuehr.IsVisible = false;
                    lvGebuehr = new TorreviaListView();
                    lvGebuehr.CanScroll = false;
                    lvGebuehr.ItemTapped += (sender, e) =>
                    {
                        gebuehrItem gbuItem = e.Item as gebuehrItem;
                        // A row marked nurzustaendigkeit with a positive zustaendigkeitOnr goes to
                        // fnkt036 instead of fnkt046.
                        if (gbuItem.nurzustaendigkeit && (gbuItem.zustaendigkeitOnr > 0))
                        {
                            gebuehrItem newItem = (e.Item as gebuehrItem);
                            // Overwrites onr on the tapped list item itself, so the target view
                            // loads the zustaendigkeit record. Example: zustaendigkeitOnr 42 sets
                            // onr to "42".
                            newItem.onr = newItem.zustaendigkeitOnr.ToString();
                            this.OnSwitchContent(sender, new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.fnkt036,
                                SourceItemData = newItem
                            });
                        }
                        else
                        {
                            this.DoSwitchContent(sender, e, Gem2GoHttpConnection.Gem2GoFunktion.fnkt046);
                        }
                        lvGebuehr.SelectedItem = null;
                    };
                    lvGebuehr.RowHeight = ((int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem));
                    AlternateColorDataTemplateSelector gselector = new AlternateColorDataTemplateSelector();
                    gselector.EvenTemplate = base.getSimpleItemTemplate(true);
                    gselector.OddTemplate = base.getSimpleItemTemplate(false);
                    lvGebuehr.ItemTemplate = gselector;
                    if (bContentAdded)
                    {
                        this.addContainer(MasterDetailView.ContainerType.Line, gebuehrLine = LayoutSettings.getLayoutLine(), null, null, null);
                        gebuehrLine.IsVisible = false;
                    }
                    bContentAdded = true;
                    this.addContainer(ContainerType.ListOnDetail, slGebuehr);

                    // This HTML block has no separator before it and does not set bContentAdded.
                    if (!String.IsNullOrEmpty(this.itemData.VorHtml))
                    {
                        WebViewRender ctl = new WebViewRender(true, false, true);
                        // Link clicks are enabled only when App.KioskGnr is positive; otherwise no
                        // navigation handler is attached.
                        if(App.KioskGnr > 0)
                        {
                            ctl.AllowLinkKlick = true;
                            ctl.OnNavigateTo += (s, u) =>
                            {
                                string url = u.ToString();
                                // Any address starting with "http", including https, is opened as
                                // an htmlLinkItem through function fnkt133, and the handler
                                // returns true.
                                if(url.StartsWith("http"))
                                {
                                    this.OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        SourceItemData = new htmlLinkItem()
                                        {
                                            Url = url,
                                        },
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.fnkt133,
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                                    });
                                    return true;
                                }
                                // For non-http addresses the handler returns true unless the
                                // address is exactly about:blank.
                                return (url != "about:blank");
                            };
                        }
                        ctl.HtmlBodyContent = this.itemData.VorHtml;
                        this.addContainer(ContainerType.FullWidth, ctl);
                    }

                    //load map
                    if (!double.IsNaN(this.itemData.Latitude) || !double.IsNaN(this.itemData.Longitude))
                    {
                        // The map is shown when at least one of the two coordinates is not NaN.
                        // The map bar button is then switched on.
                        bContentAdded = true;
                        this.addContainer(ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin()
                        {
                            Latitude = this.itemData.Latitude,
                            Longitude = this.itemData.Longitude,
                            PinTitle = this.itemData.Title,
                        }, connection, this, null), true);
                        this.OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }
                });

                // The follow-up requests run on the calling thread after the first callback has
                // only been posted. They use the onr of the loaded record rather than
                // data.DetailOnr.
                List<jsonFuehrungsPersonListItem> personlist = connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.fnkt040.ToString(), new KeyValuePair<string, string>[]
                {
                        new KeyValuePair<string, string>("detailonr", abteilunglist.First().onrAsInt.ToString()),
                        new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
                }).Result;
                // A null or empty person response leaves the person section and its separator
                // hidden.
                if ((personlist != null) && (personlist.Count > 0))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ObservableCollection<itemBase> vlist = new ObservableCollection<itemBase>();
                        foreach (jsonFuehrungsPersonListItem fktItem in personlist)
                        {
                            // Entries that are null or carry no person are skipped. For the rest,
                            // only the first person is used, tagged with the entry's funktion.
                            if ((fktItem != null) && (fktItem.person.Count > 0))
                            {
                                personItem buItem = new personItem();
                                buItem.loadFromJson(connection.Gnr, false, fktItem.person.First());
                                buItem.Funktion = fktItem.funktion;
                                vlist.Add(buItem);
                            }
                        }

                        // Unlike the other two lists, the person list gets no header label. It
                        // becomes visible even if every entry was skipped, while the separator
                        // shows only when vlist holds at least one item.
                        if (lvPersons != null)
                        {
                            lvPersons.ItemsSource = vlist;

                            slPerson.Children.Add(lvPersons);
                            slPerson.IsVisible = true;
                        }
                        if (personLine != null)
                        {
                            personLine.IsVisible = (vlist.Count > 0);
                        }
                    });
                }

                // The Verordnung request uses function fnkt179 and the same key pair as the person
                // request.
                List<jsonVerordnungListItem> verordnunglist = connection.getDataList<jsonVerordnungListItem>(Gem2GoHttpConnection.Gem2GoFunktion.fnkt179.ToString(), new KeyValuePair<string, string>[]
                {
                                    new KeyValuePair<string, string>("detailonr", abteilunglist.First().onrAsInt.ToString()),
                                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
                }).Result;
                if ((verordnunglist != null) && (verordnunglist.Count > 0))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ObservableCollection<itemBase> vlist = new ObservableCollection<itemBase>();
                        foreach (jsonVerordnungListItem jsonItem in verordnunglist)
                        {
                            verordnungItem buItem = new verordnungItem();
                            buItem.loadFromJson(connection.Gnr, false, jsonItem);
                            vlist.Add(buItem);
                        }

                        if (lvVerordnung != null)
                        {
                            // The header label is added before the list so it appears above the
                            // rows. The section becomes visible only at this point.
                            lvVerordnung.ItemsSource = vlist;
                            TextLabel lblVerordnung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblVerordnung.Text = AppResourceTexts.lblVerordnungen;
                            slVerordnung.Children.Add(lblVerordnung);
                            slVerordnung.Children.Add(lvVerordnung);
                            slVerordnung.IsVisible = true;
                        }
                        if (verordnungLine != null)
                        {
                            verordnungLine.IsVisible = (vlist.Count > 0);
                        }
                    });
                }

                // The Gebuehr request uses function fnkt180 with the same key pair.
                List<jsonGebuehrListItem> gebuehrlist = connection.getDataList<jsonGebuehrListItem>(Gem2GoHttpConnection.Gem2GoFunktion.fnkt180.ToString(), new KeyValuePair<string, string>[]
                {
                                    new KeyValuePair<string, string>("detailonr", abteilunglist.First().onrAsInt.ToString()),
                                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
                }).Result;
                if ((gebuehrlist != null) && (gebuehrlist.Count > 0))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ObservableCollection<itemBase> vlist = new ObservableCollection<itemBase>();
                        foreach (jsonGebuehrListItem jsonItem in gebuehrlist)
                        {
                            gebuehrItem buItem = new gebuehrItem();
                            buItem.loadFromJson(connection.Gnr, false, jsonItem);
                            vlist.Add(buItem);
                        }

                        // Mirrors the Verordnung section: a header label, then the list, then the
                        // section is shown. The separator is shown only when vlist is non-empty.
                        if (lvGebuehr != null)
                        {
                            lvGebuehr.ItemsSource = vlist;
                            TextLabel lblGebuehr = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                            lblGebuehr.Text = AppResourceTexts.lblGebuehren;
                            slGebuehr.Children.Add(lblGebuehr);
                            slGebuehr.Children.Add(lvGebuehr);
                            slGebuehr.IsVisible = true;
                        }
                        if (gebuehrLine != null)
                        {
                            gebuehrLine.IsVisible = (vlist.Count > 0);
                        }
                    });
                }
            }
        }
    }
}
