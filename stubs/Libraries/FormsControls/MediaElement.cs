// Stand-in for Xamarin.Forms.MediaElement (dropped in Xamarin.Forms 5): holds its source and playback state; no media is decoded.
namespace Xamarin.Forms
{
    public enum MediaElementState
    {
        Closed,
        Playing,
        Stopped
    }

    public class MediaSource
    {
        MediaSource(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public static implicit operator MediaSource(string source)
        {
            return source == null ? null : new MediaSource(source);
        }

        public override string ToString()
        {
            return Path;
        }
    }

    public class MediaElement : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(MediaSource), typeof(MediaElement), null, propertyChanged: (b, o, n) => ((MediaElement)b).Open());
        public static readonly BindableProperty CurrentStateProperty = BindableProperty.Create(nameof(CurrentState), typeof(MediaElementState), typeof(MediaElement), MediaElementState.Closed);

        public bool AutoPlay { get; set; } = true;
        public bool ShowsPlaybackControls { get; set; }
        public Aspect Aspect { get; set; }

        public MediaSource Source
        {
            get { return (MediaSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public MediaElementState CurrentState
        {
            get { return (MediaElementState)GetValue(CurrentStateProperty); }
            private set { SetValue(CurrentStateProperty, value); }
        }

        public void Stop()
        {
            if (Source != null)
                CurrentState = MediaElementState.Stopped;
        }

        void Open()
        {
            // The state jumps straight to Playing or Stopped, while Xamarin.Forms passes through
            // Opening and Buffering as the media loads.
            CurrentState = Source == null ? MediaElementState.Closed : AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped;
        }
    }
}
