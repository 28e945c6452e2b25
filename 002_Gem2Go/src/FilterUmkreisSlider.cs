/*
 * A radius filter built on a Syncfusion range slider that runs from 0 to 100 and snaps to ticks
 * every 10. A custom label list maps each tick to a distance text. While the thumb is dragged,
 * ValueChanging shows the label of the current tick in lblValue. On release, and whenever Value is
 * set in code, the label at the current value is parsed into whole kilometres, or -1 when it
 * cannot be parsed or no tick matches. That number is raised through SelectionChanged. A title
 * label and the value label share a grid row above the slider.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Event data for SelectionChanged. Value holds the parsed kilometres or -1. IsStartThumb is
    /// copied from the slider only on release, so it stays false when Value is set in code.
    /// </summary>
    public class TorreviaDragThumbEventArgs : EventArgs
    {
        public Boolean IsStartThumb { get; set; }
        public int Value { get; set; }
    }

    public class FilterUmkreisSlider : ContentView
    {
        public delegate void TorreviaThumbEventHandler(object sender, TorreviaDragThumbEventArgs e);

        public event TorreviaThumbEventHandler SelectionChanged;

        public SfRangeSlider sfSlider;
        public TextLabel lbl;
        public TextLabel lblValue;


        public FilterUmkreisSlider(string LabelText)
        {
            lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);
            lblValue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);

            sfSlider = new SfRangeSlider();
            sfSlider.HeightRequest = 40;
            sfSlider.SetBinding(SfRangeSlider.KnobColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
            sfSlider.SetBinding(SfRangeSlider.LabelColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
            sfSlider.SetBinding(SfRangeSlider.TrackColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            sfSlider.SetBinding(SfRangeSlider.TickColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            sfSlider.SetBinding(SfRangeSlider.TrackSelectionColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));

            sfSlider.Orientation = Syncfusion.SfRangeSlider.XForms.Orientation.Horizontal;
            // With ShowRange off, the slider works as a single-value slider, and only Value is
            // read.
            sfSlider.ShowRange = false;
            sfSlider.Minimum = 0;
            sfSlider.Maximum = 100;
            sfSlider.RangeStart = 0;
            sfSlider.RangeEnd = 100;
            // Snapping to ticks every 10 keeps the value on one of the custom label positions,
            // which the exact-equality lookups below depend on.
            sfSlider.SnapsTo = SnapsTo.Ticks;
            sfSlider.StepFrequency = 10;
            sfSlider.ShowValueLabel = false;
            sfSlider.ShowCustomLabel = false;
            sfSlider.TickPlacement = TickPlacement.BottomRight;
            sfSlider.ToolTipPlacement = ToolTipPlacement.BottomRight;

            // Store an ObservableCollection of CustomLabel values to the CustomeLabel property.
            sfSlider.CustomLabels = new ObservableCollection<Items>
            {
                new Items() {Value=0, Label = "1km"},
                new Items() {Value=10, Label = "2km"},
                new Items() {Value=20, Label = "3km"},
                new Items() {Value=30, Label = "4km"},
                new Items() {Value=40, Label = "5km"},
                new Items() {Value=50, Label = "10km"},
                new Items() {Value=60, Label = "15km"},
                new Items() {Value=70, Label = "20km"},
                new Items() {Value=80, Label = "25km"},
                new Items() {Value=90, Label = "30km"},
                new Items() {Value=100, Label = AppResourceTexts.lblUberall},
            };
            string fontName = Xamarin.Forms.Device.RuntimePlatform == "iOS" ? "OpenSans" : "OpenSans-Regular-webfont.ttf";
            sfSlider.FontFamily = fontName;
            sfSlider.FontSize = lbl.CustomFontSize;
            sfSlider.VerticalOptions = LayoutOptions.Center;
            sfSlider.ThumbTouchUp += (s, e) =>
            {
                int val = -1;
                // The lookup compares doubles exactly, so a value between ticks finds nothing and
                // val stays -1.
                var tmp = sfSlider.CustomLabels.FirstOrDefault((w) => w.Value == sfSlider.Value);
                if (tmp != null)
                {
                    // Removing "km" from "15km" leaves "15", which parses to 15. The last label is
                    // localized text with no number, so the top position reports -1, the same as
                    // no match.
                    if (!int.TryParse(tmp.Label.Replace("km", ""), out val))
                    {
                        val = -1;
                    }
                }
                OnSelectionChange(s, new TorreviaDragThumbEventArgs() { IsStartThumb = e.IsStartThumb, Value = val });
            };
            sfSlider.ValueChanging += (s, e) =>
            {
                // The text only changes when the moving value equals a tick; otherwise the
                // previous label stays.
                var tmp = sfSlider.CustomLabels.FirstOrDefault((w) => w.Value == e.Value);
                if (tmp != null)
                {
                    lblValue.Text = tmp.Label;
                }
            };

            lbl.VerticalOptions = LayoutOptions.Center;
            lbl.HorizontalTextAlignment = TextAlignment.Start;           
            lbl.Text = LabelText;
            Grid grid = new Grid()
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                }
            };
            grid.VerticalOptions = LayoutOptions.Center;
            lblValue.VerticalOptions = LayoutOptions.Center;
            lblValue.HorizontalTextAlignment = TextAlignment.End;
            // Shows the label for the slider's starting value, if that value matches a tick.
            var currentLabel = sfSlider.CustomLabels.FirstOrDefault((w) => w.Value == sfSlider.Value);
            if (currentLabel != null)
            {
                lblValue.Text = currentLabel.Label;
            }

            Xamarin.Forms.StackLayout layout = new Xamarin.Forms.StackLayout();

            layout.VerticalOptions = LayoutOptions.Center;

            grid.Children.Add(lbl, 0, 0);
            grid.Children.Add(lblValue, 1, 0);

            layout.Children.Add(grid);
            layout.Children.Add(sfSlider);

            this.Content = layout;
        }

        /// <summary>
        /// Setting this in code also updates the value label and raises SelectionChanged, the same
        /// way a thumb release does.
        /// </summary>
        public double Value
        {
            get
            {
                return sfSlider.Value;
            }
            set
            {
                sfSlider.Value = value;
                int val = -1;
                var tmp = sfSlider.CustomLabels.FirstOrDefault((w) => w.Value == sfSlider.Value);
                if (tmp != null)
                {
                    lblValue.Text = tmp.Label;
                    if (!int.TryParse(tmp.Label.Replace("km", ""), out val))
                    {
                        val = -1;
                    }
                }
                OnSelectionChange(this, new TorreviaDragThumbEventArgs() { Value = val });
            }
        }

        protected void OnSelectionChange(object sender, TorreviaDragThumbEventArgs e)
        {
            // The sender is always this control, whatever was passed in, so subscribers see the
            // FilterUmkreisSlider rather than the inner slider.
            SelectionChanged?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width,  double height)
        {
            base.OnSizeAllocated(width, height);
        }

    }
}
