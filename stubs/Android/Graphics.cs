// Stand-in for Android.Graphics and Android.Media: bitmaps are decoded, turned, scaled and encoded with SkiaSharp
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>
    /// Bitmaps are held as SkiaSharp images, which are decoded from files, cut, turned by whole
    /// quarter turns, scaled and encoded. The EXIF orientation comes from SkiaSharp's codec, and
    /// text is measured by an estimate.
    /// </summary>
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Color Black => new Color(0, 0, 0);

        public static Color Rgb(int red, int green, int blue) => new Color(red, green, blue);

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static explicit operator int(Color color) => color.ToArgb();
    }

    public class Rect : Java.Lang.Object
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// Keeps only the path and never opens the asset.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style
        {
            Fill = 0,
            Stroke = 1
        }

        Style style;
        Typeface typeface;

        public Color Color { get; set; }
        public float TextSize { get; set; } = 12;

        public void SetStyle(Style style) => this.style = style;
        public Typeface SetTypeface(Typeface typeface) => this.typeface = typeface;

        // No font files on this phone: a glyph is taken as a bit over half the text size wide
        public float MeasureText(string text, int start, int end) => (end - start) * TextSize * 0.55f;

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0;
            bounds.Top = (int)-TextSize;
            bounds.Right = (int)MeasureText(text, start, end);
            bounds.Bottom = 0;
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal float Degrees;

        public bool PreRotate(float degrees)
        {
            Degrees += degrees;
            return true;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Image;

        internal Bitmap(SKBitmap image)
        {
            Image = image;
        }

        public int Width => Image.Width;
        public int Height => Image.Height;

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1
        }

        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            // Only rotation is kept, and it is rounded to quarter turns. For example, -90 gives
            // ((-1 % 4) + 4) % 4 = 3, and an odd count such as 3 swaps width and height.
            var quarterTurns = (((int)Math.Round((m?.Degrees ?? 0) / 90)) % 4 + 4) % 4;
            var swap = quarterTurns % 2 == 1;
            var result = new SKBitmap(swap ? height : width, swap ? width : height);
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(result.Width / 2f, result.Height / 2f);
                canvas.RotateDegrees(quarterTurns * 90);
                canvas.Translate(-width / 2f, -height / 2f);
                canvas.DrawBitmap(source.Image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height));
            }
            return new Bitmap(result);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.Image.Resize(new SKImageInfo(dstWidth, dstHeight), filter ? SKFilterQuality.Medium : SKFilterQuality.None));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var data = Image.Encode(format == CompressFormat.Png ? SKEncodedImageFormat.Png : SKEncodedImageFormat.Jpeg, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
            }
            return true;
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName)
        {
            var image = SKBitmap.Decode(pathName);
            return image == null ? null : new Bitmap(image);
        }
    }
}

namespace Android.Media
{
    public enum Orientation
    {
        Normal = 1,
        Rotate180 = 3,
        Rotate90 = 6,
        Rotate270 = 8
    }

    public class ExifInterface : Java.Lang.Object
    {
        public const string TagOrientation = "Orientation";

        readonly string path;

        public ExifInterface(string filename)
        {
            path = filename;
        }

        public int GetAttributeInt(string tag, int defaultValue)
        {
            if (tag != TagOrientation)
                return defaultValue;
            using (var codec = SKCodec.Create(path))
                return codec == null ? defaultValue : (int)codec.EncodedOrigin;
        }
    }

    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public static class RingtoneManager
    {
        /// <summary>
        /// Alarm gives the ringtone URI here, where Android gives the alarm alert URI.
        /// </summary>
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/" + (type == RingtoneType.Notification ? "notification_sound" : "ringtone"));
    }
}
