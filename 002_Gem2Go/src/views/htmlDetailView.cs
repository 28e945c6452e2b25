/*
 * Shows one web page as the detail content of a master/detail screen. loadDetailData takes the
 * link from the passed-in item, or fetches a list from the connection and accepts it only when
 * exactly one entry comes back. It then builds the UI on the main thread, choosing by URL and
 * platform between a CookieWebView set directly as Content and a WebViewRender wrapped in a gray
 * stack. In both cases a navigation handler intercepts link clicks: same-host pages open as a new
 * generic URL view and other absolute URLs go out as a web action, both through OnSwitchContent.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

using gem2go.data;
using gem2go.data.sql;
using System.Linq;
using static Xamarin.Forms.Device;
using gem2go.data.json;

namespace Gem2Go.views
{
    public class htmlDetailView : MasterDetailView
    {
        /// <summary>
        /// Assigned only in the WebViewRender branch; it stays null when the CookieWebView branch
        /// is taken.
        /// </summary>
        WebViewRender wvr;



        #region private data

        private htmlLinkItem itemData { get; set; }
        public string currentUrl = "";

        #endregion


        public htmlDetailView()
        {
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Reset first, so a failed lookup leaves null here rather than the link from an
            // earlier load.
            itemData = null;

            // Detaildaten sind bereits anwesend!
            if (data.SourceItem is htmlLinkItem)
            {
                itemData = (data.SourceItem) as htmlLinkItem;
            }
            else
            {
                // .Result blocks until the fetch finishes; the Funktion enum name is passed as the
                // data key.
                List<jsonHtmlLink> htmllinks_List = connection.getDataList<jsonHtmlLink>(data.Funktion.ToString()).Result;
                // An empty, missing or multi-entry result leaves itemData null, and then no
                // content is built at all.
                if (htmllinks_List != null && htmllinks_List.Count == 1)
                {
                    itemData = new htmlLinkItem();
                    itemData.loadFromJson(connection.Gnr, false, (jsonDataItem)htmllinks_List[0]);
                }
            }
            Logger.Log("htmlDetailView: itemData " +((itemData==null)?"<NULL>":"nicht null"));
            if (itemData != null)
            {
                // currentUrl is public and keeps the loaded address even though the views below
                // only read itemData.Url.
                currentUrl = itemData.Url;
                // The controls are created and attached inside this main-thread callback; the
                // checks below read itemData when the callback runs.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // CookieWebView is used when the URL contains the first marker, or on Android
                    // unless it contains the second one; otherwise WebViewRender. Example: an
                    // ordinary URL on Android takes this branch, the same URL on iOS takes the
                    // else branch.
                    if (itemData.Url.Contains("vor.at") || (RuntimePlatform == Device.Android && !itemData.Url.Contains("wegfinder")))
                    {
                        var cwv = new CookieWebView() { IsDirectSource = true };
                        if (App.ApplicationRunAs == App.AppRunAs.Torrotra)
                            cwv.AllowZoom = true;

                        cwv.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                        cwv.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                        cwv.Source = itemData.Url;

                        // Replaces the whole page Content instead of going through addContainer,
                        // so no container layout surrounds it.
                        Content = cwv;
                        cwv.Navigating += (sender, ev) =>
                        {
                            // The initial load matches itemData.Url and is let through; malformed
                            // URLs are also not cancelled.
                            if (ev.Url != itemData.Url)
                            {
                                if (System.Uri.IsWellFormedUriString(ev.Url, UriKind.Absolute))
                                {
                                    // Same host as the original link opens a new Url_anzeigen
                                    // view; any other host becomes an external web action. Either
                                    // way the cancel below keeps the embedded view on the original
                                    // page.
                                    if (new Uri(ev.Url).Host == new Uri(itemData.Url).Host)
                                    {
                                        if (Xamarin.Forms.Device.RuntimePlatform == Device.Android)
                                        {
                                            // On Android, links containing these path markers go
                                            // to the file viewer as a dateiItem instead of a URL
                                            // view.
                                            if (ev.Url.Contains("tradefair.example/media/") || ev.Url.Contains("/print/pdf/"))
                                            {
                                                this.OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Datei_anzeigen, SourceItemData = new dateiItem { datei = ev.Url } });
                                                ev.Cancel = true;
                                                return;
                                            }
                                        }

                                        this.OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Url_anzeigen, SourceItemData = new htmlLinkItem { Url = ev.Url } });
                                    }
                                    else if (new Uri(ev.Url).IsAbsoluteUri)
                                    {
                                        this.OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = ev.Url });
                                    }
                                    ev.Cancel = true;
                                }
                            }
                        };
                    }
                    else
                    {
                        Logger.Log("htmlDetailView: Load WebView");
                        wvr = new WebViewRender(false, true, true)
                        {
                            AllowLinkKlick = true,
                            NoWebViewResize = true,
                            NoBounces = true,
                            LoadMetaData = true,
                            IsDirectSource = true
                        };
                        if (App.ApplicationRunAs == App.AppRunAs.Torrotra)
                            wvr.AllowZoom = true;

                        wvr.VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                        wvr.useCustomPreDraw = true;
                        wvr.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;

                        StackLayout detailStack = new StackLayout() { BackgroundColor = Color.Gray };
                        detailStack.Children.Add(wvr);
                        detailStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                        detailStack.VerticalOptions = LayoutOptions.FillAndExpand;
                        // Unlike the CookieWebView branch, the stack is placed through
                        // addContainer at full width.
                        addContainer(ContainerType.FullWidth, detailStack, false, true, null, null, true);

                        // Returns false for a null URI, the two route-prefix URLs and about:blank;
                        // every other case returns true, including after the link has been handed
                        // to OnSwitchContent.
                        wvr.OnNavigateTo += (s, u) =>
                        {
                            if (u == null)
                                return false;

                            if (u.OriginalString != null && (u.OriginalString.StartsWith("https://wegfinder.at/route/from") || u.OriginalString.StartsWith("https://wegfinder.at/routing/route/from")))
                                return false;

                            // Hosts are compared against the host of the original link, so pages
                            // of the same site open as a new in-app view.
                            if (u.Host == (new Uri(itemData.Url)).Host)
                            {
                                this.OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Url_anzeigen, SourceItemData = new htmlLinkItem { Url = u.OriginalString } });
                                return true;
                            }

                            // "abgebrochene" Kommando kein Protokoll nicht zulassen und blank auch nicht
                            if (u.ToString().StartsWith("about:blank"))
                                return false;

                            if (u.IsAbsoluteUri)
                            {
                                this.OnSwitchContent(this, new ActionLoadEventArgs { TypeOfAction = ActionType.Web, ActionValue = u.OriginalString });
                                return true;
                            }

                            return true;
                        };

                        Logger.Log("htmlDetailView-Url: " + (itemData.Url ?? "<NULL>"));
                        // Source is assigned last, after OnNavigateTo is attached, so the handler
                        // is already in place for the first load.
                        wvr.Source = itemData.Url;
                    }
                });
            }
        }
    } // class
} // namespace
