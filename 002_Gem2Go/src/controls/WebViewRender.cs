/*
 * Hooks its own handlers to Navigating and Navigated. Content comes either from Url or from
 * HtmlBodyContent together with ExtraScripts, which UpdateHtml turns into an HTML source.
 * CoreWebViewLoaded is cleared on every change of Source and set again by Navigated. Several of
 * the boolean settings (NoBounces, NoWebViewResize, LoadMetaData, IsDirectSource,
 * useCustomPreDraw) are not read in this class.
 */
using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Web view for the app's HTML texts and pages. HtmlBodyContent is shown as a page of its own;
    /// once a page has loaded, link taps go through OnNavigateTo, and a true answer keeps the web
    /// view from following the link.
    /// </summary>
    public class WebViewRender : WebView
    {
        public delegate bool NavigateTo(object sender, Uri url);

        public event NavigateTo OnNavigateTo;
        public event EventHandler OnLoadStarted;
        public event EventHandler OnLoadFinished;

        private readonly bool animateElement;
        /// <summary>
        /// Defaults to true, so only the three-argument constructor can turn off the page wrapper.
        /// </summary>
        private readonly bool isStandartHtmlPage = true;
        private string htmlBodyContent;
        private string extraScripts;

        public WebViewRender()
        {
            Navigating += WebViewRender_Navigating;
            Navigated += WebViewRender_Navigated;
        }

        public WebViewRender(bool autoFitHeight) : this(autoFitHeight, false)
        {
        }

        public WebViewRender(bool autoFitHeight, bool autoAlternateZoom) : this()
        {
            // autoFitHeight is stored inverted, as NoWebViewResize.
            NoWebViewResize = !autoFitHeight;
            AllowZoom = autoAlternateZoom;
        }

        /// <summary>
        /// displaySpinner is for the platform renderer; animateElement fades the page in once
        /// loaded; isStandartHtmlPage wraps HtmlBodyContent in a page with head and body.
        /// </summary>
        public WebViewRender(bool displaySpinner, bool animateElement, bool isStandartHtmlPage) : this()
        {
            this.animateElement = animateElement;
            this.isStandartHtmlPage = isStandartHtmlPage;
        }

        public bool AllowLinkKlick { get; set; }
        public bool AllowZoom { get; set; }
        public bool NoBounces { get; set; }
        public bool NoWebViewResize { get; set; }
        public bool LoadMetaData { get; set; }
        public bool IsDirectSource { get; set; }
        public bool useCustomPreDraw { get; set; }
        public bool DetectUserAgentData { get; set; }
        public string UserAgentData { get; private set; }
        public bool CoreWebViewLoaded { get; private set; }

        public string Url
        {
            // Reads back only a URL source. While HTML content is shown, Url returns null.
            get { return (Source as UrlWebViewSource)?.Url; }
            set { Source = new UrlWebViewSource { Url = value }; }
        }

        public string HtmlBodyContent
        {
            get { return htmlBodyContent; }
            set
            {
                htmlBodyContent = value;
                UpdateHtml();
            }
        }

        public string ExtraScripts
        {
            get { return extraScripts; }
            set
            {
                extraScripts = value;
                // Scripts set before any body content are kept and added once HtmlBodyContent is
                // set. While the body is null, a change of scripts does not rebuild the page.
                if (htmlBodyContent != null)
                    UpdateHtml();
            }
        }

        private void UpdateHtml()
        {
            // A null body is shown as an empty page rather than leaving the previous source in
            // place.
            string html = htmlBodyContent ?? "";
            if (isStandartHtmlPage)
            {
                // The viewport blocks user scaling unless AllowZoom is set. AllowZoom is read only
                // at this point, so it must be set before the content for it to take effect. Extra
                // scripts are placed in the head.
                html = "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1" +
                       (AllowZoom ? "" : ", maximum-scale=1, user-scalable=no") + "\">" + (extraScripts ?? "") + "</head><body>" + html + "</body></html>";
            }
            else if (extraScripts != null)
            {
                // Without the page wrapper, the scripts are appended after the raw HTML.
                html += extraScripts;
            }
            Source = new HtmlWebViewSource { Html = html };
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Any new source, including one set through Url or HtmlBodyContent, makes the next
            // Navigating count as the initial load, which is never cancelled.
            if (propertyName == SourceProperty.PropertyName)
                CoreWebViewLoaded = false;
        }

        private void WebViewRender_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (CoreWebViewLoaded)
            {
                if (!AllowLinkKlick)
                {
                    // With AllowLinkKlick off, every navigation after the load is cancelled before
                    // OnNavigateTo is asked, and neither the fade-out nor OnLoadStarted follows.
                    e.Cancel = true;
                    return;
                }
                // Only absolute URLs reach OnNavigateTo. A relative or unparsable URL goes on
                // loading as normal.
                if (OnNavigateTo != null && Uri.TryCreate(e.Url, UriKind.Absolute, out Uri uri) && OnNavigateTo(this, uri))
                {
                    e.Cancel = true;
                    return;
                }
            }
            // The fade-out runs for each navigation that is let through. Navigated fades the view
            // back in over 250 ms.
            if (animateElement)
                Opacity = 0;
            OnLoadStarted?.Invoke(this, EventArgs.Empty);
        }

        private async void WebViewRender_Navigated(object sender, WebNavigatedEventArgs e)
        {
            CoreWebViewLoaded = true;
            // OnLoadFinished is raised before the fade-in and before the user agent is read, so
            // handlers still see UserAgentData from any earlier read.
            OnLoadFinished?.Invoke(this, EventArgs.Empty);
            if (animateElement)
                await this.FadeTo(1, 250);
            if (DetectUserAgentData)
            {
                try
                {
                    UserAgentData = await EvaluateJavaScriptAsync("navigator.userAgent");
                }
                catch (Exception)
                {
                    // A failed script call leaves UserAgentData null instead of letting the
                    // exception escape this async void handler.
                    UserAgentData = null;
                }
            }
        }
    }
}
