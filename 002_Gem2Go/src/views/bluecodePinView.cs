/*
 * Shows a Bluecode screen in one of two modes, chosen by a stored first-start setting. On first
 * start, LoadDetailData builds a swipeable intro carousel of SVG pages with a page indicator and a
 * bottom bar that starts setup. Otherwise it hosts a BluecodePinRender. Tapping the bar, or
 * swiping onto the last carousel page, clears the setting and asks the container to switch to the
 * pin view, once only (the invoked flag). OnSizeAllocated rebuilds the carousel when the width
 * changes so the pages match the new size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs.Configurations;
using XF.Material.Forms.UI.Dialogs;

namespace Gem2Go.views
{
    public class bluecodePinView : ViewContainer
    {
        /// <summary>
        /// Created only in the non-first-start branch of LoadDetailData, so Reset does nothing
        /// while the intro is shown.
        /// </summary>
        BluecodePinRender pinView;

        /// <summary>
        /// Loaded in the constructor with a default of true, and cleared once the intro is left. It
        /// decides which branch LoadDetailData builds.
        /// </summary>
        bool firstStart;

        StackLayout alCarousel;
        CarouselView carousel;
        IndicatorView i;
        List<gem2go.data.sql.localImageItem> imageSources;

        double curWidth;
        /// <summary>
        /// Set once the user has left the intro. It stops further carousel rebuilds on resize and
        /// makes the pin-view switch happen only once.
        /// </summary>
        bool invoked;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The check runs on each new nonzero width until the intro is left. The work is posted
            // to the main thread, where the inner check skips it unless the intro carousel was
            // built and filled.
            if (width > 0 && width != curWidth && !invoked)
            {
                curWidth = width;
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (main != null && alCarousel != null && carousel.ItemsSource != null && imageSources != null && imageSources.Count > 0)
                    {
                        // Old item sources are released and the list emptied before AddCarousel
                        // builds a fresh item list and carousel at the current container width.
                        main.WidthRequest = LayoutSettings.appContainerWidthCurrent;
                        foreach (var item in imageSources)
                        {
                            item.Source = null;
                        }
                        imageSources.Clear();
                        main.ForceLayout();
                        AddCarousel();
                    }
                });
            }
        }

        /// <summary>
        /// Overwritten by the constructor argument, so this default only holds until construction
        /// finishes.
        /// </summary>
        double height = LayoutSettings.appContainerHeight;

        public bluecodePinView(double height)
        {
            IsClippedToBounds = true;
            this.height = height;

            // A missing setting reads as true, so a new install starts in intro mode.
            firstStart = gem2go.data.SqlDatabase.getSetting<bool>(0, gem2go.data.sql.userSetting.SettingType.BLUECODE_FIRST_START, true);


        }

        public override string getPageTitle()
        {
            return AppResourceTexts.lblBluecode;
        }

        string[] _introImages = {
            "Bluecode_Intro_1.svg",
            "Bluecode_Intro_2.svg",
            "Bluecode_Intro_3.svg",
            "Bluecode_Intro_4.svg",
            "introneu6.svg"
        };

        /// <summary>
        /// Must run after construction to fill Content. Which layout it builds depends on
        /// firstStart at call time.
        /// </summary>
        public void LoadDetailData(gem2go.data.Gem2GoHttpConnection connection)
        {
            if (firstStart)
            {
                // Two rows: the carousel takes the remaining space (star) and the action bar gets
                // exactly the top/bottom bar height.
                main = new Grid
                {
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star}
                },
                    RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star},
                    new RowDefinition { Height= LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar)}
                }
                };
                main.RowSpacing = 0;


                AbsoluteLayout.SetLayoutBounds(main, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(main, AbsoluteLayoutFlags.SizeProportional);

                alCarousel = new StackLayout { Spacing = 0 };
                alCarousel.VerticalOptions = LayoutOptions.FillAndExpand;
                alCarousel.HorizontalOptions = LayoutOptions.FillAndExpand;

                // Needs main and alCarousel to exist already, because AddCarousel reads
                // main.WidthRequest and fills alCarousel.
                AddCarousel();

                main.Children.Add(alCarousel, 0, 0);

                var cameraStack = new StackLayout { Spacing = 0 };
                cameraStack.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));

                cameraStack.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                cameraStack.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                cameraStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                cameraStack.VerticalOptions = LayoutOptions.EndAndExpand;

                // Side padding is 20% of what is left after five bar heights. For example, width
                // 400 and bar height 50 give (400 - 250) * 0.2 = 30 on each side.
                double spacing = LayoutSettings.appContainerWidth - 5 * (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                spacing *= 0.20;
                var diStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Padding = new Thickness(spacing, 0, spacing, 0)
                };

                var lblAction = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lblAction.LineBreakMode = LineBreakMode.TailTruncation;
                lblAction.VerticalTextAlignment = TextAlignment.Center;
                lblAction.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                lblAction.Text = "Jetzt einrichten";
                var scan_gesture = new TapGestureRecognizer();
                // Same exit steps as the last-page swipe in Carousel_Scrolled. The setting is
                // persisted before the switch, so later loads open the pin view directly.
                scan_gesture.Tapped += (s, e) =>
                {
                    invoked = true;
                    firstStart = false;
                    gem2go.data.SqlDatabase.setSetting<bool>(0, gem2go.data.sql.userSetting.SettingType.BLUECODE_FIRST_START, false);
                    OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.BlueCodePinView });
                };
                lblAction.AltText = "Jetzt einrichten";

                diStack.Children.Add(lblAction);

                // The tap recognizer sits on the padded stack rather than on the label, so the
                // padding is tappable too.
                diStack.GestureRecognizers.Add(scan_gesture);
                var cameraGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                };
                cameraGrid.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                cameraGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                cameraGrid.RowSpacing = 0;



                cameraGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                cameraGrid.Children.Add(diStack, cameraGrid.ColumnDefinitions.Count, 0);



                cameraStack.Children.Add(cameraGrid);


                main.Children.Add(cameraStack, 0, 1);


                this.Content = main;
                Content.BackgroundColor = Color.White;
            }
            else
            {
                // Non-first-start mode. The pin renderer's card-view request is forwarded as a
                // content switch to the card view.
                this.pinView = new BluecodePinRender();
                pinView.HeightRequest = this.height;


                pinView.OnSwitchCardView += PinView_OnSwitchCardView;
                pinView.BackgroundColor = Color.White;

                this.Content = pinView;

            }
        }
        Grid main;

        /// <summary>
        /// Rebuilds the carousel and indicator from scratch inside alCarousel. It is called on
        /// first load and again on each width change from OnSizeAllocated.
        /// </summary>
        void AddCarousel()
        {


            alCarousel.Children.Clear();
            carousel = null;
            alCarousel.ForceLayout();


            carousel = new CarouselView { };
            // Takes the width main currently requests, which OnSizeAllocated sets to the current
            // container width before rebuilding.
            carousel.WidthRequest = main.WidthRequest;
            carousel.PeekAreaInsets = 0;
            carousel.Position = 0;
            carousel.VerticalOptions = LayoutOptions.FillAndExpand;
            carousel.HorizontalOptions = LayoutOptions.FillAndExpand;
            carousel.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
            carousel.ItemsLayout.ItemSpacing = 0;
            carousel.ItemsLayout.SnapPointsAlignment = SnapPointsAlignment.Center;
            // A zero peek inset with mandatory centre snapping makes each swipe settle on exactly
            // one full page.
            carousel.ItemsLayout.SnapPointsType = SnapPointsType.Mandatory;
            carousel.ItemsSource = new List<gem2go.data.sql.localImageItem>() { };


            // The carousel itself is hidden from accessibility. Each page instead exposes its text
            // through the item template below.
            AutomationProperties.SetIsInAccessibleTree(carousel, false);




            imageSources = new List<gem2go.data.sql.localImageItem>();

            var lblSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);

            {



                for (int j = 0; j < _introImages.Length; j++)
                {
                    var item = new gem2go.data.sql.localImageItem();
                    // Image height is the container height minus five bar heights, the bottom safe
                    // area and three lines of label text. For example, 800 - 250 - 0 - 3*16 = 502.
                    item.Height = LayoutSettings.appContainerHeight - 5 * (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar)) - Tools.safeArea.Bottom - (lblSize.CustomFontSize * 3);
                    item.Source = new FFImageLoading.Svg.Forms.SvgImageSource(
                                            ImageSource.FromFile(DeviceExtensions.OnPlatform(
                                                _iOS: _introImages[j],
                                                _Android: _introImages[j],
                                                _UWP: "Assets/" + _introImages[j])),
                                            0, (int)(item.Height), true, null);

                    // Only the first four pages get a caption. The fifth image falls to the
                    // default case and gets empty text.
                    switch (j)
                    {

                        case 0:
                            item.bez = "Mit Gem2Go und Bluecode können Sie in ganz Österreich einfach, sicher und schnell per Smartphone bezahlen.";
                            break;
                        case 1:
                            item.bez = "Verknüpfen Sie Ihr Bankkonto und schon können Sie mit dem blauen Barcode von Bluecode ganz in Ihrer Nähe bezahlen.";
                            break;
                        case 2:
                            item.bez = "Durch Vorzeigen von Bluecode an der Kasse in einem teilnehmenden Geschäft in Ihrer Gemeinde bezahlen Sie.";
                            break;
                        case 3:
                            item.bez = "Zudem profitieren Sie von zahlreichen Vorteilen, wie Gutscheine oder auch Treuerabatte.";
                            break;

                        default:
                            item.bez = "";
                            break;
                    }
                    imageSources.Add(item);
                }
            }




            DataTemplate itemTemplate = new DataTemplate(() =>
            {
                StackLayout sl = new StackLayout { Spacing = 0 };
                sl.VerticalOptions = LayoutOptions.FillAndExpand;
                sl.HorizontalOptions = LayoutOptions.FillAndExpand;


                CachedImageFF img = new CachedImageFF { Aspect = Aspect.AspectFit, DownsampleToViewSize = true };
                img.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "Source");
                img.SetBinding(VisualElement.HeightRequestProperty, "Height");
                img.PropertyChanged += (s, e) =>
                {
                };
                sl.Children.Add(img);


                var backText = new StackLayout();
                backText.HorizontalOptions = LayoutOptions.CenterAndExpand;
                backText.VerticalOptions = LayoutOptions.FillAndExpand;
                backText.Spacing = 0;
                backText.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                var lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lblText.LineBreakMode = LineBreakMode.WordWrap;
                lblText.TextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailText);
                lblText.HorizontalTextAlignment = TextAlignment.Center;
                // Registered before the Title binding below, so the first bound text already marks
                // the whole page stack as one accessible element named with that text.
                lblText.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == Label.TextProperty.PropertyName)
                    {
                        AutomationProperties.SetIsInAccessibleTree(sl, true);
                        AutomationProperties.SetName(sl, lblText.Text);
                    }

                };
                lblText.SetBinding(Label.TextProperty, "Title");
                // Label and image are removed from the accessibility tree so screen readers read
                // only the page stack's name.
                AutomationProperties.SetIsInAccessibleTree(lblText, false);
                backText.Children.Add(lblText);

                sl.Children.Add(backText);

                AutomationProperties.SetIsInAccessibleTree(img, false);

                return sl;
            });
            carousel.BindingContext = new gem2go.data.sql.localImageItem();
            carousel.ItemTemplate = itemTemplate;
            carousel.ItemsSource = imageSources;
            carousel.Scrolled += Carousel_Scrolled;


            i = new IndicatorView
            {
                Padding = new Thickness(0, 5, 0, 10),
            };
            i.SetBinding(IndicatorView.IndicatorColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
            i.SelectedIndicatorColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            i.HorizontalOptions = LayoutOptions.Center;
            i.Position = 0;
            // The indicator has one dot per captioned page (four of five). Carousel_Scrolled
            // clamps its position so the fifth page shows the last dot.
            i.ItemsSource = imageSources.Take(4);


            alCarousel.Children.Add(carousel);
            alCarousel.Children.Add(i);

            AbsoluteLayout.SetLayoutBounds(alCarousel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alCarousel, AbsoluteLayoutFlags.SizeProportional);

            alCarousel.ForceLayout();

        }



        private void Carousel_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Übergang von 3 auf den start button abfangen
            if (!invoked)
            {
                // With five pages, Count - 2 is 3. Carousel position 4 keeps the indicator at dot
                // 3, and positions 0 to 3 are mirrored directly.
                if (carousel.Position > imageSources.Count - 2)
                {
                    i.Position = imageSources.Count - 2;
                }
                else
                {
                    i.Position = carousel.Position;
                }

                // Requires both the carousel position and the centred item to be the last page
                // (index 4 with five pages), so a partial swipe toward it does not trigger the
                // switch.
                if (!invoked && carousel.Position >= imageSources.Count - 1 && e.CenterItemIndex == imageSources.Count - 1)
                {
                    invoked = true;
                    firstStart = false;
                    gem2go.data.SqlDatabase.setSetting<bool>(0, gem2go.data.sql.userSetting.SettingType.BLUECODE_FIRST_START, false);
                    OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.BlueCodePinView });
                }
            }
        }



        private void PinView_OnSwitchCardView()
        {
            OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.BlueCodeCardView });
        }


        public override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();

        }
        public void Reset()
        {
            if (pinView != null)
                pinView.Reset();
        }

        /// <summary>
        /// Detaches the scroll handler before emptying the items, so clearing the source cannot
        /// fire the last-page switch. The carousel object stays, so HasCarousel still returns true
        /// afterward.
        /// </summary>
        public void ResetCarousel()
        {
            if (carousel != null)
            {
                carousel.Scrolled -= Carousel_Scrolled;
                carousel.ItemsSource = new List<gem2go.data.sql.localImageItem>() { };

            }
        }

        /// <summary>
        /// True once AddCarousel has run, which happens only in first-start mode.
        /// </summary>
        public bool HasCarousel()
        {
            return carousel != null;
        }

    
        // The pin view has no winner message element to show or hide.
        public void AnimateMessage(bool show)
        {
        }
}
}
