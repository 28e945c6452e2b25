// Stand-in for Syncfusion SfDatePicker (Syncfusion.XForms.Pickers): day, month and year columns in a dialog; OK raises DateSelected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Pickers
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    public enum DateFormat
    {
        ShortDate
    }

    public class DateChangedEventArgs : EventArgs
    {
        internal DateChangedEventArgs(object newValue)
        {
            NewValue = newValue;
        }

        public object NewValue { get; }
    }

    public class SfDatePicker : ContentView
    {
        public static readonly BindableProperty BorderColorProperty = Ui.Color("BorderColor", typeof(SfDatePicker));
        public static readonly BindableProperty CancelButtonBackgroundColorProperty = Ui.Color("CancelButtonBackgroundColor", typeof(SfDatePicker));
        public static readonly BindableProperty CancelButtonTextColorProperty = Ui.Color("CancelButtonTextColor", typeof(SfDatePicker));
        public static readonly BindableProperty ColumnHeaderBackgroundColorProperty = Ui.Color("ColumnHeaderBackgroundColor", typeof(SfDatePicker));
        public static readonly BindableProperty ColumnHeaderTextColorProperty = Ui.Color("ColumnHeaderTextColor", typeof(SfDatePicker));
        public static readonly BindableProperty HeaderBackgroundColorProperty = Ui.Color("HeaderBackgroundColor", typeof(SfDatePicker));
        public static readonly BindableProperty HeaderTextColorProperty = Ui.Color("HeaderTextColor", typeof(SfDatePicker));
        public static readonly BindableProperty OKButtonBackgroundColorProperty = Ui.Color("OKButtonBackgroundColor", typeof(SfDatePicker));
        public static readonly BindableProperty OKButtonTextColorProperty = Ui.Color("OKButtonTextColor", typeof(SfDatePicker));
        public static readonly BindableProperty SelectedItemTextColorProperty = Ui.Color("SelectedItemTextColor", typeof(SfDatePicker));
        public static readonly BindableProperty UnselectedItemTextColorProperty = Ui.Color("UnselectedItemTextColor", typeof(SfDatePicker));

        DateTime date = DateTime.Today;
        DateTime pending;
        bool isOpen;

        public event EventHandler<DateChangedEventArgs> DateSelected;

        public string HeaderText { get; set; }
        public string DayHeaderText { get; set; }
        public string MonthHeaderText { get; set; }
        public string YearHeaderText { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowColumnHeader { get; set; }
        public PickerMode PickerMode { get; set; }
        public DateTime MinimumDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime MaximumDate { get; set; } = new DateTime(2100, 12, 31);
        public DateFormat Format { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                pending = Clamp(date);
                Render();
            }
        }

        DateTime Clamp(DateTime value)
        {
            return value < MinimumDate ? MinimumDate.Date : value > MaximumDate ? MaximumDate.Date : value.Date;
        }

        void Select(int column, int row)
        {
            int day = column == 0 ? row + 1 : pending.Day;
            int month = column == 1 ? row + 1 : pending.Month;
            int year = column == 2 ? MinimumDate.Year + row : pending.Year;
            pending = Clamp(new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month))));
            if (PickerMode != PickerMode.Dialog || !ShowFooter)
            {
                Commit();
            }
            Render();
        }

        void Commit()
        {
            date = pending;
            DateSelected?.Invoke(this, new DateChangedEventArgs(date));
        }

        void Render()
        {
            // In dialog mode the picker takes no space while closed. When open, it is drawn in its
            // own place rather than as a popup over the page, as the library shows it.
            if (PickerMode == PickerMode.Dialog && !isOpen)
            {
                Content = null;
                return;
            }
            DateTimeFormatInfo names = CultureInfo.CurrentCulture.DateTimeFormat;
            var columns = new List<IList<string>>
            {
                Enumerable.Range(1, DateTime.DaysInMonth(pending.Year, pending.Month)).Select(d => d.ToString("00")).ToList(),
                Enumerable.Range(1, 12).Select(m => names.GetAbbreviatedMonthName(m)).ToList(),
                Enumerable.Range(MinimumDate.Year, Math.Max(1, MaximumDate.Year - MinimumDate.Year + 1)).Select(y => y.ToString()).ToList()
            };
            Content = PickerDialog.Build(HeaderText, new List<string> { DayHeaderText, MonthHeaderText, YearHeaderText }, columns,
                new List<int> { pending.Day - 1, pending.Month - 1, pending.Year - MinimumDate.Year }, Select,
                "OK", () =>
                {
                    Commit();
                    IsOpen = false;
                },
                "CANCEL", () => IsOpen = false, ShowHeader, ShowColumnHeader, ShowFooter);
        }
    }
}
