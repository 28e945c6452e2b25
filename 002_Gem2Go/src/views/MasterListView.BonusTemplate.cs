/*
 * Builds the row template that MasterListView lists use to show their items. A DataTemplate
 * factory assembles a two-column Grid. The first column holds an optional leading visual: a date
 * badge, a ranking badge, or a photo with a shimmer placeholder and an icon fallback. The second
 * column holds a stack of bound text labels. What the row contains depends on the concrete
 * subclass (tested with `is`), on ListPicturesTyp() and ListHasSubtitle(), and on whether
 * collectionvItems is set. Every label and image is bound by property name, so item classes must
 * expose the names used here (Title, SubTitle, HasImage, Image, FAImage, Distance and so on).
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PancakeView;
using Xamarin.Essentials;

using gem2go.data.sql;

using Gem2Go.Contracts;
using Gem2Go.Contracts.Api;

using Syncfusion.XForms.ComboBox;

namespace Gem2Go.views {
    public abstract partial class MasterListView : ViewContainer {

        /// <summary>
        /// The even flag chooses between ColorBackgroundEven and ColorBackgroundOdd for the row and
        /// the shimmer. The factory lambda runs each time the template creates a view, so
        /// conditions such as the check on Items[0] are read at that moment and not when
        /// BonusTemplate is called.
        /// </summary>
        private DataTemplate BonusTemplate(bool even) {
            DataTemplate dt;
            return dt = new DataTemplate(() => {
                // Left padding is ContentSpacingLeft halved for the three bonuswelt list views;
                // with a setting of 20 those lists get 10 and all others get 20. Right padding
                // drops to zero for bonusweltCouponListView or when the first item is a
                // bonusWalletCouponItem. The null and Any() checks guard the Items[0] access, and
                // only the first item's type is inspected.
                Grid itemRow = new Grid() {
                    RowSpacing = (0),
                    ColumnSpacing = (0),
                    Padding = new Thickness(
                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) / ((this is bonusweltCouponListView || this is bonusweltStempelpassListView || this is bonusweltUnternehmenListView) ? 2 : 1),
                        0,
                        (this is bonusweltCouponListView || (Items != null && Items.Any()  && Items[0].GetType() == typeof(bonusWalletCouponItem)) ? 0 : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)),
                        0),
                    ColumnDefinitions =
                        {
                            new ColumnDefinition {
                                // Both branches of the inner conditional yield the ListImage
                                // width, so any leading visual gets the same column width. With
                                // eListImageTyp.None the column is 0 wide and the text column
                                // takes the whole row.
                                Width = (ListPicturesTyp()!=eListImageTyp.None ? ( ListPicturesTyp() == eListImageTyp.Foto ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage) ) : 0 )
                            },
                            new ColumnDefinition()
                    },
                };
                // The background comes from a ThemeColor binding rather than a fixed value, so a
                // theme change recolours rows that already exist.
                itemRow.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                // In the collection-view path, a fixed ListItem height is used when setRowHeight
                // is true; otherwise the row is Auto and grows with its content.
                if (collectionvItems != null) {
                    itemRow.RowDefinitions = new RowDefinitionCollection {
                        new RowDefinition { Height = (collectionvItems.setRowHeight ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) : GridLength.Auto )
                        }
                    };
                } else {
                    // In the ListView path the single row starts at its default height. It
                    // switches to Auto only when lvItems allows uneven rows, so this path depends
                    // on lvItems being set whenever collectionvItems is null.
                    itemRow.RowDefinitions = new RowDefinitionCollection {
                        new RowDefinition (),
                    };
                    // Both non-null platform callbacks do the same thing. The two remaining
                    // platform slots keep the default row height.
                    DeviceExtensions.OnPlatform(
                        () => {
                            if (lvItems.HasUnevenRows) {
                                itemRow.RowDefinitions[0].Height = GridLength.Auto;
                            }
                        },
                        null,
                        () => {
                            if (lvItems.HasUnevenRows) {
                                itemRow.RowDefinitions[0].Height = GridLength.Auto;
                            }
                        },
                        null);
                }
                // The title label is created before the image branches because the Foto branch
                // subscribes to its text changes to build alt text. Its Title binding is only set
                // further down.
                TextLabel
                    lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);

                if (ListPicturesTyp() != eListImageTyp.None) {

                    // If ListPicturesTyp() returns a value none of the branches below handle,
                    // itemImage stays null and column 0 stays empty.
                    View itemImage= null;
                    if (ListPicturesTyp() == eListImageTyp.Datum) {
                        // The date badge stacks the day over the month in one star column, with a
                        // small left inset scaled by reduzeFaktor.
                        Grid gr = new Grid() {
                            RowSpacing = (0),
                            ColumnSpacing = (0),
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                },
                            },
                            Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, (0), (0), (0)),
                            RowDefinitions =
                                {
                                    new RowDefinition (),
                                    new RowDefinition ()
                                }
                        };
                        TextLabel
                            labelListDate = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        labelListDate.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorDetailText)));
                        // Day and month both read DateListViewDate through
                        // listSourceValueConverter, using "dd" or "MM" as the converter parameter.
                        // The "{0}." format appends a period, so a converter result of "05" is
                        // shown as "05.".
                        labelListDate.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, listSourceValueConverter, "dd", "{0}.", null));
                        labelListDate.HorizontalOptions = LayoutOptions.Center;
                        // The day is pinned to the bottom of its row and the month to the top of
                        // its row, which keeps the two lines close together at the middle of the
                        // badge.
                        labelListDate.VerticalOptions = LayoutOptions.End;
                        gr.Children.Add(
                            labelListDate,
                            0, 0
                        );
                        TextLabel
                            labelListMonth = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        labelListMonth.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorDetailText)));
                        labelListMonth.SetBinding(Label.TextProperty, new Binding("DateListViewDate", BindingMode.OneWay, listSourceValueConverter, "MM", "{0}.", null));
                        labelListMonth.HorizontalOptions = LayoutOptions.Center;
                        labelListMonth.VerticalOptions = LayoutOptions.Start;
                        gr.Children.Add(
                            labelListMonth,
                            0, 1
                        );
                        ExtendedFrame ef = new ExtendedFrame() {
                            Content = gr,
                            BackgroundColor = Color.Transparent,
                            BorderWidth = 1,
                            BorderRadius = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = (0)
                        };
                        ef.SetBinding(ExtendedFrame.OutlineColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorDetailText)));
                        // The badge is square at one eighth of the container width; a 400-unit
                        // container gives a 50 by 50 frame.
                        ef.WidthRequest = LayoutSettings.appContainerWidth * 0.125;
                        ef.HeightRequest = LayoutSettings.appContainerWidth * 0.125;
                        itemImage = ef;
                    } else if (ListPicturesTyp() == eListImageTyp.Ranking) {
                        // The ranking badge shows the item's Ranking in a single centred cell. The
                        // text and the 2-wide outline both use ColorAction.
                        Grid gr = new Grid() {
                            RowSpacing = (0),
                            ColumnSpacing = (0),
                            ColumnDefinitions =
                            {
                                new ColumnDefinition
                                {
                                    Width = new GridLength(1, GridUnitType.Star)
                                },
                            },
                            Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, (0), (0), (0)),
                            RowDefinitions = { new RowDefinition () },
                        };
                        TextLabel
                            labelListRanking = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListRankingItem);
                        labelListRanking.SetBinding(Label.TextProperty, new Binding("Ranking"));
                        labelListRanking.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorAction)));
                        labelListRanking.HorizontalOptions = LayoutOptions.Center;
                        labelListRanking.VerticalOptions = LayoutOptions.Center;
                        gr.Children.Add(
                            labelListRanking,
                            0, 0
                        );
                        ExtendedFrame ef = new ExtendedFrame() {
                            Content = gr,
                            BorderWidth = 2,
                            BorderRadius = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = (0)
                        };
                        ef.SetBinding(ExtendedFrame.OutlineColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorAction)));
                        ef.WidthRequest = LayoutSettings.appContainerWidth * 0.125;
                        ef.HeightRequest = LayoutSettings.appContainerWidth * 0.125;
                        itemImage = ef;
                    } else if (ListPicturesTyp() == eListImageTyp.Foto) {
                        // The photo branch layers three children in an AbsoluteLayout in this
                        // order: the shimmer placeholder, the cached image, then the icon stack.
                        // Later children draw over earlier ones, and the PancakeView clips all of
                        // them to rounded corners.
                        CachedImageFF img = new CachedImageFF() {
                            Aspect = (Aspect.AspectFill)
                        };
                        LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImageWithCorners);
                        // The image is made one unit shorter than the layout setting. The shimmer
                        // and the icon stack copy this reduced height and width below, so this
                        // line must stay ahead of those copies.
                        img.HeightRequest = img.HeightRequest - 1;

                        BoxView shimmerBackground = new BoxView {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        shimmerBackground.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                        Syncfusion.XForms.Shimmer.SfShimmer shimmer = new Syncfusion.XForms.Shimmer.SfShimmer() {
                            CustomView = new Grid() {
                                ColumnDefinitions = {
                                    new ColumnDefinition  {
                                        Width = GridLength.Star
                                    }
                                },
                                RowDefinitions = {
                                    new RowDefinition  {
                                        Height = GridLength.Star
                                    }
                                },
                                Children = {
                                    shimmerBackground
                                }
                            },
                        };
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                        shimmer.WidthRequest = img.WidthRequest;
                        shimmer.HeightRequest = img.HeightRequest;

                        AbsoluteLayout layout = new AbsoluteLayout();
                        layout.Children.Add(shimmer);
                        layout.Children.Add(img);

                        FontAwesomeIconTextLabel imgFA = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);

                        // Alt text follows the title. Whenever lblTitle's Text changes, the image
                        // and the icon both get the title, prefixed with the sprbildfor resource
                        // text on platforms other than iOS.
                        lblTitle.PropertyChanged += (sender, ev) => {
                            if (ev.PropertyName == Label.TextProperty.PropertyName) {
                                img.AltText = imgFA.AltText = ( ( ( Device.RuntimePlatform != Device.iOS ) ? ( AppResourceTexts.sprbildfor + " " ) : "" ) + " " + lblTitle.Text );
                            }
                        };

                        // AfterLoading is handled on the main thread because it changes UI
                        // properties. Once the image has loaded, the shimmer stops animating and
                        // is hidden.
                        img.AfterLoading += delegate (object sender, EventArgs e) {                            
                            Device.BeginInvokeOnMainThread(() => {
                                shimmer.IsActive = false;
                                shimmer.IsVisible = false;
                            });
                        };

                        // The shimmer animates only for items whose HasImage is true, and it
                        // shares HasImage with the image for visibility. Items without an image
                        // show neither.
                        shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.IsActiveProperty, new Binding("HasImage"));

                        img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, imageSrcConverter);
                        img.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage", BindingMode.OneWay);
                        shimmer.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage", BindingMode.OneWay);
                        imgFA.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
                        // The fallback icon's font is half the image height; an image 59 high gets
                        // a 29.5 font size.
                        imgFA.CustomFontSize = ((img.HeightRequest) / 2);
                        imgFA.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorListArrow)));
                        imgFA.VerticalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.VerticalTextAlignment = TextAlignment.Center;
                        imgFA.HorizontalTextAlignment = TextAlignment.Center;
                        // The icon glyph comes from FAImage. Both the label and its wrapping stack
                        // are shown only when FAHasImage is true, so they cover the image area
                        // only for items that use an icon.
                        imgFA.SetBinding(Label.TextProperty, "FAImage", BindingMode.OneWay);
                        imgFA.SetBinding(CachedImageFF.IsVisibleProperty, "FAHasImage", BindingMode.OneWay);
                        StackLayout sl = new StackLayout() {
                            Spacing = (0),
                        };

                        sl.WidthRequest = img.WidthRequest;
                        sl.HeightRequest = img.HeightRequest;

                        sl.VerticalOptions = LayoutOptions.FillAndExpand;
                        sl.HorizontalOptions = LayoutOptions.FillAndExpand;

                        sl.SetBinding(CachedImageFF.IsVisibleProperty, "FAHasImage", BindingMode.OneWay);
                        sl.Children.Add(imgFA);
                        layout.Children.Add(sl);

                        PancakeView img_pv = new PancakeView() {
                            Border = new Border {
                                Thickness = 0,
                                Color = Color.Transparent
                            },
                            CornerRadius = (5 * LayoutSettings.reduzeFaktor),
                            Padding = (0),
                            Content = layout,
                            HasShadow = false,
                            IsClippedToBounds = true
                        };
                        itemImage = img_pv;
                    }
                    if (itemImage != null) {
                        // The leading visual is centred vertically in its cell: y is 0.5 under the
                        // YProportional flag, and the -1 width and height let it keep its own
                        // requested size.
                        AbsoluteLayout.SetLayoutBounds(itemImage, new Rectangle(0, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(itemImage, AbsoluteLayoutFlags.YProportional);

                        itemRow.Children.Add(new AbsoluteLayout {
                            Children = { itemImage }
                        }, 0, 0);
                    }
                }

                // grItems uses an Auto column for the favourite star and a star column for the
                // text. In views without the star the first column collapses to nothing.
                Grid grItems = new Grid() {
                    RowSpacing = (0),
                    ColumnSpacing = (0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width =  GridLength.Auto },
                        new ColumnDefinition { Width =  GridLength.Star }
                    },
                    VerticalOptions = (LayoutOptions.CenterAndExpand)
                };

                // Only the three bonuswelt list views get a favourite star, which is visible when
                // the item's IsFavorit is true.
                if (this is bonusweltUnternehmenListView || this is bonusweltCouponListView || this is bonusweltStempelpassListView) {
                    StackLayout sl = new StackLayout() {
                        Spacing = (0),
                        HorizontalOptions = (LayoutOptions.FillAndExpand),
                        VerticalOptions = (LayoutOptions.FillAndExpand),
                    };
                    TextLabel lblFav = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItemWorlds);
                    lblFav.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                    lblFav.Text = FontAwesome.FAStar;
                    lblFav.VerticalTextAlignment = TextAlignment.Start;
                    lblFav.SetBinding(Label.IsVisibleProperty, "IsFavorit", BindingMode.OneWay);
                    lblFav.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorBonusWeltMainDetailTextColor)));
                    sl.Children.Add(lblFav);
                    // The star column is 1.2 times the glyph's font size, so a 20-unit font gives
                    // a 24-wide column. On iOS the star is also shifted down by 2.
                    sl.MinimumWidthRequest = sl.WidthRequest = ( lblFav.CustomFontSize * 1.2 );
                    if (Device.RuntimePlatform == Device.iOS) {
                        sl.TranslationY = 2;
                    }
                    grItems.Children.Add(sl, 0, 0);
                }

                StackLayout itemStack = new StackLayout() {
                    VerticalOptions = (LayoutOptions.CenterAndExpand),
                    HorizontalOptions = (LayoutOptions.FillAndExpand),
                };
                // The title always binds Title and is truncated at the end when it is too long for
                // the space.
                lblTitle.SetBinding(Label.TextProperty, new Binding("Title"));
                lblTitle.LineBreakMode = LineBreakMode.TailTruncation;


                // In the ranking list the title colour comes from each item's OwnerTextColor
                // rather than the theme, so items there must expose that property.
                if (this is snRankingListView) {
                    lblTitle.SetBinding(Label.TextColorProperty, new Binding(nameof(snGuthabenRankingItem.OwnerTextColor)));

                }
                // The bonuswelt lists allow two title lines and use a spacing of 3 between text
                // lines.
                if (this is bonusweltGuthabenListView || this is bonusweltCouponListView || this is bonusweltUnternehmenListView || this is bonusweltStempelpassListView) {
                    lblTitle.Lines = 2;
                    itemStack.Spacing = 3;
                }
                itemStack.Children.Add(lblTitle);
                // The subtitle is added only when the view reports ListHasSubtitle(), and each
                // item can still hide it through SubTitleVisible.
                if (ListHasSubtitle()) {
                    TextLabel
                        lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    if (this is personListView) {
                        // For personListView in the FensaRen app modes, the subtitle wraps at word
                        // boundaries.
                        if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell) {
                            lblSubTitle.LineBreakMode = LineBreakMode.WordWrap;
                        }
                    }
                    lblSubTitle.SetBinding(Label.TextProperty, new Binding("SubTitle"));
                    lblSubTitle.SetBinding(Label.IsVisibleProperty, new Binding("SubTitleVisible"));
                    itemStack.Children.Add(lblSubTitle);
                }
                // The three bonuswelt lists get extra lines. Coupon and Stempelpass lists add
                // GelbeseiteName (shown per SubVisible), and all three add Distance (shown per
                // DistanceAvailable).
                if (this is bonusweltUnternehmenListView || this is bonusweltCouponListView || this is bonusweltStempelpassListView) {
                    if (this is bonusweltCouponListView || this is bonusweltStempelpassListView) {
                        TextLabel
                            lblYellowPageTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                        lblYellowPageTitle.LineBreakMode = LineBreakMode.TailTruncation;
                        lblYellowPageTitle.SetBinding(Label.TextProperty, new Binding("GelbeseiteName"));
                        lblYellowPageTitle.SetBinding(Label.IsVisibleProperty, new Binding("SubVisible"));
                        itemStack.Children.Add(lblYellowPageTitle);
                    }
                    TextLabel
                        lblSubTitle1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblSubTitle1.SetBinding(Label.TextProperty, new Binding("Distance"));
                    lblSubTitle1.SetBinding(Label.IsVisibleProperty, new Binding("DistanceAvailable"));
                    itemStack.Children.Add(lblSubTitle1);
                    // Binding Spacing to the item lets each item set its own value, which replaces
                    // the 3 assigned above once the binding context is applied.
                    itemStack.SetBinding(StackLayout.SpacingProperty, new Binding("Spacing"));
                }
                // AddArrowToList receives the outer row for every view except snRankingListView.
                if (!( this is snRankingListView )) {
                    AddArrowToList(itemRow);
                }

                // The italic GemeindeName line is added last, so it sits below every other text
                // line. It appears only when the item's GemeindeNameVisible is true.
                TextLabel gemeindeLabel= LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItemItalic);
                gemeindeLabel.SetBinding(Label.TextProperty, new Binding("GemeindeName"));
                gemeindeLabel.SetBinding(Label.IsVisibleProperty, new Binding("GemeindeNameVisible"));
                itemStack.Children.Add(gemeindeLabel);
                
                grItems.Children.Add(itemStack, 1, 0);
                // Column 1 of the outer row takes the whole text block; column 0 holds the leading
                // visual, if there is one.
                itemRow.Children.Add(grItems,1,0 );

                // The collection-view path returns the Grid itself. When setRowHeight is false,
                // the row height is Auto.
                if (this.collectionvItems != null) {
                    if (!collectionvItems.setRowHeight) {
                        // A transparent BoxView in an extra 1-wide column requests the ListItem
                        // height. This keeps an Auto row at least that tall while still letting
                        // taller content grow it.
                        itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = (1) });
                        itemRow.Children.Add(
                            new BoxView {
                                BackgroundColor = Color.Transparent,
                                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)
                            },
                            itemRow.ColumnDefinitions.Count - 1, 0);
                    }
                    return itemRow;
                } else {
                    // A ListView needs cells, so in this path the row is wrapped in a ViewCell.
                    return new ViewCell { View = itemRow };
                }
            });
        }
    }
}
