using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Web view for external pages that need their cookies kept (kiosk web lines, campaign pages).
    /// </summary>
    public class CookieWebView : WebView
    {
        public bool IsDirectSource { get; set; }
        public bool AllowZoom { get; set; }
    }
}
