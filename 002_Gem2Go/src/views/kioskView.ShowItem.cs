/*
 * Builds the kiosk view for the current entry of a timeline line and swaps it into alImgView.
 * showItem first tears down whatever line.curView holds: it stops a video, blanks a web view,
 * clears zoomable images or stops a ticker. It then picks a branch from line.funktion and builds a
 * new view tree: a cached or streamed video, a web page, a horizontal text ticker, a paged grid of
 * cards or menu images, a single card with a QR code and a hint to the next entry, or a plain
 * zoomable image. Every branch leaves its result in line.curView, which then gets a PDF tap
 * recognizer and becomes the only child of alImgView. State is shared through line (curView, tgr,
 * KioskItems, currentPage), itemToShow, qrCode and stackText, so itemToShow and line must be set
 * before the call.
 */
namespace Gem2Go.views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using gem2go.data;
    using static gem2go.data.FileInfo;
    using gem2go.data.sql;
    using Xamarin.Forms;
    using Xamarin.Forms.PancakeView;

    public partial class kioskView : ViewContainer
    {
        /// <summary>
        /// Takes no arguments and reads everything from fields. itemToShow selects the entry,
        /// line.funktion selects the branch, and line.currentTimelineItem supplies grid sizes, the
        /// link and the ticker text. Apart from a video download that is started and not awaited,
        /// all work is synchronous. The method creates and changes Xamarin.Forms views, which
        /// belong on the main thread.
        /// </summary>
        private void showItem() 
        {
                // The Laufschrift branch sets alImgView.Padding to zero, so LayoutPadding is put
                // back here first. Every other branch then sees the normal padding, including the
                // grid size math that subtracts Padding.Top and Padding.Bottom. ForceLayout
                // re-lays out the container with the restored padding.
                if (this.alImgView.Padding != this.alImgView.LayoutPadding) 
                {
                    this.alImgView.Padding = this.alImgView.LayoutPadding;
                    this.alImgView.ForceLayout();
                }
                
                // With no item selected nothing happens: the old view stays in place and is
                // neither stopped nor replaced.
                if (this.itemToShow != null) 
                {
                    // Tears down the previous content before new content is built. The type tests
                    // use exact GetType equality, so a subclass of MediaElement, CookieWebView,
                    // AbsoluteLayout or StackLayout matches none of the arms and is simply
                    // dropped.
                    if (this.line.curView != null)
                    {
                        // Stop halts playback of the outgoing video element. A web view is pointed
                        // at about:blank so the page it had loaded is replaced.
                        if (this.line.curView.GetType() == typeof(MediaElement)) {
                            ((MediaElement)this.line.curView).Stop(); 
                        } else if (this.line.curView.GetType() == typeof(CookieWebView))
                            ((CookieWebView)this.line.curView).Source = "about:blank";
                        else if (this.line.curView.GetType() == typeof(AbsoluteLayout)) 
                        {
                            // An AbsoluteLayout here is either the wrapper of a paged grid or the
                            // QR-code card built further down. Both probes below set the img of
                            // any PinchToZoomContainer they find to null.
                            AbsoluteLayout al = (AbsoluteLayout)this.line.curView;
                            // Probes the last child: if it is a StackLayout whose first child is a
                            // PinchToZoomContainer, that container's img is cleared. The Any()
                            // guards keep Last() and First() from throwing on an empty layout.
                            if (al.Children.Any() && al.Children.Last().GetType() == typeof(StackLayout)) 
                            {
                                StackLayout stack = (StackLayout)(al.Children.Last());
                                if (stack.Children.Any() && stack.Children.First().GetType() == typeof(PinchToZoomContainer))
                                    ((PinchToZoomContainer)((StackLayout)(al.Children.Last())).Children.First()).img = null;   
                            }
                            // Probes the first child for the Speiseplan grid shape built further
                            // down: an AbsoluteLayout, then a StackLayout, then a Grid whose
                            // PinchToZoomContainer cells each get img set to null. Card grids of
                            // the other funktions hold PancakeViews in their Grid, so the type
                            // check skips those cells.
                            if (al.Children.Any() && al.Children.First().GetType() == typeof(StackLayout)) 
                            {
                                StackLayout stack = (StackLayout)(al.Children.First());
                                if (stack.Children.Any() && stack.Children.First().GetType() == typeof(Grid)) 
                                {
                                    Grid grid = (Grid)(stack.Children.First());
                                    if (grid.Children.Any())
                                        foreach (View v in grid.Children) 
                                            if (v.GetType() == typeof(PinchToZoomContainer))
                                                ((PinchToZoomContainer)v).img = null;       
                                }
                            }
                        }
                        else if (this.line.curView.GetType() == typeof(StackLayout)) 
                        {
                            // This matches the ticker wrapper built further down: a StackLayout,
                            // then an AbsoluteLayout, whose last child is a StackLayout holding
                            // the TorreviaScrollTicker. First() throws if the StackLayout has no
                            // children.
                            StackLayout st = (StackLayout)this.line.curView;
                            if (st.Children.First().GetType() == typeof(AbsoluteLayout)) 
                            {
                                AbsoluteLayout al = ((AbsoluteLayout)st.Children.First());
                                if (al.Children.Any() && al.Children.Last().GetType() == typeof(StackLayout)) 
                                {
                                    StackLayout stack = (StackLayout)(al.Children.Last());
                                    // StopScroll pairs with the StartScroll call at the end of the
                                    // Laufschrift branch that built this ticker.
                                    if (stack.Children.Any() && stack.Children.First().GetType() == typeof(TorreviaScrollTicker))
                                        ((TorreviaScrollTicker)(stack.Children.First())).StopScroll();
                                }
                            }
                        }
                        // Cleared before the branches run, so each branch starts from an empty
                        // slot. Each branch assigns its own view, and the shared code after the
                        // branches relies on curView being set.
                        this.line.curView = null;
                    }

                    // Video needs a non-empty Videourl. A video entry without one falls through
                    // the whole chain to the final else and is shown as an image.
                    if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.video && !string.IsNullOrEmpty(itemToShow.Videourl))
                    {
                        // The width is half the app container in landscape kiosk mode and the full
                        // width otherwise; for example, a 1920-wide container in landscape gives
                        // 960. Playback starts on its own and no controls are shown.
                        MediaElement webView = new MediaElement {
                            AutoPlay = true,
                            ShowsPlaybackControls = false,
                            Aspect = Aspect.AspectFit,
                            HeightRequest = LayoutSettings.appContainerHeightCurrent,
                            WidthRequest = LayoutSettings.appContainerWidthCurrent / (LayoutSettings.isKioskLandscape ? 2 : 1),
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        
                        string fileNameLocal = Regex.Replace(itemToShow.Videourl, "[^\\w]", "_");
                        
                        NativeFileInfo nativeInfo = NativeFile.Invoke(StreamMode.Read, fileNameLocal);
                        // A cached copy counts as fresh if it was written within the last 90
                        // minutes. In that case the video plays from the file path of a Write-mode
                        // NativeFileInfo for the same name.
                        if (nativeInfo.FileExists && nativeInfo.LastWriteTime >= DateTime.Now.AddMinutes(-90))
                            webView.Source = NativeFile.Invoke(StreamMode.Write, fileNameLocal).FileName;
                        else 
                        {
                            // The download runs on a background task that is not awaited, so this
                            // call returns at once and the current playback streams from Videourl.
                            // A later call can then find the fresh local copy. The request path is
                            // app/system/GetFile/ followed by Gnrs, SprachId and Videourl,
                            // relative to instanceRootDomain.
                            Task.Factory.StartNew(() => NativeFile.Invoke(StreamMode.Write, fileNameLocal).LoadFileAsync(this.instanceRootDomain, fileNameLocal, "app/system/GetFile/" + this.instanceHttpConnection.Gnrs + "/" + this.instanceHttpConnection.SprachId + "/" + itemToShow.Videourl));
                            webView.Source = itemToShow.Videourl;
                        }                    
                        this.line.curView = webView;
                    } else if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.linkMitUrl) {
                        // The page address comes from line.currentTimelineItem.externallink, not
                        // from itemToShow.
                        CookieWebView webView = new CookieWebView {
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Source = line.currentTimelineItem.externallink
                        };
                        // Every navigation, including the first load, is checked. A URL whose
                        // lower-cased text ends in .pdf opens a Link2PdfPopup on the main page's
                        // navigation stack, so a link like "x.pdf?dl=1" does not match. PushAsync
                        // is not awaited, so the handler returns immediately.
                        webView.Navigating += (o, e) =>
                        {
                            if(e.Url.ToLower().EndsWith(".pdf"))
                                Application.Current.MainPage.Navigation.PushAsync(new Link2PdfPopup(e.Url));
                        };
                        this.line.curView = webView;
                    } else if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Laufschrift) {
                        // The ticker spans the whole container, so the padding is removed here.
                        // The restore at the top of the next showItem call puts LayoutPadding
                        // back.
                        this.alImgView.Padding = new Thickness(0, 0, 0, 0);    
                        
                        // The layers from outer to inner are: this bottom-aligned StackLayout, an
                        // AbsoluteLayout with a half-transparent black backdrop, a padded
                        // StackLayout, the TorreviaScrollTicker, and a horizontal StackLayout
                        // holding the label. The teardown probe for StackLayout views depends on
                        // this nesting, so changing the nesting means changing that probe too.
                        StackLayout wrapper = new StackLayout {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.End,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        AbsoluteLayout absoulteLayout = new AbsoluteLayout();
                        BoxView backdrop = new BoxView() { Color = Color.Black, Opacity = 0.5 };
                        // With SizeProportional, only the width and height are fractions, so the
                        // backdrop is as wide and as tall as the layout. Its position (0, 1) is
                        // taken in device units.
                        AbsoluteLayout.SetLayoutBounds(backdrop, new Rectangle(0, 1, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(backdrop, AbsoluteLayoutFlags.SizeProportional);
                        absoulteLayout.Children.Add(backdrop); 

                        StackLayout textMarginContainer = new StackLayout {
                            Spacing = 0,
                            Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
                        };
                        // The All flags make every bound proportional, so (0, 0.5, 1, 1) gives
                        // full width and height, centred vertically over the backdrop.
                        AbsoluteLayout.SetLayoutBounds(textMarginContainer, new Rectangle(0, 0.5, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(textMarginContainer, AbsoluteLayoutFlags.All);

                        // The ticker is a horizontal scroll view with its scroll bar hidden and
                        // IsEnabled false, so user input does not move it; scrolling comes from
                        // StartScroll.
                        TorreviaScrollTicker ticker = new TorreviaScrollTicker { Orientation = ScrollOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, VerticalOptions = LayoutOptions.CenterAndExpand, AllowRight = false, IsEnabled = false };
                        StackLayout tickerContainer = new StackLayout { Orientation = StackOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0 }; 
                        TextLabel lblTicker = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
                        // The label style's font size is enlarged by half; for example, 20 becomes
                        // 30.
                        lblTicker.CustomFontSize = lblTicker.CustomFontSize * 1.5;
                        string temp = "";
                        // Markup is removed by deleting every <...> run. HTML entities stay as
                        // they are, unlike the description labels of the card branches, which also
                        // decode them. A null or empty laufschrift gives an empty ticker.
                        if (!string.IsNullOrEmpty(line.currentTimelineItem.laufschrift))
                            temp = Regex.Replace(line.currentTimelineItem.laufschrift, @"<[^>]+>", string.Empty);
                        lblTicker.Text = temp;
                        lblTicker.HorizontalOptions = LayoutOptions.StartAndExpand;
                        lblTicker.VerticalTextAlignment = TextAlignment.Center;
                        lblTicker.HorizontalTextAlignment = TextAlignment.Start;
                        tickerContainer.Children.Add(lblTicker);
                        
                        ticker.Content = tickerContainer;
                        
                        textMarginContainer.Children.Add(ticker);
                        absoulteLayout.Children.Add(textMarginContainer);
                        wrapper.Children.Add(absoulteLayout);

                        // curView is assigned before scrolling starts. The wrapper is only
                        // attached to alImgView at the end of the method, so StartScroll runs on a
                        // label that is not yet on screen.
                        this.line.curView = wrapper;
                        ticker.StartScroll(lblTicker);
                    }
                    else
                    {
                    // The card grid is used for these four funktions only when the timeline item
                    // asks for more than one cell, through more than one item per line or more
                    // than one line. A 1×1 setting goes to the single-card branch instead.
                    if ((this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltungen || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Geburtstage || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TelefonVerzeichnis || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.FirmenVerzeichnis)
                        && ((this.line.currentTimelineItem.nrOfItemsPerLine > 1) || (this.line.currentTimelineItem.nrOfLines > 1)))
                    {
                            // These are the configured cells per page, for example 3 per line × 2
                            // lines = 6.
                            int nrOfItemsPerLine = this.line.currentTimelineItem.nrOfItemsPerLine;
                            int nrOfLines = this.line.currentTimelineItem.nrOfLines;
                            // The page starts at itemToShow and takes up to one page of items. If
                            // itemToShow is not in KioskItems, IndexOf returns -1 and Skip(-1)
                            // skips nothing, so the page starts at the first item. The sequence is
                            // lazy and is enumerated again by each Count() and by the loop.
                            IEnumerable<kioskItem> kioskItemsOnPage = this.line.KioskItems.Skip(this.line.KioskItems.IndexOf(this.itemToShow)).Take(nrOfItemsPerLine * nrOfLines);
                            if (kioskItemsOnPage != null) 
                            {
                                // Total pages are rounded up over the whole list, wherever
                                // itemToShow sits. For example, 10 items with 6 cells per page
                                // give 10 / 6 = 1.67, rounded up to 2.
                                int totalPages = (int)Math.Ceiling((double)(this.line.KioskItems.Count / (double)(nrOfItemsPerLine * nrOfLines)));
                                // currentPage is kept by line and is only displayed here; this
                                // method does not change it.
                                int currentPage = this.line.currentPage;
                                
                                // wrapper holds the stackLayout with the grid as its first child
                                // and, when there are several pages, the page indicator second.
                                // The teardown probes look for the grid inside the first child.
                                AbsoluteLayout wrapper = new AbsoluteLayout();
                                AbsoluteLayout.SetLayoutBounds(wrapper, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(wrapper, AbsoluteLayoutFlags.All);

                                StackLayout stackLayout = new StackLayout{ Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                                
                                AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);

                                
                                Grid grid = new Grid { ColumnSpacing = 10, RowSpacing = 10 };
                                // Reflows the grid to fit the items actually on the page: columns
                                // = ceiling(items / lines), then lines = ceiling(items / columns).
                                // With 2 lines configured and 5 items left, 5/2 gives 3 columns
                                // and 5/3 gives 2 lines; a single item gives 1 column and 1 line.
                                // Both results feed the cell size below.
                                nrOfItemsPerLine = (int)Math.Ceiling((double)kioskItemsOnPage.Count() / nrOfLines);
                                nrOfLines = (int)Math.Ceiling((double)kioskItemsOnPage.Count() / nrOfItemsPerLine);
                                // Each row is sized to its content.
                                for (int t = 0; t < nrOfLines; t++)
                                    grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                                
                                int gridCol = 0;
                                int gridRow = 0;
         
                                // Cell width is the container width split across the columns,
                                // minus the 10-unit column spacing when there is more than one
                                // column. Before the first layout alImgView.Width is not positive,
                                // so the app container width is used instead. For example, 1000
                                // wide with 2 columns gives 1000 / 2 − 10 = 490.
                                double width = (this.alImgView.Width > 0 ? this.alImgView.Width : LayoutSettings.appContainerWidthCurrent) / nrOfItemsPerLine - (nrOfItemsPerLine > 1 ? grid.ColumnSpacing : 0);
                                // Cell height is the height split across the lines, minus the row
                                // spacing when there are several lines, minus each line's share of
                                // the top and bottom padding. For example, 800 high with 2 lines
                                // and 20 padding at top and bottom gives 400 − 10 − 10 − 10 = 370.
                                double height = (this.alImgView.Height > 0 ? this.alImgView.Height : LayoutSettings.appContainerHeightCurrent) / nrOfLines - (nrOfLines > 1 ? grid.RowSpacing : 0) - ((this.alImgView.Padding.Top > 0 ? this.alImgView.Padding.Top/nrOfLines : 0)) - (this.alImgView.Padding.Bottom > 0 ? this.alImgView.Padding.Bottom / nrOfLines : 0);
                                
                                grid.VerticalOptions = LayoutOptions.CenterAndExpand;
                                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                                
                                // Each item becomes a rounded card: its image fills the card and
                                // an overlay with title and preview text is pinned to the bottom.
                                // Veranstaltungen and Geburtstage also get a date label near the
                                // top right. The foreach variable is fresh for each iteration, so
                                // each tap handler captures its own kiosk.
                                foreach (kioskItem kiosk in kioskItemsOnPage) 
                                {
                                    // AspectFill crops the photo to fill the cell, and the
                                    // requested sizes are truncated to whole units.
                                    CachedImageFF img = new CachedImageFF {
                                        Aspect = Aspect.AspectFill,
                                        WidthRequest = (int)width,
                                        HeightRequest = (int)height
                                    };

                                    StackLayout overlayWrapper = new StackLayout {
                                        Spacing = 0,
                                        VerticalOptions = LayoutOptions.EndAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand
                                    };

                                    // Colours come from ThemeColor.Instance bindings rather than
                                    // being set directly: a white background and the action colour
                                    // for the text.
                                    TextLabel lblKioskAus = (TextLabel)LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                                    lblKioskAus.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                                    lblKioskAus.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                    lblKioskAus.LineBreakMode = LineBreakMode.TailTruncation;
                                    // Padding is 2.5% of the cell's shorter side; for a 490 × 370
                                    // cell that is 370 × 0.025 = 9.25.
                                    double padding = (height < width ? height : width) * 0.025;
                                    lblKioskAus.Padding = new Thickness(padding);    
                                    lblKioskAus.Text = kiosk.StrippedDateString;

                                    TextLabel lblKioskScreensaverHeading = (TextLabel)LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskScreensaverVeranstaltungHeader);
                                    lblKioskScreensaverHeading.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                    lblKioskScreensaverHeading.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

                                    lblKioskScreensaverHeading.LineBreakMode = LineBreakMode.TailTruncation;
                                    lblKioskScreensaverHeading.Lines = 1;
                                    lblKioskScreensaverHeading.Padding = new Thickness(5);
                                    lblKioskScreensaverHeading.Text = kiosk.Bezeichnung;
                                    lblKioskScreensaverHeading.VerticalOptions = LayoutOptions.FillAndExpand;
                                    lblKioskScreensaverHeading.HorizontalOptions = LayoutOptions.Center; 
                                    lblKioskScreensaverHeading.VerticalTextAlignment = TextAlignment.Start;
                                    lblKioskScreensaverHeading.HorizontalTextAlignment = TextAlignment.Center;

                                    TextLabel lblKioskScreensaverDescription = (TextLabel)LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                                    lblKioskScreensaverDescription.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                                    lblKioskScreensaverDescription.LineBreakMode = LineBreakMode.TailTruncation;
                                    lblKioskScreensaverDescription.Lines = 2;
                                    // HTML tags are stripped before entities are decoded, so
                                    // decoded text such as "&lt;b&gt;" survives as literal text. A
                                    // null VorschauText throws here.
                                    string str = Regex.Replace(kiosk.VorschauText, @"<[^>]+>", string.Empty);
                                    lblKioskScreensaverDescription.Text = WebUtility.HtmlDecode(str);
                                    lblKioskScreensaverDescription.VerticalOptions = LayoutOptions.CenterAndExpand;
                                    lblKioskScreensaverDescription.HorizontalOptions = LayoutOptions.Center; 
                                    lblKioskScreensaverDescription.VerticalTextAlignment = TextAlignment.Center;
                                    lblKioskScreensaverDescription.HorizontalTextAlignment = TextAlignment.Start;

                                    StackLayout kioskHeader = new StackLayout();
                                    kioskHeader.Children.Add(lblKioskAus);
                                    AbsoluteLayout.SetLayoutBounds(kioskHeader, new Rectangle(1, 0.1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                    AbsoluteLayout.SetLayoutFlags(kioskHeader, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                                    
                                    StackLayout kioskScreensaverTitle = new StackLayout { Opacity = 1 };
                                    kioskScreensaverTitle.Children.Add(lblKioskScreensaverHeading);
                                    AbsoluteLayout.SetLayoutBounds(kioskScreensaverTitle, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                    AbsoluteLayout.SetLayoutFlags(kioskScreensaverTitle, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                                    // Lifts the title by half its font size plus 5, so it
                                    // straddles the top edge of the description box; a font size
                                    // of 20 moves it up 15. This offset is computed before the
                                    // font scaling further down, so it uses the unscaled size.
                                    kioskScreensaverTitle.TranslationY = -(lblKioskScreensaverHeading.CustomFontSize * 0.5) - (5);

                                    StackLayout descriptionStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                                    // Padding on every side is 2.5% of the cell width. The top
                                    // also adds half the title font size minus 5, so the
                                    // description starts below the part of the title that hangs
                                    // into the box. For width 490 and font 20, the sides are 12.25
                                    // and the top is 12.25 + 5 = 17.25.
                                    descriptionStack.Padding = new Thickness((width * 0.025), (width * 0.025) + (lblKioskScreensaverHeading.CustomFontSize * 0.5 - 5), (width * 0.025), (width * 0.025));
                                    descriptionStack.Children.Add(lblKioskScreensaverDescription);

                                    // A 75%-opaque backdrop behind the title and description. With
                                    // SizeProportional, (0, 0, 1, 1) covers the whole
                                    // descriptionWrapper.
                                    BoxView backdrop = new BoxView() { Opacity = 0.75 };
                                    backdrop.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                                    AbsoluteLayout.SetLayoutBounds(backdrop, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(backdrop, AbsoluteLayoutFlags.SizeProportional);
                                    AbsoluteLayout.SetLayoutBounds(descriptionStack, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(descriptionStack, AbsoluteLayoutFlags.SizeProportional);

                                    // Shrinks the fonts in narrow cells. factor is the cell's
                                    // share of the container width; below 0.5, all three fonts are
                                    // multiplied by factor + 0.5. Three columns across 1000 units
                                    // give a width of about 323, a factor of about 0.32 and a
                                    // scale of about 0.82. Two columns give 490 / 1000 = 0.49 and
                                    // a scale of 0.99. With one column the factor is 1 and nothing
                                    // changes.
                                    double factor = width / (this.alImgView.Width > 0 ? this.alImgView.Width : LayoutSettings.appContainerWidthCurrent);
                                    if (factor < 0.5)
                                    {
                                        double newScale = factor + 0.5;
                                        if (newScale < 1) {
                                            lblKioskScreensaverHeading.CustomFontSize = lblKioskScreensaverHeading.CustomFontSize * (newScale);
                                            lblKioskAus.CustomFontSize = lblKioskAus.CustomFontSize * (newScale);
                                            lblKioskScreensaverDescription.CustomFontSize = lblKioskScreensaverDescription.CustomFontSize * (newScale);
                                        }
                                    }
                                    AbsoluteLayout descriptionWrapper = new AbsoluteLayout { Children = {
                                        backdrop, kioskScreensaverTitle, descriptionStack
                                    },
                                        VerticalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalOptions = LayoutOptions.FillAndExpand
                                    };
                                    // The box height is three description font sizes plus the
                                    // vertical padding. It is computed after scaling, so it
                                    // follows the reduced font. For example, font 16 with padding
                                    // 12.25 + 17.25 gives 48 + 29.5 = 77.5, and
                                    // MinimumHeightRequest gets the same value.
                                    descriptionWrapper.MinimumHeightRequest = descriptionWrapper.HeightRequest = lblKioskScreensaverDescription.CustomFontSize * 3 + descriptionStack.Padding.VerticalThickness;
                                    AbsoluteLayout.SetLayoutBounds(descriptionWrapper, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(descriptionWrapper, AbsoluteLayoutFlags.All);

                                    // For FirmenVerzeichnis and TelefonVerzeichnis, the label
                                    // itself moves up by 2.5 plus half its current, possibly
                                    // scaled, font size. This adds to the offset already set on
                                    // kioskScreensaverTitle. The colour bindings repeat the ones
                                    // set above.
                                    if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.FirmenVerzeichnis || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TelefonVerzeichnis)
                                    {
                                        lblKioskScreensaverHeading.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                                        lblKioskScreensaverHeading.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                                        lblKioskScreensaverHeading.TranslationY = -2.5 - (lblKioskScreensaverHeading.CustomFontSize * 0.5);
                                    } 

                                    overlayWrapper.Children.Add(descriptionWrapper);
                                    AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.All);

                                    // The overlay is pinned to the bottom edge at full width with
                                    // its own height, so the image shows above it.
                                    AbsoluteLayout.SetLayoutBounds(overlayWrapper, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));
                                    AbsoluteLayout.SetLayoutFlags(overlayWrapper, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

                                    // The PancakeView rounds the corners by 5 and clips the image
                                    // and overlay to them. It is also the card's tap target.
                                    PancakeView cv = new PancakeView {
                                        CornerRadius = new CornerRadius(5),
                                        IsClippedToBounds = true
                                    };

                                    AbsoluteLayout innerAbsoluteLayout = new AbsoluteLayout { Children = {
                                        img, overlayWrapper
                                    } };
                                    AbsoluteLayout.SetLayoutBounds(innerAbsoluteLayout, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(innerAbsoluteLayout, AbsoluteLayoutFlags.All);
                                    
                                    // Only Veranstaltungen and Geburtstage add the date header.
                                    // They also get the same extra title offset as the two
                                    // directory funktions.
                                    if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltungen || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Geburtstage)
                                    {
                                        innerAbsoluteLayout.Children.Add(kioskHeader);
                                        lblKioskScreensaverHeading.TranslationY = -2.5 - (lblKioskScreensaverHeading.CustomFontSize * 0.5);
                                    }
                                    cv.Content = innerAbsoluteLayout;
                                    // Places the card at the current column and row.
                                    grid.Children.Add(cv, gridCol, gridRow);

                                    // The image is requested at the device's pixel size; for
                                    // example, a 490 × 370 cell at density 2 asks for 980 × 740.
                                    int realSizeX = (int)(width * LayoutSettings.appDisplayDensity);
                                    int realSizeY = (int)(height * LayoutSettings.appDisplayDensity);
                                    img.UrlSource = kiosk.getResizedImageUrl(kiosk.Foto, realSizeX, realSizeY, true, false);
                                    img.AltText = kiosk.Bezeichnung;
                                    
                                    var imgTap = new TapGestureRecognizer();
                                    // Tapping a card opens the detail page for that card's item
                                    // through handleKioskLoadEvent. CommandParameter gets an
                                    // equivalent argument object, and no Command is assigned here.
                                    imgTap.Tapped += (object sender, EventArgs e) => {
                                        KioskLoadEventArgs value = new KioskLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.DetailPage, ActionValue = kiosk
                                        };
                                        this.handleKioskLoadEvent(value);
                                    };
                                    imgTap.CommandParameter = new KioskLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.DetailPage, ActionValue = kiosk };
                                    
                                    cv.GestureRecognizers.Add(imgTap);
                                    // Cards fill the grid left to right and wrap to the next row
                                    // after nrOfItemsPerLine cells; with 3 columns, the fourth
                                    // item goes to column 0 of row 1. The break ends the loop once
                                    // every row is filled.
                                    gridCol++;
                                    if (gridCol == nrOfItemsPerLine) {
                                        gridCol = 0;
                                        gridRow++;
                                    }

                                    if (gridRow >= nrOfLines)
                                        break;
                                }

                                // The page indicator is a half-transparent black box showing
                                // lblSeite followed by "current/total". It is placed at the
                                // bottom-right corner of the page.
                                var pageIndicator = new AbsoluteLayout();
                                // Add Backdrop For Pageindicator
                                var pageIndicatorBackdrop = new BoxView
                                {
                                    Color = Color.Black,
                                    Opacity = 0.5
                                };
                                AbsoluteLayout.SetLayoutBounds(pageIndicatorBackdrop, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(pageIndicatorBackdrop, AbsoluteLayoutFlags.SizeProportional);
                                pageIndicator.Children.Add(pageIndicatorBackdrop);

                                var pageIndicatorText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                                AbsoluteLayout.SetLayoutBounds(pageIndicatorText, new Rectangle(0.5, 0.5, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(pageIndicatorText, AbsoluteLayoutFlags.SizeProportional);
                                pageIndicatorText.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
                                pageIndicatorText.LineBreakMode = LineBreakMode.WordWrap;
                                pageIndicatorText.HorizontalTextAlignment = TextAlignment.Center;
                                pageIndicatorText.VerticalTextAlignment = TextAlignment.Center;
                                pageIndicatorText.Text = AppResourceTexts.lblSeite + " " + currentPage + "/" + totalPages;

                                // The indicator's height is twice the label's font size, for
                                // example 36 for font 18.
                                pageIndicator.HeightRequest = pageIndicatorText.CustomFontSize * 2;

                                pageIndicator.Children.Add(pageIndicatorText);

                                stackLayout.Children.Add(grid);

                                wrapper.Children.Add(stackLayout);
                                
                                AbsoluteLayout.SetLayoutBounds(pageIndicator, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                AbsoluteLayout.SetLayoutFlags(pageIndicator, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                                // A single-page grid gets no indicator, so wrapper then holds only
                                // the stackLayout.
                                if (totalPages > 1)
                                    wrapper.Children.Add(pageIndicator);
                                
                                this.line.curView = wrapper;
                            }
                    } 
                    else if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TelefonVerzeichnis || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.FirmenVerzeichnis || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Geburtstage || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltungen) {
                        // Single card for the four card funktions. The image takes the full width
                        // of alImgView and 66% of its height, so 800 high gives 528, leaving room
                        // below for the QR row. alImgView.Width and Height are used as they are,
                        // without the app-container fallback of the grid branches.
                        CachedImageFF img = new CachedImageFF {
                            Aspect = Aspect.AspectFill,
                            WidthRequest = (this.alImgView.Width),
                            HeightRequest = (this.alImgView.Height) * 0.66
                        };
                        // In portrait with layouttypid 7600, the image gets the full height
                        // instead.
                        if (!LayoutSettings.isKioskLandscape && this.currentTimeline.layouttypid == 7600)
                            img.HeightRequest = (this.alImgView.Height);
                        if (!string.IsNullOrEmpty(itemToShow.AltBez)) 
                            img.AltText = itemToShow.AltBez;
                        
                        StackLayout overlayWrapper = new StackLayout {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.EndAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };

                        TextLabel lblKioskAus = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                        lblKioskAus.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        lblKioskAus.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        lblKioskAus.LineBreakMode = LineBreakMode.TailTruncation;
                        // Date padding is 2.5% of the shorter side of alImgView; for example, 1080
                        // × 800 gives 20.
                        double padding = (this.alImgView.Height < this.alImgView.Width ? this.alImgView.Height : this.alImgView.Width) * 0.025;
                        lblKioskAus.Padding = new Thickness(padding);    
                        lblKioskAus.Text = itemToShow.StrippedDateString;

                        TextLabel lblKioskScreensaverHeading = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskScreensaverVeranstaltungHeader);
                        lblKioskScreensaverHeading.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        lblKioskScreensaverHeading.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        lblKioskScreensaverHeading.LineBreakMode = LineBreakMode.TailTruncation;
                        lblKioskScreensaverHeading.Lines = 1;
                        lblKioskScreensaverHeading.Padding = new Thickness(5);
                        lblKioskScreensaverHeading.Text = itemToShow.Bezeichnung;
                        lblKioskScreensaverHeading.VerticalOptions = LayoutOptions.FillAndExpand;
                        lblKioskScreensaverHeading.HorizontalOptions = LayoutOptions.Center; 
                        lblKioskScreensaverHeading.VerticalTextAlignment = TextAlignment.Start;
                        lblKioskScreensaverHeading.HorizontalTextAlignment = TextAlignment.Center;

                        TextLabel lblKioskScreensaverDescription = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                        lblKioskScreensaverDescription.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                        lblKioskScreensaverDescription.LineBreakMode = LineBreakMode.TailTruncation;
                        lblKioskScreensaverDescription.Lines = 2;
                        string str = Regex.Replace(itemToShow.VorschauText, @"<[^>]+>", string.Empty);
                        lblKioskScreensaverDescription.Text = WebUtility.HtmlDecode(str);
                        lblKioskScreensaverDescription.VerticalOptions = LayoutOptions.CenterAndExpand;
                        lblKioskScreensaverDescription.HorizontalOptions = LayoutOptions.Center; 
                        lblKioskScreensaverDescription.VerticalTextAlignment = TextAlignment.Center;
                        lblKioskScreensaverDescription.HorizontalTextAlignment = TextAlignment.Start;

                        StackLayout kioskHeader = new StackLayout();
                        kioskHeader.Children.Add(lblKioskAus);
                        AbsoluteLayout.SetLayoutBounds(kioskHeader, new Rectangle(1, 0.1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                        AbsoluteLayout.SetLayoutFlags(kioskHeader, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                        
                        StackLayout kioskScreensaverTitle = new StackLayout { Opacity = 1 };
                        kioskScreensaverTitle.Children.Add(lblKioskScreensaverHeading);
                        AbsoluteLayout.SetLayoutBounds(kioskScreensaverTitle, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                        AbsoluteLayout.SetLayoutFlags(kioskScreensaverTitle, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                        kioskScreensaverTitle.TranslationY = -(lblKioskScreensaverHeading.CustomFontSize * 0.5) - (5);

                        StackLayout descriptionStack = new StackLayout { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                        // The same padding rule as the grid cards, but based on the width of
                        // alImgView: 1080 wide gives 27 on each side, plus the title allowance on
                        // top.
                        descriptionStack.Padding = new Thickness((this.alImgView.Width*0.025), (this.alImgView.Width*0.025) + (lblKioskScreensaverHeading.CustomFontSize * 0.5 - 5), (this.alImgView.Width*0.025), (this.alImgView.Width*0.025));
                        descriptionStack.Children.Add(lblKioskScreensaverDescription);
                        BoxView backdrop = new BoxView() { Opacity = 0.75 };
                        backdrop.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        AbsoluteLayout.SetLayoutBounds(backdrop, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(backdrop, AbsoluteLayoutFlags.SizeProportional);
                        AbsoluteLayout.SetLayoutBounds(descriptionStack, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(descriptionStack, AbsoluteLayoutFlags.SizeProportional);
                        // Whenever alImgView.Width is positive, this divides it by itself, giving
                        // 1, so the fonts keep their size. Only a non-positive width yields a
                        // factor below 0.5 and scaled fonts.
                        double factor = this.alImgView.Width / (this.alImgView.Width > 0 ? this.alImgView.Width : LayoutSettings.appContainerWidthCurrent);
                        if (factor < 0.5)
                        {
                            double newScale = factor + 0.5;
                            if (newScale < 1) {
                                lblKioskScreensaverHeading.CustomFontSize = lblKioskScreensaverHeading.CustomFontSize * (newScale);
                                lblKioskAus.CustomFontSize = lblKioskAus.CustomFontSize * (newScale);
                                lblKioskScreensaverDescription.CustomFontSize = lblKioskScreensaverDescription.CustomFontSize * (newScale);
                            }
                        }
                        AbsoluteLayout descriptionWrapper = new AbsoluteLayout { Children = {
                            backdrop, kioskScreensaverTitle, descriptionStack
                        },
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand
                        };
                        descriptionWrapper.MinimumHeightRequest = descriptionWrapper.HeightRequest = lblKioskScreensaverDescription.CustomFontSize * 3 + descriptionStack.Padding.VerticalThickness;
                        AbsoluteLayout.SetLayoutBounds(descriptionWrapper, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(descriptionWrapper, AbsoluteLayoutFlags.All);
                        if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.FirmenVerzeichnis || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TelefonVerzeichnis)
                        {
                            lblKioskScreensaverHeading.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                            lblKioskScreensaverHeading.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                            lblKioskScreensaverHeading.TranslationY = -2.5 - (lblKioskScreensaverHeading.CustomFontSize * 0.5);
                        }          
                        overlayWrapper.Children.Add(descriptionWrapper);
                        AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.All);

                        AbsoluteLayout.SetLayoutBounds(overlayWrapper, new Rectangle(0, 1, 1, AbsoluteLayout.AutoSize));
                        AbsoluteLayout.SetLayoutFlags(overlayWrapper, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.YProportional);

                        PancakeView cv = new PancakeView { 
                            CornerRadius = new CornerRadius(5),
                            IsClippedToBounds = true
                        };

                        AbsoluteLayout innerAbsoluteLayout = new AbsoluteLayout { Children = {
                            img, overlayWrapper
                        }
                        };
                        AbsoluteLayout.SetLayoutBounds(innerAbsoluteLayout, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(innerAbsoluteLayout, AbsoluteLayoutFlags.All);
                        
                        if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltungen || this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Geburtstage)
                        {
                            innerAbsoluteLayout.Children.Add(kioskHeader);
                            lblKioskScreensaverHeading.TranslationY = -2.5 - (lblKioskScreensaverHeading.CustomFontSize * 0.5);
                        }
                        cv.Content = innerAbsoluteLayout;
                        
                        // The structure is qr_wrapper (an AbsoluteLayout), then qr_inner (a
                        // StackLayout) holding the rounded card first and a padded row with the QR
                        // code and the next-entry hint second.
                        AbsoluteLayout qr_wrapper = new AbsoluteLayout();

                        // stackText is replaced by a new, hidden, empty StackLayout on every
                        // single-card build; nothing here adds it to the tree.
                        this.stackText = new StackLayout { Spacing = 0, IsVisible = false }; 
                        StackLayout qr_inner = new StackLayout();

                        qr_inner.Children.Add(cv);
                        StackLayout qr_innerStack = new StackLayout {Spacing = 0, Padding = new Thickness(alImgView.Width*0.025,0,alImgView.Width*0.025,0)};
                        qr_innerStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                        qr_innerStack.VerticalOptions = LayoutOptions.FillAndExpand;
                        AbsoluteLayout.SetLayoutBounds(qr_inner, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(qr_inner, AbsoluteLayoutFlags.All);
                        
                        // There are two columns: Auto for the QR code and Star for the text, so
                        // the text takes whatever width is left.
                        Grid gridTask = new Grid { ColumnSpacing = 5, RowSpacing = 0, ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } }, RowDefinitions = { new RowDefinition { Height = GridLength.Star } } };
                        gridTask.VerticalOptions = LayoutOptions.EndAndExpand;

                        // The QR code encodes a link to this entry. It is built from the root
                        // domain, "app/", the funktion name, the item's onr, the item's own gnr
                        // when positive or else the connection's Gnr, and SprachId. For example,
                        // Veranstaltungen with onr 42, onrGnrAsInt 0, Gnr 7 and SprachId 1 ends in
                        // "app/Veranstaltungen/42/7/1". String concatenation turns the enum value
                        // into its name.
                        string url = Tools.instanceRootDomain + "app/" + this.line.funktion + "/" + this.itemToShow.onrAsInt + "/" + (itemToShow.onrGnrAsInt > 0 ? itemToShow.onrGnrAsInt : this.instanceHttpConnection.Gnr) + "/" + this.instanceHttpConnection.SprachId;
                        // The QR side is 30% of the alImgView height, or of its width in the
                        // portrait 7600 layout; 800 high gives 240. The encoder options and the
                        // view requests use the same size.
                        int qrSize = (int)(this.alImgView.Height * 0.3);
                        if (!LayoutSettings.isKioskLandscape && this.currentTimeline.layouttypid == 7600)
                            qrSize = (int)(this.alImgView.Width * 0.3);
                        this.qrCode = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView { 
                            BarcodeFormat = ZXing.BarcodeFormat.QR_CODE, 
                            BarcodeOptions = new ZXing.QrCode.QrCodeEncodingOptions { Height = qrSize, Width = qrSize },
                            BarcodeValue = url,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.Start
                        };
                        this.qrCode.WidthRequest = qrSize;
                        this.qrCode.HeightRequest = qrSize;

                        gridTask.Children.Add(qrCode, 0, 0);

                        StackLayout nextItemStack = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };
                        // The hint names the entry after line.CurrentKioskItem, which need not be
                        // itemToShow. If CurrentKioskItem is the last entry, the lblNimmMichMit
                        // text is shown instead. If it is not in the list, IndexOf gives -1 and
                        // the first entry is named.
                        kioskItem nextKiosk = this.line.KioskItems.Skip(this.line.KioskItems.IndexOf(this.line.CurrentKioskItem) + 1).FirstOrDefault();
                        if (nextKiosk != null) {
                            TextLabel lblLookAtText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblLookAtText.LineBreakMode = LineBreakMode.TailTruncation;
                            lblLookAtText.HorizontalTextAlignment = TextAlignment.Start;
                            lblLookAtText.Lines = 2; 
                            lblLookAtText.TextDecorations = TextDecorations.Underline;
                            lblLookAtText.Text = AppResourceTexts.lblNextEntryKiosk;
                            nextItemStack.Children.Add(lblLookAtText);
                            TextLabel lblModuleName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblModuleName.HorizontalTextAlignment = TextAlignment.Start;
                            lblModuleName.LineBreakMode = LineBreakMode.TailTruncation;
                            lblModuleName.Lines = 2;
                            lblModuleName.Text = nextKiosk.Bezeichnung;
                            nextItemStack.Children.Add(lblModuleName);
                        } else {
                            TextLabel lblModuleName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblModuleName.LineBreakMode = LineBreakMode.WordWrap;
                            lblModuleName.HorizontalTextAlignment = TextAlignment.Start;
                            lblModuleName.Text = AppResourceTexts.lblNimmMichMit;
                            nextItemStack.Children.Add(lblModuleName);
                        }
                        gridTask.Children.Add(nextItemStack, 1, 0);

                        qr_innerStack.Children.Add(gridTask);
                        qr_inner.Children.Add(qr_innerStack);
                        qr_wrapper.Children.Add(qr_inner);
                    
                    // The QR code starts at scale 0, so it is not visible. setQrCodeSize is
                    // attached to the image's OnFotoSizeChanged event below.
                    this.qrCode.Scale = 0;
                    
                    var qrImageTap = new TapGestureRecognizer();
                    // Tapping the card sends a Message action with itemToShow. CommandParameter
                    // holds a separate DetailPage argument object for the same item.
                    qrImageTap.Tapped += (object sender, EventArgs e) => {
                        KioskLoadEventArgs value = new KioskLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.Message, ActionValue = this.itemToShow 
                            };
                        this.handleKioskLoadEvent(value);
                    };
                    qrImageTap.CommandParameter = new KioskLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.DetailPage, ActionValue = this.itemToShow };
                    cv.GestureRecognizers.Add(qrImageTap);
                    // Subscribed before UrlSource is assigned, so a size change caused by the
                    // photo that is about to load can reach setQrCodeSize.
                    img.OnFotoSizeChanged += setQrCodeSize;
                    this.line.curView = qr_wrapper; 

                    // Without a Foto, the card keeps an empty image. The URL asks for the pixel
                    // size of the image requests; for example, 1080 × 528 at density 2 gives 2160
                    // × 1056.
                    if (itemToShow.Foto != null) {
                        img.UrlSource = itemToShow.getResizedImageUrl(itemToShow.Foto, (int)(img.WidthRequest * LayoutSettings.appDisplayDensity), (int)(img.HeightRequest * LayoutSettings.appDisplayDensity), false, false);
                    }
                }
                        else if (this.line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Speiseplan && ((this.line.currentTimelineItem.nrOfItemsPerLine > 1) || (this.line.currentTimelineItem.nrOfLines > 1))) {
                                int nrOfItemsPerLine = this.line.currentTimelineItem.nrOfItemsPerLine;
                                int nrOfLines = this.line.currentTimelineItem.nrOfLines;
                                IEnumerable<kioskItem> kioskItemsOnPage = this.line.KioskItems.Skip(this.line.KioskItems.IndexOf(this.itemToShow)).Take(nrOfItemsPerLine * nrOfLines);
                                if (kioskItemsOnPage != null) 
                                {
                                    int totalPages = (int)Math.Ceiling((double)(this.line.KioskItems.Count / (double)(nrOfItemsPerLine * nrOfLines)));
                                    int currentPage = this.line.currentPage;
                                    
                                    AbsoluteLayout wrapper = new AbsoluteLayout();
                                    AbsoluteLayout.SetLayoutBounds(wrapper, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(wrapper, AbsoluteLayoutFlags.All);

                                    StackLayout stackLayout = new StackLayout{ Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                                    
                                    AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);

                                    Grid grid = new Grid { ColumnSpacing = 1, RowSpacing = 1 };
                                    nrOfItemsPerLine = (int)Math.Ceiling((double)kioskItemsOnPage.Count() / nrOfLines);
                                    nrOfLines = (int)Math.Ceiling((double)kioskItemsOnPage.Count() / nrOfItemsPerLine);
                                    for (int t = 0; t < nrOfLines; t++)
                                        grid.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                                    
                                    int gridCol = 0;
                                    int gridRow = 0;
             
                                    double width = (this.alImgView.Width > 0 ? this.alImgView.Width : LayoutSettings.appContainerWidthCurrent) / nrOfItemsPerLine - (nrOfItemsPerLine > 1 ? grid.ColumnSpacing : 0);
                                    double height = (this.alImgView.Height > 0 ? this.alImgView.Height : LayoutSettings.appContainerHeightCurrent) / nrOfLines - (nrOfLines > 1 ? grid.RowSpacing : 0) - ((this.alImgView.Padding.Top > 0 ? this.alImgView.Padding.Top/nrOfLines : 0)) - (this.alImgView.Padding.Bottom > 0 ? this.alImgView.Padding.Bottom / nrOfLines : 0);
                                    // Fits each cell to a portrait shape with height 1.414 times
                                    // the width, shrinking whichever side is too large. For 490 ×
                                    // 370, 490 × 1.414 = 693 is not below 370, so the width
                                    // becomes 370 / 1.414 ≈ 261.7. A 300 × 600 cell instead gets
                                    // height 424.2.
                                    if (((width * 1.414) < height))
                                        height = (width * 1.414);
                                    else 
                                        width = height / 1.414;
                                    grid.VerticalOptions = LayoutOptions.CenterAndExpand;
                                    grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                                    
                                    foreach (kioskItem kiosk in kioskItemsOnPage) 
                                    {
                                        CachedImageFF img = new CachedImageFF {
                                            Aspect = Aspect.AspectFit,
                                            WidthRequest = (int)width,
                                            HeightRequest = (int)height
                                        };
                                        // Each image is wrapped in a PinchToZoomContainer. This is
                                        // the shape the teardown looks for inside the first
                                        // child's Grid when this page is replaced.
                                        PinchToZoomContainer pc = new PinchToZoomContainer(img, false, true);
                                        grid.Children.Add(pc, gridCol, gridRow);
                                        
                                        
                                        int realSizeX = (int)(img.WidthRequest * LayoutSettings.appDisplayDensity);
                                        // The requested height is the pixel width times 1.414
                                        // rather than HeightRequest; both match the cell because
                                        // its shape was fitted above. For example, a WidthRequest
                                        // of 261 at density 2 asks for 522 × 738.
                                        img.UrlSource = kiosk.getResizedImageUrl(kiosk.Foto, realSizeX, (int)(realSizeX * 1.414), false, false);
                                        img.AltText = kiosk.Bezeichnung;
                                        
                                        var imgTap = new TapGestureRecognizer();
                                        imgTap.Tapped += (object sender, EventArgs e) => {
                                            // A tap acts only for items with a file whose
                                            // extension ends in .pdf, ignoring case. The inner
                                            // choice compares case-sensitively, so an extension
                                            // such as ".PDF" passes the check but sends
                                            // ActionType.Message with the file data.
                                            if (!string.IsNullOrEmpty(kiosk.Datei) && !string.IsNullOrEmpty(kiosk.DateiExtension) && kiosk.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))       
                                            {
                                                KioskLoadEventArgs value = new KioskLoadEventArgs { 
                                                    TypeOfAction = (kiosk.DateiExtension.EndsWith(".pdf") ? MasterDetailView.ActionType.File : MasterDetailView.ActionType.Message),
                                                    ActionValue = new MasterDetailView.FileData { 
                                                        FileBez = kiosk.Bezeichnung,
                                                        FileUrl = kiosk.Datei,
                                                        FileSize = "unknown",
                                                        FileExtension = kiosk.DateiExtension,
                                                        Item = kiosk 
                                                    }
                                                };
                                                this.handleKioskLoadEvent(value);
                                            }
                                        };
                                        // CommandParameter gets the File arguments for PDF items
                                        // and null otherwise. The gesture is added to the image
                                        // itself, not to a card.
                                        if (!string.IsNullOrEmpty(kiosk.Datei) && !string.IsNullOrEmpty(kiosk.DateiExtension) && kiosk.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                                            imgTap.CommandParameter = new KioskLoadEventArgs { 
                                                    TypeOfAction = MasterDetailView.ActionType.File,
                                                    ActionValue = new MasterDetailView.FileData { 
                                                        FileBez = kiosk.Bezeichnung,
                                                        FileUrl = kiosk.Datei,
                                                        FileSize = "unknown",
                                                        FileExtension = kiosk.DateiExtension,
                                                        Item = kiosk 
                                                    }
                                                };
                                        else imgTap.CommandParameter = null;
                                        img.GestureRecognizers.Add(imgTap);
                                        
                                        gridCol++;
                                        if (gridCol == nrOfItemsPerLine) {
                                            gridCol = 0;
                                            gridRow++;
                                        }
    
                                        if (gridRow >= nrOfLines)
                                            break;
                                    }
    
                                    var pageIndicator = new AbsoluteLayout();
                                    // Add Backdrop For Pageindicator
                                    var pageIndicatorBackdrop = new BoxView
                                    {
                                        Color = Color.Black,
                                        Opacity = 0.5
                                    };
                                    AbsoluteLayout.SetLayoutBounds(pageIndicatorBackdrop, new Rectangle(0, 0, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(pageIndicatorBackdrop, AbsoluteLayoutFlags.SizeProportional);
                                    pageIndicator.Children.Add(pageIndicatorBackdrop);
    
                                    var pageIndicatorText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                                    AbsoluteLayout.SetLayoutBounds(pageIndicatorText, new Rectangle(0.5, 0.5, 1, 1));
                                    AbsoluteLayout.SetLayoutFlags(pageIndicatorText, AbsoluteLayoutFlags.SizeProportional);
                                    pageIndicatorText.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
                                    pageIndicatorText.LineBreakMode = LineBreakMode.WordWrap;
                                    pageIndicatorText.HorizontalTextAlignment = TextAlignment.Center;
                                    pageIndicatorText.VerticalTextAlignment = TextAlignment.Center;
                                    pageIndicatorText.Text = AppResourceTexts.lblSeite + " " + currentPage + "/" + totalPages;
    
                                    pageIndicator.HeightRequest = pageIndicatorText.CustomFontSize * 2;
    
                                    pageIndicator.Children.Add(pageIndicatorText);
    
                                    stackLayout.Children.Add(grid);
    
                                    wrapper.Children.Add(stackLayout);
                                    
                                    AbsoluteLayout.SetLayoutBounds(pageIndicator, new Rectangle(1, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                                    AbsoluteLayout.SetLayoutFlags(pageIndicator, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.YProportional);
                                    if (totalPages > 1)
                                        wrapper.Children.Add(pageIndicator);
                                    
                                    this.line.curView = wrapper;
                                }
                        }
                        else {
                            // Fallback for every other funktion, and for a video entry without
                            // Videourl. The conditional operator binds looser than the division,
                            // so the landscape halving applies only to the app-container fallback.
                            // Unmeasured in landscape with a 1200 container gives 600, while a
                            // measured alImgView of 1080 gives 1080.
                            CachedImageFF img = new CachedImageFF {
                                Aspect = Aspect.AspectFit,
                                WidthRequest = this.alImgView.Width > 0 ? this.alImgView.Width : LayoutSettings.appContainerWidthCurrent / (LayoutSettings.isKioskLandscape ? 2 : 1),
                                HeightRequest = this.alImgView.Height > 0 ? this.alImgView.Height : LayoutSettings.appContainerHeightCurrent
                            };
                            if (itemToShow.Foto != null) {
                                // The image is requested at pixel size, with width and height
                                // times the display density; no Foto leaves the image empty.
                                img.UrlSource = itemToShow.getResizedImageUrl(itemToShow.Foto, (int)(img.WidthRequest * LayoutSettings.appDisplayDensity), (int)(img.HeightRequest * LayoutSettings.appDisplayDensity), false, false);
                            } 
                            if (!string.IsNullOrEmpty(itemToShow.AltBez)) {
                                img.AltText = itemToShow.AltBez;
                            }
                            // The zoom container itself becomes curView. Its image is therefore
                            // not cleared by the teardown probes, which only look inside
                            // AbsoluteLayouts.
                            this.line.curView = new PinchToZoomContainer(img, false, true);
                        }
                    }

                    // Whichever branch built it, curView fills alImgView completely.
                    AbsoluteLayout.SetLayoutBounds(this.line.curView, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(this.line.curView, AbsoluteLayoutFlags.All);

                    // Checked case by case, this holds for every funktion. The first part fails
                    // only for Speiseplan and FirmenVerzeichnis, and neither is among the three
                    // values the second part excludes. So the PDF tap recognizer is attached in
                    // every branch, in addition to any card or image taps inside the view.
                    if ((this.line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.Speiseplan && this.line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.FirmenVerzeichnis) || ((this.line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.TelefonVerzeichnis && this.line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.Veranstaltungen && this.line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.Geburtstage) || (this.line.currentTimelineItem.nrOfItemsPerLine <= 1 && this.line.currentTimelineItem.nrOfLines <= 1))) {
                        // A new recognizer is stored in line.tgr on each call and added to the new
                        // curView; the previous one stays on the discarded view.
                        this.line.tgr = new TapGestureRecognizer();
                        this.line.tgr.Tapped += (object sender, EventArgs e) =>
                        {
                            // The check reads the Datei of itemToShow, and the file data
                            // sent comes from itemToShow as well.
                            if (!string.IsNullOrEmpty(this.itemToShow.Datei) && !string.IsNullOrEmpty(this.itemToShow.DateiExtension) && this.itemToShow.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                            {
                                KioskLoadEventArgs value = new KioskLoadEventArgs { 
                                                    TypeOfAction = (this.itemToShow.DateiExtension.EndsWith(".pdf") ? MasterDetailView.ActionType.File : MasterDetailView.ActionType.Message),
                                                    ActionValue = new MasterDetailView.FileData { 
                                                        FileBez = this.itemToShow.Bezeichnung,
                                                        FileUrl = this.itemToShow.Datei,
                                                        FileSize = "unknown",
                                                        FileExtension = this.itemToShow.DateiExtension,
                                                        Item = this.itemToShow 
                                                    }
                                                 };
                                this.handleKioskLoadEvent(value);
                            }
                        };

                        // Uses the same test as the tap handler: PDF items get File arguments as
                        // CommandParameter, and everything else gets null.
                        if (!string.IsNullOrEmpty(itemToShow.Datei) && !string.IsNullOrEmpty(itemToShow.DateiExtension) && itemToShow.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                            this.line.tgr.CommandParameter = new KioskLoadEventArgs { 
                                   TypeOfAction = MasterDetailView.ActionType.File,
                                   ActionValue = new MasterDetailView.FileData { 
                                       FileBez = this.itemToShow.Bezeichnung,
                                       FileUrl = this.itemToShow.Datei,
                                       FileSize = "unknown",
                                       FileExtension = this.itemToShow.DateiExtension,
                                       Item = this.itemToShow 
                                   }
                            };
                        else this.line.tgr.CommandParameter = null;
                        this.line.curView.GestureRecognizers.Add(this.line.tgr);
                    } 
                    
                    // Removes the old view and inserts the new one as the only child. ForceLayout
                    // then lays out the new content with the current padding.
                    this.alImgView.Children.Clear();
                    this.alImgView.Children.Insert(0, this.line.curView);
                    this.alImgView.ForceLayout();
                }
        }
    }
}
