/*
 * Sizes and drives a municipality start page: a three-row grid holding a start image or image
 * slider, an optional highlight carousel and a remaining area, with the row and column sizes
 * derived from LayoutSettings. OnSizeAllocated does the work only when a new positive width
 * arrives. It resizes the grid and the image converters, rebuilds the most-used area through
 * BuildMostUsed, and then, on the main thread, re-sets the carousels' item sources so they lay out
 * again at the new width. Grid and carousel fields stay null-checked there, so sizing is skipped
 * until they exist. The constructor's tap handler and DoSwitchContent turn taps into scrolling or
 * content switches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.sql;
using Gem2Go.Contracts;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using MvvmHelpers;
using Newtonsoft.Json;
using Syncfusion.SfComboBox.XForms;
using Xamarin.Forms;
using static gem2go.data.Gem2GoHttpConnection;
using ColumnDefinition = Xamarin.Forms.ColumnDefinition;
using GridLength = Xamarin.Forms.GridLength;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        /// <summary>
        /// Height left for the grid rows after the bars, safe area and row spacing are removed;
        /// computed only in the non-iOS branch of OnSizeAllocated.
        /// </summary>
        double innerHeight;
        gemeindeKonfig gmdConfig;
        /// <summary>
        /// lastUsed is the list handed to BuildMostUsed on every width change.
        /// </summary>
        private List<menuItem> instanceMenuItems = new List<menuItem>();
        List<menuItem> lastUsed;
        /// <summary>
        /// highlightItems feeds the main carousel and highlightItemsTop feeds carouselTop; both are
        /// re-assigned after each resize.
        /// </summary>
        List<highlightItem> highlightItems;
        List<highlightItem> highlightItemsTop;
        Gem2GoHttpConnection connection;
        TapGestureRecognizer gestureRecognizer;
        StackLayout slWappenTitle;

        private CachedImageFF gemeindeImage;

        private TorreviaAbsolutelayout alRootLayout;

        Grid alStartImage;
        StackLayout slStartAndNews;
        StackLayout slTop;
        CarouselView carouselTop;
        CarouselView carousel;
        Syncfusion.SfRotator.XForms.SfRotator startseitenBildCarousel;
        TorreviaAbsolutelayout alCarousel;

        /// <summary>
        /// Starts at the container width, so a first allocation at exactly that width is treated as
        /// unchanged and triggers no relayout.
        /// </summary>
        private double curWidth = LayoutSettings.appContainerWidth;
        ImageSourceValueConverter isvc;
        ImageSourceValueConverter isvcCarousel;
        /// <summary>
        /// When true, grid row 1 gets a height and three row spacings are reserved instead of two;
        /// when false, row 1 collapses to zero.
        /// </summary>
        bool showSlider;

        StackLayout slMainLastUsed;

        RowDefinition thirdRow;
        StackLayout slMore;
        /// <summary>
        /// When false and the config has a StartImage, the single start image URL is regenerated at
        /// the new size on each width change.
        /// </summary>
        bool hasSilderStartSeite;
        StackLayout slTitle;
        Xamarin.Forms.PancakeView.PancakeView frameHighlightHeader;
        TextLabel lblTitle;
        double origLastUsedHeight;
        public event EventHandler<MenuItemClickedEventArgs> MenuItemClicked;
        public event EventHandler AreaItemClicked;
        TorreviaStacklayout slHeaderAndCarousel;
        /// <summary>
        /// Set to 1% of the container height, e.g. 800 gives 8, and used both as grid spacing and
        /// in the height budget.
        /// </summary>
        double RowSpacing;

        /// <summary>
        /// Adds nothing beyond the base layout pass.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
        }

        /// <summary>
        /// Both platform branches call the base first and then react only to a positive width that
        /// differs from curWidth, so repeated allocations at the same width do no work.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            // On iOS only the column widths and the converter width are updated; row heights are
            // not recomputed here.
            if (Device.RuntimePlatform == Device.iOS)
            {
                base.OnSizeAllocated(width, height);
                if (width > 0 && width != curWidth)
                {
                    curWidth = width;

                    if (alStartImage != null)
                    {
                        // Kiosk landscape reserves menuFaktor for the side menu, e.g. 1000 minus
                        // 200 gives 800 and two columns of 400.
                        double innerWidth = LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0);
                        alStartImage.ColumnDefinitions[0].Width = innerWidth * 0.5;
                        alStartImage.ColumnDefinitions[1].Width = innerWidth * 0.5;

                        if (isvc != null)
                        {
                            isvc.PreferedWidth = (int)LayoutSettings.appContainerWidthCurrentWithFaktor;
                        }
                    }
                    // Called even when the grid does not exist yet, so BuildMostUsed sees every
                    // width change.
                    BuildMostUsed(lastUsed);
                    // Item-source resets are posted to the main thread so they run after the
                    // current size pass.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (alCarousel != null)
                        {
                            // The main carousel is refreshed only when it already has a source and
                            // there is at least one highlight.
                            if (carousel.ItemsSource != null && highlightItems != null && highlightItems.Count > 0)
                            {
                                // Assigning an empty list first makes the following assignment a
                                // real change of ItemsSource, so the carousel reloads the same
                                // items at the new size.
                                carousel.ItemsSource = new List<highlightItem>();
                                carousel.ItemsSource = highlightItems;
                            }
                        }

                        if (carouselTop != null)
                        {
                            carouselTop.ItemsSource = new List<highlightItem>();
                            carouselTop.ItemsSource = highlightItemsTop;
                        }

                        if (startseitenBildCarousel != null && gmdConfig != null)
                        {
                            if (gmdConfig.StartseitenBilderList != null && gmdConfig.StartseitenBilderList.Any())
                            {
                                // Autoplay is paused while the slider's source is swapped and
                                // resumed afterwards.
                                startseitenBildCarousel.EnableAutoPlay = false;
                                startseitenBildCarousel.ItemsSource = new List<fotoinfoItem>();
                                startseitenBildCarousel.ItemsSource = gmdConfig.StartseitenBilderList;
                                startseitenBildCarousel.EnableAutoPlay = true;
                            }
                        }
                    });

                    // Ends the iOS path so the non-iOS sizing below never runs on iOS.
                    return;
                }
            }
            else
            {
                base.OnSizeAllocated(width, height);
                if (width > 0 && width != curWidth)
                {
                    curWidth = width;

                    if (alStartImage != null)
                    {
                        RowSpacing = LayoutSettings.appContainerHeight * 0.01;
                        double innerWidth = LayoutSettings.appContainerWidthCurrentWithFaktor - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0);

                        if (Device.RuntimePlatform == Device.Android && LayoutSettings.isKioskLandscape)
                        {
                            // Android kiosk landscape rounds the width up to a whole unit.
                            innerWidth = (int)Math.Ceiling(innerWidth);
                        }

                        // Base height (current-with-factor height in kiosk landscape or Android
                        // portrait, otherwise the plain container height) minus one bar, minus a
                        // second bar (three in kiosk landscape), minus two or three spacings.
                        // Example: 800 - 50 - 50 - 2*8 = 684.
                        innerHeight = ((LayoutSettings.isKioskLandscape ? LayoutSettings.appContainerHeightCurrentWithFaktor
                            : (Device.RuntimePlatform == Device.Android && !LayoutSettings.isLandscape ? LayoutSettings.appContainerHeightCurrentWithFaktor : LayoutSettings.appContainerHeight)) - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) - (LayoutSettings.isKioskLandscape ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 3 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation))) - (showSlider || LayoutSettings.isKioskLandscape ? 3 * RowSpacing : 2 * RowSpacing);

                        if (Tools.IsBonusWorld)
                        {
                            // Bonus world outside kiosk landscape gives up another 0.72 of a bar
                            // height.
                            innerHeight -= LayoutSettings.isKioskLandscape ? 0 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 0.72;
                        }
                        else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                        {
                            // Kommunalmesse gets two bar heights back, then kiosk landscape keeps
                            // 90% of the result.
                            innerHeight += 2 * LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation);

                            if (LayoutSettings.isKioskLandscape)
                            {
                                innerHeight *= 0.9;
                            }
                        }

                        // Whatever the platform, a positive bottom safe-area inset reduces the
                        // height by reduzeFaktor times that inset.
                        if (Device.RuntimePlatform == Device.iOS && Tools.safeArea.Bottom > 0)
                        {
                            innerHeight -= LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom;
                        }
                        else if (Tools.safeArea.Bottom > 0)
                        {
                            innerHeight -= LayoutSettings.reduzeFaktor * Tools.safeArea.Bottom;
                        }

                        // Share of the height for row 0: 0.33 (0.36 in bonus world) with a slider,
                        // 0.66 without. Example: 684 * 0.66 = 451.44, truncated to 451.
                        int innerHeight0 = (int)((innerHeight) * (showSlider ? Tools.IsBonusWorld ? 0.36 : 0.33 : 0.66));

                        // Kiosk landscape overrides the share: 0.39 with a slider, the whole
                        // height without one.
                        if (LayoutSettings.isKioskLandscape)
                        {
                            if (showSlider)
                            {
                                innerHeight0 = (int)((innerHeight) * 0.39);
                            }
                            else
                            {
                                innerHeight0 = (int)((innerHeight) * 1);
                            }
                        }

                        if (Tools.IsBonusWorld)
                        {
                            // Bonus world widens row 0 by the title font size.
                            innerHeight0 = (int)(innerHeight0 + lblTitle.CustomFontSize + 0);
                        }

                        alStartImage.RowSpacing = RowSpacing;

                        alStartImage.RowDefinitions[0].Height = innerHeight0;
                        alStartImage.ColumnDefinitions[0].Width = innerWidth * 0.5;
                        alStartImage.ColumnDefinitions[1].Width = innerWidth * 0.5;


                        if (showSlider)
                        {
                            // Row 1 takes a share of what row 0 leaves: 0.59 in kiosk landscape,
                            // else 0.36 or 0.42. Example: 684 with row 0 at 225 leaves 459; 459 *
                            // 0.42 = 192.78 gives 192, plus a font size of 20 gives 212 outside
                            // kiosk.
                            int innerHeight1 = (int)((innerHeight - innerHeight0) * (LayoutSettings.isKioskLandscape ? 0.59 : (Tools.IsBonusWorld ? 0.36 : 0.42)));
                            if (!LayoutSettings.isKioskLandscape)
                            {
                                innerHeight1 = (int)(innerHeight1 + lblTitle.CustomFontSize + 0);
                            }
                            alStartImage.RowDefinitions[1].Height = innerHeight1;
                        }
                        else
                        {
                            alStartImage.RowDefinitions[1].Height = 0;
                        }


                        // Row 2 takes whatever height the two fixed rows leave.
                        alStartImage.RowDefinitions[2].Height = GridLength.Star;

                        if (isvc != null)
                        {
                            // The start image converter gets the column width and row 0 height so
                            // resized image requests match the row.
                            isvc.PreferedWidth = (int)innerWidth;

                            isvc.PreferedHeight = innerHeight0;
                        }

                        if (isvcCarousel != null)
                        {
                            isvcCarousel.PreferedWidth = (int)innerWidth;

                            // Unlike row 1, the carousel image height is a share of the whole
                            // innerHeight, not of the height left after row 0.
                            isvcCarousel.PreferedHeight = (int)(innerHeight * (LayoutSettings.isKioskLandscape ? 0.59 : (Tools.IsBonusWorld ? 0.36 : 0.42)));
                        }

                        // Only a single start image, not a slider, has its URL rebuilt for the new
                        // size.
                        if (!hasSilderStartSeite && !string.IsNullOrEmpty(gmdConfig.StartImage))
                        {
                            gemeindeImage.UrlSource = isvc.getResizedImageUrl(gmdConfig.StartImage, isvc.PreferedWidth, isvc.PreferedHeight, false, true);
                        }

                        BuildMostUsed(lastUsed);

                        if (alCarousel != null)
                        {
                            // The carousel container is emptied and rebuilt so the carousel and
                            // its header are re-added with fresh bounds.
                            alCarousel.Children.Clear();

                            AbsoluteLayout.SetLayoutBounds(alCarousel, new Rectangle(0, 0, 1, 1));
                            // SizeProportional with bounds (0,0,1,1) makes the container fill its
                            // parent's width and height.
                            AbsoluteLayout.SetLayoutFlags(alCarousel, AbsoluteLayoutFlags.SizeProportional);
                            alCarousel.Children.Add(carousel);

                            if (slTitle != null && lblTitle != null && frameHighlightHeader != null)
                            {
                                // The header is centred horizontally at the top with auto size,
                                // then lifted by the font size minus 2.5 (12.5 in bonus world),
                                // e.g. font 20 gives -17.5.
                                AbsoluteLayout.SetLayoutBounds(frameHighlightHeader, new Rectangle(0.5, 0, -1, -1));
                                AbsoluteLayout.SetLayoutFlags(frameHighlightHeader, AbsoluteLayoutFlags.PositionProportional);
                                frameHighlightHeader.TranslationY = -(lblTitle.CustomFontSize - (Tools.IsBonusWorld ? 12.5 : 2.5));
                                alCarousel.Children.Add(frameHighlightHeader);
                            }
                        }
                    }



                    // Same deferred item-source refresh as on iOS, run after the non-iOS grid
                    // sizing.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (alCarousel != null)
                        {
                            if (carousel.ItemsSource != null && highlightItems != null && highlightItems.Count > 0)
                            {
                                carousel.ItemsSource = new List<highlightItem>();
                                carousel.ItemsSource = highlightItems;
                            }
                        }

                        if (carouselTop != null)
                        {
                            carouselTop.ItemsSource = new List<highlightItem>();
                            carouselTop.ItemsSource = highlightItemsTop;
                        }

                        if (startseitenBildCarousel != null && gmdConfig != null)
                        {
                            if (gmdConfig.StartseitenBilderList != null && gmdConfig.StartseitenBilderList.Any())
                            {
                                startseitenBildCarousel.EnableAutoPlay = false;
                                startseitenBildCarousel.ItemsSource = new List<fotoinfoItem>();
                                startseitenBildCarousel.ItemsSource = gmdConfig.StartseitenBilderList;
                                startseitenBildCarousel.EnableAutoPlay = true;
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// The tap handler expects Content to be a ScrollView wrapping a StackLayout with at least
        /// two children, and a TaggedImage Tag to be a bool; otherwise the casts or index fail.
        /// </summary>
        public GemeindeStartView()
        {
            gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += (object sender, EventArgs e) =>
            {
                if (sender is TaggedImage t)
                {
                    // A true tag scrolls to the second stack child; a false tag switches to the
                    // menu view. AbsoluteLayout senders also scroll.
                    if ((bool)t.Tag)
                    {
                        ((ScrollView)Content).ScrollToAsync(((StackLayout)((ScrollView)Content).Content).Children[1], ScrollToPosition.Start, true);
                    }
                    else
                    {
                        OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.MenuView });
                    }
                }
                else if (sender is AbsoluteLayout)
                {
                    ((ScrollView)Content).ScrollToAsync(((StackLayout)((ScrollView)Content).Content).Children[1], ScrollToPosition.Start, true);
                }

            };

            // Enables the map and search bar buttons for this view.
            OnBarButtons(MainPage.BarButtons.ButtonMap | MainPage.BarButtons.ButtonSearch, false);
        }

        /// <summary>
        /// Handles only TappedEventArgs whose Parameter is a highlightItem; other arguments are
        /// ignored.
        /// </summary>
        protected void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is Xamarin.Forms.TappedEventArgs)
            {
                highlightItem item = (highlightItem)((Xamarin.Forms.TappedEventArgs)e).Parameter;
                // Items with an onrAsInt of zero or less are ignored.
                if (item.onrAsInt > 0)
                {
                    if (item.KachelFunktion == Gem2GoFunktion.Download)
                    {
                        // Download tiles open a file action carrying URL, size, label, extension
                        // and the item.
                        OnSwitchContent(sender, new MasterDetailView.ActionLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.File, ActionValue = new MasterDetailView.FileData() { FileUrl = item.Datei, FileSize = item.DateiSize, FileBez = item.DateiBez, FileExtension = item.DateiExtension, Item = item } });
                    }
                    else
                    {
                        // Every other tile switches to the generic view with its function and the
                        // item as source data.
                        OnSwitchContent(sender, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = item.KachelFunktion, SourceItemData = item });
                    }
                }
            }
        }
    }
}
