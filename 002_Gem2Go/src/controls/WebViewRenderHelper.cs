using System;
using System.Collections.Generic;
using gem2go.data;

namespace Gem2Go
{
    /// <summary>
    /// A page of the municipality's web login: the address and the switches it is called with.
    /// </summary>
    public class Gem2GoWebViewSource
    {
        public string BaseUrl { get; set; }
        public string RelativeUrl { get; set; }
        public string IdParameter { get; set; }
        public bool IsBonusEnabled { get; set; }
        public bool nohf { get; set; }
        public string Method { get; set; }
        public bool ProvidState { get; set; }

        /// <summary>
        /// BaseUrl and RelativeUrl joined, with the device id under IdParameter and the switches
        /// as query arguments (a web view sends them the same way for GET and POST pages).
        /// </summary>
        public string Url
        {
            get
            {
                var query = new List<string>();
                if (!string.IsNullOrEmpty(IdParameter))
                    query.Add(IdParameter + "=" + Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? ""));
                if (nohf)
                    query.Add("nohf=1");
                if (IsBonusEnabled)
                    query.Add("bonus=1");
                if (ProvidState)
                    query.Add("state=1");
                return (BaseUrl ?? "").TrimEnd('/') + "/" + (RelativeUrl ?? "").TrimStart('/') + (query.Count > 0 ? "?" + string.Join("&", query) : "");
            }
        }
    }

    public static class WebViewRenderHelper
    {
        public static WebViewRender GetWebView(Gem2GoWebViewSource source, bool allowLinkKlick, bool allowZoom)
        {
            return new WebViewRender(false, false, true) { AllowLinkKlick = allowLinkKlick, AllowZoom = allowZoom, Url = source.Url };
        }
    }
}
