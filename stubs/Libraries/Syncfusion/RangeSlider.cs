// Stand-in for Syncfusion SfRangeSlider (Syncfusion.SfRangeSlider.XForms): a row of tappable ticks from Minimum to Maximum.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum Orientation
    {
        Horizontal
    }

    public enum SnapsTo
    {
        None,
        Ticks
    }

    public enum TickPlacement
    {
        BottomRight
    }

    public enum ToolTipPlacement
    {
        BottomRight
    }

    public class Items
    {
        public double Value { get; set; }

        public string Label { get; set; }
    }

    public class DragThumbEventArgs : EventArgs
    {
        public bool IsStartThumb { get; internal set; }
    }

    public class ValueEventArgs : EventArgs
    {
        public double Value { get; internal set; }
    }

    public class SfRangeSlider : ContentView
    {
        public static readonly BindableProperty KnobColorProperty = Ui.Color("KnobColor", typeof(SfRangeSlider));
        public static readonly BindableProperty LabelColorProperty = Ui.Color("LabelColor", typeof(SfRangeSlider));
        public static readonly BindableProperty TickColorProperty = Ui.Color("TickColor", typeof(SfRangeSlider));
        public static readonly BindableProperty TrackColorProperty = Ui.Color("TrackColor", typeof(SfRangeSlider));
        public static readonly BindableProperty TrackSelectionColorProperty = Ui.Color("TrackSelectionColor", typeof(SfRangeSlider));

        double value;
        ObservableCollection<Items> customLabels;

        public event EventHandler<DragThumbEventArgs> ThumbTouchUp;
        public event EventHandler<ValueEventArgs> ValueChanging;

        public string FontFamily { get; set; }
        public double FontSize { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double RangeStart { get; set; }
        public double RangeEnd { get; set; }
        public double StepFrequency { get; set; }
        public Orientation Orientation { get; set; }
        public bool ShowCustomLabel { get; set; }
        public bool ShowRange { get; set; }
        public bool ShowValueLabel { get; set; }
        public SnapsTo SnapsTo { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public ToolTipPlacement ToolTipPlacement { get; set; }

        public ObservableCollection<Items> CustomLabels
        {
            get { return customLabels; }
            set
            {
                customLabels = value;
                Render();
            }
        }

        public double Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Render();
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            Render();
        }

        /// <summary>
        /// A tap stands in for a whole drag, so ValueChanging fires once rather than while moving,
        /// and ThumbTouchUp always reports the end thumb.
        /// </summary>
        void Pick(double tick)
        {
            Value = tick;
            ValueChanging?.Invoke(this, new ValueEventArgs { Value = tick });
            ThumbTouchUp?.Invoke(this, new DragThumbEventArgs { IsStartThumb = false });
        }

        /// <summary>
        /// Only the tick labels are drawn, with the tick equal to Value in bold; there is no track
        /// or thumb to drag, and ShowRange, RangeStart and RangeEnd are never used, where
        /// SfRangeSlider draws a track with one or two draggable thumbs.
        /// </summary>
        void Render()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            double step = StepFrequency > 0 ? StepFrequency : Maximum - Minimum;
            for (double tick = Minimum; step > 0 && tick <= Maximum; tick += step)
            {
                double at = tick;
                string text = customLabels?.FirstOrDefault(l => l.Value == at)?.Label ?? at.ToString(CultureInfo.CurrentCulture);
                Label label = Ui.Tappable(text, () => Pick(at));
                label.TextColor = (Color)GetValue(LabelColorProperty);
                if (FontSize > 0)
                {
                    label.FontSize = FontSize;
                }
                if (at == value)
                {
                    label.FontAttributes = FontAttributes.Bold;
                }
                row.Children.Add(label);
            }
            Content = row;
        }
    }
}
