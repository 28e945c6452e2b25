/*
 * Builds the row template for master list views: a DataTemplate whose factory creates, for each
 * row, a two-column Grid with a picture column on the left and a content column holding the title
 * and further labels. The left-hand visual depends on ListPicturesTyp(): a framed day and month, a
 * ranking number, or a cached photo with a shimmer placeholder and an icon fallback. Several
 * details depend on which subclass is running, tested with `is`. Colours are bound to
 * ThemeColor.Instance, and item data comes from bindings to property names on each row's binding
 * context. When collectionvItems is set the factory returns the Grid itself; otherwise it wraps
 * the Grid in a ViewCell.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using gem2go.data.sql;
using Xamarin.Forms.Xaml;
using Syncfusion.SfListView.XForms;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// Returns the DataTemplate as object. The factory lambda runs once for each row the list
        /// creates, so every view below is new for each row, and the subclass and flag checks run
        /// again each time.
        /// </summary>
        protected virtual object setlvTemplate()
        {
            // The row parity is taken from each item when a row's binding context is set, so
            // rows alternate between even and odd backgrounds. This value is only the initial one.
            bool even = true;
            // The lambda captures `this`, so Items, collectionvItems and lvItems are read when a
            // row is created, not when the template is returned.
            return new DataTemplate(() =>
            {
                // Left padding is ContentSpacingLeft, halved for the three bonuswelt list views (a
                // spacing of 20 becomes 10). Right padding is 0 for the coupon list or when the
                // first item is a bonusWalletCouponItem, and ContentSpacingRight otherwise.
                // Items[0] is read only after the null and Any checks, so an empty list gets the
                // normal right spacing.
                Grid itemRow = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    Padding = new Thickness(
                        (LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / (this is bonusweltCouponListView || this is bonusweltStempelpassListView || this is bonusweltUnternehmenListView ? 2 : 1)),
                        0,
                        this is bonusweltCouponListView || (this.Items != null && this.Items.Any() && this.Items[0].GetType() == typeof(bonusWalletCouponItem)) ? 0 : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                        0)
                };
                // Starting background only; the BindingContextChanged handler below replaces this
                // binding once the row receives its item.
                itemRow.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                itemRow.BindingContextChanged += (sender, ev) =>
                {
                    // The row index decides the colour: an item at index 3 gives 3 % 2 == 1, so
                    // the row is odd. If IndexOf yields -1, the result is -1 % 2 == -1 in C#,
                    // which is not 0, so that row also takes the odd colour.
                    bool rowEven = (Items.IndexOf(itemRow.BindingContext as itemBase) % 2) == 0;
                    // Calling SetBinding again on the same property replaces the earlier binding,
                    // so a reused row recolours itself each time it is bound to a different item.
                    itemRow.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(rowEven ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                };
                //--
                itemRow.ColumnDefinitions = new ColumnDefinitionCollection {
                    new ColumnDefinition {
                        // The picture column takes the ListImage width whenever a picture type is
                        // set. With None it is 0 wide, so the content column starts at the left
                        // padding.
                        Width = this.ListPicturesTyp() != eListImageTyp.None ? (this.ListPicturesTyp() == eListImageTyp.Foto ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage))  : 0
                    },
                    new ColumnDefinition {
                    },
                };
                //--
                if (collectionvItems != null)
                {
                    // In collection view mode the single row has the fixed ListItem height when
                    // setRowHeight is true, and otherwise sizes to its content.
                    itemRow.RowDefinitions = new RowDefinitionCollection {
                        new RowDefinition { Height = collectionvItems.setRowHeight ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto}
                    };
                }
                else
                {
                    // In list view mode there is one row with the default height. Its height is
                    // changed only in the platform actions below.
                    itemRow.RowDefinitions = new RowDefinitionCollection {
                        new RowDefinition()
                    };

                    // Of the four platform slots, the first and third actions switch the row to
                    // Auto height when lvItems uses uneven rows. The null slots leave the default
                    // height unchanged.
                    DeviceExtensions.OnPlatform(
                        () =>
                        {
                            if (this.lvItems.HasUnevenRows)
                            {
                                itemRow.RowDefinitions[0].Height = GridLength.Auto;
                            }
                        },
                        null,
                        () =>
                        {
                            if (this.lvItems.HasUnevenRows)
                            {
                                itemRow.RowDefinitions[0].Height = GridLength.Auto;
                            }
                        },
                        null);
                }
                //--
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);

                // lblTitle was created before this block because the Foto branch listens to its
                // Text changes. Its Title binding is added later, further down.
                if (this.ListPicturesTyp() != eListImageTyp.None)
                {
                    View img = null;
                    if (this.ListPicturesTyp() == eListImageTyp.Datum)
                    {
                        // Date badge: one star-width column with two rows, the day label above and
                        // the month label below, held together at the centre by End and Start
                        // alignment.
                        var datumGrid = new Grid
                        {
                            RowSpacing = 0,
                            ColumnSpacing = 0,
                            ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            },
                            Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0),
                            RowDefinitions = {
                                new RowDefinition(),
                                new RowDefinition()
                            }
                        };
                        TextLabel datumLableOben = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        datumLableOben.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        // The converter receives "dd" as its parameter, and its result is
                        // formatted with "{0}.", so a value of "07" is shown as "07.".
                        datumLableOben.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.TwoWay, listSourceValueConverter, "dd", "{0}."));
                        datumLableOben.HorizontalOptions = LayoutOptions.Center;
                        datumLableOben.VerticalOptions = LayoutOptions.End;
                        datumGrid.Children.Add(datumLableOben, 0, 0);

                        TextLabel datumLableUnten = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        datumLableUnten.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        // Same binding as the upper label, but with "MM" as the parameter, so this
                        // row shows the month followed by a dot.
                        datumLableUnten.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.TwoWay, listSourceValueConverter, "MM", "{0}."));
                        datumLableUnten.HorizontalOptions = LayoutOptions.Center;
                        datumLableUnten.VerticalOptions = LayoutOptions.Start;


                        datumGrid.Children.Add(datumLableUnten, 0, 1);

                        // The badge frame is square, each side an eighth of appContainerWidth: a
                        // 400-wide container gives 50 by 50.
                        ExtendedFrame imgframe = new ExtendedFrame()
                        {
                            BackgroundColor = Color.Transparent,
                            Content = datumGrid,
                            BorderWidth = 1,
                            BorderRadius = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = 0
                        };
                        imgframe.SetBinding(ExtendedFrame.OutlineColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        imgframe.WidthRequest = LayoutSettings.appContainerWidth * 1 / 8;
                        imgframe.HeightRequest = LayoutSettings.appContainerWidth * 1 / 8;
                        img = imgframe;
                    }
                    else if (this.ListPicturesTyp() == eListImageTyp.Ranking)
                    {
                        // Ranking badge: a single centred label bound to the item's Ranking, drawn
                        // in ColorAction with a thicker border of 2.
                        var datumGrid = new Grid
                        {
                            RowSpacing = 0,
                            ColumnSpacing = 0,
                            ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            },
                            Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0),
                            RowDefinitions = {
                                new RowDefinition{},

                            }
                        };
                        TextLabel datumLableOben = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListRankingItem);
                        datumLableOben.SetBinding(Label.TextProperty, "Ranking");
                        datumLableOben.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        datumLableOben.HorizontalOptions = LayoutOptions.Center;
                        datumLableOben.VerticalOptions = LayoutOptions.Center;
                        datumGrid.Children.Add(datumLableOben, 0, 0);


                        ExtendedFrame imgframe = new ExtendedFrame()
                        {
                            Content = datumGrid,
                            BorderWidth = 2,
                            BorderRadius = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = 0
                        };
                        imgframe.SetBinding(ExtendedFrame.OutlineColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        imgframe.WidthRequest = LayoutSettings.appContainerWidth * 1 / 8;
                        imgframe.HeightRequest = LayoutSettings.appContainerWidth * 1 / 8;
                        img = imgframe;

                    }
                    else if (this.ListPicturesTyp() == eListImageTyp.Foto)
                    {
                        // Photo mode stacks a shimmer placeholder, the cached image and an icon
                        // fallback in one AbsoluteLayout, clipped to rounded corners.
                        CachedImageFF cachedImageFF = new CachedImageFF(noImageSource: null, isProfilePicture: true);
                        cachedImageFF.Aspect = Aspect.AspectFill;
                        LayoutSettings.setLayoutImage(cachedImageFF, LayoutSettings.LayoutImage.ListImageWithCorners);
                        // The height is reduced by 1 after setLayoutImage has applied its size.
                        // The shimmer and icon container copy this size further down, so those
                        // reads must stay after this line.
                        cachedImageFF.HeightRequest = cachedImageFF.HeightRequest - 1;

                        Syncfusion.XForms.Shimmer.SfShimmer shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                        BoxView shimmerBox = new BoxView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                        };
                        // The placeholder box follows the row's background, so it matches the even
                        // or odd row colour.
                        shimmerBox.SetBinding(BoxView.BackgroundColorProperty, new Binding(nameof(VisualElement.BackgroundColor), source: itemRow));
                        shimmer.CustomView = new Grid()
                        {
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = GridLength.Star }
                            },
                            RowDefinitions =
                            {
                                new RowDefinition { Height = GridLength.Star },
                            },
                            Children =
                            {
                                shimmerBox
                            }
                        };
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, new Binding(nameof(VisualElement.BackgroundColor), source: itemRow));
                        shimmer.WidthRequest = cachedImageFF.WidthRequest;
                        shimmer.HeightRequest = cachedImageFF.HeightRequest;


                        // Later children are drawn above earlier ones, so the image covers the
                        // shimmer. The icon container, added last, sits on top of both.
                        AbsoluteLayout absoluteLayout = new AbsoluteLayout()
                        {
                            Children = { shimmer, cachedImageFF }
                        };

                        FontAwesomeIconTextLabel imgFA = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);

                        // Whenever the title text changes, the image and the icon get matching
                        // AltText built from the title. On platforms other than iOS the sprbildfor
                        // resource text comes first.
                        lblTitle.PropertyChanged += (sender, ev) =>
                        {
                            if (ev.PropertyName == Label.TextProperty.PropertyName)
                            {
                                cachedImageFF.AltText = imgFA.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                            }
                        };
                        // The shimmer is stopped and hidden through BeginInvokeOnMainThread, so
                        // the change runs on the main thread whichever thread raises AfterLoading.
                        cachedImageFF.AfterLoading += (sender, ev) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                shimmer.IsActive = false;
                                shimmer.IsVisible = false;
                            });
                        };
                        // The shimmer animates only while the item's HasImage is true. The image
                        // and the shimmer are shown by the same flag, and the icon container by
                        // FAHasImage.
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.IsActiveProperty, "HasImage");
                        // The image source is the item's Image passed through imageSrcConverter,
                        // bound TwoWay.
                        cachedImageFF.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.TwoWay, imageSrcConverter);
                        cachedImageFF.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");
                        shimmer.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");

                        imgFA.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
                        // The icon glyph is half the image height: an image 60 high gives a font
                        // size of 30.
                        imgFA.CustomFontSize = cachedImageFF.HeightRequest / 2;
                        imgFA.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
                        imgFA.VerticalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.VerticalTextAlignment = TextAlignment.Center;
                        imgFA.HorizontalTextAlignment = TextAlignment.Center;
                        imgFA.SetBinding(Label.TextProperty, "FAImage");
                        imgFA.SetBinding(Label.IsVisibleProperty, "FAHasImage");

                        // The icon container has the image's size, so the centred icon fills the
                        // same area a photo would.
                        StackLayout boxView = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = cachedImageFF.WidthRequest,
                            HeightRequest = cachedImageFF.HeightRequest,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Children =
                            {
                                imgFA
                            }
                        };
                        boxView.SetBinding(Xamarin.Forms.PancakeView.PancakeView.IsVisibleProperty, "FAHasImage");
                        absoluteLayout.Children.Add(boxView);

                        // IsClippedToBounds with a CornerRadius of 5 * reduzeFaktor rounds the
                        // corners of the image, shimmer and icon alike.
                        var bc = new PancakeView
                        {
                            Border = new Border
                            {
                                Thickness = 0,
                                Color = Color.Transparent
                            },
                            CornerRadius = 5 * LayoutSettings.reduzeFaktor,
                            Padding = 0,
                            Content = absoluteLayout,
                            HasShadow = false,
                            IsClippedToBounds = true
                        };

                        img = bc;
                    }
                    // img is still null only if ListPicturesTyp() returns a value other than the
                    // three handled above. In that case the picture column stays empty.
                    if (img != null)
                    {

                        // X is 0 and Y is 0.5, proportional because of YProportional, so the
                        // picture is centred vertically. Width and height of -1 let it keep its
                        // own size (AbsoluteLayout.AutoSize).
                        AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.YProportional);

                        // Added without a position, so it goes into column 0, row 0: the picture
                        // column.
                        itemRow.Children.Add(
                            new AbsoluteLayout { Children = { img } }
                        );
                    }
                }


                // The Auto column holds the favourite star when one is present; otherwise it takes
                // no width. The star column holds the text stack.
                Grid contentGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    ColumnDefinitions = {
                        new ColumnDefinition { Width=GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star},
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                // The star is visible only for items whose IsFavorit is true, but its column space
                // is reserved in all three bonuswelt views.
                if (this is bonusweltUnternehmenListView || this is bonusweltCouponListView || this is bonusweltStempelpassListView)
                {
                    StackLayout starLayout = new StackLayout { Spacing = 0, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };


                    TextLabel starLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);
                    starLabel.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                    starLabel.Text = FontAwesome.FAStar;
                    starLabel.VerticalTextAlignment = TextAlignment.Start;
                    starLabel.SetBinding(Label.IsVisibleProperty, "IsFavorit");
                    starLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainDetailTextColor"));
                    starLayout.Children.Add(starLabel);
                    // The width is 1.2 times the star's font size (a size of 20 gives 24), and the
                    // same value is used as the minimum width, so the text never moves into the
                    // star's space.
                    starLayout.MinimumWidthRequest = starLayout.WidthRequest = starLabel.CustomFontSize * 1.2;
                    // On iOS the star is moved down by 2 to line up with the title text.
                    if (Device.RuntimePlatform == Device.iOS)
                        starLayout.TranslationY = 2;
                    contentGrid.Children.Add(starLayout, 0, 0);

                }

                StackLayout textLayout = new StackLayout();
                textLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                textLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

                // Setting this binding fires the title's Text change, which in photo mode fills
                // the AltText handler above.
                lblTitle.SetBinding(Label.TextProperty, "Title");
                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                if (this is snRankingListView)
                {
                    // In the ranking view each item sets its own title colour.
                    lblTitle.SetBinding(Label.TextColorProperty, "OwnerTextColor");

                }
                if (this is bonusweltGuthabenListView || this is bonusweltCouponListView || this is bonusweltUnternehmenListView || this is bonusweltStempelpassListView)
                {
                    // Bonuswelt titles, including the credit list, may take two lines before they
                    // are truncated.
                    lblTitle.Lines = 2;
                    textLayout.Spacing = 3;
                }

                textLayout.Children.Add(lblTitle);

                // Added only when the subclass reports a subtitle. Each item can still hide it
                // through SubTitleVisible.
                if (ListHasSubtitle())
                {
                    var lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    if (this is personListView)
                    {
                        // Only for the SOLNOREN app variants does the person subtitle wrap onto
                        // several lines.
                        if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
                        {
                            lblSubTitle.LineBreakMode = LineBreakMode.WordWrap;
                        }
                    }
                    lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                    lblSubTitle.SetBinding(Label.IsVisibleProperty, "SubTitleVisible");
                    textLayout.Children.Add(lblSubTitle);
                }

                // Coupon and stamp pass lists add a company name line. All three views add a
                // distance line shown only when DistanceAvailable is true. The Spacing binding
                // then replaces the fixed spacing of 3 set above with each item's own value.
                if (this is bonusweltUnternehmenListView || this is bonusweltCouponListView || this is bonusweltStempelpassListView)
                {
                    if (this is bonusweltCouponListView || this is bonusweltStempelpassListView)
                    {
                        var lblGelbeseite = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                        lblGelbeseite.LineBreakMode = LineBreakMode.TailTruncation;

                        lblGelbeseite.SetBinding(Label.TextProperty, "GelbeseiteName");
                        lblGelbeseite.SetBinding(Label.IsVisibleProperty, "SubVisible");
                        textLayout.Children.Add(lblGelbeseite);
                    }
                    var lblDistance = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblDistance.SetBinding(Label.TextProperty, "Distance");
                    lblDistance.SetBinding(Label.IsVisibleProperty, "DistanceAvailable");
                    textLayout.Children.Add(lblDistance);
                    textLayout.SetBinding(StackLayout.SpacingProperty, "Spacing");

                }
                // Every view except the ranking view gets the arrow added to itemRow.
                if (!(this is snRankingListView))
                {
                    AddArrowToList(itemRow);
                }
                // The italic municipality line is always added as the last line of the text stack;
                // each item controls it through GemeindeNameVisible.
                var lblItal = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItemItalic);
                lblItal.SetBinding(Label.TextProperty, "GemeindeName");
                lblItal.SetBinding(Label.IsVisibleProperty, "GemeindeNameVisible");
                textLayout.Children.Add(lblItal);
                contentGrid.Children.Add(textLayout, 1, 0);

                // The content goes into column 1, next to the picture column.
                itemRow.Children.Add(contentGrid, 1, 0);

                if (collectionvItems != null)
                {
                    // Without a fixed row height the row is Auto-sized. A third column, 1 wide,
                    // holds a transparent box with the ListItem height, so the row is never
                    // shorter than that height.
                    if (!collectionvItems.setRowHeight) // Workaround
                    {
                        itemRow.ColumnDefinitions.Add(
                                        new ColumnDefinition { Width = 1 });
                        var noop = new BoxView { BackgroundColor = Color.Transparent, HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) };
                        itemRow.Children.Add(noop, itemRow.ColumnDefinitions.Count - 1, 0);
                    }
                    // Collection view mode uses the Grid itself as the row.
                    return itemRow;
                }


                // List view mode needs a Cell rather than a plain view, so the Grid is wrapped in
                // a ViewCell.
                ViewCell mlvc = new ViewCell { View = itemRow };

                return mlvc;
            });
        }
    }
}
