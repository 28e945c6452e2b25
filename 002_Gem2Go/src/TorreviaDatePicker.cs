/*
 * A Syncfusion date picker set up to pick a day from today up to six months ahead in a dialog,
 * with localized header texts and colours bound to the shared theme. Each DateSelected event of
 * the base picker is re-raised as this class's SelectionChanged event.
 */
using Syncfusion.XForms.Pickers;
using System;

namespace Gem2Go
{
    public class TorreviaDatePicker : SfDatePicker
    {
        public delegate void SelectionChangedEventHandler(object sender, DateChangedEventArgs e);

        public event SelectionChangedEventHandler SelectionChanged;

        public TorreviaDatePicker()
        {
            DateSelected += TorreviaDatePicker_DateSelected;

            HeaderText = AppResourceTexts.lblDatumWaehlen;
            ShowFooter = true;
            ShowHeader = true;
            ShowColumnHeader = true;
            DayHeaderText = AppResourceTexts.lblDay;
            MonthHeaderText = AppResourceTexts.lblMonth;
            YearHeaderText = AppResourceTexts.lblYear;
            PickerMode = PickerMode.Dialog;
            // The range is fixed once, from the local clock, when the control is built, and does
            // not move if the page stays open past midnight. AddMonths clamps the day, so a picker
            // built on the 31st ends on the 30th when that sixth month has only 30 days.
            MinimumDate = DateTime.Now.Date;
            MaximumDate = DateTime.Now.Date.AddMonths(6);
            Format = DateFormat.ShortDate;

            // Each colour is bound to a property of the shared ThemeColor instance rather than
            // copied. The property is named with nameof, so renaming a theme property without
            // updating these lines fails to compile.
            SetBinding(HeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
            SetBinding(HeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
            SetBinding(OKButtonTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(CancelButtonTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(OKButtonBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
            SetBinding(CancelButtonBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
            SetBinding(ColumnHeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
            SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
            SetBinding(ColumnHeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
            SetBinding(SelectedItemTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
            SetBinding(BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBlack)));
            SetBinding(UnselectedItemTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));
        }

        /// <summary>
        /// Passes the base event on with this picker as sender and the same arguments. With no
        /// subscribers, the null-conditional call does nothing.
        /// </summary>
        private void TorreviaDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }
    }
}
