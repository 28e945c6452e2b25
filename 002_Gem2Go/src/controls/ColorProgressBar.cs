using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Progress bar whose bar colour is set by the caller.
    /// </summary>
    public class ColorProgressBar : ProgressBar
    {
        public Color BarColor
        {
            get { return ProgressColor; }
            set { ProgressColor = value; }
        }
    }
}
