/*
 * Wraps a Syncfusion SfComboBox in a theme-coloured filter control whose items are ListBoxEntry
 * objects, while the combo itself is given only their Text strings. Selection is read back by
 * position: SelectedItem maps the combo's SelectedIndex into the stored list, and SelectedItems
 * maps each selected index to that entry's Value cast to int. Selection events from the combo go
 * through OnSelectionChange, which passes them on with this control as sender unless ignoreChange
 * is set. ReloadValues sets that flag while it reassigns the current indices, so the refresh
 * raises nothing outward. The label is built and styled here, but only the combo becomes Content.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Syncfusion.XForms.ComboBox;
using SelectionChangedEventArgs = Syncfusion.XForms.ComboBox.SelectionChangedEventArgs;
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaSfComboBox : SfComboBox
    {
        public bool Center = false;

        public TorreviaSfComboBox()
        {

        }
    }
    public class FilterCombo : ContentView
    {
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
        public event SfComboBox.SelectionChangedEventHandler SelectionChanged;

        private List<ListBoxHelper.ListBoxEntry> _comboBoxSource;

        public TorreviaSfComboBox comboBox;
        private bool isMultiselect = false;
        public TextLabel lbl;

        /// <summary>
        /// While true, OnSelectionChange drops combo selection events. ReloadValues sets it, and
        /// because it is public, callers can also mute updates they make themselves.
        /// </summary>
        public bool ignoreChange;

        /// <summary>
        /// When no label is passed, a larger filter-action label is created. In both cases the
        /// label's CustomFontSize sets the combo's text sizes and heights.
        /// </summary>
        public FilterCombo(string LabelText, bool Center = false, bool IsMutliselect = false , string PlaceholderText = null, TextLabel lbl = null, bool useGem2GoFont = true)
        {
            isMultiselect = IsMutliselect;
            if(lbl == null)
            {
                this.lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);
            }
            else
            {
                // übergebenen Label verwenden
                this.lbl = lbl;
            }

            comboBox = new TorreviaSfComboBox();
            comboBox.Center = Center;
            comboBox.SetBinding(SfComboBox.TextColorProperty, (ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText")));
            comboBox.SetBinding(SfComboBox.DropDownTextColorProperty, (ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText")));
            comboBox.SetBinding(SfComboBox.DropDownBackgroundColorProperty, (ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite")));
            comboBox.SetBinding(SfComboBox.SelectedDropDownItemColorProperty, (ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven")));
            comboBox.SetBinding(SfComboBox.ClearButtonColorProperty, (ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText")));
            comboBox.BorderColor = Color.FromHex("787878");
            comboBox.DropDownBorderColor = Color.FromHex("787878");
            comboBox.DropDownButtonSettings.HighlightedBackgroundColor = Color.Transparent;
            comboBox.IsEditableMode = false;
            comboBox.MaximumDropDownHeight = 185;


            if (isMultiselect)
            {
                // Token mode shows the chosen entries as tokens in the box, and the next line
                // keeps already chosen entries out of the drop-down list.
                comboBox.MultiSelectMode = MultiSelectMode.Token;
                comboBox.IsSelectedItemsVisibleInDropDown = false;
            }
            if (PlaceholderText != null)
            {
                comboBox.Watermark = PlaceholderText;
                comboBox.SetBinding(SfComboBox.WatermarkColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            }
            if (useGem2GoFont)
            {
                // On iOS the font is referenced by its family name, and on other platforms by its
                // font file name.
                string fontName = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "OpenSans" : "OpenSans-Regular-webfont.ttf";
                comboBox.FontFamily = fontName;
                comboBox.DropDownItemFontFamily = fontName;
            }
            comboBox.TextSize = this.lbl.CustomFontSize;
            comboBox.DropDownTextSize = this.lbl.CustomFontSize;

           
            comboBox.DisplayMemberPath = "Text";
            comboBox.SelectedValuePath = "Value";
            comboBox.SuggestionBoxPlacement = SuggestionBoxPlacement.Auto;
            comboBox.ShowSuggestionsOnFocus = false;
            comboBox.EnableAutoSize = true;
            comboBox.ShowClearButton = false;
            comboBox.VerticalOptions = LayoutOptions.Center;

            // Example with CustomFontSize 14: on iOS the height is 14 * 1.8 = 25.2. On other
            // platforms, when reduzeFaktor is below 1, it is 14 * 1.8 * 4 = 100.8. Otherwise no
            // height is requested.
            if (Device.RuntimePlatform == "iOS") comboBox.HeightRequest = this.lbl.CustomFontSize * 1.8;
            else if (LayoutSettings.reduzeFaktor < 1) comboBox.HeightRequest = this.lbl.CustomFontSize * 1.8 * 4;

            comboBox.SelectionChanged += (s, e) =>
            {
                OnSelectionChange(s, e);
            };

            this.lbl.VerticalOptions = LayoutOptions.Center;
            this.lbl.HorizontalTextAlignment = TextAlignment.Start;
            this.lbl.Text = LabelText;

            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };
            if (Device.RuntimePlatform == "Android")
            {
                // On Android the combo is moved down by reduzeFaktor units, for example 0.8 when
                // the factor is 0.8.
                comboBox.TranslationY = 1 * LayoutSettings.reduzeFaktor;
            }
            this.Content = comboBox;
        }


        /// <summary>
        /// Gets the value indicating that the target dropdown can have multiple selected items.
        /// </summary>
        public bool IsMultiselect
        {
            get { return isMultiselect; }
        }
        

        public List<ListBoxHelper.ListBoxEntry> ComboBoxSource
        {
            get { return _comboBoxSource; }
            set
            {
                // The old items are cleared before the new list is stored. Assigning null
                // therefore leaves an empty combo, and SelectedItem and SelectedItems then return
                // null.
                comboBox.Clear();
                _comboBoxSource = value;
                if (_comboBoxSource != null)
                {
                    // Only the Text strings are passed in, in list order, so an index in the combo
                    // is a position in _comboBoxSource. SelectedItem and SelectedItems depend on
                    // this.
                    comboBox.ComboBoxSource = _comboBoxSource.Select(s => s.Text).ToList();
                }
            }
        }
        public bool IsDropDownOpen
        {
            get { return comboBox.IsDropDownOpen; }
            set { comboBox.IsDropDownOpen = value; }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        public Object SelectedIndices
        {
            get { return comboBox.SelectedIndices; }
            set
            {
                // Assigning null clears the single selection as well as the index list.
                if (value == null)
                {
                    comboBox.SelectedItem = null;
                }
                comboBox.SelectedIndices = value;
            }
        }

        public ListBoxHelper.ListBoxEntry SelectedItem
        {
            get
            {
                // SelectedIndex is -1 when nothing is selected, and in that case the getter
                // returns null.
                if (_comboBoxSource != null && comboBox.SelectedIndex >= 0)
                {
                    return _comboBoxSource[comboBox.SelectedIndex];
                }
                return null;
            }
        }

        public List<int> SelectedItems
        {
            get
            {
                // Only a List<int> of indices is handled; any other type gives null. Example:
                // indices [0, 2] over entries with Values 5, 7 and 9 give [5, 9]. An empty
                // selection gives null, not an empty list.
                if (_comboBoxSource != null && comboBox.SelectedIndices != null && comboBox.SelectedIndices.GetType() == typeof(List<int>))
                {
                    List<int> temp = new List<int>();
                    foreach (int i in (List<int>)comboBox.SelectedIndices)
                    {
                        temp.Add((int)_comboBoxSource[i].Value);
                    }
                    if (temp.Any())
                        return temp;
                    else
                        return null;
                }
                return null;
            }
        }

        public void ReloadValues()
        {

            // The flag is raised before the reassignment, so the selection events it causes are
            // not passed on.
            ignoreChange = true;
            if (SelectedIndices != null && SelectedIndices.GetType() == typeof(List<int>))
            {
                List<int> temp = (List<int>)SelectedIndices;
                // Clearing and then setting the same list makes the combo apply the selection
                // again, which refreshes what it shows without changing what is selected.
                SelectedIndices = null;
                SelectedIndices = temp;
            }
            ignoreChange = false;
        }
        
        public void OnSelectionChange(object sender, SelectionChangedEventArgs e)
        {
            if (!ignoreChange)
            {
                // The sender is replaced by this control, so subscribers see the FilterCombo
                // rather than the inner combo.
                SelectionChanged?.Invoke(this, e);
            }
        }
    }
}
