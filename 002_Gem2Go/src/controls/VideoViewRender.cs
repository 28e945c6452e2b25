using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Video player of a video detail; the platform renderer plays FileSource, keeps its overlay in
    /// place while the page scrolls and lets go of the player when asked.
    /// </summary>
    public class VideoViewRender : View
    {
        public static readonly BindableProperty FileSourceProperty = BindableProperty.Create(nameof(FileSource), typeof(string), typeof(VideoViewRender), null);

        public event EventHandler Scrolling;

        public string FileSource
        {
            get { return (string)GetValue(FileSourceProperty); }
            set { SetValue(FileSourceProperty, value); }
        }

        public void IsScrolling()
        {
            Scrolling?.Invoke(this, EventArgs.Empty);
        }

        public void ReleaseVideoPlayer()
        {
            FileSource = null;
        }
    }
}
