/*
 * Builds the detail page for one event. It fetches the event's JSON, loads it into an item model
 * on the main thread, and then uses base-class helpers to add action-bar entries, a header, text,
 * contact blocks, optional HTML and a map. The loaded item is kept in a field, so map-click data
 * stays null until a load has returned exactly one record. A calendar inline-event subclass turns
 * each event date into a short time label using the same time rules as the header.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;
using ContactData = Gem2Go.Contracts.ContactData;

using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;
using RedCorners.Forms;
using System.Text;
using Xamarin.Essentials;
using static Gem2Go.views.MasterDetailView;
using Newtonsoft.Json;
using System.Linq;

namespace Gem2Go.views
{
    /// <summary>
    /// This is a typed collection, so inline calendar events can be bound as
    /// TorreviaCalendarInlineEvent.
    /// </summary>
    public class TorreviaCalendarEventCollection : ObservableCollection<TorreviaCalendarInlineEvent> { }
    /// <summary>
    /// Carries one event date in DateItem, and FormattedString derives the displayed time label
    /// from it on each read, so DateItem must be set before the label is read.
    /// </summary>
    public class TorreviaCalendarInlineEvent : CalendarInlineEvent
    {
        /// <summary>
        /// The backing store for the <see cref="FormattedString"/> property.
        /// </summary>
        public static readonly BindableProperty FormattedStringProperty = BindableProperty.Create(nameof(FormattedString), typeof(string), typeof(TorreviaCalendarInlineEvent), null, BindingMode.OneWay);
        public Grid Detail { get; set; }
        public ActionLoadEventArgs CalendarActionLoadEventArgs { get; set; }
        public VeranstaltungDatum DateItem { get; set; }
        public string FormattedString
        {
            get
            {
                // An all-day date shows only the all-day text. Leading commas and spaces are
                // trimmed because the detail header appends the same resource right after the
                // date, while here it stands alone.
                if (DateItem.isGanztaegig) return AppResourceTexts.lblAllDay.TrimStart(new char[] { ',', ' ' });
                // An end time of exactly 23:59:59 counts as open-ended, so only the start is
                // shown. For example, 19:30 to 23:59:59 yields "19:30".
                if (DateItem.dtBis.Hour == 23 && DateItem.dtBis.Minute == 59 && DateItem.dtBis.Second == 59) return DateItem.dtVon.ToString("HH:mm");
                // Otherwise both times are shown, for example 09:00 to 12:30 yields "09:00 -
                // 12:30".
                return DateItem.dtVon.ToString("HH:mm") + " - " + DateItem.dtBis.ToString("HH:mm");
            }
        }
    }

    public class veranstaltungDetailView : MasterDetailView
    {
        /// <summary>
        /// Holds the loaded event; it is null until the main-thread callback in loadDetailData has
        /// run with exactly one record.
        /// </summary>
        veranstaltungItem itemData;

        public veranstaltungDetailView()
        {
            itemData = null;
        }

        public override bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Returns null before an event is loaded. Otherwise it returns a single pin titled with
        /// the venue, or with the event title when the venue is empty, and a click action only when
        /// a venue link exists.
        /// </summary>
        public override mapViewData getOnMapClickData()
        {
            if (itemData == null) return null;

            mapViewData viewData = new mapViewData();
            viewData.Pins = new List<mapViewDataPin>();
            viewData.Pins.Add(new mapViewDataPin
            {
                Latitude = itemData.Latitude,
                Longitude = itemData.Longitude,
                PinTitle = !String.IsNullOrEmpty(itemData.Venue) ? itemData.Venue : itemData.Title,
                PinFoto = itemData.Foto,
                PinIcon = itemData.mapIcon,
                PinIconDesc = itemData.mapIconDesc,
                ClickActionData = String.IsNullOrEmpty(itemData.VenueLink) ? null : new LoadContentByUrlEventArgs { Url = itemData.VenueLink }
            });
            return viewData;
        }

        /// <summary>
        /// Blocks on the request's Result, passing detailonr and onrgnr as query pairs. The page is
        /// built only when exactly one record comes back; a null list, an empty list or several
        /// records leave the view untouched. All UI work is queued to the main thread.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            List<jsonVeranstaltungListItem> veranstaltunglist =
                connection.getDataList<jsonVeranstaltungListItem>(data.Funktion.ToString(),
                    new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                    new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())
                ).Result;
            if (veranstaltunglist != null && veranstaltunglist.Count == 1)
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Tracks whether a separating section has already been added, so a separator
                    // line goes only between sections and never above the first one.
                    bool AddContainerLine = false;
                    itemData = new veranstaltungItem();
                    itemData.loadFromJson(connection.Gnr, false, veranstaltunglist[0]);
                    // At most one telephone action is added, using the first phone number and
                    // falling back to the second.
                    if (!String.IsNullOrEmpty(itemData.KonTel1))
                        addActionBarItem(ActionType.Telefon, new ContactData { Telefon1 = itemData.KonTel1, Vorname = itemData.KonVorname, Nachname = itemData.KonNachname, TitelVorangestellt = itemData.KonTitel, TitelNachgestellt = itemData.KonhTitel });
                    else if (!String.IsNullOrEmpty(itemData.KonTel2))
                        addActionBarItem(ActionType.Telefon, new ContactData { Telefon1 = itemData.KonTel2, Vorname = itemData.KonVorname, Nachname = itemData.KonNachname, TitelVorangestellt = itemData.KonTitel, TitelNachgestellt = itemData.KonhTitel });
                    if (!String.IsNullOrEmpty(itemData.KonEmail))
                        addActionBarItem(ActionType.Mail, new ContactData { EMail = itemData.KonEmail, Vorname = itemData.KonVorname, Nachname = itemData.KonNachname, TitelVorangestellt = itemData.KonTitel, TitelNachgestellt = itemData.KonhTitel });
                    // A full contact action is offered when either the first or the last name is
                    // present.
                    if (!String.IsNullOrEmpty(itemData.KonVorname) || !String.IsNullOrEmpty(itemData.KonNachname))
                        addActionBarItem(ActionType.Contact, new ContactData
                        {
                            Vorname = itemData.KonVorname,
                            Nachname = itemData.KonNachname,
                            TitelVorangestellt = itemData.KonTitel,
                            TitelNachgestellt = itemData.KonhTitel,
                            Mobile = itemData.KonTel2,
                            Telefon1 = itemData.KonTel1,
                            Strasse = itemData.KonStrasse,
                            Hausnummer = itemData.KonhNr,
                            Plz = itemData.KonPlz,
                            Ort = itemData.KonOrt,
                            EMail = itemData.KonEmail,
                            Web = itemData.KonLink
                        });
                    // A shop URL takes precedence, so the registration action appears only when no
                    // shop URL is set.
                    if (!String.IsNullOrEmpty(itemData.ShopUrl))
                        addActionBarItem(ActionType.ShopUrl, itemData.ShopUrl);
                    else if (!String.IsNullOrEmpty(itemData.AnmeldeUrl))
                        addActionBarItem(ActionType.VAAnmeldung, itemData.AnmeldeUrl);
                    if (!String.IsNullOrEmpty(itemData.Datei))
                        addActionBarItem(ActionType.File, new FileData { FileUrl = itemData.Datei, FileSize = itemData.DateiSize, FileBez = itemData.DateiBez, FileExtension = itemData.DateiExtension }, sText: AppResourceTexts.lblFile);
                    
                    StackLayout veranstaltungAddresseSection = null;
                    // FirstDate is null when there are no dates; then neither the calendar action
                    // nor a date line is produced.
                    var FirstDate = itemData.Dates.FirstOrDefault();
                    if (FirstDate != null) addActionBarItem(ActionType.CalenderEvents, itemData);
                    StringBuilder sbDate = new StringBuilder();
                    if (FirstDate != null)
                    {
                        // With more than one date the header is prefixed by the "next date" text,
                        // since only the first date is shown.
                        if (itemData.Dates.Count > 1) sbDate.Append(AppResourceTexts.lblTerminNext + " ");
                        // DayOfWeek is shifted by one before lookup, so Sunday (0) becomes 1 and
                        // Saturday (6) becomes 7. For example, a Friday start on 14.06.2024 gives
                        // the day name for 6 followed by "14.06.2024".
                        sbDate.AppendFormat("{0}: {1}", AppResourceTexts.lblTermin, TextDayLong(((int)FirstDate.dtVon.DayOfWeek) + 1) + " " + FirstDate.dtVon.ToString("dd.MM.yyyy"));
                        if (itemData.ShowTime)
                        {
                            // Applies the same three cases as the inline event label: all-day
                            // text, a start-only format for a 23:59:59 end, or a "start - end"
                            // range.
                            if (itemData.Dates[0].isGanztaegig) sbDate.Append(AppResourceTexts.lblAllDay);
                            else if (itemData.Dates[0].dtBis.Hour == 23 && itemData.Dates[0].dtBis.Minute == 59 && itemData.Dates[0].dtBis.Second == 59) sbDate.AppendFormat(AppResourceTexts.lblTimeFrom, itemData.Dates[0].dtVon.ToString("HH:mm"));
                            else sbDate.AppendFormat(" {0} - {1}", itemData.Dates[0].dtVon.ToString("HH:mm"), itemData.Dates[0].dtBis.ToString("HH:mm"));
                        }
                    }
                    // Passes whether the action bar is empty, so every action-bar item must be
                    // added before this call. The actions grid is then built from those items.
                    LoadStartElements(itemData.Foto, itemData.Title, sbDate.ToString(), !hasActionBarItems(), true, true);
                    addActionsGrid(false);
                    if (!String.IsNullOrEmpty(itemData.PlanungsStatus))
                    {
                        StackLayout sl = new StackLayout();
                        TextLabel lblPlanungsStatus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                        lblPlanungsStatus.HorizontalTextAlignment = TextAlignment.Center;
                        lblPlanungsStatus.Text = itemData.PlanungsStatus;
                        // Outside bonus-world mode, a fresh zero-spacing block is pushed onto
                        // containerBlocks before the planning-status container is added. This
                        // section does not set AddContainerLine.
                        if (!Tools.IsBonusWorld) containerBlocks.Push(new StackLayout() { Spacing = 0 });
                        sl.Children.Add(lblPlanungsStatus);
                        addContainer(ContainerType.Content, sl, true, true);
                    }
                    // No earlier section sets AddContainerLine, so the description never gets a
                    // line above it. It does set the flag, so later sections are separated from
                    // it.
                    if (!String.IsNullOrEmpty(itemData.Text))
                    {
                        if (AddContainerLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddContainerLine = true;
                        WebViewRender webview = new WebViewRender(false, false, true) { HtmlBodyContent = itemData.Text, };
                        addContainer(ContainerType.FullWidth, webview);
                    }
                    // The organizer block is added only when addContactBlock returns a section. An
                    // empty prefix title falls back to the salutation.
                    veranstaltungAddresseSection = addContactBlock(AppResourceTexts.contactVeranstalter, new ContactBlockData
                    {
                        Bezeichnung = itemData.KonVeranstalter,
                        Vorname = itemData.KonVorname,
                        Nachname = itemData.KonNachname,
                        TitelVorangestellt = String.IsNullOrEmpty(itemData.KonTitel) ? itemData.KonAnrede : itemData.KonTitel,
                        TitelNachgestellt = itemData.KonhTitel,
                        Plz = itemData.KonPlz,
                        Ort = itemData.KonOrt,
                        Strasse = itemData.KonStrasse,
                        Hausnummer = itemData.KonhNr,
                        Telefon1 = itemData.KonTel1,
                        Telefon2 = itemData.KonTel2,
                        EMail = itemData.KonEmail,
                        Web = itemData.KonLink,
                        WebBez = itemData.KonLinkBez
                    });
                    if (veranstaltungAddresseSection != null)
                    {
                        if (AddContainerLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddContainerLine = true;
                        // The organizer section is added together with the event logo.
                        addContainer(ContainerType.Content, veranstaltungAddresseSection, true, true, itemData.Logo, "Logo");
                    }
                    // The same variable is reused for the venue block, which has its own address,
                    // phone, mail and link fields and no person name.
                    veranstaltungAddresseSection = addContactBlock(AppResourceTexts.contactVeranstaltungsort, new ContactBlockData
                    {
                        Bezeichnung = itemData.Venue,
                        Plz = itemData.AdrPlz,
                        Ort = itemData.AdrOrt,
                        Strasse = itemData.AdrStrasse,
                        Hausnummer = itemData.AdrhNr,
                        Telefon1 = itemData.AdrTel1,
                        Telefon2 = itemData.AdrTel2,
                        EMail = itemData.AdrEmail,
                        Web = itemData.AdrLink,
                        WebBez = itemData.AdrLinkBez
                    });
                    if (veranstaltungAddresseSection != null)
                    {
                        if (AddContainerLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddContainerLine = true;
                        addContainer(ContainerType.Content, veranstaltungAddresseSection, true, true);
                    }

                    // The extra HTML is placed full-width without a separator and does not set
                    // AddContainerLine.
                    if (!String.IsNullOrEmpty(itemData.VorHtml))
                    {
                        WebViewRender webview = new WebViewRender(true, false, true);

                        // If in connectionKiosk mode, enable HtmlEventClick events on links:
                        if (App.KioskGnr > 0)
                        {
                            webview.AllowLinkKlick = true;
                            // Links starting with "http" are not followed inside the web view;
                            // they open as a generic view through OnSwitchContent, and the handler
                            // returns true. Any other URL returns true except about:blank, which
                            // returns false.
                            webview.OnNavigateTo += (object s, Uri e) =>
                            {
                                string ResultUrlString = e.ToString();
                                if (ResultUrlString.StartsWith("http"))
                                {
                                    OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        SourceItemData = new htmlLinkItem() { Url = ResultUrlString },
                                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.HTMLLinkKioskQr,
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                                    });
                                    return true;
                                }
                                return ResultUrlString != "about:blank";
                            };
                        }

                        webview.HtmlBodyContent = itemData.VorHtml;
                        addContainer(ContainerType.FullWidth, webview);
                    }
                    // The map is added when at least one coordinate is a number, not only when
                    // both are.
                    if (!double.IsNaN(itemData.Latitude) || !double.IsNaN(itemData.Longitude))
                    {
                        if (AddContainerLine) addContainer(ContainerType.Line, LayoutSettings.getLayoutLine());
                        AddContainerLine = true;
                        var pin = new mapViewDataPin
                        {
                            Latitude = itemData.Latitude,
                            Longitude = itemData.Longitude,
                            PinTitle = !String.IsNullOrEmpty(itemData.Venue) ? itemData.Venue : itemData.Title,
                            PinFoto = itemData.Foto,
                            PinIcon = itemData.mapIcon,
                            PinIconDesc = itemData.mapIconDesc,
                            ClickActionData = String.IsNullOrEmpty(itemData.VenueLink) ? null : new LoadContentByUrlEventArgs
                            {
                                Url = itemData.VenueLink
                            }
                        };
                        // The pin matches the one built in getOnMapClickData. Once the full-screen
                        // map is added, the map bar button is switched on.
                        addContainer(ContainerType.FullScreen, ViewContainer.GetMap(pin, connection, this));
                        OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                    }
                });
        }
    }
}
