/*
 * Shows a swiping intro of six SVG slides below a top row that holds a close icon, and tells its
 * owner when the intro should end through the OnCloseIntro event. The constructor builds a two-row
 * grid and calls AddCarousel, which rebuilds the CarouselView and the imageSources list from
 * scratch on every call. OnSizeAllocated calls AddCarousel again on the main thread whenever the
 * width changes after the first layout, so slide heights and peek insets follow a rotation.
 * Tapping the close icon and scrolling onto the last slide both end in DoCloseIntro.
 */
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using gem2go.data.sql;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class IntroPage : ContentView
    {
        /// <summary>
        /// Replaced on every AddCarousel call; the scroll handler reads whichever instance is
        /// current.
        /// </summary>
        private CarouselView carousel;
        private int _currentIndex = 0;
        private bool closeEnabled;

        private StackLayout slBullets;

        public delegate void CloseIntro();

        public event CloseIntro OnCloseIntro;

        private AbsoluteLayout alImages;
        /// <summary>
        /// Items bound to the carousel; AddCarousel rebuilds them, and both the template's
        /// accessibility lookup and the scroll handler read them, so the last slide index is
        /// imageSources.Count - 1.
        /// </summary>
        List<localImageItem> imageSources;
        private StackLayout alCarousel;
        private Grid main;
        private TapGestureRecognizer tgr;
        /// <summary>
        /// Last width seen by OnSizeAllocated; it stays 0 until the first positive allocation.
        /// </summary>
        private double curWidth;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Zero widths and repeated allocations of the same width are ignored.
            if (width > 0 && width != curWidth)
            {
                // The first real allocation only records the width, because the constructor
                // already built the carousel. Example: 400 is stored, and a later 800 after a
                // rotation triggers a rebuild.
                if (curWidth != 0)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (main != null && alCarousel != null && carousel.ItemsSource != null && imageSources != null && imageSources.Count > 0)
                        {
                            // Main's width request is taken from the current container width
                            // before the rebuild, because AddCarousel copies main.WidthRequest
                            // onto the new carousel.
                            main.WidthRequest = LayoutSettings.appContainerWidthCurrent;
                            // The old items lose their sources and the list is emptied before
                            // AddCarousel creates fresh items with heights for the new size.
                            foreach (var i in imageSources)
                            {
                                i.Source = null;
                            }
                            imageSources.Clear();
                            main.ForceLayout();
                            AddCarousel();
                        }
                    });
                }
                curWidth = width;
            }
        }

        private string[] _introImages =
        {
            "introneu1.svg",
            "introneu2.svg",
            "introneu3.svg",
            "introneu4.svg",
            "introneu5.svg",
            "introneu6.svg"
        };

        public IntroPage(bool initialShow)
        {
            closeEnabled = !initialShow;
            BackgroundColor = Color.White;
            var pg = new AbsoluteLayout();
            // Row 0 holds the close icon and is as tall as the top/bottom bar divided by 1.5; row
            // 1 takes the remaining height for the carousel.
            main = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition() { Width = GridLength.Star },
                },
                RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition() { Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) /1.5},
                        new RowDefinition() { Height = GridLength.Star}
                    },
                RowSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(main, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(main, AbsoluteLayoutFlags.SizeProportional);

            // Tapping the close icon raises OnCloseIntro directly, whatever slide is showing.
            var closeLabel = new TapGestureRecognizer();
            closeLabel.Tapped += (s, e) =>
            {
                DoCloseIntro();
            };

            var closetextdl = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose, null);
            closetextdl.Text = FontAwesome.FATimes;
            closetextdl.Padding = new Thickness(0, 0, LayoutSettings.appContainerHeight * 0.01, 0);
            closetextdl.HorizontalTextAlignment = TextAlignment.End;
            closetextdl.VerticalTextAlignment = TextAlignment.Center;
            closetextdl.AltText = AppResourceTexts.sprclosewindow;

            // The icon's font size equals the height of row 0.
            closetextdl.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 1.5;
            closetextdl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorNavBarInaktiv)));
            closetextdl.GestureRecognizers.Add(closeLabel);
            main.Children.Add(closetextdl, 0, 0);

            alCarousel = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            AddCarousel();
            main.Children.Add(alCarousel, 0, 1);
            pg.Children.Add(main);
            Content = pg;
        }
        /// <summary>
        /// Can be called repeatedly: it empties alCarousel, drops the old carousel and builds a new
        /// one with six fresh items sized for the current container.
        /// </summary>
        public void AddCarousel()
        {
            alCarousel.Children.Clear();
            carousel = null;
            alCarousel.ForceLayout();
            carousel = new CarouselView();
            //hack https://github.com/xamarin/Xamarin.Forms/issues/12265
            //auf ios tritt bei appwechsel von querformat auf hochformat ein fehler auf. in xamarin 4.8 nicht vorhanden.
            carousel.WidthRequest = main.WidthRequest;

            // In landscape, where width is greater than height, each side peeks by a quarter of
            // main.WidthRequest, so 1000 gives 250 on the left and 250 on the right; in portrait
            // each side peeks by twice the content left spacing.
            carousel.PeekAreaInsets = new Thickness(LayoutSettings.appContainerWidthCurrent > LayoutSettings.appContainerHeightCurrent ? main.WidthRequest / 4 : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) * 2, 0);
            carousel.Position = 0;
            carousel.VerticalOptions = LayoutOptions.FillAndExpand;
            carousel.HorizontalOptions = LayoutOptions.FillAndExpand;
            carousel.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            carousel.ItemsLayout.ItemSpacing = 0;
            carousel.ItemsLayout.SnapPointsAlignment = SnapPointsAlignment.Center;
            carousel.ItemsLayout.SnapPointsType = SnapPointsType.Mandatory;
            carousel.ItemsSource = new List<localImageItem>();
            // The carousel itself is kept out of the accessibility tree; the template adds each
            // slide's stack instead.
            AutomationProperties.SetIsInAccessibleTree(carousel, false);
            imageSources = new List<localImageItem>();
            for (int i = 0; i < _introImages.Length; i++)
            {
                var item = new localImageItem();
                // Each slide fills the container height minus the top/bottom bar and the bottom
                // safe-area inset.
                item.Height = LayoutSettings.appContainerHeightCurrent - LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) - Tools.safeArea.Bottom;
                // The SVG is rendered at the slide height, with width 0 and the aspect ratio kept;
                // only the third platform variant of the path gets the Assets/ prefix.
                item.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform(_introImages[i], _introImages[i], "Assets/" + _introImages[i])), 0, (int)item.Height, true);
                // Sets the slide's accessible name: index 0 joins two texts with a space, and
                // indexes 1 to 4 each take one text.
                switch (i)
                {
                    case  (0):
                        item.bez = AppResourceTexts.lblIntroHilfe + " " + AppResourceTexts.lblIntroHilfe1;
                        break;
                    case (1):
                        item.bez = AppResourceTexts.lblIntroHilfe2;
                        break;
                    case (2):
                        item.bez = AppResourceTexts.lblIntroHilfe3;
                        break;
                    case (3):
                        item.bez = AppResourceTexts.lblIntroHilfe4;
                        break;
                    case (4):
                        item.bez = AppResourceTexts.lblIntroHilfe5;
                        break;
                }

                imageSources.Add(item);
            }

            var temp = new DataTemplate(() =>
            {
                var sl = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
                var img = new CachedImageFF(false, true)
                {
                    Aspect = Aspect.AspectFit,
                    DownsampleToViewSize = true
                };
                AutomationProperties.SetIsInAccessibleTree(img, false);  //unter android wird sonst das element im fokus nicht angezeigt.
                img.SetBinding(CachedImage.SourceProperty, "Source");
                img.SetBinding(HeightRequestProperty, "Height");
                // When the bound Source arrives, the slide is found in imageSources by matching
                // the Source reference and the stack gets that item's text as its accessible name;
                // if nothing matches, the stack stays out of the tree.
                img.PropertyChanged += (s, e) =>
                {
                    var n = imageSources.FirstOrDefault(f => f.Source == img.Source);
                    if (n != null)
                    {
                        AutomationProperties.SetIsInAccessibleTree(sl, true);
                        AutomationProperties.SetName(sl, n.bez);
                    }
                };
                sl.Children.Add(img);
                return sl;
            });

            carousel.BindingContext = new localImageItem();
            carousel.ItemTemplate = temp;
            carousel.ItemsSource = imageSources;

            carousel.Scrolled += Carousel_Scrolled;
            carousel.ScrollToRequested += Carousel_ScrollToRequested;


            alCarousel.Children.Add(carousel);
            AbsoluteLayout.SetLayoutBounds(alCarousel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alCarousel, AbsoluteLayoutFlags.SizeProportional);
            alCarousel.ForceLayout();


        }

        private void Carousel_ScrollToRequested(object sender, ScrollToRequestEventArgs e)
        {
        }

        /// <summary>
        /// Closes once both the position and the centred item reach the last slide, for example
        /// index 5 with six images.
        /// </summary>
        private void Carousel_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (carousel.Position >= imageSources.Count - 1 && e.CenterItemIndex == imageSources.Count - 1)
            {
                DoCloseIntro();
            }
        }

        public void SwipeGesture(bool leftToRight)
        {
        }

        /// <summary>
        /// Raises OnCloseIntro only when something is subscribed; otherwise the close icon and the
        /// last slide do nothing.
        /// </summary>
        private void DoCloseIntro()
        {
            if (OnCloseIntro != null)
            {
                OnCloseIntro();
            }
        }
    }
}
