/*
 * Draws the bar as a two-column grid whose star widths split the row by Percentage, with the
 * gradient box in the first column. The three bindable properties and both text colours all lead
 * to Update, which recomputes the column widths, the brush, the text and the label colour
 * together. The frame around the grid sets the background colour and the corner radius.
 */
using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Progress bar with a gradient fill and the percentage written on it. Percentage runs from 0
    /// to 1; the text takes AlternativeTextColor while it stands on the empty part of the bar.
    /// </summary>
    public class GradientProgressBar : ContentView
    {
        public static readonly BindableProperty PercentageProperty = BindableProperty.Create(nameof(Percentage), typeof(float), typeof(GradientProgressBar), 0f, propertyChanged: Changed);
        public static readonly BindableProperty GradientStartColorProperty = BindableProperty.Create(nameof(GradientStartColor), typeof(Color), typeof(GradientProgressBar), Color.Default, propertyChanged: Changed);
        public static readonly BindableProperty GradientEndColorProperty = BindableProperty.Create(nameof(GradientEndColor), typeof(Color), typeof(GradientProgressBar), Color.Default, propertyChanged: Changed);

        private readonly Frame frame;
        private readonly BoxView bar;
        private readonly Label lblPercentage;
        /// <summary>
        /// The two columns are kept as fields so Update can change their widths in place on the
        /// grid that owns them.
        /// </summary>
        private readonly ColumnDefinition filled = new ColumnDefinition();
        private readonly ColumnDefinition empty = new ColumnDefinition();
        private Color textColor = Color.Black;
        private Color alternativeTextColor = Color.Black;

        public GradientProgressBar()
        {
            bar = new BoxView();
            lblPercentage = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0, ColumnDefinitions = { filled, empty } };
            grid.Children.Add(bar, 0, 0);
            grid.Children.Add(lblPercentage, 0, 0);
            // The label spans both columns, so it is centred on the whole bar rather than on the
            // filled part.
            Grid.SetColumnSpan(lblPercentage, 2);
            // Clipping to bounds lets the frame's rounded corners cut off the ends of the bar and
            // its gradient.
            frame = new Frame { Padding = 0, HasShadow = false, IsClippedToBounds = true, Content = grid };
            Content = frame;
            Update();
        }

        public float Percentage
        {
            get { return (float)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        public Color GradientStartColor
        {
            get { return (Color)GetValue(GradientStartColorProperty); }
            set { SetValue(GradientStartColorProperty, value); }
        }

        public Color GradientEndColor
        {
            get { return (Color)GetValue(GradientEndColorProperty); }
            set { SetValue(GradientEndColorProperty, value); }
        }

        public Color BarBackgroundColor
        {
            get { return frame.BackgroundColor; }
            set { frame.BackgroundColor = value; }
        }

        public int CornerRadius
        {
            get { return (int)frame.CornerRadius; }
            set { frame.CornerRadius = value; }
        }

        public int FontSize
        {
            get { return (int)lblPercentage.FontSize; }
            set
            {
                lblPercentage.FontSize = value;
                // A font size of zero or less hides the label, which gives a bar without text.
                lblPercentage.IsVisible = value > 0;
            }
        }

        public Color TextColor
        {
            get { return textColor; }
            set
            {
                textColor = value;
                Update();
            }
        }

        public Color AlternativeTextColor
        {
            get { return alternativeTextColor; }
            set
            {
                alternativeTextColor = value;
                Update();
            }
        }

        private static void Changed(BindableObject bindable, object oldValue, object newValue)
        {
            ((GradientProgressBar)bindable).Update();
        }

        private void Update()
        {
            // Guards against a call before the constructor has created bar. The constructor calls
            // Update itself once the views exist.
            if (bar == null)
                return;
            // Percentage is clamped to the range 0 to 1. For example, 1.3 draws a full bar
            // labelled as 100 percent, and -0.2 draws an empty bar at 0 percent.
            double p = Math.Max(0, Math.Min(1, Percentage));
            // Star widths share the row. With p = 0.25 the columns get 0.25* and 0.75*, a quarter
            // and three quarters of the width. At p = 0 or p = 1, one column has zero weight and
            // takes no space.
            filled.Width = new GridLength(p, GridUnitType.Star);
            empty.Width = new GridLength(1 - p, GridUnitType.Star);
            // A new brush is built on every update. It runs from GradientStartColor at the left
            // edge to GradientEndColor at the right edge of the filled column, so the whole
            // gradient always fits the filled part.
            bar.Background = new LinearGradientBrush(new GradientStopCollection { new GradientStop(GradientStartColor, 0), new GradientStop(GradientEndColor, 1) }, new Point(0, 0), new Point(1, 0));
            // P0 multiplies by 100 and rounds to a whole percent in the current culture. For
            // example, 0.456 is shown as 46 percent.
            lblPercentage.Text = $"{p:P0}";
            // At exactly 0.5 the text already takes textColor, because the centre of the bar
            // counts as filled from that point on.
            lblPercentage.TextColor = p >= 0.5 ? textColor : alternativeTextColor;
        }
    }
}
