// Stand-in for Syncfusion SfPicker (Syncfusion.SfPicker.XForms): columns of items, a dialog with OK and Cancel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using Xamarin.Forms;

namespace Syncfusion.SfPicker.XForms
{
    public enum PickerMode
    {
        Default,
        Dialog
    }

    public enum PickerOrientation
    {
    }

    /// <summary>
    /// Empty here, while SfPicker's selection args carry OldValue and NewValue; this stub also
    /// raises no SelectionChanged event, only OkButtonClicked and CancelButtonClicked.
    /// </summary>
    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public static class PickerResourceManager
    {
        public static ResourceManager Manager { get; set; }

        internal static string Text(string key)
        {
            try
            {
                return Manager?.GetString(key) ?? key;
            }
            catch (MissingManifestResourceException)
            {
                return key;
            }
        }
    }

    public class SfPicker : ContentView
    {
        public delegate void SelectionChangedChangedEventhandler(object sender, SelectionChangedEventArgs e);

        public static readonly BindableProperty BorderColorProperty = Ui.Color("BorderColor", typeof(SfPicker));
        public static readonly BindableProperty CancelButtonBackgroundColorProperty = Ui.Color("CancelButtonBackgroundColor", typeof(SfPicker));
        public static readonly BindableProperty CancelButtonTextColorProperty = Ui.Color("CancelButtonTextColor", typeof(SfPicker));
        public static readonly BindableProperty ColumnHeaderBackgroundColorProperty = Ui.Color("ColumnHeaderBackgroundColor", typeof(SfPicker));
        public static readonly BindableProperty ColumnHeaderTextColorProperty = Ui.Color("ColumnHeaderTextColor", typeof(SfPicker));
        public static readonly BindableProperty HeaderBackgroundColorProperty = Ui.Color("HeaderBackgroundColor", typeof(SfPicker));
        public static readonly BindableProperty HeaderTextColorProperty = Ui.Color("HeaderTextColor", typeof(SfPicker));
        public static readonly BindableProperty OKButtonBackgroundColorProperty = Ui.Color("OKButtonBackgroundColor", typeof(SfPicker));
        public static readonly BindableProperty OKButtonTextColorProperty = Ui.Color("OKButtonTextColor", typeof(SfPicker));
        public static readonly BindableProperty SelectedItemTextColorProperty = Ui.Color("SelectedItemTextColor", typeof(SfPicker));
        public static readonly BindableProperty UnSelectedItemTextColorProperty = Ui.Color("UnSelectedItemTextColor", typeof(SfPicker));

        bool isOpen;
        List<int> pending;

        public event EventHandler<SelectionChangedEventArgs> OkButtonClicked;
        public event EventHandler<SelectionChangedEventArgs> CancelButtonClicked;

        public ObservableCollection<string> ColumnHeaderText { get; set; }
        public object DisplayMemberPath { get; set; }
        public string HeaderText { get; set; }
        public object ItemsSource { get; set; }
        public PickerMode PickerMode { get; set; }
        public object SelectedIndex { get; set; }
        public double SelectedItemFontSize { get; set; }
        public bool ShowColumnHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowHeader { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                pending = isOpen ? Selected() : null;
                Render();
            }
        }

        bool MultiColumn
        {
            get { return ItemsSource is IEnumerable items && items.Cast<object>().Any() && items.Cast<object>().All(c => c is IEnumerable && !(c is string)); }
        }

        List<IList<string>> Columns()
        {
            var items = (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new List<object>();
            string path = DisplayMemberPath as string;
            if (!MultiColumn)
            {
                return new List<IList<string>> { items.Select(i => Ui.Display(i, path)).ToList() };
            }
            var paths = path == null ? (DisplayMemberPath as IEnumerable)?.Cast<object>().Select(p => p?.ToString()).ToList() : null;
            return items.Select((column, c) => (IList<string>)((IEnumerable)column).Cast<object>()
                .Select(i => Ui.Display(i, path ?? (paths != null && c < paths.Count ? paths[c] : null))).ToList()).ToList();
        }

        List<int> Selected()
        {
            int columns = Columns().Count;
            List<int> indices = SelectedIndex is int single ? new List<int> { single }
                : (SelectedIndex as IEnumerable)?.Cast<object>().Select(Convert.ToInt32).ToList() ?? new List<int>();
            while (indices.Count < columns)
            {
                indices.Add(-1);
            }
            return indices;
        }

        void Select(int column, int row)
        {
            pending = pending ?? Selected();
            pending[column] = row;
            if (PickerMode != PickerMode.Dialog || !ShowFooter)
            {
                Commit();
            }
            Render();
        }

        void Commit()
        {
            SelectedIndex = MultiColumn ? new ObservableCollection<int>(pending) : (object)pending.FirstOrDefault();
        }

        /// <summary>
        /// Columns are drawn as plain tappable lists with the chosen row in bold instead of
        /// SfPicker's scrolling wheels; Default mode is always shown, and Dialog mode only while
        /// IsOpen is true.
        /// </summary>
        void Render()
        {
            if (PickerMode == PickerMode.Dialog && !isOpen)
            {
                Content = null;
                return;
            }
            Content = PickerDialog.Build(HeaderText, ColumnHeaderText, Columns(), pending ?? Selected(), Select,
                PickerResourceManager.Text("OK"), () =>
                {
                    Commit();
                    IsOpen = false;
                    OkButtonClicked?.Invoke(this, new SelectionChangedEventArgs());
                },
                PickerResourceManager.Text("CANCEL"), () =>
                {
                    IsOpen = false;
                    CancelButtonClicked?.Invoke(this, new SelectionChangedEventArgs());
                }, ShowHeader, ShowColumnHeader, ShowFooter);
        }
    }
}
