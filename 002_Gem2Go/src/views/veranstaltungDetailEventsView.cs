/*
 * Builds the detail screen for a single dated item: a header with the next date, location text,
 * reminder (push) lines, calendar and reminder actions, and, for items with several dates, a month
 * calendar with one inline event per date. The base view calls loadDetailData, which hands the
 * item to LoadData. LoadData reads the stored push tags for the current Gnr synchronously, then
 * pauses on a background task. All UI building is posted to the main thread, between the busy
 * indicator being switched on and off. The calendar events carry a detail view and calendar
 * arguments that Calendar_OnInlineLoaded later shows when a day with an event is opened.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfPicker.XForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using PickerOrientation = Syncfusion.SfPicker.XForms.PickerOrientation;
namespace Gem2Go.views
{
    /// <summary>
    /// Detail view for veranstaltungItem and amtlicherTerminItem sources. Both follow the same
    /// steps, but differ in photo, location text and reminder defaults. It relies on
    /// MasterDetailView helpers such as LoadStartElements, addContainer, addPushEventLine,
    /// addCalendarEventLine, addActionBarItem and addActionsGrid to place its content.
    /// </summary>
    public class veranstaltungDetailEventsView : MasterDetailView
    {
        /// <summary>
        /// Busy indicator from the caller: LoadData switches it on before building the screen and
        /// off as the last step of the main-thread block.
        /// </summary>
        private busyIndicatorView biv;

        public veranstaltungDetailEventsView(busyIndicatorView biv)
        {
            this.biv = biv;
        }


        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }


        /// <summary>
        /// The connection is not used. Content comes only from data.SourceItem, and a null data
        /// argument leaves the view unchanged.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            if (data != null)
            {
                LoadData(data);
            }
        }
        /// <summary>
        /// Picks the branch by the runtime type of data.SourceItem. Any other source type adds
        /// nothing and never touches the busy indicator. pushTag is captured by the lambdas below
        /// and reassigned several times. Each assignment is used right away, so only the value set
        /// just before each addPushEventLine or addCalendarEventLine call matters.
        /// </summary>
        private void LoadData(MasterDetailView.DetailLoadingData data)
        {
            pushTags pushTag = null;
            List<pushTags> pushTags;
            if (data.SourceItem is veranstaltungItem)
            {
                // Loads every stored push tag for the configured Gnr on the calling thread, before
                // the background task starts. The lookups below only filter this list in memory.
                pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                veranstaltungItem itemData = (veranstaltungItem)data.SourceItem;
                // Task.Delay(0) completes at once, so only items with more than ten dates pause.
                // They wait 500 ms before and 500 ms after the busy indicator is switched on, one
                // second in all, before the UI work is posted to the main thread. The task is
                // started and not awaited, so LoadData returns before any content exists.
                Task tv = Task.Run(async () =>
                {
                    await Task.Delay(itemData.Dates.Count > 10 ? 500 : 0);
                    this.biv.setLoading(true);
                    await Task.Delay(itemData.Dates.Count > 10 ? 500 : 0);
                    // All view creation from here on runs on the main thread, because it adds
                    // Xamarin.Forms elements to the page.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        VeranstaltungDatum firstDate = itemData.Dates.FirstOrDefault();
                        StringBuilder sbDate = new StringBuilder();
                        // With no dates the header date text stays empty, and the push line
                        // below is left out.
                        if (firstDate != null)
                        {
                            // With more than one date, the header is prefixed with lblTerminNext
                            // and a space. The date shown is always the first entry of Dates.
                            if (itemData.Dates.Count > 1)
                            {
                                sbDate.Append(AppResourceTexts.lblTerminNext + " ");
                            }
                            // DayOfWeek counts Sunday as 0, so TextDayLong receives 1 for Sunday
                            // through 7 for Saturday. A Wednesday start, for example, passes 4.
                            // The date part is always formatted dd.MM.yyyy, whatever the device
                            // culture.
                            sbDate.AppendFormat("{0}: {1}",
                                AppResourceTexts.lblTermin,
                                TextDayLong((int)firstDate.dtVon.DayOfWeek + 1)+" "+firstDate.dtVon.ToString("dd.MM.yyyy"));
                            // The time part is added only when ShowTime is set. An entry flagged
                            // isGanztaegig gets lblAllDay instead of times.
                            if (itemData.ShowTime)
                            {
                                if (itemData.Dates[0].isGanztaegig)
                                {
                                    sbDate.Append(AppResourceTexts.lblAllDay);
                                }
                                else
                                {
                                    // An end time of exactly 23:59:59 marks an open end. A 19:30
                                    // start then shows only lblTimeFrom filled with "19:30". Any
                                    // other end, such as 22:00, gives " 19:30 - 22:00". Only the
                                    // first date is checked here.
                                    if(itemData.Dates[0].dtBis.Hour==23&&
                                        itemData.Dates[0].dtBis.Minute==59&&
                                        itemData.Dates[0].dtBis.Second==59)
                                    {
                                        sbDate.AppendFormat(AppResourceTexts.lblTimeFrom, itemData.Dates[0].dtVon.ToString("HH:mm"));
                                    } else {
                                        sbDate.AppendFormat(" {0} - {1}", itemData.Dates[0].dtVon.ToString("HH:mm"), itemData.Dates[0].dtBis.ToString("HH:mm"));
                                    }
                                }
                            }
                        }

                        // The photo from the item goes into the header together with the title and
                        // the date text built above.
                        this.LoadStartElements(itemData.Foto, itemData.Title, sbDate.ToString(), false, true);

                        // Only when App.KioskGnr is 0 is the reminder header label set and the
                        // push settings container added. The same check later guards the action
                        // bar items.
                        if (App.KioskGnr == 0)
                        {
                            LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText).Text = AppResourceTexts.lblPushReminder;
                            this.addContainer(ContainerType.Content, getReminderPushSettings(true), false, false, null, null, true);
                        }

                        // Joins Venue, AdrStrasse, AdrhNr, AdrPlz and AdrOrt in that order with ",
                        // ", skipping null or empty parts. With Venue empty and the other four set
                        // to S, N, P and O, the result is "S, N, P, O". With all five empty, it is
                        // an empty string. The same text is reused for the push lines and the
                        // calendar data.
                        StringBuilder sbLocation = new StringBuilder();
                        if (!string.IsNullOrEmpty(itemData.Venue))
                        {
                            sbLocation.AppendFormat("{0}{1}", sbLocation.Length > 0 ? ", " : "", itemData.Venue);
                        }
                        if (!string.IsNullOrEmpty(itemData.AdrStrasse))
                        {
                            sbLocation.AppendFormat("{0}{1}", sbLocation.Length > 0 ? ", " : "", itemData.AdrStrasse);
                        }
                        if (!string.IsNullOrEmpty(itemData.AdrhNr))
                        {
                            sbLocation.AppendFormat("{0}{1}", sbLocation.Length > 0 ? ", " : "", itemData.AdrhNr);
                        }
                        if (!string.IsNullOrEmpty(itemData.AdrPlz))
                        {
                            sbLocation.AppendFormat("{0}{1}", sbLocation.Length > 0 ? ", " : "", itemData.AdrPlz);
                        }
                        if (!string.IsNullOrEmpty(itemData.AdrOrt))
                        {
                            sbLocation.AppendFormat("{0}{1}", sbLocation.Length > 0 ? ", " : "", itemData.AdrOrt);
                        }

                        // More than one date uses one push tag for the whole series. Exactly one
                        // date uses a tag tied to that start time. No dates adds no push line at
                        // all.
                        if (itemData.Dates.Count > 1)
                        {
                            // A series tag is found by Onr, OnrGnr and an ObjektAktionsDatum equal
                            // to DateTime.MinValue. Unlike the per-date lookups, this value is
                            // compared without ToLocalTime. A new tag gets Gnr, Onr, OnrGnr and a
                            // PushDelay of 0, and ObjektAktionsDatum is not assigned.
                            pushTag = pushTags.Where(x => x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
                            if (pushTag == null)
                            {
                                pushTag = new pushTags()
                                {
                                    Gnr = Tools.instanceConfig.Gnr,
                                    Onr = itemData.onrAsInt,
                                    OnrGnr = itemData.onrGnrAsInt,
                                    PushDelay = 0,
                                };
                            }
                            pushTag.Bez = itemData.Title;
                            // The range text runs from the first date's dtVon day to the last
                            // date's dtBis day, each preceded by its weekday name. All dates are
                            // passed along, so the push line covers the whole series.
                            this.addPushEventLine(pushTag, itemData.Title, itemData.Text, TextDayLong((int)firstDate.dtVon.DayOfWeek + 1) + " " +
                                firstDate.dtVon.ToString("dd.MM.yyyy") + " - " +
                                TextDayLong((int)itemData.Dates[itemData.Dates.Count - 1].dtBis.DayOfWeek+1) + " "+
                                    itemData.Dates[itemData.Dates.Count - 1].dtBis.ToString("dd.MM.yyyy")
                                , sbLocation.ToString(),
                                itemData.Dates.ToArray()
                                );
                        }
                        else if (firstDate != null)
                        {
                            // Stored tags keep ObjektAktionsDatum in UTC. A match converts it to
                            // local time and compares it with dtVon, and a new tag stores dtVon
                            // converted to UTC, so lookup and storage use the same conversion.
                            VeranstaltungDatum firstDate23 = itemData.Dates[0];
                            pushTag = pushTags.Where(x => (x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && (x.ObjektAktionsDatum.ToLocalTime() == firstDate23.dtVon))).FirstOrDefault();
                            if (pushTag == null)
                            {
                                pushTag = new pushTags();
                                pushTag.Gnr = Tools.instanceConfig.Gnr;
                                pushTag.Onr = itemData.onrAsInt;
                                pushTag.OnrGnr = itemData.onrGnrAsInt;
                                pushTag.ObjektAktionsDatum = firstDate23.dtVon.ToUniversalTime();
                                pushTag.PushDelay = 0;
                            }
                            // This sets the format on the date object inside itemData.Dates
                            // itself, before firstDate23.ToString() builds the push line text.
                            firstDate23.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;
                            this.addPushEventLine(pushTag, itemData.Title, null, firstDate23.ToString() , sbLocation.ToString(), new VeranstaltungDatum[1] { firstDate23 });
                        }
                        if (App.KioskGnr == 0)
                        {
                            List<View> views = new List<View>();
                            DateTime start = DateTime.MinValue;
                            DateTime end = DateTime.MinValue;
                            int offset = 0;

                            // Only in the Kommunalmesse run mode is the reminder time derived from
                            // the first date. Everywhere else start stays DateTime.MinValue and
                            // the picker gets its defaults.
                            if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                            {
                                if (firstDate != null)
                                {
                                    // The reminder start is 15 minutes before dtVon, rounded down
                                    // to a quarter hour. For example, 10:07 becomes 09:52 and then
                                    // 09:45. For 00:10, the result is 23:45 on the previous day,
                                    // so the date check sets offset to -1.
                                    end = firstDate.dtVon;
                                    start = end.AddMinutes(-15);
                                    start = start.AddMinutes(-(start.Minute % 15));
                                    if (end.Date != start.Date)
                                    {
                                        offset = -1;
                                    }
                                }
                            }
                            // The picker takes three entries: a day offset, an hour and a minute.
                            // If no start was derived, the defaults are -1, the current hour and
                            // 0.
                            PushPicker pp = new PushPicker(new ObservableCollection<object>()
                            {
                                new ListBoxHelper.ListBoxEntry(){ Value=start!=DateTime.MinValue?offset:-1},
                                new ListBoxHelper.ListBoxEntry(){ Value=start!=DateTime.MinValue?start.Hour:DateTime.Now.Hour},
                                new ListBoxHelper.ListBoxEntry(){ Value=start!=DateTime.MinValue?start.Minute:0}
                            });
                            views.Add(pp);
                            // One button holds every date of the item together with the joined
                            // location text. The same instance is registered as the calendar
                            // action bar item and is also placed in the views list of the reminder
                            // item, next to the picker.
                            CalendarButton cb = new CalendarButton(new ActionLoadEventArgs()
                            {
                                TypeOfAction = ActionType.Calender,
                                ActionValue = new CalendarData()
                                {
                                    Daten = itemData.Dates.ToArray(),
                                    Titel = itemData.Title,
                                    Beschreibung = null,
                                    Ort= sbLocation.ToString()
                                }
                            });
                            cb.BackgroundColor = Color.Gray;
                            cb.TextColor = Color.White;
                            cb.Text = AppResourceTexts.sprsavetermin;
                            views.Add(cb);
                            this.addActionBarItem(ActionType.Calender, cb);
                            this.addActionBarItem(ActionType.Reminder, null, AppResourceTexts.lblPushVerwalten, views);

                        }
                        this.addActionsGrid();

                        // The month calendar is built only for items with more than one date.
                        // Single-date items stop after the action grid.
                        if (firstDate != null && itemData.Dates.Count > 1)
                        {
                            SfCalendar scal = new SfCalendar();
                            // All background bindings share one key, chosen by the parity of
                            // containerBlocks.Count. The calendar therefore takes the even or odd
                            // theme background that matches the next content block.
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.InlineBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.HeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.DisabledBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.InlineTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.HeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.DisabledTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.BlackoutColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            scal.ShowYearView = false;
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.SelectedDayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.DateSelectionColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                            scal.MonthViewSettings.SelectionShape = SelectionShape.Rectangle;
                            CalendarEventCollection events = new CalendarEventCollection();


                            // The visible range goes from the date of the first entry's dtVon to
                            // the date of the last entry's dtVon, in list order. It covers every
                            // date only if Dates is ordered by start.
                            scal.MinDate = itemData.Dates.FirstOrDefault().dtVon.Date;
                            scal.MaxDate = itemData.Dates.LastOrDefault().dtVon.Date;
                            scal.BlackoutDatesViewMode = BlackoutDatesViewMode.Weeks;
                            // Lists every day from MinDate to MaxDate inclusive: 1 plus the
                            // whole-day difference. For days 3 to 6 of a month this gives four
                            // days. The loop removes each day that has an event, and the rest
                            // become blackout dates.
                            List<DateTime> blackout = Enumerable.Range(0, 1 + scal.MaxDate.Subtract(scal.MinDate).Days)
                                .Select(offset => scal.MinDate.AddDays(offset))
                                .ToList();
                            bool currentDayExists = false;
                            foreach (VeranstaltungDatum item in itemData.Dates)
                            {
                                currentDayExists = !currentDayExists && item.dtVon.Date == DateTime.Now.Date;
                                TorreviaCalendarInlineEvent evt = new TorreviaCalendarInlineEvent();
                                evt.DateItem = item;
                                evt.StartTime = item.dtVon;
                                // Events with isGanztaegig and events ending at exactly 23:59:59
                                // both end at midnight at the start of their dtBis day. All other
                                // events keep their exact dtBis as the end.
                                if (item.isGanztaegig)
                                {
                                    evt.IsAllDay = true;
                                    evt.EndTime = item.dtBis.Date;
                                }
                                else
                                {
                                    if (item.dtBis.Hour == 23 &&
                                        item.dtBis.Minute == 59 &&
                                        item.dtBis.Second == 59)
                                    {
                                        evt.EndTime = item.dtBis.Date;
                                    }
                                    else
                                    {
                                        evt.EndTime = item.dtBis;
                                    }
                                }
                                
                                evt.Subject = itemData.Title;
                                evt.SetBinding(CalendarInlineEvent.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                // Same per-date push tag lookup as in the single-date case,
                                // matched on Onr, OnrGnr and a local-time ObjektAktionsDatum equal
                                // to dtVon. Bez is refreshed with the title even on a stored tag.
                                pushTag = pushTags.Where(x => x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && (x.ObjektAktionsDatum.ToLocalTime()==item.dtVon)).FirstOrDefault();
                                if (pushTag == null)
                                {
                                    pushTag = new pushTags();
                                    pushTag.Gnr = Tools.instanceConfig.Gnr;
                                    pushTag.Onr = itemData.onrAsInt;
                                    pushTag.OnrGnr = itemData.onrGnrAsInt;
                                    pushTag.ObjektAktionsDatum = item.dtVon.ToUniversalTime();
                                    pushTag.PushDelay = 0;
                                }
                                pushTag.Bez = itemData.Title;
                                item.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;
                                // The view returned by addCalendarEventLine is stored on the
                                // event. Calendar_OnInlineLoaded adds it to the inline panel when
                                // the user opens that day.
                                evt.Detail = this.addCalendarEventLine(pushTag, itemData.Title, itemData.Text, item.ToString(),sbLocation.ToString(),
                                    new VeranstaltungDatum[1] { item });
                                // Arguments for a single date, used by the tap handler in
                                // Calendar_OnInlineLoaded, so the save action stores only this
                                // date and not the whole series.
                                evt.CalendarActionLoadEventArgs = new ActionLoadEventArgs()
                                {
                                    TypeOfAction = ActionType.Calender,
                                    ActionValue = new CalendarData() { Daten= new VeranstaltungDatum[1] { item },
                                    Titel=itemData.Title,
                                    Beschreibung=itemData.Text,
                                    Ort= sbLocation.ToString() }

                                };
                                events.Add(evt);
                                // List.Remove drops only the first matching day. Since each day
                                // appears once in the range, a second date on the same day removes
                                // nothing more.
                                blackout.Remove(item.dtVon.Date);
                            }
                            scal.BlackoutDates = blackout;
                            scal.InlineViewMode = InlineViewMode.Inline;

                            // Inline panels are built by Calendar_OnInlineLoaded from the events
                            // in DataSource, all of which are TorreviaCalendarInlineEvent
                            // instances.
                            scal.OnInlineLoaded += Calendar_OnInlineLoaded;
                            scal.FirstDayofWeek = 1;
                            
                            scal.DataSource = events;
                            scal.ShowInlineEvents = true;
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                            scal.MonthViewSettings.TodayBorderColor = Color.Transparent;
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                            scal.MonthViewSettings.SetBinding(MonthViewSettings.TodayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                            
                            this.addContainer(ContainerType.Content, scal);
                            // SelectedDate is set to DateTime.MinValue after the calendar has been
                            // added. On iOS this waits 50 ms and runs on the main thread.
                            // Elsewhere it happens at once.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                Task.Factory.StartNew(async () => {
                                    await Task.Delay(50);
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        scal.SelectedDate = DateTime.MinValue;
                                    });
                                });
                            }
                            else
                            {
                                
                                scal.SelectedDate = DateTime.MinValue;
                            }
                        }
                        
                        // Switches the busy indicator off as the last step of the main-thread
                        // block, after every container has been added.
                        this.biv.setLoading(false);
                    });
                });
            } else
            {
                // Same steps as the veranstaltungItem branch. Differences: there is no photo and
                // no location text, the title goes in the location slot of some push and calendar
                // lines, and the picker always gets its defaults.
                if (data.SourceItem is amtlicherTerminItem)
                {
                    pushTags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                    amtlicherTerminItem itemData = (amtlicherTerminItem)data.SourceItem;
                    Task tv = Task.Run(async () =>
                    {
                        // As above, only items with more than ten dates wait 500 ms before and
                        // after the busy indicator is switched on.
                        await Task.Delay(itemData.Dates.Count>10?500:0);
                        this.biv.setLoading(true);
                        await Task.Delay(itemData.Dates.Count > 10 ? 500 : 0);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            VeranstaltungDatum firstDate = itemData.Dates.FirstOrDefault();
                            StringBuilder sbDate = new StringBuilder();
                            if (firstDate != null)
                            {
                                if (itemData.Dates.Count > 1)
                                {
                                    sbDate.Append(AppResourceTexts.lblTerminNext + " ");
                                }
                                sbDate.AppendFormat("{0}: {1}",
                                    AppResourceTexts.lblTermin,
                                    TextDayLong((int)firstDate.dtVon.DayOfWeek + 1) + " " + firstDate.dtVon.ToString("dd.MM.yyyy"));
                                if (itemData.ShowTime)
                                {
                                    if (itemData.Dates[0].isGanztaegig)
                                    {
                                        sbDate.Append(AppResourceTexts.lblAllDay);
                                    }
                                    else
                                    {
                                        if (itemData.Dates[0].dtBis.Hour == 23 &&
                                            itemData.Dates[0].dtBis.Minute == 59 &&
                                            itemData.Dates[0].dtBis.Second == 59)
                                        {
                                            sbDate.AppendFormat(AppResourceTexts.lblTimeFrom, itemData.Dates[0].dtVon.ToString("HH:mm"));
                                        }
                                        else
                                        {
                                            sbDate.AppendFormat(" {0} - {1}", itemData.Dates[0].dtVon.ToString("HH:mm"), itemData.Dates[0].dtBis.ToString("HH:mm"));
                                        }
                                    }
                                }
                            }

                            // The header has no photo, so only the title and the date text built
                            // above are shown.
                            this.LoadStartElements(null, itemData.Title, sbDate.ToString(), false, true);
                            if (App.KioskGnr == 0)
                            {
                                LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText).Text = AppResourceTexts.lblPushReminder;
                                this.addContainer(ContainerType.Content, getReminderPushSettings(true), false, false, null, null, true);
                            }
                            if (itemData.Dates.Count > 1)
                            {
                                // Series tag lookup by ObjektAktionsDatum equal to
                                // DateTime.MinValue, as in the veranstaltungItem branch.
                                pushTag = pushTags.Where(x => x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && x.ObjektAktionsDatum == DateTime.MinValue).FirstOrDefault();
                                if (pushTag == null)
                                {
                                    pushTag = new pushTags()
                                    {
                                        Gnr = Tools.instanceConfig.Gnr,
                                        Onr = itemData.onrAsInt,
                                        OnrGnr = itemData.onrGnrAsInt,
                                        PushDelay = 0
                                    };
                                }
                                pushTag.Bez = itemData.Title;
                                // Here the push line gets no description text, and itemData.Title
                                // is passed in the position that carries the location text in the
                                // other branch.
                                this.addPushEventLine(pushTag, itemData.Title, null, TextDayLong((int)itemData.Dates[0].dtVon.DayOfWeek + 1) + " " +
                                    itemData.Dates[0].dtVon.ToString("dd.MM.yyyy") + " - " +
                                    TextDayLong((int)itemData.Dates[itemData.Dates.Count - 1].dtBis.DayOfWeek + 1) + " " +
                                        itemData.Dates[itemData.Dates.Count - 1].dtBis.ToString("dd.MM.yyyy"), itemData.Title,
                                    itemData.Dates.ToArray()
                                    );
                            } else if (firstDate != null)
                            {
                                VeranstaltungDatum firstDate23 = itemData.Dates[0];
                                pushTag = pushTags.Where(x => (x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && (x.ObjektAktionsDatum.ToLocalTime() == firstDate23.dtVon))).FirstOrDefault();
                                if (pushTag == null)
                                {
                                    pushTag = new pushTags();
                                    pushTag.Gnr = Tools.instanceConfig.Gnr;
                                    pushTag.Onr = itemData.onrAsInt;
                                    pushTag.OnrGnr = itemData.onrGnrAsInt;
                                    pushTag.ObjektAktionsDatum = firstDate23.dtVon.ToUniversalTime();
                                    pushTag.PushDelay = 0;
                                }
                                firstDate23.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;
                                // A single date passes null for both the description and the
                                // location.
                                this.addPushEventLine(pushTag, itemData.Title, null, firstDate23.ToString(),null, new VeranstaltungDatum[1] { firstDate23 });
                            }
                            if (App.KioskGnr == 0)
                            {
                                List<View> views = new List<View>();
                                // No start time is derived for this item type: the picker always
                                // starts at offset -1, the current hour and minute 0.
                                PushPicker pp = new PushPicker(new ObservableCollection<object>()
                                {
                                    new ListBoxHelper.ListBoxEntry(){ Value=-1},
                                    new ListBoxHelper.ListBoxEntry(){ Value=DateTime.Now.Hour},
                                    new ListBoxHelper.ListBoxEntry(){ Value=0}
                                });
                                views.Add(pp);
                                // The calendar data carries all dates and the title but no
                                // location, since none is assigned.
                                CalendarButton cb = new CalendarButton(new ActionLoadEventArgs()
                                {
                                    TypeOfAction = ActionType.Calender,
                                    ActionValue = new CalendarData() { Daten = itemData.Dates.ToArray(), Titel = itemData.Title, Beschreibung = null }
                                }) ;
                                cb.BackgroundColor = Color.Gray;
                                cb.TextColor = Color.White;
                                cb.Text = AppResourceTexts.sprsavetermin;
                                views.Add(cb);
                                this.addActionBarItem(ActionType.Calender, cb);
                                this.addActionBarItem(ActionType.Reminder, null, AppResourceTexts.lblPushVerwalten, views);

                            }
                            this.addActionsGrid();

                            if (firstDate != null && itemData.Dates.Count > 1)
                            {
                                SfCalendar scal = new SfCalendar();
                                // Same theme bindings as in the other branch, with the background
                                // picked by the parity of containerBlocks.Count.
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.InlineBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.HeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.DisabledBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(this.containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.InlineTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.HeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.DisabledTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.BlackoutColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                scal.ShowYearView = false;
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.SelectedDayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.DateSelectionColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                scal.MonthViewSettings.SelectionShape = SelectionShape.Rectangle;
                                CalendarEventCollection events = new CalendarEventCollection();


                                scal.MinDate = itemData.Dates.FirstOrDefault().dtVon.Date;
                                scal.MaxDate = itemData.Dates.LastOrDefault().dtVon.Date;
                                scal.BlackoutDatesViewMode = BlackoutDatesViewMode.Weeks;
                                // Inclusive day list from MinDate to MaxDate. Event days are
                                // removed below, and the rest are greyed out as blackout dates.
                                List<DateTime> blackout = Enumerable.Range(0, 1 + scal.MaxDate.Subtract(scal.MinDate).Days)
                                    .Select(offset => scal.MinDate.AddDays(offset))
                                    .ToList();
                                bool currentDayExists = false;
                                foreach (VeranstaltungDatum item in itemData.Dates)
                                {
                                    currentDayExists = !currentDayExists && item.dtVon.Date == DateTime.Now.Date;
                                    TorreviaCalendarInlineEvent evt = new TorreviaCalendarInlineEvent();
                                    evt.DateItem = item;
                                    evt.StartTime = item.dtVon;
                                    if (item.isGanztaegig)
                                    {
                                        evt.IsAllDay = true;
                                        evt.EndTime = item.dtBis.Date;
                                    }
                                    else
                                    {
                                        if (item.dtBis.Hour == 23 &&
                                            item.dtBis.Minute == 59 &&
                                            item.dtBis.Second == 59)
                                        {
                                            evt.EndTime = item.dtBis.Date;
                                        }
                                        else
                                        {
                                            evt.EndTime = item.dtBis;
                                        }
                                    }
                                    evt.Subject = itemData.Title;
                                    evt.SetBinding(CalendarInlineEvent.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                    pushTag = pushTags.Where(x => x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && (x.ObjektAktionsDatum.ToLocalTime() == item.dtVon)).FirstOrDefault();
                                    if (pushTag == null)
                                    {
                                        pushTag = new pushTags();
                                        pushTag.Gnr = Tools.instanceConfig.Gnr;
                                        pushTag.Onr = itemData.onrAsInt;
                                        pushTag.OnrGnr = itemData.onrGnrAsInt;
                                        pushTag.ObjektAktionsDatum = item.dtVon.ToUniversalTime();
                                        pushTag.PushDelay = 0;
                                    }
                                    pushTag.Bez = itemData.Title;
                                    item.UntilEndOfDayFormatString = AppResourceTexts.lblTimeFrom;
                                    // When GanztaegigAnzeigen is set, the date object also gets
                                    // lblAllDay as its all-day format before item.ToString() is
                                    // built. The object inside itemData.Dates is changed in place.
                                    if (itemData.GanztaegigAnzeigen)
                                    {
                                        item.AllDayLongFormatString = AppResourceTexts.lblAllDay;
                                    }
                                    // Title again goes in the location slot. The returned view is
                                    // shown by Calendar_OnInlineLoaded for this date.
                                    evt.Detail = this.addCalendarEventLine(pushTag, itemData.Title, itemData.Text, item.ToString(),itemData.Title,
                                        new VeranstaltungDatum[1] { item });
                                    // Single-date calendar arguments with title and text but no
                                    // location, read by the tap handler in the inline panel.
                                    evt.CalendarActionLoadEventArgs= new ActionLoadEventArgs()
                                    {
                                        TypeOfAction = ActionType.Calender,
                                        ActionValue = new CalendarData()
                                        {
                                            Daten = new VeranstaltungDatum[1] { item },
                                            Titel = itemData.Title,
                                            Beschreibung = itemData.Text
                                        }

                                    };
                                    events.Add(evt);
                                    blackout.Remove(item.dtVon.Date);
                                }
                                scal.BlackoutDates = blackout;
                                scal.InlineViewMode = InlineViewMode.Inline;
                                // The inline panel for a tapped day is built by
                                // Calendar_OnInlineLoaded from the events set as DataSource below.
                                scal.OnInlineLoaded += Calendar_OnInlineLoaded;
                                scal.FirstDayofWeek = 1;
                                
                                scal.DataSource = events;
                                scal.ShowInlineEvents = true;
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                scal.MonthViewSettings.TodayBorderColor = Color.Transparent;
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                                scal.MonthViewSettings.SetBinding(MonthViewSettings.TodayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                
                                this.addContainer(ContainerType.Content, scal);
                                // On iOS, clearing the selection waits 50 ms and runs on the main
                                // thread. Other platforms set it at once.
                                if (Device.RuntimePlatform == Device.iOS)
                                {
                                    Task.Factory.StartNew(async () => {
                                        await Task.Delay(50);
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            scal.SelectedDate = DateTime.MinValue;
                                        });
                                    });
                                }
                                else
                                {
                                    
                                    scal.SelectedDate = DateTime.MinValue;
                                }
                            }
                            
                            // Turns the busy indicator off after the content for this item type is
                            // complete.
                            this.biv.setLoading(false);
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Replaces the calendar's default inline view for a tapped day that has events. Days
        /// without appointments keep the default view. Only Appointments[0] is used, so a second
        /// event on the same day is not shown. The cast holds because LoadData fills DataSource
        /// only with TorreviaCalendarInlineEvent objects.
        /// </summary>
        private void Calendar_OnInlineLoaded(object sender, InlineEventArgs e)
        {
            if (e.Appointments != null &&
                e.Appointments.Any() == true)
            {
                StackLayout containingStack = new StackLayout()
                {
                    Spacing = 0,
                    Padding = new Thickness(5, 5, 5, 0),
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The whole panel uses the action bar colours, with a 5-unit padding on every side
                // except the bottom.
                containingStack.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lblTitle.Text = ((TorreviaCalendarInlineEvent)e.Appointments[0]).Subject;
                lblTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                lblTitle.HorizontalTextAlignment = TextAlignment.Start;

                Grid grdText_Reminder = new Grid()
                {
                    ColumnSpacing = 0
                };

                // When App.KioskGnr is 0, the grid gets a second column with the ListSwitch width
                // for the save icon. Otherwise the text has the only column and the icon is never
                // added.
                if (App.KioskGnr == 0)
                {
                    grdText_Reminder.ColumnDefinitions.Add(new ColumnDefinition());
                    grdText_Reminder.ColumnDefinitions.Add(new ColumnDefinition() { Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListSwitch) });
                }
                else
                {
                    grdText_Reminder.ColumnDefinitions.Add(new ColumnDefinition());
                }
                
                TextLabel lblTest = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                lblTest.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                lblTest.VerticalOptions = LayoutOptions.CenterAndExpand;
                lblTest.VerticalTextAlignment = TextAlignment.Center;
                lblTest.LineBreakMode = LineBreakMode.WordWrap;
                // FormattedString of the event fills the text cell, wrapped by word and centred
                // vertically.
                lblTest.Text = ((TorreviaCalendarInlineEvent)e.Appointments[0]).FormattedString;


                FontAwesomeIconTextLabel lblReminder = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                // Icon size is 4.1 % of appContainerHeight, for example about 41 units for a
                // height of 1000.
                lblReminder.CustomFontSize = LayoutSettings.appContainerHeight * 0.041;
                lblReminder.AltText = AppResourceTexts.sprsavetermin;
                lblReminder.HorizontalOptions = LayoutOptions.End;
                lblReminder.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                lblReminder.Text = FontAwesome.FACalendarPlus;
                lblReminder.VerticalTextAlignment = TextAlignment.Center;
                TapGestureRecognizer tgrReminder = new TapGestureRecognizer();
                // The tap handler's sender is passed to SaveCalendar together with the single-date
                // arguments that LoadData stored on this event. e is captured from the inline
                // event, so each panel saves its own date.
                tgrReminder.Tapped += (scal, ecal) => {
                    SaveCalendar(scal, ((TorreviaCalendarInlineEvent)e.Appointments[0]).CalendarActionLoadEventArgs);
                };
                lblReminder.GestureRecognizers.Add(tgrReminder);

                grdText_Reminder.Children.Add(lblTest,0,0);
                if (App.KioskGnr == 0)
                {
                    grdText_Reminder.Children.Add(lblReminder,1,0);
                }

                // The order is title, then the text-and-icon row, then the Detail view that
                // addCalendarEventLine returned for this date in LoadData.
                containingStack.Children.Add(lblTitle);
                containingStack.Children.Add(grdText_Reminder);
                 containingStack.Children.Add(((TorreviaCalendarInlineEvent)e.Appointments[0]).Detail);
                e.View = containingStack;
            }
        }

        [Obsolete("kann veranstaltungdatum.tostring()")]
        private string formateDateRange(VeranstaltungDatum vd)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(vd.dtVon.ToString("dd.MM.yyyy"));
            if (!vd.isGanztaegig)
            {
                sb.AppendFormat(" {0} - {1}", vd.dtVon.ToString("HH:mm"), vd.dtBis.ToString("HH:mm"));
            }
            return sb.ToString();
        }
    }
}
