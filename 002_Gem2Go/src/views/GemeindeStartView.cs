/*
 * Loads and lays out the start page's highlight sliders and the template for its start image.
 * InitTopSlider builds the top carousel with an empty list, and LoadTopSliderData later sizes it
 * and fills it in the background. The top carousel is filled from the server's highlight list,
 * preferring the user's favorites, then the newest items with a photo, then FAQs. ShowSlider
 * builds a second, titled carousel and places it in the start image grid. The isvc preferred size
 * set by LoadTopSliderData is read by getStartBildTemplate, and carouselTop and highlightItemsTop
 * are shared between the loader and the UI updates it posts to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Views;
using Gem2Go.ViewModels;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, IGemeindeStartView
    {
        #region IGemeindeStartView

        /// <summary>
        /// Sets the start image size from maxWidth and innerHeight, shows a placeholder item, then
        /// loads highlights without blocking the caller. For example, with innerHeight 1000 the
        /// height is 330, or 360 in bonus mode, or 390 in kiosk landscape when the slider is shown.
        /// </summary>
        void LoadTopSliderData(double maxWidth)
        {
            // The cast truncates the width, so 411.7 becomes 411.
            isvc.PreferedWidth = (int)maxWidth;
            var heightfactor = 0d;
            heightfactor = Tools.IsBonusWorld ? 0.36 : 0.33;

            var preferedheight = (int)(innerHeight * heightfactor);
            // This override replaces the bonus or default factor, so kiosk landscape always gets
            // 0.39 whatever Tools.IsBonusWorld says.
            if (LayoutSettings.isKioskLandscape && showSlider)
            {
                preferedheight = (int)(innerHeight * 0.39);
            }
            isvc.PreferedHeight = preferedheight;

            // ItemsSource belongs to the UI, so the one-item placeholder list is set on the main
            // thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                var topslides = new List<highlightItem>();
                //invoke for carousel
                var hideitem = new highlightItem();
                topslides.Add(hideitem);
                carouselTop.ItemsSource = topslides;

            });

            // The fetch and filtering run as a started task that nobody awaits, so this method
            // returns at once and the carousel fills in later.
            Task.Factory.StartNew(async () =>
            {
                var highlightList = new List<jsonHighlight>();

                // The same isslideshow parameter is also sent with the FAQ request below.
                var param = new List<KeyValuePair<string, string>>();
                param.Add(new KeyValuePair<string, string>("isslideshow", "true"));

                // A null or empty result skips both highlight passes and leads straight to the FAQ
                // fallback.
                var jsonNewsList = await connection.getDataList<jsonNewsListItem>(Gem2GoHttpConnection.Gem2GoFunktion.highlights.ToString(), param.ToArray());
                if (jsonNewsList != null && jsonNewsList.Any())
                {

                    // Favorites are only considered for a user number above zero. They are read
                    // from the local database for the current Gnr and matched on gsonr and
                    // onrGnrAsInt. Undated entries keep MinValue and are dropped, as are entries
                    // without a photo, since icon is null here. At most the 10 newest favorites
                    // are kept.
                    if (connection.UserOnr > 0)
                    {
                        var favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);
                        highlightList.AddRange(jsonNewsList.Select(s => new jsonHighlight
                        {
                            onr = s.onr,
                            onrgnr = s.onrgnr,
                            bez = s.bez,
                            datum = s.datum == DateTime.MinValue ? DateTime.MinValue : s.datum.ToLocalTime(),
                            externallink = null,
                            foto = s.foto,
                            icon = null,
                            isrss = s.isrss,
                            objektlink = s.objektlink,
                            objekttyp = s.objekttyp,
                            KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.highlights,
                            isFavorit = favObj != null && favObj.Any(f => f.onrAsInt == s.gsonr && f.onrGnrAsInt == s.onrGnrAsInt)
                        }).Where(w => w.datum != DateTime.MinValue && w.isFavorit && (!string.IsNullOrEmpty(w.foto) || !string.IsNullOrEmpty(w.icon))).OrderByDescending(o => o.isFavorit).ThenByDescending(o => o.datum).Take(10));
                    }
                    // Runs when the user is not logged in or no favorite qualified. It keeps the
                    // 10 newest dated entries that have a photo, with no favorite test.
                    if (!highlightList.Any())
                    {
                        highlightList.AddRange(jsonNewsList.Select(s => new jsonHighlight
                        {
                            onr = s.onr,
                            onrgnr = s.onrgnr,
                            bez = s.bez,
                            datum = s.datum == DateTime.MinValue ? DateTime.MinValue : s.datum.ToLocalTime(),
                            externallink = null,
                            foto = s.foto,
                            icon = null,
                            isrss = s.isrss,
                            objektlink = s.objektlink,
                            objekttyp = s.objekttyp,
                            KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.highlights
                        }).Where(w => w.datum != DateTime.MinValue && (!string.IsNullOrEmpty(w.foto) || !string.IsNullOrEmpty(w.icon))).OrderByDescending(o => o.datum).Take(10));
                    }
                }
                // FAQs are the last resort when no usable highlights were found. They get no date,
                // showDate is false, they are ordered by onrAsInt, and there is neither a photo
                // filter nor a 10-item limit.
                if (!highlightList.Any())
                {
                    //fallback add faqs
                    var jsonFaqList = await connection.getDataList<jsonFaqListItem>(Gem2GoHttpConnection.Gem2GoFunktion.faqs.ToString(), param.ToArray());
                    if (jsonFaqList != null && jsonFaqList.Any())
                    {
                        if (jsonFaqList != null && jsonFaqList.Any())
                        {
                            highlightList.AddRange(jsonFaqList.Select(s => new jsonHighlight
                            {
                                onr = s.onr,
                                onrgnr = s.onrgnr,
                                bez = s.bez,
                                showDate = false,
                                datum = DateTime.MinValue,
                                externallink = null,
                                foto = s.foto,
                                icon = null,
                                isrss = 0,
                                objektlink = s.objektlink,
                                objekttyp = s.objekttyp,
                                KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.faqs
                            }).OrderBy(o => o.onrAsInt));
                        }
                    }
                }



                // If even the FAQ list is empty, the carousel keeps the placeholder item set
                // earlier.
                if (highlightList.Any())
                {
                    // Each load builds a new list instead of appending to the old one.
                    highlightItemsTop = new List<highlightItem>();
                    var detailcount = 0;
                    var index = 0;
                    var today = DateTime.Now.Date;
                    foreach (var highlight in highlightList)
                    {
                        var o = new highlightItem();
                        o.loadFromJson(connection.Gnr, true, highlight);
                        // This removes duplicates by onr and onrgnr and keeps the first one, which
                        // preserves the ordering chosen above. A second entry with the same pair
                        // is skipped.
                        if (!highlightItemsTop.Any(a => a.onr.Equals(highlight.onr) && a.onrgnr.Equals(highlight.onrgnr)))
                        {
                            // Only items whose function is news get the published subtitle format.
                            if (o.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.news)
                            {
                                o.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                            }

                            highlightItemsTop.Add(o);

                            detailcount++;
                        }
                    }
                    // View changes are posted back to the main thread. The layout is rebuilt here
                    // with start-aligned single snapping, which replaces the centered snapping
                    // from InitTopSlider, and ItemsSource is set last, after the template.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        carouselTop.PeekAreaInsets = (Thickness)(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft));
                        carouselTop.Position = 0;
                        carouselTop.VerticalOptions = LayoutOptions.FillAndExpand;
                        carouselTop.HorizontalOptions = LayoutOptions.FillAndExpand;

                        var hHorizontalLinearLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
                        hHorizontalLinearLayout.ItemSpacing = 0;
                        hHorizontalLinearLayout.SnapPointsAlignment = SnapPointsAlignment.Start;
                        hHorizontalLinearLayout.SnapPointsType = SnapPointsType.MandatorySingle;
                        carouselTop.ItemsLayout = hHorizontalLinearLayout;

                        AutomationProperties.SetIsInAccessibleTree(carouselTop, false);

                        carouselTop.ItemTemplate = getHighLightTemplateTop();
                        carouselTop.BindingContext = new highlightItem();
                        carouselTop.ItemsSource = highlightItemsTop;
                    });
                }
            });
        }

        /// <summary>
        /// Builds the second carousel with an empty item list and puts its title label above it.
        /// The pair is added to alStartImage in column 0, row 1, spanning two columns. lblTitle
        /// must already exist, because it is configured here rather than created.
        /// </summary>
        public void ShowSlider()
        {
            alCarousel = new TorreviaAbsolutelayout();
            // Proportional bounds of 0,0,1,1 make the layout fill its parent.
            AbsoluteLayout.SetLayoutBounds(alCarousel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alCarousel, AbsoluteLayoutFlags.SizeProportional | AbsoluteLayoutFlags.PositionProportional);

            carousel = new CarouselView();
            carousel.PeekAreaInsets = (Thickness)(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft));
            carousel.Position = 0;
            carousel.VerticalOptions = LayoutOptions.FillAndExpand;
            carousel.HorizontalOptions = LayoutOptions.FillAndExpand;

            var horizontalLinearLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            horizontalLinearLayout.ItemSpacing = 0;
            horizontalLinearLayout.SnapPointsAlignment = SnapPointsAlignment.Start;
            horizontalLinearLayout.SnapPointsType = SnapPointsType.MandatorySingle;
            carousel.ItemsLayout = horizontalLinearLayout;

            AutomationProperties.SetIsInAccessibleTree(carousel, false);

            carousel.ItemTemplate = getHighLightTemplate();
            carousel.BindingContext = new highlightItem();
            carousel.ItemsSource = new List<highlightItem>();

            alCarousel.Children.Add(carousel);

            slTitle = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 5 * LayoutSettings.reduzeFaktor, RowSpacing)
            };
            lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
            lblTitle.VerticalTextAlignment = TextAlignment.Center;
            lblTitle.HorizontalTextAlignment = TextAlignment.Center;

            lblTitle.TextColor = Color.White;
            // Both branches bind the text color to ColorDetailText. Only the title text differs.
            if (Tools.IsBonusWorld)
            {
                lblTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                lblTitle.Text = AppResourceTexts.lblBonusAktuellePraemien.ToUpper();

            }
            else
            {
                lblTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                // A non-blank PreviewHeader from the config wins over the default header text.
                // Either one is upper-cased.
                lblTitle.Text = (!string.IsNullOrWhiteSpace(gmdConfig.PreviewHeader) ? gmdConfig.PreviewHeader : AppResourceTexts.lblHighlightHeader).ToUpper();

            }

            // Caps the font at 2.5% of the app container height. For example, an 800 high
            // container limits it to 20, while a smaller font is left as it is.
            if (lblTitle.CustomFontSize > LayoutSettings.appContainerHeight * 0.025)
            {
                lblTitle.CustomFontSize = LayoutSettings.appContainerHeight * 0.025;
            }

            slTitle.Children.Add(lblTitle);

            slHeaderAndCarousel = new TorreviaStacklayout()
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            slHeaderAndCarousel.Children.Add(slTitle);
            slHeaderAndCarousel.Children.Add(alCarousel);

            alStartImage.Children.Add(slHeaderAndCarousel, 0, 1);
            Grid.SetColumnSpan(slHeaderAndCarousel, 2);
        }

        /// <summary>
        /// Must run before LoadTopSliderData, which writes to carouselTop. The centered mandatory
        /// snapping set here only lasts until data arrives and the loader replaces the layout.
        /// </summary>
        public void InitTopSlider()
        {
            carouselTop = new CarouselView();
            carouselTop.PeekAreaInsets = (Thickness)(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft));
            carouselTop.Position = 0;
            carouselTop.VerticalOptions = LayoutOptions.FillAndExpand;
            carouselTop.HorizontalOptions = LayoutOptions.FillAndExpand;

            var hHorizontalLinearLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            hHorizontalLinearLayout.ItemSpacing = 0;
            hHorizontalLinearLayout.SnapPointsAlignment = SnapPointsAlignment.Center;
            hHorizontalLinearLayout.SnapPointsType = SnapPointsType.Mandatory;
            carouselTop.ItemsLayout = hHorizontalLinearLayout;

            AutomationProperties.SetIsInAccessibleTree(carouselTop, false);

            carouselTop.ItemTemplate = getHighLightTemplateTop();
            carouselTop.BindingContext = new highlightItem();
            carouselTop.ItemsSource = new List<highlightItem>();
        }

        /// <summary>
        /// Each cell is a one-cell grid holding the image in a darkening overlay, with a shimmer
        /// placeholder shown until the image has loaded. Sizes come from isvc's preferred width and
        /// height at the time a cell is created, so LoadTopSliderData should have run first.
        /// </summary>
        protected DataTemplate getStartBildTemplate()
        {
            return new DataTemplate(() =>
            {
                var startGrid = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star},
                     },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition(),
                     },
                    Padding = new Thickness(0, 0, 0, 0)
                };

                var slIcon = new CachedImageFF(false, true)
                {
                    HeightRequest = isvc.PreferedHeight,
                    WidthRequest = isvc.PreferedWidth,
                    Aspect = Aspect.AspectFill
                };
                // Kommunalmesse stretches the image to fill the frame instead of cropping it.
                if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                {
                    slIcon.Aspect = Aspect.Fill;
                }
                AutomationProperties.SetIsInAccessibleTree(slIcon, false);

                slIcon.VerticalOptions = LayoutOptions.Start;

                AbsoluteLayout.SetLayoutBounds(slIcon, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(slIcon, AbsoluteLayoutFlags.SizeProportional);

                // The darkening overlay is 0.5 except in the Kommunalmesse and SOLNOREN modes,
                // where it is 0.
                var alImage = getDarkedImage(slIcon, App.ApplicationRunAs == App.AppRunAs.Kommunalmesse || App.ApplicationRunAs == App.AppRunAs.FensaRen ? 0 : 0.5);
                AbsoluteLayout.SetLayoutBounds(alImage, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(alImage, AbsoluteLayoutFlags.SizeProportional);

                var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                var shimmerView = new Grid
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star},
                     },
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star},
                     }
                };
                var boxViewShimmer = new BoxView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                boxViewShimmer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                shimmerView.Children.Add(boxViewShimmer, 0, 0);

                shimmer.CustomView = shimmerView;
                shimmer.WidthRequest = slIcon.WidthRequest;
                shimmer.HeightRequest = slIcon.HeightRequest;
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                AbsoluteLayout.SetLayoutBounds(shimmer, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(shimmer, AbsoluteLayoutFlags.SizeProportional);
                // Inserting at index 1 places the shimmer after the overlay's first child, so
                // getDarkedImage must return a layout that already holds at least one child, or
                // the insert fails.
                alImage.Children.Insert(1, shimmer);

                // The shimmer is hidden once the image reports it has loaded. It is switched off
                // on the main thread because it is a view.
                slIcon.AfterLoading += (sender, ev) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        shimmer.IsActive = false;
                        shimmer.IsVisible = false;
                    });
                };
                // The source here is isvc and not the item, so every cell this template creates
                // shows isvc's Image.
                slIcon.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, isvc, null);
                startGrid.Children.Add(alImage, 0, 0);

                // The grid joins the accessibility tree everywhere except iOS.
                if (Device.RuntimePlatform != Device.iOS)
                {
                    AutomationProperties.SetIsInAccessibleTree(startGrid, true);
                }
                return startGrid;
            });
        }
        #endregion
        #region ISendMessageView

        /// <summary>
        /// With no subscribers, the null-conditional call makes this a no-op.
        /// </summary>
        public void OnMenuItemClicked(MenuItemClickedEventArgs menuItemClickedEventArgs)
        {
            MenuItemClicked?.Invoke(this, menuItemClickedEventArgs);
        }
        #endregion
    }
}
