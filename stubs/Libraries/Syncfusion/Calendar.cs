// Stand-in for Syncfusion SfCalendar (Syncfusion.SfCalendar.XForms): a month grid between MinDate and MaxDate; a tapped day shows its inline events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionShape
    {
        Fill,
        Rectangle
    }

    public enum BlackoutDatesViewMode
    {
        Stripes,
        Weeks
    }

    public enum InlineViewMode
    {
        Inline
    }

    public class CalendarInlineEvent : BindableObject
    {
        public static readonly BindableProperty ColorProperty = Ui.Color("Color", typeof(CalendarInlineEvent));

        public string Subject { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsAllDay { get; set; }
    }

    public class CalendarEventCollection : ObservableCollection<CalendarInlineEvent>
    {
    }

    public class InlineEventArgs : EventArgs
    {
        internal InlineEventArgs(CalendarEventCollection appointments)
        {
            Appointments = appointments;
        }

        public CalendarEventCollection Appointments { get; }

        public View View { get; set; }
    }

    /// <summary>
    /// None of these colours is read when the calendar is drawn, whereas the library applies them
    /// to the month view.
    /// </summary>
    public class MonthViewSettings : BindableObject
    {
        public static readonly BindableProperty BlackoutColorProperty = Ui.Color("BlackoutColor", typeof(MonthViewSettings));
        public static readonly BindableProperty CurrentMonthBackgroundColorProperty = Ui.Color("CurrentMonthBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty CurrentMonthTextColorProperty = Ui.Color("CurrentMonthTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty DateSelectionColorProperty = Ui.Color("DateSelectionColor", typeof(MonthViewSettings));
        public static readonly BindableProperty DayHeaderBackgroundColorProperty = Ui.Color("DayHeaderBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty DayHeaderTextColorProperty = Ui.Color("DayHeaderTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty DisabledBackgroundColorProperty = Ui.Color("DisabledBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty DisabledTextColorProperty = Ui.Color("DisabledTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty HeaderBackgroundColorProperty = Ui.Color("HeaderBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty HeaderTextColorProperty = Ui.Color("HeaderTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty InlineBackgroundColorProperty = Ui.Color("InlineBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty InlineTextColorProperty = Ui.Color("InlineTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty PreviousMonthBackgroundColorProperty = Ui.Color("PreviousMonthBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty PreviousMonthTextColorProperty = Ui.Color("PreviousMonthTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty SelectedDayTextColorProperty = Ui.Color("SelectedDayTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty TodaySelectionBackgroundColorProperty = Ui.Color("TodaySelectionBackgroundColor", typeof(MonthViewSettings));
        public static readonly BindableProperty TodaySelectionTextColorProperty = Ui.Color("TodaySelectionTextColor", typeof(MonthViewSettings));
        public static readonly BindableProperty TodayTextColorProperty = Ui.Color("TodayTextColor", typeof(MonthViewSettings));

        public SelectionShape SelectionShape { get; set; }
        public Color TodayBorderColor { get; set; }
    }

    public class SfCalendar : ContentView
    {
        DateTime minDate = DateTime.MinValue;
        DateTime maxDate = DateTime.MaxValue;
        DateTime? selectedDate;
        DateTime? shownMonth;
        List<DateTime> blackoutDates;
        int firstDayofWeek;
        View inlineView;

        public SfCalendar()
        {
            Render();
        }

        public event EventHandler InlineItemTapped;
        public event EventHandler<InlineEventArgs> OnInlineLoaded;

        public BlackoutDatesViewMode BlackoutDatesViewMode { get; set; }
        public CalendarEventCollection DataSource { get; set; }
        public InlineViewMode InlineViewMode { get; set; }
        public MonthViewSettings MonthViewSettings { get; } = new MonthViewSettings();
        public bool ShowInlineEvents { get; set; }
        /// <summary>
        /// Stored only. No year view is ever shown here, whereas the library can switch to one.
        /// </summary>
        public bool ShowYearView { get; set; }

        public DateTime MinDate
        {
            get { return minDate; }
            set
            {
                minDate = value;
                Render();
            }
        }

        public DateTime MaxDate
        {
            get { return maxDate; }
            set
            {
                maxDate = value;
                Render();
            }
        }

        public List<DateTime> BlackoutDates
        {
            get { return blackoutDates; }
            set
            {
                blackoutDates = value;
                Render();
            }
        }

        public int FirstDayofWeek
        {
            get { return firstDayofWeek; }
            set
            {
                firstDayofWeek = value;
                Render();
            }
        }

        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                inlineView = null;
                Render();
            }
        }

        DateTime Month
        {
            get
            {
                DateTime day = shownMonth ?? selectedDate ?? DateTime.Today;
                day = day < minDate ? minDate : day > maxDate ? maxDate : day;
                return new DateTime(day.Year, day.Month, 1);
            }
        }

        void Move(int months)
        {
            DateTime month = Month;
            if (months < 0 ? month > minDate : month.AddMonths(1) <= maxDate)
            {
                shownMonth = month.AddMonths(months);
                inlineView = null;
                Render();
            }
        }

        void Tap(DateTime day)
        {
            // Selecting a day raises no selection event here, where the library raises
            // SelectionChanged.
            selectedDate = day;
            shownMonth = new DateTime(day.Year, day.Month, 1);
            inlineView = null;
            if (ShowInlineEvents)
            {
                var appointments = new CalendarEventCollection();
                foreach (CalendarInlineEvent item in DataSource ?? new CalendarEventCollection())
                {
                    if (item.StartTime.Date <= day && day <= (item.EndTime.Date < item.StartTime.Date ? item.StartTime.Date : item.EndTime.Date))
                    {
                        appointments.Add(item);
                    }
                }
                var args = new InlineEventArgs(appointments);
                OnInlineLoaded?.Invoke(this, args);
                View view = args.View;
                if (view == null && appointments.Any())
                {
                    // Without a view from OnInlineLoaded, the day's events show as bare subject
                    // labels, with no times or colours, unlike the library's own inline list.
                    var list = new StackLayout { Spacing = 0 };
                    foreach (CalendarInlineEvent item in appointments)
                    {
                        list.Children.Add(new Label { Text = item.Subject });
                    }
                    view = list;
                }
                if (view != null)
                {
                    var tap = new TapGestureRecognizer();
                    // Raised with empty arguments for a tap anywhere on the inline view. The
                    // library passes the tapped appointment instead.
                    tap.Tapped += (s, e) => InlineItemTapped?.Invoke(this, EventArgs.Empty);
                    inlineView = new ContentView { Content = view, GestureRecognizers = { tap } };
                }
            }
            Render();
        }

        void Render()
        {
            DateTime month = Month;
            DateTimeFormatInfo names = CultureInfo.CurrentCulture.DateTimeFormat;
            DayOfWeek first = firstDayofWeek >= 1 && firstDayofWeek <= 7 ? (DayOfWeek)(firstDayofWeek - 1) : names.FirstDayOfWeek;
            var header = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { Ui.Tappable("<", () => Move(-1)), new Label { Text = month.ToString("MMMM yyyy", names) }, Ui.Tappable(">", () => Move(1)) }
            };
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            for (int c = 0; c < 7; c++)
            {
                grid.Children.Add(new Label { Text = names.GetShortestDayName((DayOfWeek)(((int)first + c) % 7)) }, c, 0);
            }
            int offset = ((int)month.DayOfWeek - (int)first + 7) % 7;
            for (int d = 0; d < DateTime.DaysInMonth(month.Year, month.Month); d++)
            {
                DateTime day = month.AddDays(d);
                bool enabled = day >= minDate.Date && day <= maxDate.Date && !(blackoutDates?.Contains(day) ?? false);
                Label cell = Ui.Tappable(day.Day.ToString(), enabled ? () => Tap(day) : (Action)null);
                if (!enabled)
                {
                    // Blackout and out-of-range days are only struck through here, whatever
                    // BlackoutDatesViewMode says. The library draws them according to that mode.
                    cell.TextDecorations = TextDecorations.Strikethrough;
                }
                if (selectedDate == day)
                {
                    cell.FontAttributes = FontAttributes.Bold;
                }
                grid.Children.Add(cell, (offset + d) % 7, 1 + (offset + d) / 7);
            }
            var layout = new StackLayout { Spacing = 0, Children = { header, grid } };
            if (inlineView != null)
            {
                layout.Children.Add(inlineView);
            }
            Content = layout;
        }
    }
}
