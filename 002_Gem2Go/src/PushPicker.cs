/*
 * Shows a tap-to-open reminder chooser. It offers a three-column dialog picker for a lead offset,
 * an hour and a quarter-hour minute, plus a label that shows the chosen combination as text. The
 * constructor fills the three column collections before it applies any initial selection, because
 * the SelectedItem setter looks up entries in them by Value. Pressing OK rewrites the label and
 * then raises SelectionChanged with this control as sender. Pressing Cancel only closes the
 * dialog. Selection is kept as three column indices in picker.SelectedIndex, and SelectedItem and
 * SetLabel both read it back in either of two collection types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.SfPicker.XForms;
using Xamarin.Forms;

namespace Gem2Go
{
    public class PushPicker : ContentView
    {
        /// <summary>
        /// Tappable text that shows the current selection. GetPushPicker places it in its grid, and
        /// SetLabel writes both its Text and its AltText.
        /// </summary>
        private TextLabel lblContainer;
        StackLayout sl;

        /// <summary>
        /// Multi-column SfPicker in dialog mode. Its SelectedIndex holds the three column indices
        /// that SelectedItem and SetLabel read.
        /// </summary>
        public SfPicker picker;

        public event SfPicker.SelectionChangedChangedEventhandler SelectionChanged;

        /// <summary>
        /// Column collections in display order, which must line up with Headers and with the three
        /// DisplayMemberPath entries.
        /// </summary>
        ObservableCollection<object> Dates { get; set; }

        internal ObservableCollection<object> Vorlauf { get; set; }

        internal ObservableCollection<object> Hours { get; set; }

        internal ObservableCollection<object> Minutes { get; set; }

        ObservableCollection<string> Headers { get; set; }

        /// <summary>
        /// Last width handled by OnSizeAllocated. It starts at 0, so the first nonzero allocation
        /// always counts as a change.
        /// </summary>
        double curWidth = 0;

        public PushPicker() : this(null) { }

        /// <summary>
        /// Passing null leaves the picker with no preset selection, and lblContainer keeps whatever
        /// text its layout gave it.
        /// </summary>
        public PushPicker(ObservableCollection<object> selectedItem)
        {
            lblContainer = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);

            this.lblContainer.VerticalTextAlignment = TextAlignment.Center;
            this.lblContainer.VerticalOptions = LayoutOptions.Center;

            Dates = new ObservableCollection<object>();
            Vorlauf = new ObservableCollection<object>();
            Hours = new ObservableCollection<object>();
            Minutes = new ObservableCollection<object>();
            Headers = new ObservableCollection<string>();

            Headers.Add(AppResourceTexts.lblVorlauf);
            Headers.Add(AppResourceTexts.lblStunden);
            Headers.Add(AppResourceTexts.lblMinuten);

            picker = new SfPicker();
            picker.SetBinding(SfPicker.HeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            picker.SetBinding(SfPicker.HeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            picker.SetBinding(SfPicker.OKButtonTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            picker.SetBinding(SfPicker.CancelButtonTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            picker.SetBinding(SfPicker.OKButtonBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            picker.SetBinding(SfPicker.CancelButtonBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            picker.SetBinding(SfPicker.ColumnHeaderTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            picker.SetBinding(SfPicker.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            picker.SetBinding(SfPicker.ColumnHeaderBackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            picker.SetBinding(SfPicker.SelectedItemTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
            picker.SetBinding(SfPicker.UnSelectedItemTextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            picker.SetBinding(SfPicker.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            picker.HeaderText = AppResourceTexts.lblPushEinstellen;

            // Must run before GetPushPicker. The SelectedItem setter there resolves the given
            // entries against Vorlauf, Hours and Minutes, and all of them would be empty at that
            // point otherwise.
            PopulateDateCollection();
            picker.ItemsSource = Dates;
            // One "Text" path per column, so each ListBoxEntry shows its Text rather than its
            // Value.
            picker.DisplayMemberPath = new ObservableCollection<object>() { "Text", "Text", "Text" };
            picker.ColumnHeaderText = Headers;
            picker.ShowFooter = true;
            picker.ShowHeader = true;
            picker.ShowColumnHeader = true;
            picker.PickerMode = PickerMode.Dialog;
            if (LayoutSettings.appContainerWidth < 400)
            {
                // On containers narrower than 400, the selected row font is two points smaller
                // than the picker's current size.
                picker.SelectedItemFontSize = picker.SelectedItemFontSize - 2;
            }

            sl = new StackLayout() { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
            this.Content = sl;

            StackLayout container = new StackLayout() { Orientation = StackOrientation.Horizontal};
            TextLabel icon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            icon.Text = FontAwesome.FAAlarmClock;
            icon.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
            TextLabel titel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            titel.Text = AppResourceTexts.lblPushReminder;
            container.Children.Add(icon);
            container.Children.Add(titel);
            View pickerContainer;
            // Needs lblContainer and picker to exist already. It attaches their handlers and may
            // set the initial selection, which writes into picker.SelectedIndex and lblContainer.
            GetPushPicker(selectedItem,out pickerContainer,LayoutSettings.LabelLayout.LabelFilterActionLarger);
            pickerContainer.VerticalOptions = LayoutOptions.Center;
            pickerContainer.HorizontalOptions = LayoutOptions.Center;
            sl.Children.Add(container);
            sl.Children.Add(pickerContainer);
            sl.Children.Add(picker);

            // The dialog stays closed until the tap recognizer set up in GetPushPicker opens it.
            picker.IsOpen = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            #region Fix Picker Layout
            // Acts only on a real width change, so repeated allocations at the same width do not
            // trigger another remove and add.
            if (curWidth != width)
            {
                curWidth = width;
                if (sl != null && picker != null)
                {
                    // Removing and re-adding the picker makes the stack lay it out again at the
                    // new width, and it remains the last child of sl.
                    sl.Children.Remove(picker);
                    sl.Children.Add(picker);
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns the three column entries for the current indices, or null when SelectedIndex is
        /// not a three-item collection. For example, indices {1, 8, 2} give the entries with Values
        /// -1, 8 and 30.
        /// </summary>
        public ObservableCollection<object> SelectedItem
        {
            get
            {
                // Indices written by the setter arrive as ObservableCollection<int>. The other
                // branch handles a collection of boxed ints, and each index must fall within its
                // column (5, 24 and 4 items).
                if (this.picker.SelectedIndex != null && this.picker.SelectedIndex.GetType() == typeof(ObservableCollection<int>) && ((ObservableCollection<int>)this.picker.SelectedIndex).Count == 3)
                {
                    ObservableCollection<int> selectedIndex = (ObservableCollection<int>)this.picker.SelectedIndex;
                    return new ObservableCollection<object>() { this.Vorlauf[selectedIndex[0]], this.Hours[selectedIndex[1]], this.Minutes[selectedIndex[2]] };
                }
                else if (this.picker.SelectedIndex != null && this.picker.SelectedIndex.GetType() == typeof(ObservableCollection<object>) && ((ObservableCollection<object>)this.picker.SelectedIndex).Count == 3)
                {
                    ObservableCollection<object> selectedIndex = (ObservableCollection<object>)this.picker.SelectedIndex;
                    return new ObservableCollection<object>() { this.Vorlauf[(int)selectedIndex[0]], this.Hours[(int)selectedIndex[1]], this.Minutes[(int)selectedIndex[2]] };
                }
                return null;
            }
            set
            {
                // Entries are matched by Value, not by reference, so entries built elsewhere with
                // equal Values still select. For example, Values -2, 9 and 45 map to indices {2,
                // 9, 3}.
                ObservableCollection<int> selectedIndex = new ObservableCollection<int>();
                // Only the type of the first item is checked; value must hold three ListBoxEntry
                // items, and each Value must unbox to int.
                if (value != null && value.Count == 3 && value[0].GetType() == typeof(ListBoxHelper.ListBoxEntry))
                {
                    // A Value with no match gives FirstOrDefault null and IndexOf -1; any -1
                    // clears the selection below.
                    selectedIndex.Add(Vorlauf.IndexOf(Vorlauf.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == (int)((ListBoxHelper.ListBoxEntry)value[0]).Value)));
                    selectedIndex.Add(Hours.IndexOf(Hours.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == (int)((ListBoxHelper.ListBoxEntry)value[1]).Value)));
                    selectedIndex.Add(Minutes.IndexOf(Minutes.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == (int)((ListBoxHelper.ListBoxEntry)value[2]).Value)));
                    if (selectedIndex.Contains(-1))
                    {
                        selectedIndex.Clear();
                    }
                }
                // A null, short or non-entry value, or one not in the columns, leaves this
                // collection empty, and SetLabel then leaves the label text as it was.
                this.picker.SelectedIndex = selectedIndex;
                // Runs after the indices are stored, so the label always reflects the selection
                // that was just applied.
                SetLabel();
            }
        }

        /// <summary>
        /// Fills the columns. Vorlauf gets five fixed entries with Values 0, -1, -2, -5 and -7.
        /// Hours gets 0 to 23, and Minutes gets 0, 15, 30 and 45.
        /// </summary>
        private void PopulateDateCollection()
        {
            Vorlauf.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.lblPushDateCurrent, Value = 0 });
            Vorlauf.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.lblPushDateOneDay, Value = -1 });
            Vorlauf.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.lblPushDateTwoDay, Value = -2 });
            Vorlauf.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.lblPushDateFiveDay, Value = -5 });
            Vorlauf.Add(new ListBoxHelper.ListBoxEntry { Text = AppResourceTexts.lblPushDateWeek, Value = -7 });

            for (int hourInt = 0; hourInt < 24; hourInt++)
            {
                // "D2" pads to two digits, so hour 7 becomes "07".
                string hourString = (hourInt.ToString("D2"));

                Hours.Add(new ListBoxHelper.ListBoxEntry { Value = hourInt, Text = hourString });
            }

            for (int minuteInt = 0; minuteInt < 4; minuteInt++)
            {
                // minuteInt 0 to 3 times 15 gives 0, 15, 30 and 45, shown as "00", "15", "30" and
                // "45".
                string minuteString = ((minuteInt * 15).ToString("D2"));

                Minutes.Add(new ListBoxHelper.ListBoxEntry { Value = minuteInt * 15, Text = minuteString });
            }
            // Adding order defines the column order: Vorlauf, then Hours, then Minutes.
            Dates.Add(Vorlauf);
            Dates.Add(Hours);
            Dates.Add(Minutes);
        }

        void GetPushPicker(ObservableCollection<object> selectedItem, out View lblDetailViewContainer, LayoutSettings.LabelLayout lblLayout = LayoutSettings.LabelLayout.LabelFilterActionLarger)
        {
            // A null argument skips the setter, which would otherwise write an empty
            // SelectedIndex.
            if (selectedItem != null)
            {
                SelectedItem = selectedItem;
            }
            // The label is updated before subscribers are notified, so handlers of
            // SelectionChanged already see the new text. The dialog is then closed.
            picker.OkButtonClicked += (s, e) => { SetLabel(); OnSelectionChange(s, e); picker.IsOpen = false; };
            // Cancel only closes the dialog. The label and the event stay untouched, although the
            // picker's own SelectedIndex is not restored here.
            picker.CancelButtonClicked += (s, e) => { picker.IsOpen = false; };

            // Attached to the whole grid, so tapping either the label or the icon opens the
            // dialog.
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            tgr.Tapped += (sender, e) =>
            {
                this.picker.IsOpen = true;
            };

            // Two Auto-width columns: the selection label in column 0 and the chevron icon in
            // column 1, with 4 units between them.
            Grid container = new Grid()
            {
                ColumnDefinitions=
                {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Auto)},
                },
                ColumnSpacing = 4,
                VerticalOptions = LayoutOptions.Center
            };
            container.Children.Add(lblContainer, 0, 0);

            var icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon);

            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
            {
                icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                icon.Text = FontAwesome.FAChevronDown;
                icon.AltText = AppResourceTexts.sprclicktoopen;
                // The icon is sized at 1.35 times the label's font size, so a label at 20 gives an
                // icon at 27. The bottom margin of 5 lifts it.
                icon.HeightRequest = icon.WidthRequest = icon.CustomFontSize = (lblContainer.CustomFontSize * 1.35);
                icon.VerticalOptions = LayoutOptions.Center;
                icon.Margin = new Thickness(0, 0, 0, 5);

                container.Children.Add(new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center,
                    Children = { icon }
                }, 1, 0);
            }
            else
            {
                icon.Text = FontAwesome.FAChevronCircleDown;
                icon.AltText = AppResourceTexts.sprclicktoopen;
                // In this branch the icon is exactly the label's font size.
                icon.HeightRequest = icon.WidthRequest = icon.CustomFontSize = lblContainer.CustomFontSize;

                container.Children.Add(new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center,
                    Children = { icon }
                }, 1, 0);
            }

            container.GestureRecognizers.Add(tgr);

            // The caller receives the grid and adds it to sl between the title row and the picker.
            lblDetailViewContainer = container;
        }

        public delegate void SelectionChangedEventHandler(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e);

        /// <summary>
        /// Copies the event to a local before the null check, so an unsubscribe in between cannot
        /// null the delegate. Subscribers receive this control, not the SfPicker, as sender.
        /// </summary>
        protected void OnSelectionChange(object sender, Syncfusion.SfPicker.XForms.SelectionChangedEventArgs e)
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Builds "&lt;Vorlauf text&gt; &lt;lblUm&gt; &lt;hour&gt;:&lt;minute&gt;&lt;lblClock&gt;",
        /// for example hour "08" and minute "30" give "…08:30…". When SelectedIndex is not a
        /// three-item collection of either type, neither branch runs and the label keeps its
        /// previous text.
        /// </summary>
        private void SetLabel()
        {
            string selection = "";

            if (this.picker.SelectedIndex != null && this.picker.SelectedIndex.GetType() == typeof(ObservableCollection<int>) && ((ObservableCollection<int>)this.picker.SelectedIndex).Count == 3)
            {
                var idx = (ObservableCollection<int>)this.picker.SelectedIndex;
                selection += ((ListBoxHelper.ListBoxEntry)Vorlauf[idx[0]]).Text + " " + AppResourceTexts.lblUm + " ";
                selection += ((ListBoxHelper.ListBoxEntry)Hours[idx[1]]).Text + ":";
                selection += ((ListBoxHelper.ListBoxEntry)Minutes[idx[2]]).Text + AppResourceTexts.lblClock;
                lblContainer.Text = lblContainer.AltText = selection;
            }
            else if (this.picker.SelectedIndex != null && this.picker.SelectedIndex.GetType() == typeof(ObservableCollection<object>) && ((ObservableCollection<object>)this.picker.SelectedIndex).Count == 3)
            {
                var idx = (ObservableCollection<object>)this.picker.SelectedIndex;
                selection += ((ListBoxHelper.ListBoxEntry)Vorlauf[(int)idx[0]]).Text + " " + AppResourceTexts.lblUm + " ";
                selection += ((ListBoxHelper.ListBoxEntry)Hours[(int)idx[1]]).Text + ":";
                selection += ((ListBoxHelper.ListBoxEntry)Minutes[(int)idx[2]]).Text + AppResourceTexts.lblClock;
                lblContainer.Text = lblContainer.AltText = selection;
            }
        }

        /// <summary>
        /// Finds the Vorlauf entry whose Value equals the argument, or returns null. Only 0, -1,
        /// -2, -5 and -7 exist.
        /// </summary>
        public ListBoxHelper.ListBoxEntry GetVorlaufItem(int value)
        {
            var itm = Vorlauf.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == value);
            if (itm != null) return (ListBoxHelper.ListBoxEntry)itm;
            return null;
        }
        /// <summary>
        /// Finds the Hours entry by Value. Only 0 to 23 match.
        /// </summary>
        public ListBoxHelper.ListBoxEntry GetHourItem(int value)
        {
            var itm = Hours.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == value);
            if (itm != null) return (ListBoxHelper.ListBoxEntry)itm;
            return null;
        }
        /// <summary>
        /// Finds the Minutes entry by Value. Only multiples of 15 from 0 to 45 match, so 20 returns
        /// null.
        /// </summary>
        public ListBoxHelper.ListBoxEntry GetMinuteItem(int value)
        {
            var itm = Minutes.FirstOrDefault(f => (int)((ListBoxHelper.ListBoxEntry)f).Value == value);
            if (itm != null) return (ListBoxHelper.ListBoxEntry)itm;
            return null;
        }

    }
}
