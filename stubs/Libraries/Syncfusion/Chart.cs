// Stand-in for Syncfusion SfChart (Syncfusion.SfChart.XForms): holds its axes and series and shows the axis titles.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class ChartAxisTitle : BindableObject
    {
        public static readonly BindableProperty TextColorProperty = Ui.Color("TextColor", typeof(ChartAxisTitle));

        public string Text { get; set; }
        public double FontSize { get; set; }
    }

    public class NumericalAxis
    {
        public double? Minimum { get; set; }
        public double? Maximum { get; set; }
        public bool ShowTrackballInfo { get; set; }
        public ChartAxisTitle Title { get; } = new ChartAxisTitle();
    }

    public class SplineAreaSeries
    {
        public IEnumerable ItemsSource { get; set; }
        public string XBindingPath { get; set; }
        public string YBindingPath { get; set; }
        public double Opacity { get; set; } = 1;
        public Color Color { get; set; }
        public Color StrokeColor { get; set; }
    }

    public class ChartTrackballBehavior
    {
        public bool ShowLabel { get; set; }
    }

    public class SfChart : ContentView
    {
        public Thickness ChartPadding { get; set; }
        public NumericalAxis PrimaryAxis { get; set; }
        public NumericalAxis SecondaryAxis { get; set; }
        public List<SplineAreaSeries> Series { get; } = new List<SplineAreaSeries>();
        public List<ChartTrackballBehavior> ChartBehaviors { get; } = new List<ChartTrackballBehavior>();

        /// <summary>
        /// Built once, when the chart gets a parent, so later changes to the axes are not shown.
        /// Unlike the library, no series or trackball is drawn.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            var layout = new StackLayout { Spacing = 0 };
            foreach (NumericalAxis axis in new[] { SecondaryAxis, PrimaryAxis })
            {
                if (!string.IsNullOrEmpty(axis?.Title.Text))
                {
                    layout.Children.Add(new Label { Text = axis.Title.Text, TextColor = (Color)axis.Title.GetValue(ChartAxisTitle.TextColorProperty) });
                }
            }
            Content = layout;
        }
    }
}
