// Stand-in for the measuring of Android's native views: rough sizes from the text length and the font size
using System;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// Sizes come from fixed rules instead of native measuring. Text takes 0.55 of the font size
    /// per character and 1.2 of it per line, so "Hello" at 14 is ceil(38.5) = 39 wide by ceil(16.8)
    /// = 17 high. Controls get fixed minimums and padding, views that fill take the width given or
    /// 360, and every result is cut to the constraints.
    /// </summary>
    static class NativeSize
    {
        const double CharWidth = 0.55;
        const double LineHeight = 1.2;

        static Size Text(string text, double fontSize, double widthConstraint, bool wrap)
        {
            var lines = (text ?? "").Split('\n');
            var width = lines.Max(l => l.Length) * fontSize * CharWidth;
            var lineCount = lines.Length;
            if (wrap && !double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint)
            {
                // A 100-character line at 14 in a width of 200 measures 770, so it takes
                // ceil(3.85) = 4 lines. Lines are counted by characters, not by word breaks.
                lineCount = lines.Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * CharWidth / widthConstraint)));
                width = widthConstraint;
            }
            return new Size(Math.Ceiling(width), Math.Ceiling(lineCount * fontSize * LineHeight));
        }

        static Size Fit(Size size, double widthConstraint, double heightConstraint) => new Size(Math.Min(size.Width, widthConstraint), Math.Min(size.Height, heightConstraint));

        static Size Fill(double widthConstraint, double heightConstraint, double height) =>
            new Size(double.IsInfinity(widthConstraint) ? 360 : widthConstraint, double.IsInfinity(heightConstraint) ? height : Math.Min(height, heightConstraint));

        public static SizeRequest Measure(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var fontSize = view is IFontElement font ? font.FontSize : 14;
            Size size;
            switch (view)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    var wrap = label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap;
                    size = string.IsNullOrEmpty(text) ? new Size(0, 0) : Text(text, fontSize, widthConstraint, wrap);
                    if (label.MaxLines > 0)
                        size.Height = Math.Min(size.Height, Math.Ceiling(label.MaxLines * fontSize * LineHeight));
                    break;
                case Button button:
                    var t = Text(button.Text, fontSize, widthConstraint - 32, false);
                    size = new Size(Math.Max(64, t.Width + 32), Math.Max(48, t.Height + 24));
                    break;
                case Entry entry:
                    size = Text(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, fontSize, widthConstraint, false);
                    size = new Size(Math.Max(100, size.Width + 16), Math.Max(48, size.Height + 24));
                    break;
                case Editor editor:
                    size = Text(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, fontSize, widthConstraint - 16, true);
                    size = new Size(Math.Max(100, size.Width + 16), Math.Max(48, size.Height + 24));
                    break;
                case SearchBar search:
                    size = Fill(widthConstraint, heightConstraint, 48);
                    break;
                case Picker picker:
                    size = Text(picker.SelectedItem?.ToString() ?? picker.Title, fontSize, widthConstraint, false);
                    size = new Size(Math.Max(100, size.Width + 16), Math.Max(48, size.Height + 24));
                    break;
                case DatePicker date:
                    size = new Size(Text(date.Date.ToString(date.Format), fontSize, widthConstraint, false).Width + 16, 48);
                    break;
                case TimePicker time:
                    size = new Size(Text(DateTime.Today.Add(time.Time).ToString(time.Format), fontSize, widthConstraint, false).Width + 16, 48);
                    break;
                case Switch _:
                    size = new Size(60, 40);
                    break;
                case CheckBox _:
                case RadioButton _:
                    size = new Size(40, 40);
                    break;
                case ActivityIndicator indicator:
                    size = indicator.IsRunning ? new Size(48, 48) : new Size(0, 0);
                    break;
                case ProgressBar _:
                    size = Fill(widthConstraint, heightConstraint, 4);
                    break;
                case Slider _:
                    size = Fill(widthConstraint, heightConstraint, 40);
                    break;
                case Stepper _:
                    size = new Size(100, 40);
                    break;
                case Image image:
                    size = image.Source == null ? new Size(0, 0) : new Size(48, 48);
                    break;
                case ImageButton imageButton:
                    size = imageButton.Source == null ? new Size(0, 0) : new Size(48, 48);
                    break;
                case WebView _:
                    // Android's web view fills the width it is given, and a layout short of room may shrink it to 40 x 40
                    return new SizeRequest(Fit(Fill(widthConstraint, heightConstraint, 640), widthConstraint, heightConstraint), new Size(40, 40));
                case ItemsView _:
                case ListView _:
                case TableView _:
                    size = Fill(widthConstraint, heightConstraint, 640);
                    break;
                default:
                    size = new Size(40, 40);
                    break;
            }
            return new SizeRequest(Fit(size, widthConstraint, heightConstraint));
        }
    }
}
