// Stand-in for FFImageLoading.Forms (CachedImage), .Svg.Forms, .Transformations and .Work: an Image that loads its Source and reports Success, Error and Finish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public TimeSpan? CacheDuration { get; set; }
        /// <summary>
        /// DownsampleToViewSize and Transformations are kept but never applied, unlike
        /// FFImageLoading, which resizes the image and runs each transformation on it.
        /// </summary>
        public bool DownsampleToViewSize { get; set; }
        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;
        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;
        public event EventHandler<CachedImageEvents.FinishEventArgs> Finish;

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SourceProperty.PropertyName)
                ReloadImage();
        }

        public void ReloadImage()
        {
            var source = Source;
            if (source != null)
                _ = LoadAsync(source);
        }

        async Task LoadAsync(ImageSource source)
        {
            bool loaded;
            try
            {
                await ReadAsync(source);
                loaded = true;
            }
            catch (Exception)
            {
                loaded = false;
            }
            // A source replaced while loading reports nothing.
            if (source != Source)
                return;
            if (loaded)
                Success?.Invoke(this, new CachedImageEvents.SuccessEventArgs());
            else
                Error?.Invoke(this, new CachedImageEvents.ErrorEventArgs());
            Finish?.Invoke(this, new CachedImageEvents.FinishEventArgs());
        }

        /// <summary>
        /// Only the bytes are read and nothing is decoded, so data that is not an image still
        /// counts as Success, where FFImageLoading would raise Error; a source of any other type
        /// gives Success without any read.
        /// </summary>
        async Task ReadAsync(ImageSource source)
        {
            switch (source)
            {
                case SvgImageSource svg:
                    await ReadAsync(svg.ImageSource);
                    break;
                case UriImageSource uri:
                    await ImageService.Instance.LoadUrlAsync(uri.Uri.AbsoluteUri, CacheDuration);
                    break;
                case FileImageSource file:
                    // a file name without a folder is the app's packaged art, beside the program
                    if (!File.Exists(Path.Combine(AppContext.BaseDirectory, file.File)))
                        throw new FileNotFoundException(file.File);
                    break;
                case StreamImageSource stream:
                    using (var s = await stream.Stream(CancellationToken.None))
                        await s.CopyToAsync(Stream.Null);
                    break;
            }
        }
    }

    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
        }

        public class ErrorEventArgs : EventArgs
        {
        }

        public class FinishEventArgs : EventArgs
        {
        }
    }
}

namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSource : ImageSource
    {
        /// <summary>
        /// Only the inner source is kept; the size, DPI and replacement map that FFImageLoading
        /// uses to render the SVG are ignored.
        /// </summary>
        public SvgImageSource(ImageSource imageSource, int widthRequest = 0, int heightRequest = 0, bool autodpi = true, Dictionary<string, string> replaceStringMap = null)
        {
            ImageSource = imageSource;
        }

        public SvgImageSource(ImageSource imageSource, Dictionary<string, string> colorReplace) : this(imageSource, replaceStringMap: colorReplace)
        {
        }

        public ImageSource ImageSource { get; }
    }

    public class SvgCachedImage : FFImageLoading.Forms.CachedImage
    {
        public static void Init()
        {
        }
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Transformations
{
    public class TintTransformation : ITransformation
    {
        public TintTransformation(string hexColor)
        {
            HexColor = hexColor;
        }

        public string HexColor { get; set; }
        public bool EnableSolidColor { get; set; }
    }

    public class ColorFillTransformation : ITransformation
    {
        public ColorFillTransformation(string hexColor)
        {
            HexColor = hexColor;
        }

        public string HexColor { get; set; }
    }

    public class RoundedTransformation : ITransformation
    {
        public RoundedTransformation(double radius)
        {
            Radius = radius;
        }

        public double Radius { get; set; }
    }
}
