/*
 * Loads one Lebenslage record and shows its HTML in a web view. Query parameters are built from
 * the DetailLoadingData, and the request function is chosen and written back to data.Funktion. The
 * fetch blocks until it finishes, and the UI is then built on the main thread. The web view's link
 * handler routes in-app category links to a content switch and opens http links as a web action.
 * It lets about:blank through and blocks everything else.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.sql;
using Gem2Go.Contracts;
using gem2go.data;
using gem2go.data.json;
using System.Text.RegularExpressions;

namespace Gem2Go.views
{
    public class lebenslageDetailView : MasterDetailView
    {
        /// <summary>
        /// Kept after loading so the navigation handler can pass it on as SourceItemData.
        /// </summary>
        private lebenlageItem itemData { get; set; }
        private WebViewRender wvr;

        public lebenslageDetailView() : base()
        {
        }

        public override bool CanShare() { return true; }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            List<KeyValuePair<string, string>> additionalparams = new List<KeyValuePair<string, string>>();
            // detailonr and onrgnr are sent together, and only when DetailOnr is positive. Zero or
            // a negative value omits both.
            if (data.DetailOnr > 0)
            {
                additionalparams.Add(new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()));
                additionalparams.Add(new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString()));
            }
            if (!String.IsNullOrEmpty(data.LebenslagePageContentId))
                additionalparams.Add(new KeyValuePair<string, string>("contentid", data.LebenslagePageContentId));
            if (!String.IsNullOrEmpty(data.LebenslagePageLk))
                additionalparams.Add(new KeyValuePair<string, string>("lk", data.LebenslagePageLk));
            if (data.LebenslageTypId > 0)
                additionalparams.Add(new KeyValuePair<string, string>("typ", data.LebenslageTypId.ToString()));

            // Either lk or contentid selects the content function, otherwise the detail function
            // is used. For example, lk "a-b" with no contentid gives APPJSON_LEBENSLAGENCONTENT.
            data.Funktion = (!String.IsNullOrEmpty(data.LebenslagePageLk) || !String.IsNullOrEmpty(data.LebenslagePageContentId)) ?
                Gem2GoHttpConnection.Gem2GoFunktion.APPJSON_LEBENSLAGENCONTENT : Gem2GoHttpConnection.Gem2GoFunktion.APPJSON_LEBENSLAGENDETAIL;

            // Result blocks this thread until the list arrives. UI work below is marshalled to the
            // main thread.
            var lebenslage = connection.getDataList<jsonLebenslageListItem>(data.Funktion.ToString(), additionalparams.ToArray()).Result;
            // Anything other than exactly one record, including null or an empty list, leaves the
            // view empty.
            if (lebenslage != null && lebenslage.Count == 1)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    itemData = new lebenlageItem();
                    itemData.loadFromJson(connection.Gnr, false, lebenslage[0]);
                    // The web view and its container are created only when there is text to show.
                    if (!String.IsNullOrEmpty(itemData.text))
                    {
                        wvr = new WebViewRender(false, false, true) { AllowLinkKlick = true, NoWebViewResize = true, NoBounces = true };
                        wvr.VerticalOptions = LayoutOptions.FillAndExpand;
                        wvr.HorizontalOptions = LayoutOptions.FillAndExpand;
                        var sl = new StackLayout();
                        sl.HorizontalOptions = LayoutOptions.FillAndExpand;
                        sl.VerticalOptions = LayoutOptions.FillAndExpand;

                        sl.Children.Add(wvr);

                        addContainer(ContainerType.FullWidth, sl, true, true);

                        wvr.OnNavigateTo += (object s, Uri u) =>
                        {
                            // A null URI returns false, so navigation proceeds.
                            if (u == null) return false;
                            string uu = u.ToString();

                            // Both the raw '#' and its URL-encoded form '%23' are matched.
                            if (uu.Contains("#category=lebenslage") || uu.Contains("%23category=lebenslage"))
                            {
                                int type = 0;
                                string lk = null;
                                string cnrt = null;

                                // Each parameter is extracted independently, and a missing one
                                // keeps 0 or null. For example,
                                // '...#category=lebenslage&typ=5&lk=a-b' gives type 5, lk "a-b"
                                // and cnrt null. A typ value too large for int leaves type at 0.
                                Match m = Regex.Match(uu, "typ=(\\d+)");
                                if (m.Success && m.Groups.Count > 1) int.TryParse(m.Groups[1].Value, out type);
                                m = Regex.Match(uu, "lk=([\\w-]+)");
                                if (m.Success && m.Groups.Count > 1) lk = m.Groups[1].Value;
                                m = Regex.Match(uu, "contentid=([\\d\\.]+)");
                                if (m.Success && m.Groups.Count > 1) cnrt = m.Groups[1].Value;

                                OnSwitchContent(this, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.APPJSON_LEBENSLAGENCONTENT,
                                    SourceItemData = itemData,
                                    LebenslageTypId = type,
                                    LebenslagePageContentId = cnrt,
                                    LebenslagePageLk = lk
                                });
                                return true; // Nicht weiter an WebView weitergeben. 
                            }
                            else if (uu.StartsWith("http"))
                            {
                                OnSwitchContent(this, new ActionLoadEventArgs()
                                {
                                    TypeOfAction = ActionType.Web,
                                    ActionValue = uu
                                });
                                return true; // Nicht weiter an WebView weitergeben. 
                            }
                            else if (uu.StartsWith("about:blank"))
                                return false; //Weiter an WebView weitergeben.
                            // Any other scheme falls through to here and is blocked, so the tap
                            // does nothing.
                            return true;
                        };

                        // The three values are per-platform variants. The last two rewrite
                        // relative category hrefs into absolute URIs so taps reach OnNavigateTo.
                        // The about:blank form still contains '#category=lebenslage', so it hits
                        // the first branch above before the about:blank check.
                        wvr.HtmlBodyContent = DeviceExtensions.OnPlatform<string>(itemData.text,
                            itemData.text.Replace("href=\"#category=lebenslage", "href=\"gem2go:///#category=lebenslage"),
                            itemData.text.Replace("href=\"#category=lebenslage", "href=\"about:blank#category=lebenslage"));
                    }

                });

            }
        }
    }
}
