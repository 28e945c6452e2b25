// Stand-in for Syncfusion SfRating (Syncfusion.SfRating.XForms): ItemCount tappable stars holding Value.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfRating.XForms
{
    public enum Precision
    {
        Standard
    }

    public class SfRatingSettings
    {
        public Color RatedFill { get; set; }
        public Color UnRatedFill { get; set; }
        public Color RatedStroke { get; set; }
        public Color UnRatedStroke { get; set; }
    }

    public class ValueEventArgs : EventArgs
    {
        public double Value { get; internal set; }
    }

    public class SfRating : ContentView
    {
        double value;
        int itemCount = 5;
        SfRatingSettings ratingSettings = new SfRatingSettings();

        public SfRating()
        {
            Render();
        }

        public event EventHandler<ValueEventArgs> ValueChanged;

        public double ItemSize { get; set; }
        public Precision Precision { get; set; }

        public int ItemCount
        {
            get { return itemCount; }
            set
            {
                itemCount = value;
                Render();
            }
        }

        public SfRatingSettings RatingSettings
        {
            get { return ratingSettings; }
            set
            {
                ratingSettings = value;
                Render();
            }
        }

        public double Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    Render();
                    ValueChanged?.Invoke(this, new ValueEventArgs { Value = value });
                }
            }
        }

        /// <summary>
        /// Stars are text glyphs, whole ones only, so Precision is ignored and only RatedFill and
        /// UnRatedStroke are used, where SfRating draws filled and stroked shapes that can show
        /// partial values.
        /// </summary>
        void Render()
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal };
            for (int i = 0; i < itemCount; i++)
            {
                int rating = i + 1;
                Label star = Ui.Tappable(rating <= value ? "\u2605" : "\u2606", () => Value = rating);
                star.TextColor = rating <= value ? ratingSettings?.RatedFill ?? Color.Default : ratingSettings?.UnRatedStroke ?? Color.Default;
                if (ItemSize > 0)
                {
                    star.FontSize = ItemSize;
                }
                row.Children.Add(star);
            }
            Content = row;
        }
    }
}
