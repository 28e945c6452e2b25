/*
 * Builds a row or column of toggle-style filter buttons and tracks which one is selected. A caller
 * passes a list of FilterButton objects to GetTerminFilter or GetTerminFilterNew. Each builder
 * places the buttons in a view, returns it through the out parameter, and wires each button's
 * Clicked handler to the SelectedValue setter. That setter is where the selection changes: it
 * recolours every button in ItemsSource through ThemeColor bindings and raises FilterChanged.
 * Because the setter reads ItemsSource, both builders assign it first and apply the initial value
 * last.
 */
using FFImageLoading.Transformations;
using Syncfusion.XForms.Pickers;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Runtime.CompilerServices;

namespace Gem2Go
{
    public class TerminFilter
    {
        /// <summary>
        /// Last applied filter value. It is written only by the SelectedValue setter and compared
        /// with Equals against each button's Value.
        /// </summary>
        private object _selectedValue { get; set; }
        public List<FilterButton> ItemsSource;
        public event FilterChangedDelegate FilterChanged;
        public delegate void FilterChangedDelegate(object sender, SelectedItemChangedEventArgs e);
        /// <summary>
        /// Raises FilterChanged only when at least one handler is subscribed.
        /// </summary>
        protected void OnFilterChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (FilterChanged != null)
            {
                FilterChanged(sender, e);
            }
        }

        public object SelectedValue
        {
            get
            {
                return _selectedValue;
            }
            set
            {
                // A value equal to the current one is ignored. The int Int32.MinValue is the
                // exception: it always passes, so it can be applied again. For example, with 3
                // selected, setting 3 does nothing, while setting Int32.MinValue twice recolours
                // and raises the event both times.
                if (!value.Equals(_selectedValue) || (value.GetType() == typeof(int) && (int)value == Int32.MinValue))
                {
                    _selectedValue = value;

                    FilterButton chosenButton = null;

                    // When no button carries the value, the first button becomes the event's item.
                    // The loop below still gives every button the unselected colours, because none
                    // of their values equals _selectedValue.
                    if (ItemsSource.Any(a => a.Value.Equals(_selectedValue)))
                    {
                        chosenButton = ItemsSource.Where(a => a.Value.Equals(_selectedValue)).FirstOrDefault();
                    }
                    else
                        chosenButton = ItemsSource.FirstOrDefault();

                    // An empty ItemsSource leaves chosenButton null, so the value is stored but no
                    // colours change and no event is raised.
                    if (chosenButton != null)
                    {

                        foreach (FilterButton button in ItemsSource)
                        {
                            // The selected button gets the swapped theme colours: ColorActionBar
                            // for the background, ColorActionBarText for the text and border.
                            // Every other button gets the constructor's default pairing back.
                            button.SetBinding(Button.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(button.Value.Equals(_selectedValue) ? "ColorActionBar" : "ColorActionBarText"));
                            button.SetBinding(Button.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(button.Value.Equals(_selectedValue) ? "ColorActionBarText" : "ColorActionBar"));
                            button.SetBinding(Button.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(button.Value.Equals(_selectedValue) ? "ColorActionBarText" : "ColorActionBar"));
                        }

                        // Both the sender and the selected item are the chosen button. The index
                        // argument is always 0 and does not reflect the button's position in
                        // ItemsSource.
                        OnFilterChanged(chosenButton, new SelectedItemChangedEventArgs(chosenButton, 0));
                    }
                }
            }
        }

        /// <summary>
        /// Builds a Grid with one row per button when vertical, otherwise one row with one column
        /// per button.
        /// </summary>
        public void GetTerminFilter(List<FilterButton> buttons, out View vfilter, object selectedValue = null, bool vertical = false, bool doubleSize = false)
        {
            ItemsSource = buttons;

            Grid mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
            };

            if (vertical)
            {
                foreach (FilterButton button in ItemsSource)
                {
                    mainGrid.RowDefinitions.Add(new RowDefinition());
                }
            }
            else
                mainGrid.RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition()
                        };

            // On platforms other than Android and iOS, rows size to their content instead of
            // sharing the available height.
            if (Device.RuntimePlatform != Device.Android && Device.RuntimePlatform != Device.iOS)
            {
                foreach (var rd in mainGrid.RowDefinitions)
                {
                    rd.Height = GridLength.Auto;
                }
            }

            if (ItemsSource != null && ItemsSource.Count > 0)
            {
                // On Android and iOS the height is the first button's FontSize plus 20, times the
                // row count. The FontSize is doubled only for Italian on Android with doubleSize
                // set. For example, FontSize 20 with three vertical rows gives (20 + 20) * 3 =
                // 120. On other platforms -1 leaves the height to the layout.
                mainGrid.HeightRequest = (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS) ? (ItemsSource.FirstOrDefault().FontSize * ((App.CurrentLanguage == App.Language.Italian && Device.RuntimePlatform == Device.Android) && doubleSize ? 2 : 1) + 20) * mainGrid.RowDefinitions.Count : -1;
                if (Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS)
                {
                    mainGrid.MinimumHeightRequest = mainGrid.HeightRequest;
                }
            }
          
            int counter = 0;
            foreach (FilterButton button in ItemsSource)
            {
                // Each click feeds the button's Value into SelectedValue, which then handles the
                // recolouring and the event.
                button.Clicked += (object sender, EventArgs e) =>
                    {
                        // The runtime type must be exactly FilterButton; an instance of a type
                        // derived from it would not change the selection.
                        if (sender.GetType() == typeof(FilterButton))
                        {
                            SelectedValue = ((FilterButton)sender).Value;
                        }
                    };

                if (vertical)
                {
                    if (counter == 0)
                    {
                        // The vertical layout uses a single auto-width column, added together with
                        // the first button.
                        mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
                    }
                    mainGrid.Children.Add(button, 0, counter);
                }
                else
                {
                    // On Android and iOS every column is Star, so the buttons share the width
                    // equally. Elsewhere only the first and last columns stretch: four buttons
                    // give Star, Auto, Auto, Star. Each button goes into the column just added.
                    mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android || button == ItemsSource.FirstOrDefault() || button == ItemsSource.LastOrDefault() ? GridUnitType.Star : GridUnitType.Auto) });
                    mainGrid.Children.Add(button, mainGrid.ColumnDefinitions.Count - 1, 0);
                }
                counter++;
            }
            mainGrid.IsClippedToBounds = true;
            vfilter = mainGrid;
            
            // The initial value is applied after ItemsSource and the click handlers exist, so the
            // setter can highlight its button and raise FilterChanged.
            if (selectedValue != null)
                SelectedValue = selectedValue;
        }

        /// <summary>
        /// Variant that lays buttons out through FilterButtonsView. Each date-picker button gets
        /// its own TorreviaDatePicker, added right after it.
        /// </summary>
        public void GetTerminFilterNew(List<FilterButton> buttons, out View vfilter, object selectedValue = null, bool vertical = false, bool doubleSize = false)
        {
            FilterButtonsView grid = new FilterButtonsView();

            ItemsSource = buttons;

            List<TorreviaDatePicker> datePickerList = new List<TorreviaDatePicker>();
            foreach (var item in ItemsSource)
            {
                // The height is twice the font size, so FontSize 21 gives 42. A bottom gap of 10,
                // scaled by reduzeFaktor, separates the buttons.
                item.HeightRequest = item.FontSize*2;
                item.Margin = new Thickness(0, 0, 0, 10 * LayoutSettings.reduzeFaktor);
                grid.AddButton(item);

                if (item.IsDatePicker)
                {
                    TorreviaDatePicker datePicker = new TorreviaDatePicker
                    {

                    };

                    grid.AddSpacer(datePicker);

                    // Picking a date stores it on the button and shows it in the text as
                    // dd.MM.yyyy after the lblAb resource text. It then selects the button's
                    // value.
                    datePicker.SelectionChanged += (s, e) =>
                    {
                        item.selectedDate = (DateTime)e.NewValue;
                        item.Text = AppResourceTexts.lblAb +  " " + item.selectedDate.ToString("dd.MM.yyyy");

                        SelectedValue = item.Value;
                    };

                    item.Clicked += (object sender, EventArgs e) =>
                    {
                        // Until a date is chosen, selectedDate is still DateTime.MinValue, so a
                        // click only opens the picker without selecting. After a date is picked, a
                        // click selects the value and opens the picker again.
                        if (item.selectedDate > DateTime.MinValue)
                        {
                            SelectedValue = item.Value;
                        }

                        datePicker.IsOpen = true;
                    };

                    datePickerList.Add(datePicker);

                } else
                {
                    // Plain buttons select their value directly; unlike GetTerminFilter, there is
                    // no type check on the sender here.
                    item.Clicked += (object sender, EventArgs e) =>
                    {
                        SelectedValue = item.Value;
                    };
                }
            }

            vfilter = grid;
            
            if (selectedValue != null)
                SelectedValue = selectedValue;
        }

        /// <summary>
        /// A button for the filter view
        /// </summary>
        public class FilterButton : Button
        {
            /// <summary>
            /// Compared with Equals against SelectedValue, so value types such as int match by
            /// value rather than by reference.
            /// </summary>
            public object Value;
            public TextLabel.FontStyle CustomFont { get; set; }
            /// <summary>
            /// DateTime.MinValue means no date has been picked yet; GetTerminFilterNew checks
            /// against it before selecting.
            /// </summary>
            public DateTime selectedDate = DateTime.MinValue;
            public bool IsDatePicker = false;

            public static BindableProperty PaddingProperty =
                BindableProperty.Create(propertyName: "Padding",
                                        returnType: typeof(Thickness),
                                        declaringType: typeof(FilterButton),
                                        defaultValue: new Thickness(), BindingMode.TwoWay);

            public Thickness Padding
            {
                get { return (Thickness)GetValue(PaddingProperty); }
                set
                {
                    SetValue(PaddingProperty, value);
                }
            }

            /// <summary>
            /// While _self is false, this records the size the base button asks for, so that the
            /// next allocation can turn it into a fixed WidthRequest and HeightRequest.
            /// </summary>
            protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
            {
                SizeRequest result = base.OnMeasure(widthConstraint, heightConstraint);
                if (!_self)
                {
                    _measured = true;
                    _measuredSize = result.Request;
                }
               
                return result;
            }

            /// <summary>
            /// After a recorded measure, the allocation sets the size requests to the measured size
            /// plus padding. It also sets _self, so the re-measure those requests cause is not
            /// recorded, and the next allocation clears _self again. For example, a measured 80 by
            /// 30 with padding 20, 1, 20, 1 gives requests of 120 by 32.
            /// </summary>
            protected override void OnSizeAllocated(double width, double height)
            {
                base.OnSizeAllocated(width, height);
    
                if (_measured)
                {
                    _measured = false;
                    _self = true;
                    double paddingWidth = 0;
                    double paddingHeight = 0;

                    if (Padding != null)
                    {
                            paddingWidth = (Padding.Left + Padding.Right);
                            paddingHeight = (Padding.Top + Padding.Bottom);
                    }

                    // Button has no padding of its own in this code, so the padding is added onto
                    // the measured size.
                    WidthRequest = _measuredSize.Width + paddingWidth;
                    HeightRequest = _measuredSize.Height + paddingHeight;
                }
                else
                {
                    _self = false;
                }
            }

            bool _measured = false;
            bool _self = false;
            Size _measuredSize;

            /// <summary>
            /// A button for the filter view
            /// </summary>
            /// <param name="Text">Text to show on the button</param>
            /// <param name="Value">Value to evaluate filter</param>
            /// <param name="Measure">True to measure needed size</param>
            /// <param name="padding">Padding of the button</param>
            public FilterButton(string Text, object Value, bool Measure = false, int padding = Int32.MinValue, bool isDatePicker = false)
            {
                // With Measure false, _self starts true, so the first measure is not recorded. The
                // first allocation then clears _self, and measures after that are recorded.
                _self = !Measure;
                this.Value = Value;
                this.Text = Text;
                // Buttons start in the unselected colours; SelectedValue swaps them when this
                // button is chosen.
                SetBinding(Button.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                SetBinding(Button.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                SetBinding(Button.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                CornerRadius = 5;
                BorderWidth = 1;

                // The font size scales with the container width against a base of 640. A width of
                // 640 with fontSkaleFaktor 1 gives 21, and a width of 320 gives 10.5.
                FontSize = (LayoutSettings.appContainerWidth / 640.0) * 21 * LayoutSettings.fontSkaleFaktor;

                HorizontalOptions = LayoutOptions.FillAndExpand;
                // A negative padding, including the Int32.MinValue default, picks a platform
                // default horizontal padding: 10 on iOS, 20 elsewhere, scaled by reduzeFaktor. An
                // explicit value is used unscaled, so 8 gives 8 left and right. Vertical padding
                // is always 1, scaled.
                if (padding < 0)
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Padding = new Thickness(10 * LayoutSettings.reduzeFaktor, 1 * LayoutSettings.reduzeFaktor, 10 * LayoutSettings.reduzeFaktor, 1 * LayoutSettings.reduzeFaktor);
                    }
                    else
                    {
                        Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 1 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 1 * LayoutSettings.reduzeFaktor);
                    }
                else
                {
                    Padding = new Thickness(padding, 1 * LayoutSettings.reduzeFaktor, padding, 1 * LayoutSettings.reduzeFaktor);
                }
                IsDatePicker = isDatePicker;
            }

        }
    }
}
