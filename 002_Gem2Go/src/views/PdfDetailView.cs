/*
 * Shows one file item: on iOS a WebViewRender loads the file URL directly, while other platforms
 * download it through the connection and show it in an SfPdfViewer. loadDetailData is the entry
 * point. It keeps the dateiItem in itemData, decides from the sender item whether a "Details"
 * action should lead to an amtstafel view, then builds the page on the main thread. Links inside
 * the document are not followed in place but passed on through OnSwitchContent. getShareLink reads
 * the same itemData, so it returns a URL only after loading.
 */
using System;
using System.IO;
using System.Threading;
using gem2go.data;
using gem2go.data.sql;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.Forms;

namespace Gem2Go.views {
    class PdfDetailView : MasterDetailView {
        private AutoResetEvent arePdfLoaded;
        private busyIndicatorView busyIndicator;
        public dateiItem itemData;

        /// <summary>
        /// The busy indicator may be null; the web view handlers check for null before using it.
        /// </summary>
        public PdfDetailView(busyIndicatorView busyIndicator) {
            this.busyIndicator = busyIndicator;
            arePdfLoaded = new AutoResetEvent(false);
        }

        public override bool CanShare() {
            return true;
        }

        public override string getShareLink() {
            // Empty string until loadDetailData has stored a dateiItem.
            if (itemData != null) return itemData.datei;
            return "";
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data) {
            // A source item that is not a dateiItem produces no content and no actions.
            if (data.SourceItem != null && data.SourceItem is dateiItem) {
                itemData = data.SourceItem as dateiItem;

                // Stays null unless the sender qualifies below; null means no Details action on
                // either platform.
                Object detailPageLcde = null;

                // Three sender kinds qualify: an amtstafelItem with non-blank Text, a kioskItem
                // whose Funktion contains "amtstafel" and has VorschauText, or a highlightItem
                // whose KachelFunktion text contains "amtstafel" and has non-blank Text.
                if (( data.SenderItem != null && data.SenderItem is amtstafelItem && !String.IsNullOrWhiteSpace(((amtstafelItem) data.SenderItem).Text)
                      || (data.SenderItem is kioskItem && !String.IsNullOrWhiteSpace(((kioskItem) data.SenderItem).Funktion) && ((kioskItem) data.SenderItem).Funktion.Contains("amtstafel") && !String.IsNullOrWhiteSpace(((kioskItem) data.SenderItem).VorschauText))
                      || (data.SenderItem is highlightItem && !String.IsNullOrWhiteSpace((((highlightItem) data.SenderItem)).KachelFunktion.ToString()) && ((highlightItem) data.SenderItem).KachelFunktion.ToString().Contains("amtstafel") && !String.IsNullOrWhiteSpace(((highlightItem) data.SenderItem).Text)))) {
                    // The sender item itself becomes the source data, so the generic view reopens
                    // it under the amtstafel function.
                    detailPageLcde = new LoadContentEventArgs {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.amtstafel,
                        SourceItemData = data.SenderItem
                    };
                }

                // iOS renders the file from its URL in a web view; every other platform downloads
                // the bytes and renders them with the Syncfusion viewer.
                if (Device.RuntimePlatform == Device.iOS) {
                    Device.BeginInvokeOnMainThread(() => {
                        // The file action appears only when KioskGnr is 0 and the item has a URL;
                        // the other branch tests KioskGnr <= 0 instead.
                        if (App.KioskGnr == 0 && !String.IsNullOrEmpty(itemData.datei)) {
                            addActionBarItem(ActionType.File, new FileData {
                                FileUrl = itemData.datei,
                                FileSize = itemData.dateisize,
                                FileBez = itemData.dateibez
                            }, AppResourceTexts.lblFile);
                        }

                        if (detailPageLcde != null) {
                            addActionBarItem(ActionType.DetailPage, detailPageLcde, AppResourceTexts.lblDetails);
                        }

                        // Runs after both optional action bar items have been registered.
                        addActionsGrid();

                        Logger.Log("htmlDetailView: Load WebView");

                        WebViewRender webView = new WebViewRender(false, false, true) {
                            AllowZoom = true,
                            AllowLinkKlick = true,
                            NoWebViewResize = true,
                            NoBounces = true,
                            LoadMetaData = true
                        };
                        webView.VerticalOptions = LayoutOptions.FillAndExpand;

                        webView.HorizontalOptions = LayoutOptions.FillAndExpand;

                        var layout = new StackLayout {
                            BackgroundColor = Color.Gray
                        };
                        layout.HorizontalOptions = LayoutOptions.FillAndExpand;
                        layout.VerticalOptions = LayoutOptions.FillAndExpand;
                        layout.Children.Add(webView);

                        addContainer(ContainerType.FullWidth, layout, false, true, null, null, true);

                        // Only a null URL or about:blank returns false. A URL on the same host as
                        // the file opens as an htmlLink in the generic view. Any other absolute
                        // URL opens as a Web action. A relative URL returns true and nothing else
                        // happens.
                        webView.OnNavigateTo += (s, u) => {
                            if (u == null) {
                                return false;
                            }
                            // The host of the clicked URL is compared with the host of the file
                            // URL, which is parsed again on each navigation.
                            if (u.Host == new Uri(itemData.datei).Host) {
                                OnSwitchContent(this, new LoadContentEventArgs() {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.htmlLink,
                                    SourceItemData = new htmlLinkItem {
                                        Url = u.OriginalString
                                    }
                                });
                                return true;
                            } else if (u.ToString().StartsWith("about:blank")) {
                                return false;
                            } else if (u.IsAbsoluteUri) {
                                OnSwitchContent(this, new ActionLoadEventArgs() {
                                    TypeOfAction = ActionType.Web,
                                    ActionValue = u.OriginalString
                                });
                                return true;
                            } else {
                                return true;
                            }
                        };

                        // Start and finish events switch the busy indicator on and off, always
                        // through the main thread.
                        webView.OnLoadFinished += (s, u) => {
                            if (busyIndicator != null)
                                Device.BeginInvokeOnMainThread(() => busyIndicator.setLoading(false));
                        };

                        webView.OnLoadStarted += (s, u) => {
                            if (busyIndicator != null)
                                Device.BeginInvokeOnMainThread(() => busyIndicator.setLoading(true));

                        };

                        // Logs "<NULL>" when the item has no file URL.
                        Logger.Log("htmlDetailView-Url: " + (itemData.datei ?? "<NULL>"));

                        webView.Source = new UrlWebViewSource {
                            Url = itemData.datei
                        };

                    });
                } else {
                    // Unlike the iOS branch, the viewer is created and loaded on the calling
                    // thread; only the layout work is sent to the main thread.
                    SfPdfViewer pdfView = new SfPdfViewer();
                    // In kiosk mode the viewer does not follow hyperlinks by itself.
                    if (App.KioskGnr > 0) {
                        pdfView.AllowHyperlinkNavigation = false;
                    }

                    pdfView.IsTextSelectionEnabled = true;
                    pdfView.Toolbar.Enabled = false;
                    // Text can still be selected, but the highlight, underline and strikethrough
                    // menu entries are hidden, so the selection menu offers no annotation.
                    pdfView.TextSelectionSettings.MenuOptions.Highlight.IsVisible = false;
                    pdfView.TextSelectionSettings.MenuOptions.Underline.IsVisible = false;
                    pdfView.TextSelectionSettings.MenuOptions.Strikethrough.IsVisible = false;

                    pdfView.HyperlinkClicked += PdfView_HyperlinkClicked;

                    // .Result blocks the loading thread until the download finishes. The stream is
                    // rewound so LoadDocument reads it from the first byte.
                    Stream stream = connection.getStreamFromUrl(itemData.datei).Result;
                    stream.Seek(0, SeekOrigin.Begin);
                    pdfView.LoadDocument(stream);

                    Device.BeginInvokeOnMainThread(() => {
                        // Proportional bounds: x and y are 0, width 1 spans the full width, and
                        // height -1 means auto size.
                        AbsoluteLayout.SetLayoutBounds(pdfView, new Rectangle(0, 0, 1, -1));
                        AbsoluteLayout.SetLayoutFlags(pdfView, AbsoluteLayoutFlags.All);

                        // In kiosk mode with no Details action, the viewer alone becomes the page
                        // content, with no action bar and no spacer. Otherwise slMain is rebuilt.
                        if (App.KioskGnr > 0 && detailPageLcde == null) {
                            Content = pdfView;
                        } else {
                            // Cleared first so the actions grid, viewer and spacer are the only
                            // children, in that order.
                            slMain.Children.Clear();

                            if (!String.IsNullOrEmpty(itemData.datei) && App.KioskGnr <= 0) {
                                addActionBarItem(ActionType.File, new FileData {
                                    FileUrl = itemData.datei,
                                    FileSize = itemData.dateisize,
                                    FileBez = itemData.dateibez,
                                    FileExtension = itemData.fileextenstion
                                }, AppResourceTexts.lblFile);
                            }

                            if (detailPageLcde != null) {
                                addActionBarItem(ActionType.DetailPage, detailPageLcde, AppResourceTexts.lblDetails);
                            }

                            addActionsGrid();

                            slMain.Children.Add(pdfView);

                            var BottomSpacer = new StackLayout {
                                BackgroundColor = Color.FromHex("CECECE"),
                                Spacing = 0,
                            };
                            // The minimum and the requested height both take the same spacer size.
                            BottomSpacer.MinimumHeightRequest = BottomSpacer.HeightRequest = GetBottomSpacerSize();
                            slMain.Children.Add(BottomSpacer);
                        }
                    });
                }
            }
        }

        private void PdfView_HyperlinkClicked(object sender, HyperlinkClickedEventArgs args) {
            // Marking the click handled stops the viewer's own navigation; the URI is sent on as a
            // Web action instead.
            args.Handled = true;

            OnSwitchContent(this, new ActionLoadEventArgs {
                TypeOfAction = ActionType.Web,
                ActionValue = args.Uri
            });
        }

        private void PdfView_Navigated(object sender, WebNavigatedEventArgs e) {
            arePdfLoaded.Set();
        }
    }
}
