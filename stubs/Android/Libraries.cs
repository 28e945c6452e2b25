// Stand-in for the Android halves of the Forms libraries (FFImageLoading, XF.Material, ZXing.Net.Mobile): their platform Init calls
using Android.App;
using Android.OS;

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(bool? enableFastRenderer) => IsInitialized = true;
    }
}

namespace XF.Material.Droid
{
    public static class Material
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Activity context, Bundle bundle) => IsInitialized = true;
    }
}

namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
