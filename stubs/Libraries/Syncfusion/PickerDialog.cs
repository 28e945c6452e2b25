// Shared dialog of the Syncfusion picker stand-ins: header, one tappable column per wheel, OK and Cancel.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion
{
    internal static class PickerDialog
    {
        public static View Build(string header, IList<string> columnHeaders, IList<IList<string>> columns, IList<int> selected, Action<int, int> select,
            string okText, Action ok, string cancelText, Action cancel, bool showHeader, bool showColumnHeader, bool showFooter)
        {
            var layout = new StackLayout { Spacing = 0 };
            if (showHeader && !string.IsNullOrEmpty(header))
            {
                layout.Children.Add(new Label { Text = header });
            }
            var grid = new Grid();
            for (int c = 0; c < columns.Count; c++)
            {
                var column = new StackLayout { Spacing = 0 };
                if (showColumnHeader && columnHeaders != null && c < columnHeaders.Count)
                {
                    column.Children.Add(new Label { Text = columnHeaders[c] });
                }
                for (int r = 0; r < columns[c].Count; r++)
                {
                    int col = c, row = r;
                    Label item = Ui.Tappable(columns[c][r], () => select(col, row));
                    if (c < selected.Count && selected[c] == r)
                    {
                        item.FontAttributes = FontAttributes.Bold;
                    }
                    column.Children.Add(item);
                }
                grid.Children.Add(column, c, 0);
            }
            layout.Children.Add(new ScrollView { Content = grid });
            if (showFooter)
            {
                var cancelButton = new Button { Text = cancelText };
                cancelButton.Clicked += (s, e) => cancel();
                var okButton = new Button { Text = okText };
                okButton.Clicked += (s, e) => ok();
                layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cancelButton, okButton } });
            }
            return layout;
        }
    }
}
