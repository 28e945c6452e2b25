// Stand-in for Syncfusion SfComboBox (Syncfusion.XForms.ComboBox): shows the selection, opens a tappable drop-down list.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.ComboBox
{
    public enum MultiSelectMode
    {
        None,
        Token
    }

    public enum SuggestionBoxPlacement
    {
        Auto
    }

    /// <summary>
    /// Carries no data here, whereas the library's arguments hold the newly selected value.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class DropDownButtonSettings
    {
        public Color HighlightedBackgroundColor { get; set; }
    }

    public class SfComboBox : ContentView
    {
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

        public static readonly BindableProperty ClearButtonColorProperty = Ui.Color("ClearButtonColor", typeof(SfComboBox));
        public static readonly BindableProperty DropDownBackgroundColorProperty = Ui.Color("DropDownBackgroundColor", typeof(SfComboBox));
        public static readonly BindableProperty DropDownTextColorProperty = Ui.Color("DropDownTextColor", typeof(SfComboBox));
        public static readonly BindableProperty SelectedDropDownItemColorProperty = Ui.Color("SelectedDropDownItemColor", typeof(SfComboBox));
        public static readonly BindableProperty TextColorProperty = Ui.Color("TextColor", typeof(SfComboBox));
        public static readonly BindableProperty WatermarkColorProperty = Ui.Color("WatermarkColor", typeof(SfComboBox));

        List<string> comboBoxSource;
        int selectedIndex = -1;
        object selectedIndices;
        bool isDropDownOpen;
        string watermark;

        public SfComboBox()
        {
            Render();
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Border, font, size and height settings are stored but never applied, unlike the library.
        /// </summary>
        public Color BorderColor { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }
        public Color DropDownBorderColor { get; set; }
        public DropDownButtonSettings DropDownButtonSettings { get; } = new DropDownButtonSettings();
        public string DropDownItemFontFamily { get; set; }
        public double DropDownTextSize { get; set; }
        public bool EnableAutoSize { get; set; }
        public string FontFamily { get; set; }
        /// <summary>
        /// Stored only. No text can be typed, so none of the filtering or suggestions that the
        /// library's editable mode offers appear.
        /// </summary>
        public bool IsEditableMode { get; set; }
        public bool IsSelectedItemsVisibleInDropDown { get; set; } = true;
        public double MaximumDropDownHeight { get; set; }
        public MultiSelectMode MultiSelectMode { get; set; }
        public bool ShowBorder { get; set; } = true;
        /// <summary>
        /// Stored only. No clear button is drawn, so a selection can be cleared only by code
        /// calling Clear.
        /// </summary>
        public bool ShowClearButton { get; set; }
        public bool ShowSuggestionsOnFocus { get; set; }
        public SuggestionBoxPlacement SuggestionBoxPlacement { get; set; }
        public double TextSize { get; set; }

        public string Watermark
        {
            get { return watermark; }
            set
            {
                watermark = value;
                Render();
            }
        }

        public List<string> ComboBoxSource
        {
            get { return comboBoxSource; }
            set
            {
                comboBoxSource = value;
                Render();
            }
        }

        public bool IsDropDownOpen
        {
            get { return isDropDownOpen; }
            set
            {
                isDropDownOpen = value;
                Render();
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex != value)
                {
                    selectedIndex = value;
                    // only a set that selects an item raises SelectionChanged; -1 selects none
                    if (value >= 0)
                        Changed();
                    else
                        Render();
                }
            }
        }

        public object SelectedIndices
        {
            get { return selectedIndices; }
            set
            {
                selectedIndices = value;
                Changed();
            }
        }

        public object SelectedItem
        {
            get { return comboBoxSource != null && selectedIndex >= 0 && selectedIndex < comboBoxSource.Count ? comboBoxSource[selectedIndex] : null; }
            set { SelectedIndex = value == null || comboBoxSource == null ? -1 : comboBoxSource.IndexOf(value as string); }
        }

        public void Clear()
        {
            bool had = selectedIndex >= 0 || Indices().Any();
            selectedIndex = -1;
            selectedIndices = null;
            Render();
            if (had)
            {
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        void Changed()
        {
            Render();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }

        List<int> Indices()
        {
            int count = comboBoxSource?.Count ?? 0;
            return ((selectedIndices as IEnumerable<int>) ?? Enumerable.Empty<int>()).Where(i => i >= 0 && i < count).ToList();
        }

        void Pick(int index)
        {
            isDropDownOpen = false;
            if (MultiSelectMode == MultiSelectMode.Token)
            {
                Toggle(index);
            }
            else if (selectedIndex != index)
            {
                SelectedIndex = index;
            }
            else
            {
                Render();
            }
        }

        void Toggle(int index)
        {
            List<int> indices = Indices();
            if (!indices.Remove(index))
            {
                indices.Add(index);
            }
            SelectedIndices = indices;
        }

        void Render()
        {
            List<string> items = comboBoxSource ?? new List<string>();
            bool multi = MultiSelectMode == MultiSelectMode.Token;
            List<int> chosen = multi ? Indices() : (selectedIndex >= 0 && selectedIndex < items.Count ? new List<int> { selectedIndex } : new List<int>());
            var head = new StackLayout { Orientation = StackOrientation.Horizontal };
            foreach (int i in chosen)
            {
                Label token = Ui.Tappable(items[i], multi ? () => Toggle(i) : (Action)null);
                token.TextColor = (Color)GetValue(TextColorProperty);
                head.Children.Add(token);
            }
            if (!chosen.Any() && !string.IsNullOrEmpty(watermark))
            {
                head.Children.Add(new Label { Text = watermark, TextColor = (Color)GetValue(WatermarkColorProperty) });
            }
            var open = new TapGestureRecognizer();
            open.Tapped += (s, e) => IsDropDownOpen = !isDropDownOpen;
            head.GestureRecognizers.Add(open);
            var layout = new StackLayout { Spacing = 0, Children = { head } };
            if (isDropDownOpen)
            {
                var list = new StackLayout { Spacing = 0, BackgroundColor = (Color)GetValue(DropDownBackgroundColorProperty) };
                for (int i = 0; i < items.Count; i++)
                {
                    if (multi && !IsSelectedItemsVisibleInDropDown && chosen.Contains(i))
                    {
                        continue;
                    }
                    int index = i;
                    Label row = Ui.Tappable(items[i], () => Pick(index));
                    row.TextColor = (Color)GetValue(DropDownTextColorProperty);
                    if (chosen.Contains(i))
                    {
                        row.BackgroundColor = (Color)GetValue(SelectedDropDownItemColorProperty);
                    }
                    list.Children.Add(row);
                }
                layout.Children.Add(new ScrollView { Content = list });
            }
            Content = layout;
        }
    }
}
