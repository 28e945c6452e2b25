/*
 * Loads one calendar event's detail record from the server and builds its detail page from it.
 * `loadDetailData` blocks on the server request. It then loads the first returned record into the
 * shared `itemData` field and builds everything on the main thread, in order: title and date line,
 * HTML text blocks, action bar entries, the reminder line with a date summary and, for events with
 * several dates, a month calendar. Every later step reads `itemData`, so `loadFromJson` has to run
 * before any of them. Nothing is built when the request returns no rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class kalenderDetailView : MasterDetailView
    {
        /// <summary>
        /// Holds the event shown by this page. The constructor creates it empty, and `loadFromJson`
        /// inside `loadDetailData` fills it before any of its fields are read.
        /// </summary>
        private kalenderItem itemData { get; set; }


        public kalenderDetailView()
        {
            this.itemData = new kalenderItem();
        }

        /// <summary>
        /// Sharing is offered for every event page, whether or not its data has loaded yet.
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
        /// Builds the page for the item described by `data`. The fetch blocks the calling thread.
        /// All view creation is queued to the main thread because it touches Xamarin.Forms
        /// elements.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, MasterDetailView.DetailLoadingData data)
        {
            // Uses `data.Funktion` as the request name and passes the detail object number and its
            // `onrgnr` as query pairs. `.Result` waits for the task, and only the first element of
            // the returned list is used below.
            var kalenderlist = connection
                .getDataList<jsonKalenderListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()))
                .Result;

            // Reads the disabled push state from the list item that opened the page. With no
            // source item it stays false, so push is treated as enabled.
            bool pushDisabled = false;
            if (data.SourceItem != null)
            {
                pushDisabled = data.SourceItem.PushSwitchStatus == gem2go.data.sql.itemBase.SwitchStatus.Disabled;
            }

            // A null or empty result leaves the page without content; no error view is added here.
            if ((kalenderlist != null) && (kalenderlist.Count > 0))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    int tagNr = 0;
                    // The `pushDisabled` check right after this re-applies the source item's
                    // disabled state. Whatever `loadFromJson` sets, a push switch disabled in the
                    // list stays disabled on this page.
                    itemData.loadFromJson(connection.Gnr, false, kalenderlist[0]);
                    if (pushDisabled)
                    {
                        itemData.PushSwitchStatus = gem2go.data.sql.itemBase.SwitchStatus.Disabled;
                    }


                    #region content

                    Grid headerGrid = new Grid()
                    {
                        ColumnSpacing = 0
                    };

                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListIcon)
                    });
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListSwitch)
                    });
                    headerGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

                    // Null when the event has no dates. In that case the title gets no date text,
                    // and both the reminder line and the calendar further down are skipped.
                    VeranstaltungDatum currentDate = itemData.dates.FirstOrDefault();
                    StringBuilder titleData = new StringBuilder();
                    if (currentDate != null)
                    {
                        // With more than one date the first entry is labelled as the next
                        // appointment.
                        if (itemData.dates.Count > 1)
                        {
                            titleData.Append(AppResourceTexts.lblTerminNext + " ");
                        }
                        // `TextDayLong` gets the weekday shifted by one, so Sunday (`DayOfWeek` 0)
                        // passes 1 and Saturday (6) passes 7. The date follows as two-digit day,
                        // two-digit month and four-digit year separated by dots.
                        titleData.AppendFormat("{0}: {1}", AppResourceTexts.lblTermin, TextDayLong((int)(currentDate.dtVon.DayOfWeek) + 1) + " " + currentDate.dtVon.ToString("dd.MM.yyyy"));
                        // Times are appended only when the event asks for them. The checks use
                        // `dates[0]`, which is the same entry as `currentDate`.
                        if (itemData.showtime)
                        {
                            if (itemData.dates[0].isGanztaegig)
                            {
                                titleData.Append(AppResourceTexts.lblAllDay);
                            }
                            else
                            {
                                // An end of exactly 23:59:59 is treated as having no real end
                                // time, so only the start is shown through the `lblTimeFrom`
                                // format. Any other end gives a range such as " 18:00 - 20:00".
                                if ((itemData.dates[0].dtBis.Hour == 23) && itemData.dates[0].dtBis.Minute == 59 && itemData.dates[0].dtBis.Second == 59)
                                {
                                    titleData.AppendFormat(AppResourceTexts.lblTimeFrom, itemData.dates[0].dtVon.ToString("HH:mm"));
                                }
                                else
                                {
                                    titleData.AppendFormat(" {0} - {1}", itemData.dates[0].dtVon.ToString("HH:mm"), itemData.dates[0].dtBis.ToString("HH:mm"));
                                }
                            }
                        }
                    }

                    // Sends the photo, event title and the subtitle built above to the shared
                    // header builder, together with its four flags.
                    LoadStartElements(itemData.foto, itemData.Title, titleData.ToString(), false, true, true, false);

                    // The internal info and the main text each get their own full-width HTML view.
                    // The internal info is added first, so it appears above the text; either is
                    // skipped when empty.
                    if (!string.IsNullOrEmpty(itemData.interneInfo))
                    {
                        WebViewRender webView = new WebViewRender(false, false, true)
                        {
                            HtmlBodyContent = itemData.interneInfo
                        };
                        addContainer(MasterDetailView.ContainerType.FullWidth, webView);
                    }

                    if (!string.IsNullOrEmpty(itemData.text))
                    {
                        WebViewRender webView = new WebViewRender(false, false, true)
                        {
                            HtmlBodyContent = itemData.text
                        };
                        addContainer(MasterDetailView.ContainerType.FullWidth, webView);
                    }

                    if (tagNr > 0)
                        addContainer(MasterDetailView.ContainerType.Line, LayoutSettings.getLayoutLine());



                    #endregion
                    // Stays null when the app runs with a kiosk number. In that case
                    // `addPushEventLine` below receives no tag, and no calendar or reminder
                    // actions are added.
                    pushTags pushTag = null;
                    if (App.KioskGnr == 0)
                    {

                        List<View> additionalItmens = new List<View>();

                        // The delay picker is offered only while push is not disabled for this
                        // item. The calendar button below is added either way.
                        if (!pushDisabled)
                        {
                            // The picker's three choices are -1 as the default, the current hour,
                            // and 0. The hour is captured when the page is built, so opening it at
                            // 14:05 stores 14.
                            ListBoxHelper.ListBoxEntry defaultEntry = new ListBoxHelper.ListBoxEntry() { Value = -1 };

                            ObservableCollection<object> pushDelay = new ObservableCollection<object>()
                        {
                            defaultEntry,
                            new ListBoxHelper.ListBoxEntry() { Value = DateTime.Now.Hour },
                            new ListBoxHelper.ListBoxEntry() { Value = 0 }
                        };
                            PushPicker picker = new PushPicker(pushDelay);
                            additionalItmens.Add(picker);
                        }

                        // Carries every date of the event, the title and `bez` as the location.
                        // The description is left null.
                        CalendarButton calButton = new CalendarButton(
                            new MasterDetailView.ActionLoadEventArgs()
                            {
                                TypeOfAction = MasterDetailView.ActionType.Calender,
                                ActionValue = new CalendarData()
                                {
                                    Daten = itemData.dates.ToArray(),
                                        Titel = itemData.Title,
                                        Beschreibung = null,
                                        Ort = itemData.bez
                                }
                            });
                        calButton.BackgroundColor = Color.Gray;
                        calButton.TextColor = Color.White;
                        calButton.Text = AppResourceTexts.sprsavetermin;
                        additionalItmens.Add(calButton);

                        // The same button object is registered as the calendar action and is also
                        // among the views listed under the reminder entry, next to the optional
                        // picker.
                        addActionBarItem(MasterDetailView.ActionType.Calender, calButton);
                        addActionBarItem(MasterDetailView.ActionType.Reminder, null, AppResourceTexts.lblPushVerwalten, additionalItmens);

                        // Reads the locally stored push tags for the configured `Gnr` to find a
                        // tag that already belongs to this event.
                        var pushList = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                        
                        // `int.MinValue` marks an unset `HnrId`. Only when push is disabled and an
                        // id is present is the tag looked up by function type and by that id
                        // compared as a string.
                        if ((pushDisabled) && (data.HnrId != int.MinValue))
                        {
                            pushTag = pushList.Where(x => x.FunktionTypId == 7165).FirstOrDefault(x => x.HnrId == data.HnrId.ToString());
                        }
                        else
                        {
                            // Otherwise a tag must match both object numbers and have no action
                            // date (`DateTime.MinValue`). Tags tied to a specific action date are
                            // not picked.
                            pushTag = pushList.Where(x => x.Onr == itemData.onrAsInt && x.OnrGnr == itemData.onrGnrAsInt && x.ObjektAktionsDatum==DateTime.MinValue).FirstOrDefault();
                        }
                        // When no stored tag matches, a new one is created in memory with a delay
                        // of 0 for this event's numbers.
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
                        // An unnamed tag takes the event title so the reminder line has a label.
                        if (string.IsNullOrEmpty(pushTag.Bez))
                        {
                            pushTag.Bez = itemData.Title;
                        }

                    }

                    // The file action appears only when the event has an attached file. Its size,
                    // name and extension are passed along for display.
                    if (!string.IsNullOrEmpty(itemData.Datei))
                        addActionBarItem(MasterDetailView.ActionType.File, new MasterDetailView.FileData()
                        {
                            FileUrl = itemData.Datei,
                            FileSize = itemData.DateiSize,
                            FileBez = itemData.DateiBez,
                            FileExtension = itemData.DateiExtension
                        }, AppResourceTexts.lblFile);

                    // Builds the action grid from the items registered above, so every
                    // `addActionBarItem` call for that grid has to come before this line.
                    addActionsGrid();
                    if (currentDate != null)
                    {
                        // Compares the first date's start day with the last date's end day as
                        // formatted text. When they are the same calendar day, a single day is
                        // shown instead of a range.
                        if (itemData.dates[0].dtVon.ToString("dd.MM.yyyy") == itemData.dates[itemData.dates.Count - 1].dtBis.ToString("dd.MM.yyyy"))
                        {
                            addPushEventLine(pushTag, itemData.Title, null, TextDayLong((int)(itemData.dates[0].dtVon.DayOfWeek) + 1) + " " + itemData.dates[0].dtVon.ToString("dd.MM.yyyy"), itemData.bez, itemData.dates.ToArray(), (itemData.PushSwitchStatus == gem2go.data.sql.itemBase.SwitchStatus.Disabled));
                        }
                        else
                        {
                            String dateFromTo = TextDayLong((int)(itemData.dates[0].dtVon.DayOfWeek) + 1) + " " + itemData.dates[0].dtVon.ToString("dd.MM.yyyy") + " - " + TextDayLong((int)(itemData.dates[itemData.dates.Count - 1].dtBis.DayOfWeek) + 1) + " " + itemData.dates[itemData.dates.Count - 1].dtBis.ToString("dd.MM.yyyy");

                            // Finds the first run of dates whose starts are at most one whole day
                            // apart. `TimeSpan.Days` truncates, so a gap of 1 day 23 hours still
                            // counts as consecutive.
                            DateTime startDate = itemData.dates[0].dtVon;
                            DateTime endDate = startDate;
                            // Defaults to the start of the last date. It changes only if the loop
                            // hits a gap, which is how the check further down detects more dates
                            // beyond the run.
                            DateTime lastEndDate = itemData.dates[itemData.dates.Count - 1].dtVon;
                            foreach (var date in itemData.dates)
                            {
                                // With starts on days 1, 2, 3 and 7 of a month, `endDate` moves to
                                // 1, 2 and 3. Then 7 minus 3 gives 4, so `lastEndDate` becomes day
                                // 3 and the loop stops.
                                if ((date.dtVon - endDate).Days > 1)
                                {
                                    lastEndDate = endDate;
                                    break;
                                }
                                else
                                {
                                    endDate = date.dtVon;
                                }
                            }

                            // `endDate` still equals the start when the second date already
                            // follows a gap or there is only one date. Then only one day is named;
                            // otherwise the run from `startDate` to `lastEndDate` is shown.
                            if (endDate != startDate)
                            {
                                dateFromTo = TextDayLong((int)(startDate.DayOfWeek) + 1) + " " + startDate.ToString("dd.MM.yyyy") + " - " + TextDayLong((int)(lastEndDate.DayOfWeek) + 1) + " " + lastEndDate.ToString("dd.MM.yyyy");
                            }
                            else
                            {
                                dateFromTo = TextDayLong((int)(startDate.DayOfWeek) + 1) + " " + startDate.ToString("dd.MM.yyyy");
                            }

                            // A run that stops before the last date gets the "and further" line.
                            // In the 1, 2, 3, 7 example the label reads day 1 to day 3 plus that
                            // line; a single date never gets it.
                            if (!lastEndDate.Equals(itemData.dates[itemData.dates.Count - 1].dtVon))
                            {
                                dateFromTo = dateFromTo + "\n" + AppResourceTexts.lblTeminAndFurther;
                            }

                            addPushEventLine(pushTag, itemData.Title, null, dateFromTo, itemData.bez, itemData.dates.ToArray(), (itemData.PushSwitchStatus == gem2go.data.sql.itemBase.SwitchStatus.Disabled));
                        }
                    }

                    // The month calendar is shown only for events with at least two dates.
                    if ((currentDate != null) && (itemData.dates.Count > 1))
                    {
                        SfCalendar calendar = new SfCalendar();
                        // The background colour depends on the parity of `containerBlocks.Count`,
                        // read before the calendar is added. This keeps the even/odd striping of
                        // the page's blocks.
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.InlineBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.HeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.DisabledBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0 ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                        // All text in the month view, including blacked-out days, uses the detail
                        // text colour.
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.InlineTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.CurrentMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.HeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.DisabledTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.DayHeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.PreviousMonthTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.BlackoutColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.ShowYearView = false;
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.SelectedDayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.DateSelectionColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        calendar.MonthViewSettings.SelectionShape = SelectionShape.Fill;
                        CalendarEventCollection calendarEvents = new CalendarEventCollection();

                        // The visible range runs from the start day of the first list entry to the
                        // start day of the last one, in list order. End dates do not widen it.
                        calendar.MinDate = itemData.dates.FirstOrDefault().dtVon.Date;
                        calendar.MaxDate = itemData.dates.LastOrDefault().dtVon.Date;
                        calendar.BlackoutDatesViewMode = BlackoutDatesViewMode.Stripes;

                        // Starts with every day of that range, both ends included. A range from
                        // day 1 to day 5 gives five entries, and days that have an event are
                        // removed in the loop below.
                        List<DateTime> blackOutDays = Enumerable.Range(0, 1 + calendar.MaxDate.Subtract(calendar.MinDate).Days)
                            .Select(offset => calendar.MinDate.AddDays(offset)).ToList();

                        bool heutedabei = false;
                        foreach (var item in itemData.dates)
                        {
                            heutedabei = !heutedabei && (item.dtVon.Date == DateTime.Now.Date);

                            // Each date becomes an inline event that keeps its source entry in
                            // `DateItem`, so the inline list below can cast back to this type.
                            var datum = new TorreviaCalendarInlineEvent();
                            datum.DateItem = item;
                            datum.StartTime = item.dtVon;
                            if (item.isGanztaegig)
                            {
                                // All-day entries and entries ending at 23:59:59 end at midnight
                                // at the start of their end day. Other entries keep their exact
                                // end time.
                                datum.IsAllDay = true;
                                datum.EndTime = item.dtBis.Date;
                            }
                            else
                            {
                                if ((item.dtBis.Hour == 23) && (item.dtBis.Minute == 59) && (item.dtBis.Second == 59))
                                {
                                    datum.EndTime = item.dtBis.Date;
                                }
                                else
                                {
                                    datum.EndTime = item.dtBis;
                                }

                            }
                            datum.Subject = itemData.Title;

                            datum.SetBinding(CalendarInlineEvent.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));

                            calendarEvents.Add(datum);
                            // Removes only the event's start day, so a day is left selectable only
                            // if some event starts on it. The rest of the range stays striped.
                            blackOutDays.Remove(item.dtVon.Date);
                        }

                        calendar.BlackoutDates = blackOutDays;

                        calendar.InlineViewMode = InlineViewMode.Inline;
                        calendar.FirstDayofWeek = 1;
                        // When a tapped day has appointments, the default inline view is replaced
                        // by a vertical list. Each row shows the event subject and its
                        // `FormattedString` in the action bar colours. With no appointments the
                        // calendar's own inline view is kept.
                        calendar.OnInlineLoaded += (s, e) =>
                        {
                            if (e.Appointments != null && e.Appointments.Any())
                            {
                                TorreviaCalendarEventCollection evtCollection = new TorreviaCalendarEventCollection();
                                foreach (var item in e.Appointments)
                                {
                                    // The cast holds because DataSource only ever gets
                                    // TorreviaCalendarInlineEvent items from the loop above.
                                    evtCollection.Add((TorreviaCalendarInlineEvent)item);
                                }



                                TorreviaColletionView collectionView = new TorreviaColletionView();
                                collectionView.VerticalOptions = LayoutOptions.FillAndExpand;
                                collectionView.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                                collectionView.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical);
                                collectionView.ItemsSource = evtCollection;
                                // The template is built once per row. Both labels are bound by
                                // property name to the `TorreviaCalendarInlineEvent` items in
                                // `evtCollection`.
                                collectionView.ItemTemplate = new DataTemplate(() =>
                                    {
                                        StackLayout stackLayout = new StackLayout();
                                        stackLayout.Padding = new Thickness(5, 5, 5, 5);
                                        stackLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                                        stackLayout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));

                                        TextLabel label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                                        label.SetBinding(Label.TextProperty, "Subject");
                                        label.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                                        label.LineBreakMode = LineBreakMode.TailTruncation;
                                        label.HorizontalTextAlignment = TextAlignment.Start;
                                        stackLayout.Children.Add(label);

                                        TextLabel textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderSubTitle);
                                        textLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                                        textLabel.SetBinding(Label.TextProperty, "FormattedString");
                                        textLabel.HorizontalTextAlignment = TextAlignment.Start;
                                        stackLayout.Children.Add(textLabel);
                                        return stackLayout;
                                    });

                                e.View = collectionView;


                            }
                        };

                        // The events are attached after the inline handler is wired up. Inline
                        // events are then switched on so the handler gets appointments for tapped
                        // days.
                        calendar.DataSource = calendarEvents;
                        calendar.ShowInlineEvents = true;
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        calendar.MonthViewSettings.TodayBorderColor = Color.Transparent;
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.TodaySelectionTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        calendar.MonthViewSettings.SetBinding(MonthViewSettings.TodayTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        calendar.InlineItemTapped += (sender, e) =>
                        {
                        };

                        // The calendar is added only after all its settings, data and handlers
                        // above are in place.
                        this.addContainer(MasterDetailView.ContainerType.Content, calendar);
                        // Setting `SelectedDate` to `DateTime.MinValue` clears the selection. On
                        // iOS this happens after a 50 ms delay on a background task and is then
                        // marshalled back to the main thread, so it runs after this queued
                        // callback has finished adding the calendar.
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            Task.Factory.StartNew(async () =>
                            {
                                await Task.Delay(50);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    calendar.SelectedDate = DateTime.MinValue;
                                });
                            });

                        }
                        else
                        {
                            calendar.SelectedDate = DateTime.MinValue;
                        }
                    }

                    // The provider block appears only when a logo URL is present. The logo URL's
                    // `objId=5` parameter is rewritten to `objId=4`, and a second action grid is
                    // built with the `true` flag after its item is registered.
                    if (!string.IsNullOrEmpty(itemData.umweltprofislogo))
                    {
                        addActionBarItem(MasterDetailView.ActionType.Provider, new List<string>() { AppResourceTexts.lblServiceVon, itemData.umweltprofislogo.Replace("objId=5", "objId=4"), itemData.providerurl });
                        addActionsGrid(true);
                    }
                });
            }
        }
    }
}
