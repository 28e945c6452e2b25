/*
 * Carries settings and events for a ZXing-based scanner view: a list of barcode formats, a two-way
 * bindable FlashLightOn flag, a StartScan event raised by OnStartScan, and ScanResultHandle, which
 * hands a decoded Result to OnScanResult and reports back its bool answer.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;

namespace Gem2Go
{
    public class QrScanRender : View
    {
        // 是否接收成功
        public delegate bool ScanResult(object sender, Result res);
        public List<BarcodeFormat> Formats;
        public event ScanResult OnScanResult;

        public static readonly BindableProperty FlashLightOnProperty = BindableProperty.Create(
           propertyName: "FlashLightOn",
           returnType: typeof(bool),
           declaringType: typeof(QrScanRender),
           defaultValue: default(bool),
           defaultBindingMode: BindingMode.TwoWay);

        public bool FlashLightOn
        {
            get { return (bool)GetValue(FlashLightOnProperty); }
            set { SetValue(FlashLightOnProperty, value); }
        }

        public delegate void StartScanDelegate();
        public event StartScanDelegate StartScan;

        public void OnStartScan()
        {
            StartScan?.Invoke();
        }

        /// <summary>
        /// Returns false when nobody subscribes. With several subscribers, the multicast delegate
        /// returns only the last handler's result.
        /// </summary>
        public bool ScanResultHandle(Result res)
        {
            if (OnScanResult == null) return false;
            return OnScanResult(this, res);
        }
    }
}
