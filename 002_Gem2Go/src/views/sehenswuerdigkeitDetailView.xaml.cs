/*
 * Builds the detail page for one record fetched from the server, plus optional calendar and event
 * lists tied to it. loadDetailData first waits on the network: it fetches the record, fills
 * itemData, and then fetches the two related lists when the record's flags ask for them. All page
 * changes are then queued onto the main thread in one lambda. That lambda adds the action bar
 * items, the start elements and the page sections in a fixed order. The template builders produce
 * list rows and highlight tiles whose taps end in DoSwitchContent, which turns the tap into a
 * navigation request.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.XForms.Shimmer;
using Xamarin.Forms;

namespace Gem2Go.views {
    /// <summary>
    /// Detail page that keeps the loaded record in itemData and lays out its sections through the
    /// container helpers it inherits.
    /// </summary>
    public class sehenswuerdigkeitDetailView : MasterDetailView {

        Xamarin.Forms.CarouselView carousel;
        TorreviaAbsolutelayout alCarousel;
        Grid gridCarousel;
        ImageSourceValueConverter imageSrcConverter;

        /// <summary>
        /// Scratch header label shared by several sections of the page-building lambda; each
        /// section assigns a new label here before handing it to addContainer, so the field only
        /// ever points at the most recent one.
        /// </summary>
        TextLabel lbl;

        /// <summary>
        /// Record shown on this page; loadDetailData fills it through loadFromJson and
        /// getOnMapClickData reads its coordinates and pin data.
        /// </summary>
        sehenswuerdigkeitItem itemData { get; set; }

        /// <summary>
        /// Starts with an empty record so getOnMapClickData and the page-building code always have
        /// an instance to read, even before any data is loaded.
        /// </summary>
        public sehenswuerdigkeitDetailView() {
            itemData = new sehenswuerdigkeitItem();
        }

        /// <summary>
        /// Sharing is offered for every record of this page, whatever its content.
        /// </summary>
        public override bool CanShare() {
            return true;
        }

        /// <summary>
        /// Returns the map data for a single pin built from the record's coordinates, title, photo
        /// and icon fields; with no record it returns null.
        /// </summary>
        public override mapViewData getOnMapClickData() {
            if (itemData == null) { return null; }
            // The pin list always holds exactly one entry, the current record.
            var mapData = new mapViewData() { Pins = new List<mapViewDataPin>() };
            mapData.Pins.Add(new mapViewDataPin() {
                Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title, PinFoto = itemData.foto, PinIcon = itemData.MapIcon, PinIconDesc = itemData.MapIconDesc
            });
            return mapData;
        }

        /// <summary>
        /// Loads the record and its related lists, then builds the page; nothing is added when the
        /// first request returns null or an empty list.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data) {
            // The function name and the detailonr and onrgnr query values all come from the loader
            // data; .Result blocks until the list arrives, and only the first element is used
            // afterwards.
            var items = connection.getDataList<jsonSehenswuerdigkeitListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()), new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            if (items != null && items.Count > 0) {
                List<jsonKalenderListItem> calenderList = null;
                var calenderItems = new List<kalenderItem>();
                List<jsonVeranstaltungListItem> veranstaltungList = null;
                var veranstaltungItems = new List<veranstaltungItem>();
                // Must run before the related-list requests below, because they read onrAsInt and
                // onrGnrAsInt from the freshly loaded record.
                itemData.loadFromJson(connection.Gnr, false, items[0]);
                // Both stacks are created unconditionally so the main-thread lambda can test their
                // child counts; they stay empty when a flag is off or a list comes back empty.
                StackLayout slKalender = new StackLayout();
                StackLayout slVeranstaltungen = new StackLayout();
                // The calendar list is requested only when the record's showkalendar flag is true;
                // a null flag counts as false.
                if (items[0].showkalendar == true) {
                    calenderList = connection.getDataList<jsonKalenderListItem>(Gem2GoHttpConnection.Gem2GoFunktion.kalenderListKtOrt.ToString(), new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()), new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;
                    if (calenderList != null && calenderList.Count > 0) {
                        // The header is created only once the list has entries, so an empty result
                        // leaves slKalender without children and the block is skipped later.
                        Label lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblKalenderTermine;
                        calenderItems = new List<kalenderItem>();
                        // Every calendar entry returned is converted, unlike the event list below,
                        // which is capped.
                        for (int i = 0; i < calenderList.Count; i++) {
                            kalenderItem tmp = new kalenderItem();
                            tmp.loadFromJson(connection.Gnr, true, calenderList[i]);
                            if (tmp != null) {
                                calenderItems.Add(tmp);
                            }
                        }
                        // This list view is embedded inside the page as one section, with its
                        // height set explicitly further down.
                        TorreviaListView rlvKalender = new TorreviaListView(false);
                        // Decides whether the row templates reserve an image column: one entry
                        // with a non-empty foto is enough to give every row that column.
                        var hasImages = calenderItems.Any(x => !string.IsNullOrEmpty(x.foto));
                        // Even and odd rows get separate templates that differ only in the themed
                        // background colour they bind.
                        AlternateColorDataTemplateSelector selector = new AlternateColorDataTemplateSelector();
                        selector.EvenTemplate = getKalenderItemTemplate(hasImages, false, true);
                        selector.OddTemplate = getKalenderItemTemplate(hasImages, false, false);
                        rlvKalender.ItemTemplate = selector;
                        rlvKalender.ItemsSource = new ObservableCollection<itemBase>(calenderItems.AsEnumerable());
                        // The list is sized to fit all rows: a fixed 10 units scaled by
                        // reduzeFaktor plus one list-item height per row; for example, a factor of
                        // 1, a row height of 50 and 3 entries give 10 + 150 = 160.
                        rlvKalender.HeightRequest = 10 * LayoutSettings.reduzeFaktor + LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * calenderItems.Count;
                        // Tapping a calendar row passes the tapped item to DoSwitchContent, which
                        // opens it with the kalenderListItemKtOrt function.
                        rlvKalender.ItemTapped += (s, e) => { DoSwitchContent(s, e, Gem2GoHttpConnection.Gem2GoFunktion.kalenderListItemKtOrt); };
                        // RowHeight takes an int, so a fractional layout height is truncated (50.8
                        // becomes 50), while HeightRequest above uses the untruncated value.
                        rlvKalender.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        slKalender.Children.Add(lblHeader);
                        slKalender.Children.Add(rlvKalender);
                    }
                }
                // The event list follows the same pattern as the calendar block, gated by the
                // record's showva flag.
                if (items[0].showva == true) {
                    veranstaltungList = connection.getDataList<jsonVeranstaltungListItem>(Gem2GoHttpConnection.Gem2GoFunktion.vaListKtOrt.ToString(), new KeyValuePair<string, string>("detailonr", itemData.onrAsInt.ToString()), new KeyValuePair<string, string>("onrgnr", itemData.onrGnrAsInt.ToString())).Result;
                    if (veranstaltungList != null && veranstaltungList.Count > 0) {
                        Label lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lblHeader.Text = AppResourceTexts.lblVeranstaltungsTermine;
                        veranstaltungItems = new List<veranstaltungItem>();
                        // At most five events are shown; a response with eight entries keeps only
                        // the first five in server order.
                        foreach (var item in veranstaltungList.Take(5)) {
                            veranstaltungItem tmpVeranstaltung = new veranstaltungItem();
                            tmpVeranstaltung.loadFromJson(connection.Gnr, true, item);
                            if (tmpVeranstaltung != null) {
                                veranstaltungItems.Add(tmpVeranstaltung);
                            }
                        }
                        TorreviaListView rlvVeranstaltung = new TorreviaListView(false);
                        // Here the image check reads the Foto property of the event items.
                        var hasImages = veranstaltungItems.Any(x => !string.IsNullOrEmpty(x.Foto));
                        AlternateColorDataTemplateSelector selector = new AlternateColorDataTemplateSelector();
                        // Event rows reuse the calendar row templates, so both lists look alike
                        // and bind the same Title, SubTitle, Image and HasImage properties.
                        selector.EvenTemplate = getKalenderItemTemplate(hasImages, false, true);
                        selector.OddTemplate = getKalenderItemTemplate(hasImages, false, false);
                        rlvVeranstaltung.ItemTemplate = selector;
                        rlvVeranstaltung.ItemsSource = new ObservableCollection<itemBase>(veranstaltungItems.AsEnumerable());
                        rlvVeranstaltung.HeightRequest = 10 * LayoutSettings.reduzeFaktor + LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * veranstaltungItems.Count;
                        // Tapping an event row opens it with the veranstatltungListItem function.
                        rlvVeranstaltung.ItemTapped += (s, e) => { DoSwitchContent(s, e, Gem2GoHttpConnection.Gem2GoFunktion.veranstatltungListItem); };
                        rlvVeranstaltung.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        slVeranstaltungen.Children.Add(lblHeader);
                        slVeranstaltungen.Children.Add(rlvVeranstaltung);
                    }
                }
                // Everything from here on changes the visible page, so it is queued onto the main
                // thread; the lists built above are captured by the lambda.
                Device.BeginInvokeOnMainThread(() => {
                    // Tracks whether a section that uses this flag has already been added; those
                    // sections put a separator line above themselves only when it is already true.
                    bool first = false;
                    // Only one phone action is added, taken from the first non-empty number in
                    // this order: adrtel1, adrtel2, KonTel1, KonTel2, VorTel1, each paired with
                    // the names of the same person.
                    if (!string.IsNullOrEmpty(itemData.adrtel1)) {
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = itemData.adrtel1, Vorname = itemData.adrvorname, Nachname = itemData.adrnachname });
                    } else if (!string.IsNullOrEmpty(itemData.adrtel2)) {
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = itemData.adrtel2, Vorname = itemData.adrvorname, Nachname = itemData.adrnachname });
                    } else if (!string.IsNullOrEmpty(itemData.KonTel1)) {
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = itemData.KonTel1, Vorname = itemData.KonVorname1, Nachname = itemData.KonNachname1, TitelVorangestellt = itemData.KonTitel1, TitelNachgestellt = itemData.KonHTitel1 });
                    } else if (!string.IsNullOrEmpty(itemData.KonTel2)) {
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = itemData.KonTel2, Vorname = itemData.KonVorname2, Nachname = itemData.KonNachname2, TitelVorangestellt = itemData.KonTitel2, TitelNachgestellt = itemData.KonHTitel2 });
                    } else if (!string.IsNullOrEmpty(itemData.VorTel1)) {
                        addActionBarItem(ActionType.Telefon, new ContactData() { Telefon1 = itemData.VorTel1, Vorname = itemData.VorVorname, Nachname = itemData.VorNachname, TitelVorangestellt = itemData.VorTitel, TitelNachgestellt = itemData.VorHTitel });
                    }
                    // The mail action uses the same fallback idea: adremail, then KonEmail1,
                    // KonEmail2 and VorEmail, and no mail action when all are empty.
                    ContactData mailTmp = null;
                    if (!string.IsNullOrEmpty(itemData.adremail)) {
                        mailTmp = new ContactData() { EMail = itemData.adremail, Vorname = itemData.adrvorname, Nachname = itemData.adrnachname };
                    } else if (!string.IsNullOrEmpty(itemData.KonEmail1)) {
                        mailTmp = new ContactData() { EMail = itemData.KonEmail1, Vorname = itemData.KonVorname1, Nachname = itemData.KonNachname1, TitelVorangestellt = itemData.KonTitel1, TitelNachgestellt = itemData.KonHTitel1 };
                    } else if (!string.IsNullOrEmpty(itemData.KonEmail2)) {
                        mailTmp = new ContactData() { EMail = itemData.KonEmail2, Vorname = itemData.KonVorname2, Nachname = itemData.KonNachname2, TitelVorangestellt = itemData.KonTitel2, TitelNachgestellt = itemData.KonHTitel2 };
                    } else if (!string.IsNullOrEmpty(itemData.VorEmail)) {
                        mailTmp = new ContactData() { EMail = itemData.VorEmail, Vorname = itemData.VorVorname, Nachname = itemData.VorNachname, TitelVorangestellt = itemData.VorTitel, TitelNachgestellt = itemData.VorHTitel };
                    }
                    if (mailTmp != null) {
                        addActionBarItem(ActionType.Mail, mailTmp);
                    }
                    // The variable is reused for the contact action, so it is reset first to keep
                    // a mail contact from leaking into the contact action.
                    mailTmp = null;
                    // The address person wins when any of first name, last name or firm is set;
                    // otherwise the first contact person with a name, then the second, and finally
                    // the Vor person when VorTel1 is set.
                    if (!string.IsNullOrEmpty(itemData.adrvorname) || !string.IsNullOrEmpty(itemData.adrnachname) || !string.IsNullOrEmpty(itemData.adrfirma)) {
                        // When adrfirma is set, the first name is blanked and the firm name goes
                        // into Nachname; without a firm the person's first and last names are used
                        // as they are.
                        mailTmp = new ContactData() { Vorname = string.IsNullOrEmpty(itemData.adrfirma) ? itemData.adrvorname : "", Nachname = string.IsNullOrEmpty(itemData.adrfirma) ? itemData.adrnachname : itemData.adrfirma, Mobile = itemData.adrtel2, Telefon1 = itemData.adrtel1, Strasse = itemData.konstrasse, Hausnummer = itemData.konhnr, Plz = itemData.konplz, Ort = itemData.konstadt };
                    } else if (!string.IsNullOrEmpty(itemData.KonVorname1) || !string.IsNullOrEmpty(itemData.KonNachname1)) {
                        mailTmp = new ContactData() { Vorname = itemData.KonVorname1, Nachname = itemData.KonNachname1, TitelVorangestellt = itemData.KonTitel1, TitelNachgestellt = itemData.KonHTitel1, Telefon1 = itemData.KonTel1, Strasse = itemData.KonAdress1, EMail = itemData.KonEmail1 };
                    } else if (!string.IsNullOrEmpty(itemData.KonVorname2) || !string.IsNullOrEmpty(itemData.KonNachname2)) {
                        mailTmp = new ContactData() { Vorname = itemData.KonVorname2, Nachname = itemData.KonNachname2, TitelVorangestellt = itemData.KonTitel2, TitelNachgestellt = itemData.KonHTitel2, Telefon1 = itemData.KonTel2, Strasse = itemData.KonAdress2, EMail = itemData.KonEmail2 };
                    } else if (!string.IsNullOrEmpty(itemData.VorTel1)) {
                        mailTmp = new ContactData() { Vorname = itemData.VorVorname, Nachname = itemData.VorNachname, TitelVorangestellt = itemData.VorTitel, TitelNachgestellt = itemData.VorHTitel, Telefon1 = itemData.VorTel1 };
                    }
                    if (mailTmp != null) {
                        addActionBarItem(ActionType.Contact, mailTmp);
                    }
                    // Must follow the action bar calls above, because its last argument depends on
                    // whether any action bar item was added.
                    LoadStartElements(itemData.Image, itemData.Title, null, !hasActionBarItems());
                    addActionsGrid();
                    // The HTML description comes first among the sections that use the first flag,
                    // so it never gets a separator above it.
                    if (!string.IsNullOrEmpty(itemData.text)) {
                        WebViewRender w = new WebViewRender(false, false, true);
                        w.HtmlBodyContent = itemData.text;
                        if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        first = true;
                        addContainer(MasterDetailView.ContainerType.FullWidth, w);
                    }

                    // The opening-hours section appears when there is opening-hours HTML or a
                    // status other than unspecified; otherwise the Zeiten block below is tried
                    // instead.
                    if (!string.IsNullOrEmpty(itemData.oeffnungszeiten) || itemData.Oeffnungsstatus != Oeffnungsstatus.unspecified) {
                        if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        first = true;
                        TextLabel lblOpening = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        // This label carries the Oeffnungszeitenue text and is attached as the
                        // header of both the status row and the HTML block.
                        lblOpening.Text = itemData.Oeffnungszeitenue;

                        // Only open and closed add a coloured status line (green or red); any
                        // other status adds none.
                        switch (itemData.Oeffnungsstatus) {
                            case Oeffnungsstatus.open:
                                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lbl.Text = AppResourceTexts.lblNowOpen;
                                lbl.TextColor = Color.Green;
                                addContainer(MasterDetailView.ContainerType.Content, lbl, lblOpening);
                                break;
                            case Oeffnungsstatus.closed:
                                lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                                lbl.Text = AppResourceTexts.lblNowClosed;
                                lbl.TextColor = Color.Red;
                                addContainer(MasterDetailView.ContainerType.Content, lbl, lblOpening);
                                break;
                        }
                        // The HTML opening hours are added only when present, so a status on its
                        // own produces just the status line.
                        if (!string.IsNullOrEmpty(itemData.oeffnungszeiten)) {
                            WebViewRender w = new WebViewRender(true, false, true);
                            w.HtmlBodyContent = itemData.oeffnungszeiten;
                            addContainer(MasterDetailView.ContainerType.FullWidth, w, lblOpening);
                        }
                    } else if (!string.IsNullOrEmpty(itemData.Zeiten)) {
                        // Fallback when there are neither opening hours nor a status: the Zeiten
                        // HTML is shown under its own header.
                        if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        first = true;
                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblNotdienstZeiten;

                        WebViewRender w = new WebViewRender(true, false, true);
                        w.HtmlBodyContent = itemData.Zeiten;
                        addContainer(MasterDetailView.ContainerType.FullWidth, w, lbl);
                    }
                    // addContactBlock can return null, which is taken here to mean there is
                    // nothing to show; a separator and the block are added only for a non-null
                    // result.
                    var tmpStack = addContactBlock(AppResourceTexts.contactAdress, new ContactBlockData() { Plz = itemData.adrplz, Ort = itemData.adrort, Strasse = itemData.adrstrasse, Hausnummer = itemData.adrhnr, Web = itemData.adrlink, WebBez = itemData.adrlinkbez });
                    if (tmpStack != null) {
                        addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        addContainer(MasterDetailView.ContainerType.Content, tmpStack, true, true);
                    }
                    // The contact block combines the adr names, firm, phones and email with the
                    // kon address fields.
                    tmpStack = addContactBlock(AppResourceTexts.contactContact, new ContactBlockData() { Bezeichnung = itemData.adrfirma, Vorname = itemData.adrvorname, Nachname = itemData.adrnachname, Plz = itemData.konplz, Ort = itemData.konstadt, Strasse = itemData.konstrasse, Hausnummer = itemData.konhnr, Telefon1 = itemData.adrtel1, Telefon2 = itemData.adrtel2, EMail = itemData.adremail });
                    if (tmpStack != null) {
                        addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        addContainer(MasterDetailView.ContainerType.Content, tmpStack, true, true);
                    }
                    // The two separate person blocks (Vor and Kon) are added only when TypId is
                    // not exactly "2".
                    if (itemData.TypId != "2") {
                        // The Vor block is built only when a first or last name exists; its header
                        // is VorFunktion when set, otherwise the generic contact text.
                        tmpStack = string.IsNullOrEmpty(itemData.VorVorname) && string.IsNullOrEmpty(itemData.VorNachname) ? null : addContactBlock(!string.IsNullOrEmpty(itemData.VorFunktion) ? itemData.VorFunktion : AppResourceTexts.contactContact, new ContactBlockData() { Vorname = itemData.VorVorname, Nachname = itemData.VorNachname, TitelVorangestellt = itemData.VorTitel, TitelNachgestellt = itemData.VorHTitel, Plz = itemData.VorPlz, Ort = itemData.VorOrt, Hausnummer = itemData.VorHNr, Strasse = itemData.VorStrasse, EMail = itemData.VorEmail, Telefon1 = itemData.VorTel1 });
                        if (tmpStack != null) {
                            if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                            first = true;
                            addContainer(MasterDetailView.ContainerType.Content, tmpStack, true, true);
                        }
                        // Both Kon blocks are built first and added afterwards in order 1 then 2,
                        // each with the same name check and function-or-default header as the Vor
                        // block.
                        var tmpStackKon1 = string.IsNullOrEmpty(itemData.KonVorname1) && string.IsNullOrEmpty(itemData.KonNachname1) ? null : addContactBlock(!string.IsNullOrEmpty(itemData.KonFunktion1) ? itemData.KonFunktion1 : AppResourceTexts.contactContact, new ContactBlockData() { Vorname = itemData.KonVorname1, Nachname = itemData.KonNachname1, TitelVorangestellt = itemData.KonTitel1, TitelNachgestellt = itemData.KonHTitel1, Plz = itemData.KonPlz1, Ort = itemData.KonOrt1, Hausnummer = itemData.KonHNr1, Strasse = itemData.KonStrasse1, EMail = itemData.KonEmail1, Telefon1 = itemData.KonTel1 });
                        var tmpStackKon2 = string.IsNullOrEmpty(itemData.KonVorname2) && string.IsNullOrEmpty(itemData.KonNachname2) ? null : addContactBlock(!string.IsNullOrEmpty(itemData.KonFunktion2) ? itemData.KonFunktion2 : AppResourceTexts.contactContact, new ContactBlockData() { Vorname = itemData.KonVorname2, Nachname = itemData.KonNachname2, TitelVorangestellt = itemData.KonTitel2, TitelNachgestellt = itemData.KonHTitel2, Plz = itemData.KonPlz2, Ort = itemData.KonOrt2, Hausnummer = itemData.KonHNr2, Strasse = itemData.KonStrasse2, EMail = itemData.KonEmail2, Telefon1 = itemData.KonTel2 });
                        if (tmpStackKon1 != null) {
                            if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                            first = true;
                            addContainer(MasterDetailView.ContainerType.Content, tmpStackKon1, true, true);
                        }
                        if (tmpStackKon2 != null) {
                            if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                            first = true;
                            addContainer(MasterDetailView.ContainerType.Content, tmpStackKon2, true, true);
                        }
                    }
                    // The directions section collects its header and HTML in one stack.
                    if (!string.IsNullOrEmpty(itemData.anfahrt)) {
                        StackLayout slAnfahrt = new StackLayout();
                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblAnfahrt;
                        slAnfahrt.Children.Add(lbl);
                        WebViewRender w = new WebViewRender(true, false, true);
                        w.HtmlBodyContent = itemData.anfahrt;
                        slAnfahrt.Children.Add(w);
                        // Whether a separator goes above this block depends on the first flag, but
                        // the block leaves the flag as it is.
                        if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        addContainer(MasterDetailView.ContainerType.Content, slAnfahrt, true, true);
                    }
                    // The products HTML is shown under its own header when present.
                    if (!string.IsNullOrEmpty(itemData.produkte)) {
                        if (first) { addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine()); }
                        first = true;
                        lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                        lbl.Text = AppResourceTexts.lblProducts;

                        WebViewRender w = new WebViewRender(true, false, true);
                        w.HtmlBodyContent = itemData.produkte;
                        addContainer(MasterDetailView.ContainerType.FullWidth, w, lbl);
                    }
                    // The Vor HTML is added without a header or a separator line.
                    if (!string.IsNullOrEmpty(itemData.VorHtml)) {
                        WebViewRender w = new WebViewRender(true, false, true);
                        // The custom link handling below is attached only when App.KioskGnr is
                        // greater than zero; otherwise the view keeps its default link behaviour.
                        if (App.KioskGnr > 0) {
                            w.AllowLinkKlick = true;
                            // Links starting with "http" are opened inside the app as an HTML link
                            // item in the generic view, and the handler returns true;
                            // "about:blank" returns false; any other link returns true.
                            w.OnNavigateTo += (wb, u) => {
                                string link = u.ToString();
                                if (link.StartsWith("http")) {
                                    OnSwitchContent(this, new LoadContentEventArgs() { SourceItemData = new htmlLinkItem() { Url = link }, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.htmllinkitem, Target = LoadContentEventArgs.SwitchTarget.GenericView });
                                    return true;
                                } else if (link == "about:blank") {
                                    return false;
                                } else {
                                    return true;
                                }
                            };
                        }
                        w.HtmlBodyContent = itemData.VorHtml;
                        addContainer(MasterDetailView.ContainerType.FullWidth, w);
                    }
                    // The map is added when at least one coordinate is a number; a valid latitude
                    // with a NaN longitude still adds it.
                    if (!double.IsNaN(itemData.Latitude) || !double.IsNaN(itemData.Longitude)) {
                        addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                        addContainer(MasterDetailView.ContainerType.FullWidth, ViewContainer.GetMap(new mapViewDataPin() { Latitude = itemData.Latitude, Longitude = itemData.Longitude, PinTitle = itemData.Title, PinFoto = itemData.foto, PinIcon = itemData.MapIcon, PinIconDesc = itemData.MapIconDesc }, connection, this), true, true);
                        // Enables the map bar button, which works alongside getOnMapClickData.
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }

                    // This separator is added whenever the record's ShowKalendar flag is true,
                    // even if the calendar stack stays empty.
                    if (itemData.ShowKalendar == true) {
                        addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());
                    }
                    // The related lists go last, each only when its stack received a header and
                    // list above.
                    if (slKalender.Children.Count > 0) {
                        addContainer(MasterDetailView.ContainerType.Content, slKalender, true, true);
                    }
                    if (slVeranstaltungen.Children.Count > 0) {
                        addContainer(MasterDetailView.ContainerType.Content, slVeranstaltungen, true, true);
                    }
                });
            }
        }

        /// <summary>
        /// Builds a list row template with an optional leading column holding either a two-line
        /// date or a thumbnail with a loading shimmer, then the title and subtitle, then an arrow.
        /// </summary>
        protected DataTemplate getKalenderItemTemplate(bool hasImages, bool hasDateView, bool even) {
            return new DataTemplate(() => {
                // The first column is as wide as a list image when a date is shown, as wide as an
                // image plus spacing when images are shown, and 0 otherwise, so rows without
                // images start at the left edge.
                var grd = new Grid() { Padding = new Thickness(hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) : 0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0), ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = hasDateView ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) : (hasImages ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : 0) }, new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) } } };
                // Alternate-row colours come from a theme binding, so they follow the active
                // theme's even or odd colour.
                grd.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);

                View mainImage = null;
                // The date view stacks day over month in two equal rows, with the day pushed to
                // the bottom and the month to the top so they meet in the middle.
                if (hasDateView) {
                    var ltmp = new Grid() { RowSpacing = 0, ColumnSpacing = 0, ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) } }, Padding = new Thickness(5,0,0,0),
                            RowDefinitions = new RowDefinitionCollection { new RowDefinition(), new RowDefinition() }
                    };
                    var lblDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    // The Binding constructor takes the converter parameter "dd" and the string
                    // format "{0}.", so whatever the converter returns gets a trailing period.
                    lblDate.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "dd", "{0}."));
                    lblDate.HorizontalOptions = LayoutOptions.Center;
                    lblDate.VerticalOptions = LayoutOptions.End;
                    ltmp.Children.Add(lblDate, 0, 0);
                    var lblDate2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                    lblDate2.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, new ListSourceValueConverter(), "MM", "{0}."));
                    lblDate2.HorizontalOptions = LayoutOptions.Center;
                    lblDate2.VerticalOptions = LayoutOptions.Start;
                    ltmp.Children.Add(lblDate2, 0, 1);
                    mainImage = ltmp;
                } else if(hasImages) {
                    var img = new CachedImageFF();
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    // The image is made one unit shorter than the layout setting.
                    img.HeightRequest = img.HeightRequest - 1;
                    var shimmer = new SfShimmer();
                    Grid gridMain = new Grid {
                        ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                        RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } }
                    };
                    var boxBackground = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                    boxBackground.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    gridMain.Children.Add(boxBackground, 0, 0);
                    // The shimmer draws over a themed background box that matches the row colour,
                    // so the placeholder blends with even and odd rows.
                    shimmer.CustomView = gridMain;
                    shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    // The shimmer copies the image size, so this must come after the image layout
                    // and height adjustment above.
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;
                    var aLayoutImg = new AbsoluteLayout();
                    aLayoutImg.Children.Add(shimmer);
                    aLayoutImg.Children.Add(img);
                    // Once the image has loaded, the shimmer is stopped and hidden on the main
                    // thread, since AfterLoading may be raised elsewhere.
                    img.AfterLoading += (sender, ev) => { Device.BeginInvokeOnMainThread(() => { shimmer.IsActive = false; shimmer.IsVisible = false; }); };
                    // The shimmer runs and both views are visible only while the bound item
                    // reports HasImage.
                    shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
                    img.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                    // The image URL is bound through the imageSrcConverter field.
                    img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, imageSrcConverter);
                    shimmer.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                    // The image's alternative text follows the title label: each time the title
                    // text changes, it is rebuilt, with the localized image prefix added on every
                    // platform except iOS.
                    lblTitle.PropertyChanged += (sender, ev) => {
                        if (ev.PropertyName == Label.TextProperty.PropertyName) {
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " :"") + " " + lblTitle.Text;
                        }
                    };
                    mainImage = aLayoutImg;
                }
                // The leading view is centred vertically in its cell (proportional y of 0.5,
                // autosize width and height of -1) inside its own AbsoluteLayout.
                if (mainImage != null) {
                    AbsoluteLayout.SetLayoutBounds(mainImage, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(mainImage, AbsoluteLayoutFlags.YProportional);
                    grd.Children.Add(new AbsoluteLayout { Children = { mainImage } }, 0, 0);
                }
                // The title and subtitle sit in the star-sized second column and are centred
                // vertically.
                var slMain = new StackLayout() { VerticalOptions = LayoutOptions.CenterAndExpand };
                lblTitle.SetBinding(Label.TextProperty, "Title");
                slMain.Children.Add(lblTitle);
                var lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                slMain.Children.Add(lblSubTitle);
                grd.Children.Add(slMain, 1, 0);
                // The arrow is added to the grid after the content columns are filled.
                AddArrowToList(grd);
                // Returns a ViewCell because ListView rows need cells.
                return new ViewCell { View = grd };
            });
        }

        /// <summary>
        /// Builds a highlight tile template: a darkened image sized by the given converter, centred
        /// white title and subtitle text, a read-more line, and a shimmer shown until the image
        /// loads; tapping the tile navigates to the item.
        /// </summary>
        protected DataTemplate getHighLightTemplate(ImageSourceValueConverter isvc) {
            return new DataTemplate(() => {
                // Horizontal padding is half the normal content spacing on each side.
                var grd = new Grid {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                    RowDefinitions = new RowDefinitionCollection { new RowDefinition() },
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0)
                };
                var img = new CachedImageFF();
                // The converter's preferred size fixes the image size, and the shimmer copies it
                // further down.
                img.HeightRequest = isvc.PreferedHeight;
                img.WidthRequest = isvc.PreferedWidth;
                img.Aspect = Aspect.AspectFill;
                // The image is hidden from accessibility, so screen readers only reach the texts.
                AutomationProperties.SetIsInAccessibleTree(img, false);
                img.VerticalOptions = LayoutOptions.Start;
                AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.SizeProportional);
                // getDarkedImage returns the AbsoluteLayout that holds the image; the text stack
                // and the shimmer are added to it later.
                var aLayout = getDarkedImage(img);
                AbsoluteLayout.SetLayoutBounds(aLayout, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(aLayout, AbsoluteLayoutFlags.SizeProportional);
                // The text stack fills the tile and centres its content, with 5 units of vertical
                // padding.
                var slText = new StackLayout() { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Padding=new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),5,LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),5) };
                var lbltitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
                // Titles are limited to two lines and cut at the end.
                lbltitle.Lines = 2;
                lbltitle.LineBreakMode = LineBreakMode.TailTruncation;
                lbltitle.VerticalTextAlignment = TextAlignment.Center;
                lbltitle.HorizontalTextAlignment = TextAlignment.Center;
                lbltitle.TextColor = Color.White;
                var lblsubtitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                lblsubtitle.VerticalTextAlignment = TextAlignment.Center;
                lblsubtitle.HorizontalTextAlignment = TextAlignment.Center;
                lblsubtitle.TextColor = Color.White;
                // The read-more label uses the subtitle style with underlined text and is shown
                // only when the bound item reports HasBezeichnung.
                var lblstrich = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                lblstrich.VerticalTextAlignment = TextAlignment.Center;
                lblstrich.HorizontalTextAlignment = TextAlignment.Center;
                lblstrich.Text = AppResourceTexts.lblWeiterlesen;
                lblstrich.TextDecorations=TextDecorations.Underline;
                slText.Children.Add(lbltitle);
                slText.Children.Add(lblsubtitle);
                slText.Children.Add(lblstrich);
                AbsoluteLayout.SetLayoutBounds(slText, new Rectangle(0, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(slText, AbsoluteLayoutFlags.SizeProportional);
                aLayout.Children.Add(slText);
                // Unlike the list rows, the tile shimmer always uses the even background colour.
                Syncfusion.XForms.Shimmer.SfShimmer shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                Grid gridMain = new Grid {
                    ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } },
                    RowDefinitions = new RowDefinitionCollection { new RowDefinition { Height = GridLength.Star } }
                };
                var boxBackground = new BoxView { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                boxBackground.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                gridMain.Children.Add(boxBackground, 0, 0);
                shimmer.CustomView = gridMain;
                shimmer.WidthRequest = img.WidthRequest;
                shimmer.HeightRequest = img.HeightRequest;
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.SizeProportional);
                // Inserting at index 1 draws the shimmer above the child at index 0 and below
                // children added after it, including the text stack, so the text stays readable
                // while loading; the layout already holds the text stack, so the index is valid.
                aLayout.Children.Insert(1, shimmer);
                // The shimmer hides itself on the main thread once the image has loaded, as in the
                // list rows.
                img.AfterLoading += (sender, ev) => { Device.BeginInvokeOnMainThread(() => { shimmer.IsActive = false; shimmer.IsVisible = false; }); };
                lbltitle.SetBinding(Label.TextProperty, "Title");
                lblsubtitle.SetBinding(Label.TextProperty, "SubTitle");
                lblstrich.SetBinding(Label.IsVisibleProperty, "HasBezeichnung");
                img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, isvc);
                grd.Children.Add(aLayout, 0, 0);
                var tapImg = new TapGestureRecognizer();
                // The tap passes the bound Item as its parameter, and DoSwitchContent reads it
                // from TappedEventArgs.Parameter.
                tapImg.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                // These tiles navigate with the sehenswuerdigkeitItem function, which falls into
                // the final branch of DoSwitchContent.
                tapImg.Tapped += (sender, ev) => { DoSwitchContent(sender, ev, Gem2GoHttpConnection.Gem2GoFunktion.sehenswuerdigkeitItem); };
                grd.GestureRecognizers.Add(tapImg);
                // The tile grid is made an accessibility element everywhere except iOS.
                if (Device.RuntimePlatform != Device.iOS) {
                    AutomationProperties.SetIsInAccessibleTree(grd, true);
                }
                return grd;
            });
        }
        /// <summary>
        /// Turns a list tap or gesture tap into a navigation request for the generic view; any
        /// other kind of event args does nothing.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e, Gem2GoHttpConnection.Gem2GoFunktion fnkt) {
            if (e is ItemTappedEventArgs) {
                // List taps forward the tapped item as itemBase, along with the tile position from
                // _loaderData; an item that is not an itemBase throws an InvalidCastException.
                OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, KachelPosition = _loaderData.KachelPosition, SourceItemData = (itemBase)((ItemTappedEventArgs)e).Item });
            } else if (e is TappedEventArgs) {
                // For the event list and news category functions, a new gelbeseiteItem is built:
                // it copies onr and onrgnr from the tapped item and takes its label from the
                // events or news text.
                if (fnkt == Gem2GoHttpConnection.Gem2GoFunktion.vaListKtOrt || fnkt == Gem2GoHttpConnection.Gem2GoFunktion.newsKategorieItem) {
                    // The tap parameter must be a gelbeseiteItem for these two functions; any
                    // other type throws an InvalidCastException.
                    gelbeseiteItem tmpItem = (gelbeseiteItem)((TappedEventArgs)e).Parameter;
                    OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, SourceItemData = new gelbeseiteItem() { Bez = fnkt == Gem2GoHttpConnection.Gem2GoFunktion.vaListKtOrt ? AppResourceTexts.lblVeranstaltungen : AppResourceTexts.lblNews, onr = tmpItem.onr, onrgnr = tmpItem.onrgnr } });
                } else {
                    // Every other function forwards the tap parameter cast to newsItem, and the
                    // tile position is not passed on, unlike in the list-tap branch.
                    OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = fnkt, SourceItemData = (newsItem)((TappedEventArgs)e).Parameter });
                }
            }
        }

    }
}
