// Stand-in for ZXing.Net.Mobile.Forms: a scanner view that decodes images the phone hands it, and a barcode view that encodes its value, both with ZXing.Net. Images are binary PGM (P5) or PPM (P6).
using System;
using System.IO;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// Has no camera, unlike ZXing.Net.Mobile's scanner view, which decodes live camera frames by
    /// itself. A code is found only when ScanImage is handed an image while IsScanning. The image
    /// is decoded with ZXing.Net's BarcodeReaderGeneric, and a hit then sets Result, raises
    /// OnScanResult and runs ScanResultCommand.
    /// </summary>
    public class ZXingScannerView : View
    {
        public static readonly BindableProperty IsScanningProperty = BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);
        public static readonly BindableProperty ResultProperty = BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.TwoWay);
        public static readonly BindableProperty ScanResultCommandProperty = BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView), null);

        public delegate void ScanResultDelegate(Result result);
        public event ScanResultDelegate OnScanResult;

        public bool IsScanning
        {
            get { return (bool)GetValue(IsScanningProperty); }
            set { SetValue(IsScanningProperty, value); }
        }

        public Result Result
        {
            get { return (Result)GetValue(ResultProperty); }
            set { SetValue(ResultProperty, value); }
        }

        public ICommand ScanResultCommand
        {
            get { return (ICommand)GetValue(ScanResultCommandProperty); }
            set { SetValue(ScanResultCommandProperty, value); }
        }

        public void RaiseScanResult(Result result)
        {
            Result = result;
            OnScanResult?.Invoke(Result);
            ScanResultCommand?.Execute(Result);
        }

        // What the camera sees, handed over by the phone as an image file or its bytes. Returns the decoded code, or null when not scanning or nothing was found.
        public Result ScanImage(string path)
        {
            return ScanImage(File.ReadAllBytes(path));
        }

        public Result ScanImage(byte[] image)
        {
            if (!IsScanning)
                return null;
            var result = new BarcodeReaderGeneric { Options = { TryHarder = true } }.Decode(NetpbmImage.Read(image));
            if (result != null)
                RaiseScanResult(result);
            return result;
        }
    }

    /// <summary>
    /// The encoded matrix becomes Source as a binary PGM image, one byte per module and black where
    /// the module is set, rather than the platform bitmap that ZXing.Net.Mobile's renderers draw.
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null, propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: Regenerate);

        public BarcodeFormat BarcodeFormat
        {
            get { return (BarcodeFormat)GetValue(BarcodeFormatProperty); }
            set { SetValue(BarcodeFormatProperty, value); }
        }

        public EncodingOptions BarcodeOptions
        {
            get { return (EncodingOptions)GetValue(BarcodeOptionsProperty); }
            set { SetValue(BarcodeOptionsProperty, value); }
        }

        public string BarcodeValue
        {
            get { return (string)GetValue(BarcodeValueProperty); }
            set { SetValue(BarcodeValueProperty, value); }
        }

        static void Regenerate(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Source = null;
                return;
            }
            var matrix = new BarcodeWriterGeneric { Format = view.BarcodeFormat, Options = view.BarcodeOptions ?? new EncodingOptions() }.Encode(view.BarcodeValue);
            var image = NetpbmImage.Write(matrix);
            view.Source = ImageSource.FromStream(() => new MemoryStream(image));
        }
    }
}

namespace ZXing.Mobile
{
    internal static class NetpbmImage
    {
        internal static byte[] Write(BitMatrix matrix)
        {
            var header = Encoding.ASCII.GetBytes("P5\n" + matrix.Width + " " + matrix.Height + "\n255\n");
            var image = new byte[header.Length + matrix.Width * matrix.Height];
            header.CopyTo(image, 0);
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    image[header.Length + y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            return image;
        }

        // Reads a binary PGM (P5, grey) or PPM (P6, RGB) image with 8-bit samples.
        internal static LuminanceSource Read(byte[] image)
        {
            int pos = 0;
            string Token()
            {
                while (pos < image.Length && (char.IsWhiteSpace((char)image[pos]) || image[pos] == '#'))
                {
                    if (image[pos] == '#')
                        while (pos < image.Length && image[pos] != '\n')
                            pos++;
                    else
                        pos++;
                }
                int start = pos;
                while (pos < image.Length && !char.IsWhiteSpace((char)image[pos]))
                    pos++;
                return Encoding.ASCII.GetString(image, start, pos - start);
            }
            var magic = Token();
            if (magic != "P5" && magic != "P6")
                throw new FormatException("Only binary PGM (P5) and PPM (P6) images are read.");
            int width = int.Parse(Token()), height = int.Parse(Token()), maxValue = int.Parse(Token());
            if (maxValue > 255)
                throw new FormatException("Only 8-bit samples are read.");
            int size = width * height * (magic == "P6" ? 3 : 1);
            var pixels = new byte[size];
            Array.Copy(image, pos + 1, pixels, 0, size);
            return new RGBLuminanceSource(pixels, width, height, magic == "P6" ? RGBLuminanceSource.BitmapFormat.RGB24 : RGBLuminanceSource.BitmapFormat.Gray8);
        }
    }
}
