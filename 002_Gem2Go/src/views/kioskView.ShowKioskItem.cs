/*
 * Swaps the content of one kiosk line for a view built from that line's current item.
 * ShowKioskItem reads the item and the line's AbsoluteLayout, then posts all UI work to the main
 * thread. There it tears down the previous line.curView by stopping media, blanking web pages,
 * dropping zoom images or stopping the ticker. It then builds a new view chosen by line.funktion
 * and by the timeline item's items-per-line and line counts. That view goes into line.curView,
 * gets a tap recognizer stored in line.tgr, and replaces every child of the line's layout. Taps
 * raise OnFotoClicked with the KioskLoadEventArgs held in the tapped recognizer's
 * CommandParameter.
 */
using gem2go.data;
using Sharpnado.Shadows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PancakeView;
using sql = gem2go.data.sql;

namespace Gem2Go.views
{
    public partial class kioskView : ViewContainer
    {
        /// <summary>
        /// Expects a non-null line whose al, KioskItems and currentTimelineItem are set. When the
        /// line has no current item, only alImgView's padding may be reset and the old view stays
        /// on screen.
        /// </summary>
        private void ShowKioskItem(KioskLine line)
        {
            // The item and layout are read on the calling thread before the dispatch. Code inside
            // the lambda that reads line.CurrentKioskItem again sees whatever value it holds when
            // the lambda runs.
            sql.kioskItem itemToShow = line.CurrentKioskItem;
            AbsoluteLayout al = line.al;

            // Everything below runs later on the UI thread, so this method returns before the new
            // view exists.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The newsticker branch below sets alImgView.Padding to zero. This restores the
                // configured padding on the next call, and it only forces a layout when the value
                // actually differs.
                if(alImgView.Padding != alImgView.LayoutPadding)
                {
                    alImgView.Padding = alImgView.LayoutPadding;
                    alImgView.ForceLayout();
                }

                // With no item to show, nothing is torn down or built and the current view
                // remains.
                if(itemToShow != null)
                {

                    // Teardown of the previous view. Types are matched with GetType() ==
                    // typeof(...), so a subclass of any of these types falls through and is only
                    // dropped, not stopped.
                    if (line.curView != null)
                    {
                        // Stops playback so the removed video does not keep playing or holding the
                        // player.
                        if (line.curView.GetType() == typeof(MediaElement))
                        {
                            ((MediaElement)line.curView).Stop();
                        }
                        else if (line.curView.GetType() == typeof(CookieWebView))
                        {
                            ((CookieWebView)line.curView).Source = "about:blank";
                        }
                        else if (line.curView.GetType() == typeof(AbsoluteLayout))
                        {
                            // An AbsoluteLayout is what the grid branches (alMainCover) and the
                            // single-item kiosk branch (alDetail) produce, so both nested shapes
                            // are probed here.
                            AbsoluteLayout als = (AbsoluteLayout)line.curView;
                            // First probe: a trailing StackLayout whose first child is a
                            // PinchToZoomContainer gets its img reference set to null.
                            if (als.Children.Any())
                            {
                                if (als.Children.Last().GetType() == typeof(StackLayout))
                                {
                                    StackLayout sl = (StackLayout)als.Children.Last();
                                    if (sl.Children.Any())
                                    {
                                        if (sl.Children.First().GetType() == typeof(PinchToZoomContainer))
                                        {
                                            ((PinchToZoomContainer)sl.Children.First()).img = null;
                                        }
                                    }

                                }
                            }

                            // Second probe matches the document grid built below: alMainCover,
                            // then slMainCover, then Grid, then PinchToZoomContainer tiles. Every
                            // tile's img is cleared.
                            if (als.Children.Any())
                            {
                                if (als.Children.First().GetType() == typeof(StackLayout))
                                {
                                    StackLayout sl = (StackLayout)als.Children.First();
                                    if (sl.Children.Any())
                                    {
                                        if (sl.Children.First().GetType() == typeof(Grid))
                                        {
                                            Grid g = (Grid)sl.Children.First();
                                            if (g.Children.Any())
                                            {
                                                foreach(View view in g.Children)
                                                {
                                                    if(view.GetType() == typeof(PinchToZoomContainer))
                                                    {
                                                        ((PinchToZoomContainer)view).img = null;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if(line.curView.GetType() == typeof(StackLayout))
                        {
                            // A StackLayout is the newsticker built below: slNewsticker, then
                            // alNews, then slNews (last child), then the TorreviaScrollTicker.
                            // First() here relies on the stack having at least one child, which
                            // that layout always has.
                            StackLayout sl = (StackLayout)line.curView;
                            if(sl.Children.First().GetType() == typeof(AbsoluteLayout))
                            {
                                AbsoluteLayout als = (AbsoluteLayout)sl.Children.First();
                                if (als.Children.Any())
                                {
                                    if (als.Children.Last().GetType() == typeof(StackLayout))
                                    {
                                        StackLayout sla = (StackLayout)als.Children.Last();
                                        if (sla.Children.Any())
                                        {
                                            if (sla.Children.First().GetType() == typeof(TorreviaScrollTicker))
                                            {
                                                ((TorreviaScrollTicker)sla.Children.First()).StopScroll();
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        // Cleared so every branch below starts from an empty slot. Each branch
                        // assigns a fresh view before the shared code at the end uses it.
                        line.curView = null;
                    }
                    // Video only when Videourl is non-empty. A video line without a URL skips
                    // every later condition and ends in the plain image branch at the bottom.
                    if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.video && !string.IsNullOrEmpty(itemToShow.Videourl))
                    {
                        MediaElement meVideo = new MediaElement();
                        meVideo.AutoPlay = true;
                        meVideo.ShowsPlaybackControls = false;
                        meVideo.Aspect = Aspect.AspectFit;
                        // The player asks for the full container height, and for half the
                        // container width on a landscape kiosk (divisor 2) or the full width
                        // otherwise (divisor 1).
                        meVideo.HeightRequest = LayoutSettings.appContainerHeightCurrent;
                        meVideo.WidthRequest = LayoutSettings.appContainerWidthCurrent / (LayoutSettings.isKioskLandscape ? 2 : 1);
                        meVideo.VerticalOptions = LayoutOptions.FillAndExpand;
                        meVideo.HorizontalOptions = LayoutOptions.FillAndExpand;
                        string filename = Regex.Replace(itemToShow.Videourl, @"[^\w]", "_");
                        // An InfoOnly query about that file name, used only to learn whether a
                        // local copy exists and when it was last written.
                        gem2go.data.FileInfo.NativeFileInfo nativeFileInfoVideo = gem2go.data.FileInfo.NativeFile.Invoke(gem2go.data.FileInfo.StreamMode.InfoOnly, filename, int.MinValue);

                        // A local copy is played only if it exists and was written within the last
                        // 90 minutes. Older or missing copies fall through to the network path.
                        if (nativeFileInfoVideo.FileExists && nativeFileInfoVideo.LastWriteTime >= DateTime.Now.AddMinutes(-90))
                        {
                            // A second call in GetOnly mode supplies the local file name that
                            // becomes the player source.
                            meVideo.Source = gem2go.data.FileInfo.NativeFile.Invoke(gem2go.data.FileInfo.StreamMode.GetOnly, filename, int.MinValue).FileName;
                        }
                        else
                        {
                            // Starts a background task that requests the video stream from the
                            // URL, blocks on the result, seeks it to the start and disposes it.
                            // The player does not wait for this task.
                            Task.Factory.StartNew(() =>
                            {
                                using (Stream stream = instanceHttpConnection.getStreamFromUrl(itemToShow.Videourl).Result)
                                {
                                    stream.Seek(0, SeekOrigin.Begin);
                                }
                            });
                            // Meanwhile the player streams directly from the remote URL.
                            meVideo.Source = itemToShow.Videourl;                            
                        }

                        line.curView = meVideo;                        
                    }
                    else if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.externallink)
                    {
                        // The web view loads the timeline item's externallink, not a field of the
                        // kiosk item, so every item in such a line shows the same page.
                        CookieWebView cookieWebView = new CookieWebView();
                        cookieWebView.VerticalOptions = LayoutOptions.FillAndExpand;
                        cookieWebView.HorizontalOptions = LayoutOptions.FillAndExpand;
                        cookieWebView.Source = line.currentTimelineItem.externallink;
                        cookieWebView.Navigating += (object s, WebNavigatingEventArgs e) =>
                        {
                        };
                        line.curView = cookieWebView;
                    }
                    else if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.newsticker)
                    {
                        alImgView.Padding = new Thickness(0, 0, 0, 0);
                        // The outer stack is bottom-aligned so the ticker bar sits at the foot of
                        // the line.
                        StackLayout slNewsticker = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.End, HorizontalOptions = LayoutOptions.FillAndExpand };
                        AbsoluteLayout alNews = new AbsoluteLayout();
                        BoxView bv = new BoxView();
                        bv.Color = Color.Black;
                        bv.Opacity = 0.5;

                        // Only the size is proportional, so the black half-transparent backdrop
                        // spans the whole bar while (0,1) is an absolute offset in device units.
                        AbsoluteLayout.SetLayoutBounds(bv, new Rectangle(0, 1, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(bv, AbsoluteLayoutFlags.SizeProportional);
                        alNews.Children.Add(bv);

                        StackLayout slNews = new StackLayout() { Spacing = 0 };
                        slNews.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                        StackLayout stackLayout = slNews;
                        // All flags are proportional here: full width and height, centred
                        // vertically at 0.5.
                        AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0, 0.5, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.All);

                        // A horizontal, input-disabled scroller without a scroll bar. StartScroll
                        // at the end of this branch drives the movement of the label inside it.
                        TorreviaScrollTicker newsScroller = new TorreviaScrollTicker() { Orientation = ScrollOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, VerticalOptions = LayoutOptions.CenterAndExpand, AllowRight = false, IsEnabled = false };


                        StackLayout sl = new StackLayout() { Orientation = StackOrientation.Horizontal, Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                        TextLabel lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderTitle);
                        // The ticker text is 1.5 times the size given by the header-title label
                        // style.
                        lblText.CustomFontSize = (lblText.CustomFontSize * 1.5);
                        string lblTextTickerString = "";

                        if (!string.IsNullOrEmpty(line.currentTimelineItem.laufschrift))
                        {
                            // Removes anything shaped like an HTML tag, so "<b>Heute</b> offen"
                            // becomes "Heute offen". A null or empty laufschrift leaves the text
                            // empty.
                            lblTextTickerString = Regex.Replace(line.currentTimelineItem.laufschrift, "<[^>]+>", string.Empty);
                        }

                        lblText.Text = lblTextTickerString;
                        lblText.HorizontalOptions = LayoutOptions.StartAndExpand;
                        lblText.VerticalTextAlignment = TextAlignment.Center;
                        lblText.HorizontalTextAlignment = TextAlignment.Start;

                        sl.Children.Add(lblText);
                        newsScroller.Content = sl;
                        slNews.Children.Add(newsScroller);

                        alNews.Children.Add(slNews);

                        slNewsticker.Children.Add(alNews);

                        // The stack is stored as curView before scrolling starts, so the teardown
                        // at the top of the next call can find the ticker and stop it.
                        line.curView = slNewsticker;
                        // Scrolling begins before this view is inserted into the line's layout at
                        // the end of the method.
                        newsScroller.StartScroll(lblText);

                    }
                    else if ((line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk0 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk1 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk3 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk5) && (line.currentTimelineItem.nrOfItemsPerLine > 1 || line.currentTimelineItem.nrOfLines > 1))
                    {
                        int nrPerPage = line.currentTimelineItem.nrOfItemsPerLine;
                        int nrOfLines = line.currentTimelineItem.nrOfLines;
                        // One page starts at the current item and takes up to columns × rows
                        // items. For example, with 10 items, current index 6 and a 2×2 grid, this
                        // yields items 6 to 9. If the item is not found, IndexOf gives -1 and
                        // Skip(-1) behaves like Skip(0).
                        IEnumerable<sql.kioskItem> itemsToShow = line.KioskItems.Skip(line.KioskItems.IndexOf(itemToShow)).Take(nrPerPage * nrOfLines);

                        if(itemsToShow != null)
                        {
                            // The decimal cast keeps the fraction before rounding up. For example,
                            // 10 items on 2×2 pages gives ceil(10/4) = 3 pages.
                            int pageCount = (int)Math.Ceiling((decimal)line.KioskItems.Count / (nrPerPage * nrOfLines));
                            // The page number comes from the line's own state and is not derived
                            // from the item index here.
                            int currentPage = line.currentPage;

                            AbsoluteLayout alMainCover = new AbsoluteLayout();

                            // The outer cover fills the whole line. It holds the tile grid and,
                            // when there are several pages, the page counter.
                            AbsoluteLayout.SetLayoutBounds(alMainCover, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(alMainCover, AbsoluteLayoutFlags.All);

                            StackLayout slMainCover = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                            AbsoluteLayout.SetLayoutBounds(slMainCover, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(slMainCover, AbsoluteLayoutFlags.All);

                            Grid g = new Grid() { ColumnSpacing = 10, RowSpacing = 10 };

                            // Shrinks the grid to the items actually on this page. Columns become
                            // ceil(count / rows), then rows become ceil(count / columns). For a
                            // 2×2 grid whose last page has 2 items, that gives 1 column and 2
                            // rows. A full 3×2 page stays 3 columns and 2 rows.
                            nrPerPage = (int)Math.Ceiling((decimal)itemsToShow.Count() / nrOfLines);
                            nrOfLines = (int)Math.Ceiling((decimal)itemsToShow.Count() / nrPerPage);

                            // Rows size to their content. No column definitions are added; the
                            // grid creates columns implicitly from the column index passed when
                            // each tile is added.
                            for (int i = 0; i < nrOfLines; i++)
                            {
                                g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            }

                            int currentRow = 0;
                            int currentColumn = 0;

                            // Cell width is the line width, or the container width if the line is
                            // not measured yet, divided by the columns, minus one column spacing
                            // when there is more than one column. For example, 1000 wide with 2
                            // columns gives 500 - 10 = 490.
                            double imageWidth = (line.al.Width > 0 ? line.al.Width : LayoutSettings.appContainerWidthCurrent) / nrPerPage - (nrPerPage > 1 ? g.ColumnSpacing : 0);
                            // Cell height likewise subtracts one row spacing and each row's share
                            // of the line's top and bottom padding. For example, 800 high, 2 rows
                            // and 20 top padding gives 400 - 10 - 10 = 380.
                            double imageHeight = (line.al.Height > 0 ? line.al.Height : LayoutSettings.appContainerHeightCurrent) / nrOfLines - (nrOfLines > 1 ? g.RowSpacing : 0) - (line.al.Padding.Top > 0 ? line.al.Padding.Top / nrOfLines : 0) - (line.al.Padding.Bottom > 0 ? line.al.Padding.Bottom / nrOfLines : 0);

                            g.VerticalOptions = LayoutOptions.CenterAndExpand;
                            g.HorizontalOptions = LayoutOptions.FillAndExpand;

                            foreach (sql.kioskItem item in itemsToShow)
                            {
                                // The image fills and crops its cell. Sizes are truncated to whole
                                // units.
                                CachedImageFF ciff = new CachedImageFF() { Aspect = Aspect.AspectFill, WidthRequest = (int)imageWidth, HeightRequest = (int)imageHeight };

                                StackLayout slItemInfo = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

                                TextLabel lblItemDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                                lblItemDate.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                                lblItemDate.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));
                                lblItemDate.LineBreakMode = LineBreakMode.TailTruncation;
                                // Date padding is 2.5% of the cell's shorter side, so a 490×380
                                // cell gets 9.5.
                                double itemPadding = (imageHeight < imageWidth ? imageHeight : imageWidth) * 0.025;
                                lblItemDate.Padding = new Thickness(itemPadding);
                                // The date label is only placed in the tile for kiosk0 and kiosk1
                                // (see below). It is built for every tile anyway.
                                lblItemDate.Text = item.StrippedDateString;

                                TextLabel lblItemType = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskScreensaverVeranstaltungHeader);
                                lblItemType.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));
                                lblItemType.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                                lblItemType.LineBreakMode = LineBreakMode.TailTruncation;
                                lblItemType.Lines = 1;
                                lblItemType.Padding = new Thickness(5);
                                lblItemType.Text = item.Bezeichnung;
                                lblItemType.VerticalOptions = LayoutOptions.FillAndExpand;
                                lblItemType.HorizontalOptions = LayoutOptions.Center;
                                lblItemType.VerticalTextAlignment = TextAlignment.Start;
                                lblItemType.HorizontalTextAlignment = TextAlignment.Center;

                                TextLabel lblItemText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                                lblItemText.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorBlack)));
                                lblItemText.LineBreakMode = LineBreakMode.TailTruncation;
                                lblItemText.Lines = 2;
                                // Preview text has its tags removed and HTML entities decoded, and
                                // is then cut to two lines with a trailing ellipsis.
                                String itemTextStripped = Regex.Replace(item.VorschauText, "<[^>]+>", string.Empty);
                                lblItemText.Text = WebUtility.HtmlDecode(itemTextStripped);
                                lblItemText.VerticalOptions = LayoutOptions.CenterAndExpand;
                                lblItemText.HorizontalOptions = LayoutOptions.Center;
                                lblItemText.VerticalTextAlignment = TextAlignment.Center;
                                lblItemText.HorizontalTextAlignment = TextAlignment.Start;

                                StackLayout slItemDate = new StackLayout();
                                slItemDate.Children.Add(lblItemDate);
                                // The date sits at the right edge, 10% down the tile, at its
                                // natural size (-1 means auto).
                                AbsoluteLayout.SetLayoutBounds(slItemDate, new Rectangle(1, 0.1, -1, -1));
                                AbsoluteLayout.SetLayoutFlags(slItemDate, AbsoluteLayoutFlags.PositionProportional);

                                StackLayout slItemType = new StackLayout();
                                slItemType.Opacity = 1;
                                slItemType.Children.Add(lblItemType);
                                AbsoluteLayout.SetLayoutBounds(slItemType, new Rectangle(0.5, 0, -1, -1));
                                AbsoluteLayout.SetLayoutFlags(slItemType, AbsoluteLayoutFlags.PositionProportional);
                                // Lifts the type badge by half its font size plus 5 so it
                                // straddles the top edge of the white header panel.
                                slItemType.TranslationY = -(lblItemType.CustomFontSize * 0.5) - 5;

                                StackLayout slItemText = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                                // The text padding is 2.5% of the cell width on each side. The top
                                // padding adds half the badge font size minus 5 so the text clears
                                // the lifted badge.
                                slItemText.Padding = new Thickness((imageWidth * 0.025), (imageWidth * 0.025) + ((lblItemType.CustomFontSize * 0.5) - 5), (imageWidth * 0.025), (imageWidth * 0.025));
                                slItemText.Children.Add(lblItemText);

                                BoxView bvItemHeader = new BoxView();
                                bvItemHeader.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                                // A white panel at 75% opacity behind the badge and text, sized to
                                // the whole header.
                                bvItemHeader.Opacity = 0.75;
                                AbsoluteLayout.SetLayoutBounds(bvItemHeader, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(bvItemHeader, AbsoluteLayoutFlags.SizeProportional);

                                AbsoluteLayout.SetLayoutBounds(slItemText, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(slItemText, AbsoluteLayoutFlags.SizeProportional);

                                // itemFactor is the cell width as a share of the line width. Below
                                // 0.5, all three fonts are scaled by itemFactor + 0.5. For
                                // example, 490 of 1000 gives 0.49 and fonts at 0.99×; three
                                // columns of about 323 give 0.82×.
                                double itemFactor = imageWidth / (al.Width > 0 ? al.Width : LayoutSettings.appContainerWidthCurrent);
                                if (itemFactor < 0.5 && ((itemFactor + .5) < 1))
                                {
                                    lblItemType.CustomFontSize = lblItemType.CustomFontSize * (itemFactor + .5);
                                    lblItemDate.CustomFontSize = lblItemDate.CustomFontSize * (itemFactor + .5);
                                    lblItemText.CustomFontSize = lblItemText.CustomFontSize * (itemFactor + .5);
                                }

                                AbsoluteLayout alItemHeader = new AbsoluteLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                                alItemHeader.Children.Add(bvItemHeader);
                                alItemHeader.Children.Add(slItemType);
                                alItemHeader.Children.Add(slItemText);
                                // The header height is three times the text font size plus the
                                // vertical padding. It is computed after the font scaling above,
                                // so it follows the scaled size.
                                alItemHeader.MinimumHeightRequest = alItemHeader.HeightRequest = (lblItemText.CustomFontSize * 3) + slItemText.Padding.VerticalThickness;

                                AbsoluteLayout.SetLayoutBounds(alItemHeader, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(alItemHeader, AbsoluteLayoutFlags.All);

                                // For kiosk3 and kiosk5 the badge label itself is also shifted up
                                // by 2.5 plus half its font size, on top of its stack's own
                                // offset.
                                if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk3 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk5)
                                {
                                    lblItemType.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));
                                    lblItemType.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                                    lblItemType.TranslationY = -2.5 - (lblItemType.CustomFontSize * 0.5);
                                }

                                slItemInfo.Children.Add(alItemHeader);

                                AbsoluteLayout.SetLayoutBounds(ciff, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(ciff, AbsoluteLayoutFlags.All);

                                // The info block is anchored at the bottom, spans the full width
                                // and takes its natural height.
                                AbsoluteLayout.SetLayoutBounds(slItemInfo, new Rectangle(0, 1, 1, -1));
                                AbsoluteLayout.SetLayoutFlags(slItemInfo, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                                // Rounded corners of radius 5 clip the image and overlays of each
                                // tile.
                                PancakeView pvItem = new PancakeView() { CornerRadius = new CornerRadius(5), IsClippedToBounds = true };

                                AbsoluteLayout alItem = new AbsoluteLayout();
                                alItem.Children.Add(ciff);
                                alItem.Children.Add(slItemInfo);
                                AbsoluteLayout.SetLayoutBounds(alItem, new Rectangle(0, 0, 1, 1));
                                AbsoluteLayout.SetLayoutFlags(alItem, AbsoluteLayoutFlags.All);

                                // Only kiosk0 and kiosk1 show the date overlay. They also get the
                                // same extra badge offset as kiosk3 and kiosk5.
                                if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk0 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk1)
                                {
                                    alItem.Children.Add(slItemDate);
                                    lblItemType.TranslationY = -2.5 - (lblItemType.CustomFontSize * 0.5);
                                }

                                pvItem.Content = alItem;
                                g.Children.Add(pvItem, currentColumn, currentRow);

                                // The requested image size is in physical pixels: layout units
                                // times display density. For example, 490 units at density 2
                                // requests 980 pixels.
                                int imgWidth = (int)(imageWidth * LayoutSettings.appDisplayDensity);
                                int imgHeight = (int)(imageHeight * LayoutSettings.appDisplayDensity);
                                ciff.UrlSource = item.getResizedImageUrl(item.Foto, imgWidth, imgHeight, true);
                                ciff.AltText = item.Bezeichnung;

                                // Each tile raises OnFotoClicked with a DetailPage action for its
                                // own item. CommandParameter is read at tap time, so setting it
                                // after the handler is attached is enough.
                                TapGestureRecognizer tgr = new TapGestureRecognizer();
                                tgr.Tapped += (s, e) =>
                                {
                                    if (OnFotoClicked != null)
                                        OnFotoClicked(this, (KioskLoadEventArgs)tgr.CommandParameter);
                                };
                                tgr.CommandParameter = new KioskLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.DetailPage, ActionValue = item };

                                pvItem.GestureRecognizers.Add(tgr);

                                // Fills the grid row by row. The column index wraps to 0 at
                                // nrPerPage and the row index moves down.
                                currentColumn++;

                                if (currentColumn == nrPerPage)
                                {
                                    currentColumn = 0;
                                    currentRow++;
                                }

                                // Ends the loop once every row is filled. With the recomputed grid
                                // size the page's items fit, so this happens at the last tile at
                                // the earliest.
                                if (currentRow >= nrOfLines)
                                {
                                    break;
                                }
                            }

                            // Page counter overlay, "Seite x/y" built from the resource text,
                            // placed at the bottom-right corner.
                            AbsoluteLayout alHeader = new AbsoluteLayout();

                            BoxView bvCounter = new BoxView();
                            bvCounter.Color = Color.Black;
                            bvCounter.Opacity = 0.5;
                            AbsoluteLayout.SetLayoutBounds(bvCounter, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(bvCounter, AbsoluteLayoutFlags.SizeProportional);
                            alHeader.Children.Add(bvCounter);

                            TextLabel l = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            AbsoluteLayout.SetLayoutBounds(l, new Rectangle(0.5, 0.5, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(l, AbsoluteLayoutFlags.SizeProportional);
                            l.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
                            l.LineBreakMode = LineBreakMode.WordWrap;
                            l.HorizontalTextAlignment = TextAlignment.Center;
                            l.VerticalTextAlignment = TextAlignment.Center;
                            l.Text =AppResourceTexts.lblSeite + " " + currentPage.ToString() + "/" + pageCount.ToString();
                            // The counter bar is twice the label's font size high.
                            alHeader.HeightRequest = l.CustomFontSize*2;
                            alHeader.Children.Add(l);

                            slMainCover.Children.Add(g);
                            alMainCover.Children.Add(slMainCover);
                            AbsoluteLayout.SetLayoutBounds(alHeader, new Rectangle(1, 1, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(alHeader, AbsoluteLayoutFlags.PositionProportional);
                            // The counter is only shown when the items span more than one page.
                            if(pageCount > 1)
                            {
                                alMainCover.Children.Add(alHeader);
                            }
                            line.curView = alMainCover;
                        }
                    }
                    else if(line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk5 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk3 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk0 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk1)
                    {
                        CachedImageFF cImage = new CachedImageFF() { Aspect = Aspect.AspectFill};
                        cImage.WidthRequest = al.Width;
                        // The image takes two thirds of the line height. On a portrait kiosk whose
                        // timeline layouttypid equals 7600, it takes the full height.
                        cImage.HeightRequest = al.Height * 0.66;
                        if(!LayoutSettings.isKioskLandscape && currentTimeline.layouttypid == 7600)
                        {
                            cImage.HeightRequest = al.Height;
                        }

                        if (!string.IsNullOrEmpty(itemToShow.AltBez))
                        {
                            cImage.AltText = itemToShow.AltBez;
                        }

                        StackLayout stackLayoutKioskVeranstaltungInfo = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.EndAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };


                        TextLabel lblDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                        lblDate.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                        lblDate.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));

                        lblDate.LineBreakMode = LineBreakMode.TailTruncation;
                        // Date padding is 2.5% of the line's shorter side, as in the grid tiles.
                        double tmpHeight = (al.Height < al.Width ? al.Height : al.Width) * 0.025;
                        lblDate.Padding = new Thickness(tmpHeight);
                        lblDate.Text = itemToShow.StrippedDateString;

                        TextLabel lblVeranstaltungstyp = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskScreensaverVeranstaltungHeader);
                        lblVeranstaltungstyp .SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));
                        lblVeranstaltungstyp.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));

                        lblVeranstaltungstyp.LineBreakMode = LineBreakMode.TailTruncation;
                        lblVeranstaltungstyp.Lines = 1;
                        lblVeranstaltungstyp.Padding = new Thickness(5);
                        lblVeranstaltungstyp.Text = itemToShow.Bezeichnung;

                        lblVeranstaltungstyp.VerticalOptions = LayoutOptions.FillAndExpand;
                        lblVeranstaltungstyp.HorizontalOptions = LayoutOptions.Center;
                        lblVeranstaltungstyp.VerticalTextAlignment = TextAlignment.Start;
                        lblVeranstaltungstyp.HorizontalTextAlignment = TextAlignment.Center;

                        TextLabel lblTextContent = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskVeranstaltungHeader);
                        lblTextContent.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorBlack)));

                        lblTextContent.LineBreakMode = LineBreakMode.TailTruncation;
                        lblTextContent.Lines = 2;
                        // The preview text gets the same tag removal and entity decoding as in the
                        // grid branch.
                        String lblVeranstaltungHeaderTextString = itemToShow.VorschauText;
                        String lblVeranstaltungHeaderStringDecoded = Regex.Replace(lblVeranstaltungHeaderTextString, "<[^>]+>", string.Empty);
                        lblTextContent.Text = WebUtility.HtmlDecode(lblVeranstaltungHeaderStringDecoded);
                        lblTextContent.VerticalOptions = LayoutOptions.CenterAndExpand;
                        lblTextContent.HorizontalOptions = LayoutOptions.Center;
                        lblTextContent.VerticalTextAlignment = TextAlignment.Center;
                        lblTextContent.HorizontalTextAlignment = TextAlignment.Start;


                        StackLayout stackLayoutLabels = new StackLayout();

                        stackLayoutLabels.Children.Add(lblDate);
                        AbsoluteLayout.SetLayoutBounds(stackLayoutLabels, new Rectangle(1, 0.1, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(stackLayoutLabels, AbsoluteLayoutFlags.PositionProportional);
                        StackLayout stackLayoutLabels2 = new StackLayout();
                        stackLayoutLabels2.Opacity = 1;

                        stackLayoutLabels2.Children.Add(lblVeranstaltungstyp);
                        AbsoluteLayout.SetLayoutBounds(stackLayoutLabels2, new Rectangle(0.5, 0, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(stackLayoutLabels2, AbsoluteLayoutFlags.PositionProportional);
                        // Raises the badge by half its font size plus 5 so it overlaps the top of
                        // the header panel.
                        stackLayoutLabels2.TranslationY = -(lblVeranstaltungstyp.CustomFontSize * 0.5) - 5;

                        StackLayout stackLayoutTextContent = new StackLayout() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                        StackLayout slInhalt = stackLayoutTextContent;
                        // The padding is 2.5% of the line width, with extra top room for the
                        // lifted badge.
                        slInhalt.Padding = new Thickness((al.Width * 0.025), (al.Width * 0.025) + ((lblVeranstaltungstyp.CustomFontSize * 0.5) - 5), (al.Width * 0.025), (al.Width * 0.025));
                        slInhalt.Children.Add(lblTextContent);

                        BoxView bvKioskVeranstaltungHeader = new BoxView();
                        bvKioskVeranstaltungHeader.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));

                        bvKioskVeranstaltungHeader.Opacity = 0.75;
                        AbsoluteLayout.SetLayoutBounds(bvKioskVeranstaltungHeader, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(bvKioskVeranstaltungHeader, AbsoluteLayoutFlags.SizeProportional);


                        AbsoluteLayout.SetLayoutBounds(slInhalt, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(slInhalt, AbsoluteLayoutFlags.SizeProportional);

                        // factor divides al.Width by al.Width whenever the width is positive, so
                        // it is exactly 1 and no scaling happens. Only when the width is zero or
                        // unmeasured does factor fall near or below 0, which shrinks the fonts to
                        // about half.
                        double factor = (al.Width) / (al.Width > 0 ?al.Width : LayoutSettings.appContainerWidthCurrent);
                        if(factor < 0.5 && ((factor + .5) < 1))
                        {

                            lblVeranstaltungstyp.CustomFontSize = lblVeranstaltungstyp.CustomFontSize * (factor + .5);
                            lblDate.CustomFontSize = lblDate.CustomFontSize * (factor + .5);
                            lblTextContent.CustomFontSize = lblTextContent.CustomFontSize * (factor + .5);
                        }
                        // The header height follows the possibly scaled text font: three lines
                        // plus the vertical padding of slInhalt.
                        AbsoluteLayout alHeader = new AbsoluteLayout() { MinimumHeightRequest = (lblTextContent.CustomFontSize * 3) + slInhalt.Padding.VerticalThickness, HeightRequest = (lblTextContent.CustomFontSize * 3)+ slInhalt.Padding.VerticalThickness, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };

                        AbsoluteLayout.SetLayoutBounds(alHeader, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(alHeader, AbsoluteLayoutFlags.All);

                        // Same badge adjustment as in the grid branch for kiosk3 and kiosk5.
                        if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk3 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk5)
                        {
                            lblVeranstaltungstyp.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorAction)));
                            lblVeranstaltungstyp.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.Instance.ColorWhite)));
                            lblVeranstaltungstyp.TranslationY = -2.5 - (lblVeranstaltungstyp.CustomFontSize * 0.5);
                        }

                        alHeader.Children.Add(bvKioskVeranstaltungHeader);
                        alHeader.Children.Add(stackLayoutLabels2);
                        alHeader.Children.Add(slInhalt);


                        stackLayoutKioskVeranstaltungInfo.Children.Add(alHeader);


                        AbsoluteLayout.SetLayoutBounds(cImage, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(cImage, AbsoluteLayoutFlags.All);

                        AbsoluteLayout.SetLayoutBounds(stackLayoutKioskVeranstaltungInfo, new Rectangle(0, 1, 1, -1));
                        AbsoluteLayout.SetLayoutFlags(stackLayoutKioskVeranstaltungInfo, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

                        PancakeView rcvFinalKioskVeranstaltung = new PancakeView() { CornerRadius = new CornerRadius (5), IsClippedToBounds = true};

                        AbsoluteLayout alFinalKioskVeranstaltung = new AbsoluteLayout();
                        alFinalKioskVeranstaltung.Children.Add(cImage);
                        alFinalKioskVeranstaltung.Children.Add(stackLayoutKioskVeranstaltungInfo);
                        AbsoluteLayout.SetLayoutBounds(alFinalKioskVeranstaltung, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(alFinalKioskVeranstaltung, AbsoluteLayoutFlags.All);

                        // The date overlay and the extra badge offset apply only to kiosk0 and
                        // kiosk1.
                        if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk0 || line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.kiosk1)
                        {
                            alFinalKioskVeranstaltung.Children.Add(stackLayoutLabels);
                            lblVeranstaltungstyp.TranslationY = -2.5 - (lblVeranstaltungstyp.CustomFontSize * 0.5);
                        }

                        rcvFinalKioskVeranstaltung.Content = alFinalKioskVeranstaltung;

                        // alDetail becomes curView. It holds one vertical stack: the image card,
                        // then the QR code row below it.
                        AbsoluteLayout alDetail = new AbsoluteLayout();

                        StackLayout slDetailText = new StackLayout { Spacing = 0, IsVisible = false };

                        StackLayout stackLayoutMainCover = new StackLayout();
                        stackLayoutMainCover.Children.Add(rcvFinalKioskVeranstaltung);


                        // The QR row is padded by 2.5% of the line width on the left and right.
                        StackLayout stackLayoutMainCoverQR = new StackLayout() { Spacing = 0, Padding = new Thickness(al.Width * 0.025, 0, al.Width * 0.025, 0), HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
                        AbsoluteLayout.SetLayoutBounds(stackLayoutMainCover, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(stackLayoutMainCover, AbsoluteLayoutFlags.All);

                        // Two columns: an auto-width column for the QR code and a star column for
                        // the text beside it.
                        Grid gridURLContent = new Grid() { ColumnSpacing = 5, RowSpacing = 0, ColumnDefinitions = { new ColumnDefinition() { Width = GridLength.Auto }, new ColumnDefinition() { Width = GridLength.Star } }, RowDefinitions = { new RowDefinition() { Height = GridLength.Star } } };
                        gridURLContent.VerticalOptions = LayoutOptions.EndAndExpand;

                        // The QR payload is a path under the instance root domain. For example,
                        // funktion kiosk1, onr 42, item gnr 0, connection Gnr 7 and SprachId 1
                        // give root + "app/kiosk1/42/7/1". The item's own gnr is used only when it
                        // is above 0.
                        string content = Tools.instanceRootDomain + "app/" + line.funktion + "/" + itemToShow.onrAsInt + "/" + (itemToShow.onrGnrAsInt > 0 ? itemToShow.onrGnrAsInt : instanceHttpConnection.Gnr) + "/" +instanceHttpConnection.SprachId;



                        // The QR code is 30% of the line height, or 30% of the width in the
                        // portrait layout that uses layouttypid 7600.
                        int dimen = (int)(al.Height * 0.3);
                        if (!LayoutSettings.isKioskLandscape && currentTimeline.layouttypid == 7600)
                        {
                            dimen = (int)(al.Width * 0.3);
                        }

                        ZXing.Net.Mobile.Forms.ZXingBarcodeImageView qrCode = new ZXing.Net.Mobile.Forms.ZXingBarcodeImageView
                        {
                            BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                            BarcodeOptions = new ZXing.QrCode.QrCodeEncodingOptions(){
                                Height = dimen,
                                Width = dimen,
                            },
                            BarcodeValue = content,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.Start,
                            WidthRequest = dimen,
                            HeightRequest = dimen,
                        };

                        gridURLContent.Children.Add(qrCode, 0, 0);

                        StackLayout sl2 = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.CenterAndExpand };

                        // Looks up the item that follows the current one in KioskItems. At the end
                        // of the list this is null and the label branch below applies.
                        sql.kioskItem nextItemToShow = line.KioskItems.Skip(line.KioskItems.IndexOf(line.CurrentKioskItem) + 1).FirstOrDefault();


                        // With a following item the text shows the "next entry" caption and that
                        // item's name, each cut to two lines.
                        if (nextItemToShow != null)
                        {
                            TextLabel lblNextVeranstaltung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblNextVeranstaltung.LineBreakMode = LineBreakMode.TailTruncation;
                            lblNextVeranstaltung.HorizontalTextAlignment = TextAlignment.Start;
                            lblNextVeranstaltung.Lines = 2;
                            lblNextVeranstaltung.TextDecorations = TextDecorations.Underline;
                            lblNextVeranstaltung.Text = AppResourceTexts.lblNextEntryKiosk;
                            sl2.Children.Add(lblNextVeranstaltung);


                            TextLabel lblNextVeranstaltungContent = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblNextVeranstaltungContent.HorizontalTextAlignment = TextAlignment.Start;
                            lblNextVeranstaltungContent.LineBreakMode = LineBreakMode.TailTruncation;
                            lblNextVeranstaltungContent.Lines = 2;
                            lblNextVeranstaltungContent.Text = nextItemToShow.Bezeichnung;
                            sl2.Children.Add(lblNextVeranstaltungContent);

                        }
                        else
                        {
                            // With no following item, a fixed resource text is shown instead.
                            TextLabel lblNeverStop = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            lblNeverStop.LineBreakMode = LineBreakMode.WordWrap;
                            lblNeverStop.HorizontalTextAlignment = TextAlignment.Start;
                            lblNeverStop.Text = AppResourceTexts.lblNimmMichMit;
                            sl2.Children.Add(lblNeverStop);
                        }



                        gridURLContent.Children.Add(sl2, 1, 0);

                        stackLayoutMainCoverQR.Children.Add(gridURLContent);
                        stackLayoutMainCover.Children.Add(stackLayoutMainCoverQR);

                        alDetail.Children.Add(stackLayoutMainCover);
                        // The QR code starts at scale 0 and stays invisible until the image
                        // reports a size change.
                        qrCode.Scale = 0;
                        // Tapping the card raises OnFotoClicked with a DetailPage action for the
                        // shown item.
                        TapGestureRecognizer tgr = new TapGestureRecognizer();
                        tgr.Tapped += (s, e) =>
                        {
                            if (OnFotoClicked != null)
                                OnFotoClicked(this, (KioskLoadEventArgs)tgr.CommandParameter);
                        };
                        tgr.CommandParameter = new KioskLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.DetailPage, ActionValue = itemToShow };
                        rcvFinalKioskVeranstaltung.GestureRecognizers.Add(tgr);


                        // On the image's size change, the QR code grows to full scale over 1000 ms
                        // on the main thread, and slDetailText is marked visible. Any exception
                        // from the dispatch or the animation is caught and ignored.
                        cImage.OnFotoSizeChanged += (s, e) =>
                        {
                            try
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    try
                                    {
                                        slDetailText.IsVisible = true;
                                        qrCode.ScaleTo(1, 1000);
                                    }
                                    catch (Exception)
                                    {

                                    }

                                });
                            }
                            catch (Exception)
                            {
                            }
                        };                            

                        // curView is assigned before the image source is set. The size-change
                        // handler above is already attached by then.
                        line.curView = alDetail;

                        // An image is requested only when the item has a Foto, sized in physical
                        // pixels from the requested layout size.
                        if (itemToShow.Foto != null)
                        {
                            cImage.UrlSource = itemToShow.getResizedImageUrl(itemToShow.Foto, (int)(cImage.WidthRequest * LayoutSettings.appDisplayDensity), (int)(cImage.HeightRequest * LayoutSettings.appDisplayDensity), false);
                        }
                    }
                    else if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.dokumente && (line.currentTimelineItem.nrOfItemsPerLine > 1 || line.currentTimelineItem.nrOfLines > 1))
                    {
                        int nrPerPage = line.currentTimelineItem.nrOfItemsPerLine;
                        int nrOfLines = line.currentTimelineItem.nrOfLines;
                        IEnumerable<sql.kioskItem> itemsToShow = line.KioskItems.Skip(line.KioskItems.IndexOf(itemToShow)).Take(nrPerPage * nrOfLines);

                        if(itemsToShow != null)
                        {
                            int pageCount = (int)Math.Ceiling((decimal)line.KioskItems.Count / (nrPerPage * nrOfLines));
                            int currentPage = line.currentPage;

                            AbsoluteLayout alMainCover = new AbsoluteLayout();

                            AbsoluteLayout.SetLayoutBounds(alMainCover, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(alMainCover, AbsoluteLayoutFlags.All);

                            StackLayout slMainCover = new StackLayout() { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                            AbsoluteLayout.SetLayoutBounds(slMainCover, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(slMainCover, AbsoluteLayoutFlags.All);

                            Grid g = new Grid() { ColumnSpacing = 1, RowSpacing = 1 };

                            // Shrinks columns and rows to the items actually on this page, the
                            // same way as the kiosk grid.
                            nrPerPage = (int)Math.Ceiling((decimal)itemsToShow.Count() / nrOfLines);
                            nrOfLines = (int)Math.Ceiling((decimal)itemsToShow.Count() / nrPerPage);

                            for (int i = 0; i < nrOfLines; i++)
                            {
                                g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                            }

                            int currentRow = 0;
                            int currentColumn = 0;

                            double imageWidth = (line.al.Width > 0 ? line.al.Width : LayoutSettings.appContainerWidthCurrent) / nrPerPage - (nrPerPage > 1 ? g.ColumnSpacing : 0);
                            double imageHeight = (line.al.Height > 0 ? line.al.Height : LayoutSettings.appContainerHeightCurrent) / nrOfLines - (nrOfLines > 1 ? g.RowSpacing : 0) - (line.al.Padding.Top > 0 ? line.al.Padding.Top / nrOfLines : 0) - (line.al.Padding.Bottom > 0 ? line.al.Padding.Bottom / nrOfLines : 0);

                            // Forces each cell to height = 1.414 × width. For example, 490×380:
                            // 490 × 1.414 = 692.9 is not below 380, so the width becomes 380 /
                            // 1.414 ≈ 268.7 and the height stays 380.
                            if (imageWidth * 1.414 < imageHeight)
                            {
                                imageHeight = imageWidth * 1.414;
                            }
                            else
                            {
                                imageWidth = imageHeight / 1.414;
                            }

                            g.VerticalOptions = LayoutOptions.CenterAndExpand;
                            g.HorizontalOptions = LayoutOptions.FillAndExpand;

                            foreach (sql.kioskItem item in itemsToShow)
                            {
                                // Documents are fitted, not cropped. Each image is wrapped in a
                                // PinchToZoomContainer, which the teardown at the top of the
                                // method later finds inside the grid.
                                CachedImageFF ciff = new CachedImageFF() { Aspect = Aspect.AspectFit, WidthRequest = (int)imageWidth, HeightRequest = (int)imageHeight };
                                PinchToZoomContainer ptzc = new PinchToZoomContainer(ciff, false, true);
                                g.Children.Add(ptzc, currentColumn, currentRow);

                                // The pixel width request follows the cell width times density,
                                // and the height request keeps the 1.414 ratio of that width.
                                int dimen = (int)(ciff.WidthRequest * LayoutSettings.appDisplayDensity);
                                ciff.UrlSource = item.getResizedImageUrl(item.Foto, dimen, (int)(dimen * 1.414), false);
                                ciff.AltText = item.Bezeichnung;

                                TapGestureRecognizer tgr = new TapGestureRecognizer();
                                tgr.Tapped += (s, e) =>
                                {
                                    if (OnFotoClicked != null)
                                        OnFotoClicked(this, (KioskLoadEventArgs)tgr.CommandParameter);
                                };

                                // A tap carries a File action only when Datei and DateiExtension
                                // are both non-empty and the extension ends in ".pdf", ignoring
                                // case. Otherwise the parameter is null and OnFotoClicked receives
                                // null arguments.
                                if (!string.IsNullOrEmpty(item.Datei) && !string.IsNullOrEmpty(item.DateiExtension) && item.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    tgr.CommandParameter = new KioskLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.File, ActionValue = new MasterDetailView.FileData() { FileBez = item.Bezeichnung, FileUrl = item.Datei, FileSize = "unknown", FileExtension = item.DateiExtension, Item = item } };
                                }
                                else
                                {
                                    tgr.CommandParameter = null;
                                }

                                // The recognizer is attached to the image itself, inside the zoom
                                // container.
                                ciff.GestureRecognizers.Add(tgr);

                                currentColumn++;

                                if (currentColumn == nrPerPage)
                                {
                                    currentColumn = 0;
                                    currentRow++;
                                }

                                if (currentRow >= nrOfLines)
                                {
                                    break;
                                }
                            }

                            AbsoluteLayout alHeader = new AbsoluteLayout();

                            BoxView bvCounter = new BoxView();
                            bvCounter.Color = Color.Black;
                            bvCounter.Opacity = 0.5;
                            AbsoluteLayout.SetLayoutBounds(bvCounter, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(bvCounter, AbsoluteLayoutFlags.SizeProportional);
                            alHeader.Children.Add(bvCounter);

                            TextLabel l = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelHighlightHeaderSubTitle);
                            AbsoluteLayout.SetLayoutBounds(l, new Rectangle(0.5, 0.5, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(l, AbsoluteLayoutFlags.SizeProportional);
                            l.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / 2, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2, 0);
                            l.LineBreakMode = LineBreakMode.WordWrap;
                            l.HorizontalTextAlignment = TextAlignment.Center;
                            l.VerticalTextAlignment = TextAlignment.Center;
                            l.Text =AppResourceTexts.lblSeite + " " + currentPage.ToString() + "/" + pageCount.ToString();
                            alHeader.HeightRequest = l.CustomFontSize*2;
                            alHeader.Children.Add(l);

                            slMainCover.Children.Add(g);
                            alMainCover.Children.Add(slMainCover);
                            AbsoluteLayout.SetLayoutBounds(alHeader, new Rectangle(1, 1, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(alHeader, AbsoluteLayoutFlags.PositionProportional);
                            if(pageCount > 1)
                            {
                                alMainCover.Children.Add(alHeader);
                            }
                            line.curView = alMainCover;
                        }
                    }
                    else
                    {
                        // Plain image fallback for every remaining case, including video lines
                        // without a URL and dokumente with a 1×1 grid.
                        CachedImageFF cImage = new CachedImageFF() { Aspect = Aspect.AspectFit};
                        // Without a measured width, the fallback is the container width, halved on
                        // a landscape kiosk. The division applies only to that fallback, not to a
                        // measured al.Width.
                        cImage.WidthRequest = line.al.Width > 0 ? line.al.Width : LayoutSettings.appContainerWidthCurrent / (LayoutSettings.isKioskLandscape ? 2 : 1);
                        cImage.HeightRequest = line.al.Height > 0 ? line.al.Height : LayoutSettings.appContainerHeightCurrent;

                        if (itemToShow.Foto != null)
                        {
                            cImage.UrlSource = itemToShow.getResizedImageUrl(itemToShow.Foto, (int)(cImage.WidthRequest * LayoutSettings.appDisplayDensity), (int)(cImage.HeightRequest * LayoutSettings.appDisplayDensity), false);
                        }

                        if (!string.IsNullOrEmpty(itemToShow.AltBez))
                        {
                            cImage.AltText = itemToShow.AltBez;
                        }

                        // Wraps the image in a PinchToZoomContainer so the view can be zoomed.
                        line.curView = new PinchToZoomContainer(cImage, false, true);
                    }

                    // Whatever view was built fills the whole line.
                    AbsoluteLayout.SetLayoutBounds(line.curView, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(line.curView, AbsoluteLayoutFlags.All);

                    // Checked case by case, this condition is true for every funktion. The left
                    // part fails only for dokumente or kiosk5, and the right part fails only for
                    // kiosk0, kiosk1 or kiosk3 with a grid, and these never coincide. So line.tgr
                    // is attached to every view, including grids whose tiles carry their own
                    // recognizers.
                    if ((line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.dokumente && line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.kiosk5) || ((line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.kiosk3 && line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.kiosk0 && line.funktion != Gem2GoHttpConnection.Gem2GoFunktion.kiosk1) || (line.currentTimelineItem.nrOfItemsPerLine <= 1 && line.currentTimelineItem.nrOfLines <= 1)))
                    {
                        // A new recognizer is created on each call and kept in line.tgr. Its
                        // handler reads line.tgr.CommandParameter at tap time.
                        line.tgr = new TapGestureRecognizer();
                        line.tgr.Tapped += (s, e) =>
                        {
                            if (OnFotoClicked != null)
                                OnFotoClicked(this, (KioskLoadEventArgs)line.tgr.CommandParameter);
                        };

                        // The same PDF rule as for document tiles: a File action for a ".pdf"
                        // extension with a file URL, otherwise a null parameter.
                        if (!string.IsNullOrEmpty(itemToShow.Datei) && !string.IsNullOrEmpty(itemToShow.DateiExtension) && itemToShow.DateiExtension.EndsWith(".pdf", StringComparison.CurrentCultureIgnoreCase))
                        {
                            line.tgr.CommandParameter = new KioskLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.File, ActionValue = new MasterDetailView.FileData() { FileBez = itemToShow.Bezeichnung, FileUrl = itemToShow.Datei, FileSize = "unknown", FileExtension = itemToShow.DateiExtension, Item = itemToShow } };
                        }
                        else
                        {
                            line.tgr.CommandParameter = null;
                        }
                        line.curView.GestureRecognizers.Add(line.tgr);
                    }
                    // Removes every existing child and inserts only the new view, then forces a
                    // layout so it appears at once.
                    al.Children.Clear();
                    al.Children.Insert(0, line.curView);
                    al.ForceLayout();
                }

            });
        }
    }
}
