// Stand-in for Syncfusion SfPdfViewer (Syncfusion.SfPdfViewer.XForms): keeps the loaded document, shows its page count and its links.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Syncfusion.SfPdfViewer.XForms
{
    public class HyperlinkClickedEventArgs : EventArgs
    {
        public string Uri { get; internal set; }

        public bool Handled { get; set; }
    }

    public class ToolbarSettings
    {
        public bool Enabled { get; set; } = true;
    }

    public class TextSelectionMenuItem
    {
        public bool IsVisible { get; set; } = true;
    }

    public class TextSelectionMenuOptions
    {
        public TextSelectionMenuItem Highlight { get; } = new TextSelectionMenuItem();
        public TextSelectionMenuItem Underline { get; } = new TextSelectionMenuItem();
        public TextSelectionMenuItem Strikethrough { get; } = new TextSelectionMenuItem();
    }

    public class TextSelectionSettings
    {
        public TextSelectionMenuOptions MenuOptions { get; } = new TextSelectionMenuOptions();
    }

    public class SfPdfViewer : ContentView
    {
        MemoryStream document;

        public event EventHandler<HyperlinkClickedEventArgs> HyperlinkClicked;

        public bool AllowHyperlinkNavigation { get; set; } = true;
        public bool IsTextSelectionEnabled { get; set; }
        public ToolbarSettings Toolbar { get; } = new ToolbarSettings();
        public TextSelectionSettings TextSelectionSettings { get; } = new TextSelectionSettings();

        /// <summary>
        /// Nothing is rendered in this stub: the view shows only a page count, found by scanning
        /// the raw bytes for page objects, and each distinct link URI as a tappable line, where
        /// SfPdfViewer draws the pages.
        /// </summary>
        public void LoadDocument(Stream stream)
        {
            document = new MemoryStream();
            stream.CopyTo(document);
            string text = Encoding.Latin1.GetString(document.ToArray());
            int pages = Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
            var layout = new StackLayout { Spacing = 0 };
            layout.Children.Add(new Label { Text = pages > 0 ? "PDF 1 / " + pages : "PDF" });
            foreach (string uri in Regex.Matches(text, @"/URI\s*\(([^)]*)\)").Select(m => m.Groups[1].Value).Distinct())
            {
                layout.Children.Add(Ui.Tappable(uri, () => Open(uri)));
            }
            Content = layout;
        }

        void Open(string uri)
        {
            var args = new HyperlinkClickedEventArgs { Uri = uri };
            HyperlinkClicked?.Invoke(this, args);
            if (!args.Handled && AllowHyperlinkNavigation)
            {
                _ = Xamarin.Essentials.Launcher.TryOpenAsync(uri);
            }
        }
    }
}
