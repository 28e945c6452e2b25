/*
 * Builds the filter overlay, list-row templates and query-string parameters for an abstract
 * master-detail view. AddFilter creates a hidden full-size panel with a header, a scrollable area,
 * and a footer holding a reset label and an apply label, then appends the panel to alRootLayout.
 * The panel's slFilterContent starts empty; the reset handler walks it, resets the filter controls
 * it finds, and recomputes the count shown in lblBadge. getUrlParameter turns _loaderData into a
 * query fragment, and the title getters fall back when no value is set. getPersonItemTemplateItem
 * and getSimpleItemTemplate both end with AddArrowToList, which appends a trailing arrow column to
 * whatever columns the row already has.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Text;
using FFImageLoading;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts;
using Newtonsoft.Json;
using Syncfusion.SfListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Builds the filter panel and adds it to alRootLayout, so alRootLayout must exist before
        /// this runs; calling it again adds a second panel and replaces the slFilter,
        /// slFilterContent, slFooterFilter and lblDelFilter references.
        /// </summary>
        public void AddFilter()
        {
            slFilter = new StackLayout();
            slFilter.IsVisible = false;
            // The panel starts invisible and moved down by twice the app container height, so it
            // stays out of view until both IsVisible and TranslationY are changed.
            slFilter.TranslationY = 2 * LayoutSettings.appContainerHeight;
            slFilter.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            // The auto-height header and footer take their own heights, and the star row gives the
            // scrollable content all the height that remains.
            var root = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
            };
            var slFilterInnerHeader = new StackLayout
            {
                Spacing = 0,
                MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle)
            };
            var lblFilter = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle, null);
            lblFilter.Text = AppResourceTexts.lblFilter;
            lblFilter.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblFilter.VerticalTextAlignment = TextAlignment.Center;
            slFilterInnerHeader.Children.Add(lblFilter);
            root.Children.Add(slFilterInnerHeader, 0, 0);

            // The panel is created empty here; the reset handler below only acts on controls added
            // to this layout.
            slFilterContent = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            var svFilter = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = this.slFilterContent
            };
            root.Children.Add(svFilter, 0, 1);


            // In kiosk landscape the footer is half a list-item height, so a list item of 80 gives
            // a 40 footer; otherwise it uses the top/bottom bar height.
            slFooterFilter = new StackLayout
            {
                Spacing = 0,
                MinimumHeightRequest = LayoutSettings.isKioskLandscape ? (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2) : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                HeightRequest = LayoutSettings.isKioskLandscape ? (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2) : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            slFooterFilter.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));

            // The auto column sizes to the reset label and the star column takes the rest, where
            // the apply label is right-aligned.
            var slFilterInnerFooter = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Star },
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
                Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 0, 20 * LayoutSettings.reduzeFaktor, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The reset label starts hidden and outside the accessibility tree, so tapping it
            // works only once its visibility is turned on.
            lblDelFilter = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed, null);
            lblDelFilter.IsVisible = false;
            lblDelFilter.LineBreakMode = LineBreakMode.TailTruncation;
            lblDelFilter.VerticalTextAlignment = TextAlignment.Center;
            lblDelFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            lblDelFilter.Text = AppResourceTexts.lblFilterLoeschen;
            AutomationProperties.SetIsInAccessibleTree(lblDelFilter, false);
            TapGestureRecognizer lblDelFilterTct = new TapGestureRecognizer();
            lblDelFilterTct.Tapped += (s, e) =>
            {
                // With no content children nothing is reset, and the badge is left unchanged.
                if (slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any())
                {
                    int badgeCount = 0;
                    // The type checks compare exact types, so only FilterCombo and
                    // FilterUmkreisSlider controls that sit directly in a Grid inside a top-level
                    // Grid are reset; subclasses, other wrappers and other nesting depths are
                    // skipped.
                    foreach (var item in slFilterContent.Children)
                    {
                        if (item.GetType() == typeof(Grid))
                        {
                            if (((Grid)item).Children != null)
                            {
                                foreach (var item2 in ((Grid)item).Children)
                                {
                                    if (item2.GetType() == typeof(Grid))
                                    {
                                        if (((Grid)item2).Children != null)
                                        {
                                            foreach (var item3 in ((Grid)item2).Children)
                                            {
                                                if (item3.GetType() == typeof(FilterCombo))
                                                {
                                                    // Multi-select combos are cleared by setting
                                                    // SelectedIndices to null, and single-select combos
                                                    // go back to their first entry.
                                                    if (((FilterCombo)item3).IsMultiselect)
                                                    {
                                                        ((FilterCombo)item3).SelectedIndices = null;
                                                    }
                                                    else
                                                    {
                                                        ((FilterCombo)item3).SelectedIndex = 0;
                                                        // After the reset, a single-select combo still
                                                        // counts toward the badge only if its first entry's
                                                        // value parses to a positive integer: a first value
                                                        // of "0" or a non-numeric value adds nothing, while
                                                        // "5" adds one.
                                                        int pId = 0;
                                                        if (((FilterCombo)item3).SelectedItem != null && Int32.TryParse(((FilterCombo)item3).SelectedItem.Value.ToString(), out pId) && pId > 0)
                                                        {
                                                            badgeCount++;
                                                        }
                                                    }
                                                }
                                                // Sliders are set back to a fixed value and never
                                                // add to the badge count.
                                                if(item3.GetType() == typeof(FilterUmkreisSlider))
                                                {
                                                    ((FilterUmkreisSlider)item3).Value = 100;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    if (lblBadge != null)
                    {
                        // The badge is updated on the main thread. Text is capped at "9+" while
                        // Value keeps the real count, so 12 shows "9+" with Value 12, and a count
                        // of 0 hides the badge.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lblBadge.Value = badgeCount;
                            lblBadge.Text = badgeCount > 9 ? "9+" : badgeCount.ToString();
                            lblBadge.IsVisible = badgeCount > 0;
                        });
                    }
                }
            };
            lblDelFilter.GestureRecognizers.Add(lblDelFilterTct);
            slFilterInnerFooter.Children.Add(lblDelFilter, 0, 0);

            TextLabel lblBtn = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed, null);
            lblBtn.LineBreakMode = LineBreakMode.TailTruncation;
            lblBtn.VerticalTextAlignment = TextAlignment.Center;
            lblBtn.HorizontalTextAlignment = TextAlignment.End;
            lblBtn.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
            lblBtn.Text = AppResourceTexts.lblAnwenden;
            TapGestureRecognizer lblBtnTct = new TapGestureRecognizer();
            // Apply has no logic of its own here; it only calls OnBackButtonPressed.
            lblBtnTct.Tapped += (s, e) =>
            {
                OnBackButtonPressed();
            };
            lblBtn.GestureRecognizers.Add(lblBtnTct);
            slFilterInnerFooter.Children.Add(lblBtn, 1, 0);

            slFooterFilter.Children.Add(slFilterInnerFooter);

            root.Children.Add(slFooterFilter, 0, 2);

            slFilter.Children.Add(root);


            // Proportional bounds of (0,0,1,1) with all flags set make the panel cover the whole
            // of alRootLayout.
            AbsoluteLayout.SetLayoutBounds(slFilter, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(slFilter, AbsoluteLayoutFlags.All);
            alRootLayout.Children.Add(slFilter);
        }


        /// <summary>
        /// Each parameter is written with a leading '&amp;'. With DetailOnr 12, DetailOnrGnr 0,
        /// KatId "7" and an empty KalenderTyp, the result is "&amp;onr=12&amp;cid=7". The result is
        /// an empty string when _loaderData is null or no field is set.
        /// </summary>
        public virtual String getUrlParameter()
        {
            if (_loaderData == null)
            {
                return "";
            }

            StringBuilder sbReturn = new StringBuilder();
            if (_loaderData.DetailOnr > 0)
            {
                sbReturn.AppendFormat("&onr={0}", _loaderData.DetailOnr);
                // onrgnr is written only inside the onr branch, so a positive DetailOnrGnr is
                // dropped when DetailOnr is not positive.
                if (_loaderData.DetailOnrGnr > 0)
                {
                    sbReturn.AppendFormat("&onrgnr={0}", _loaderData.DetailOnrGnr);
                }
            }

            if (!String.IsNullOrEmpty(_loaderData.KatId))
            {
                sbReturn.AppendFormat("&cid={0}", _loaderData.KatId);
            }

            if (!String.IsNullOrEmpty(_loaderData.KalenderTyp))
            {
                sbReturn.AppendFormat("&tid={0}", _loaderData.KalenderTyp);
            }

            return sbReturn.ToString();
        }

        /// <summary>
        /// The base version throws, so any subclass that wires this handler must override it.
        /// </summary>
        protected virtual void DoSwitchContent(object sender, EventArgs e)
        {
            throw new Exception("--funktion muss überladen werden--");
        }

        public virtual bool CanShare() {
            return false;
        }
        /// <summary>
        /// A fixed placeholder is returned when no tracking title has been set.
        /// </summary>
        public override string getTrackingTitle()
        {
            return _trackingTitle ?? "-unkown-";
        }

        /// <summary>
        /// Only null falls back to the base title; an empty string is returned as it is.
        /// </summary>
        public override string getPageTitle()
        {
            if (_pageTitle == null)
            {
                return base.getPageTitle();
            }
            return _pageTitle;
        }
        /// <summary>
        /// Returns a template whose factory builds a new cell each time it runs. even chooses the
        /// background color key, showPartei adds a third text line, and showImage adds a leading
        /// image column. After AddArrowToList the columns are [image, star, arrow] with an image,
        /// or [star, arrow] without one.
        /// </summary>
        protected DataTemplate getPersonItemTemplateItem(bool even, bool showPartei = false, bool showImage = true)
        {
            return new DataTemplate(() =>
            {
                var itemRow = new Grid();
                if (showImage)
                {
                    itemRow.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition {Width = (GridLength)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing)},
                        new ColumnDefinition(),
                    };
                }
                else
                {
                    itemRow.ColumnDefinitions = new ColumnDefinitionCollection()
                    {
                        new ColumnDefinition(),
                    };

                }
                itemRow.RowDefinitions = new RowDefinitionCollection()
                {
                    new RowDefinition {Height = (GridLength)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)},
                };
                itemRow.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                // The left content padding is applied only without an image, because the image
                // column already supplies its own width and spacing.
                itemRow.Padding = new Thickness(showImage ? 0 : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                // The image is created in every case because the title handler below captures it,
                // but it is placed in the row only when showImage is true.
                CachedImageFF img = new CachedImageFF();
                if (showImage)
                {
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    img.HeightRequest = img.HeightRequest - 1;
                }
                if (showImage)
                {
                    // The shimmer is sized to the image and added to the same AbsoluteLayout
                    // before it, so it sits underneath and shows as a placeholder while the image
                    // loads.
                    var shimmer = new Syncfusion.XForms.Shimmer.SfShimmer();
                    var boxview = new Grid()
                    {
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Star }
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Star },
                        },
                    };

                    var bv = new BoxView
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                    };
                    bv.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    boxview.Children.Add(bv, 0, 0);

                    shimmer.CustomView = boxview;
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                    shimmer.WidthRequest = img.WidthRequest;
                    shimmer.HeightRequest = img.HeightRequest;


                    AbsoluteLayout aslImg = new AbsoluteLayout();
                    aslImg.Children.Add(shimmer);
                    aslImg.Children.Add(img);


                    // Once the image has loaded, the shimmer is stopped and hidden on the main
                    // thread.
                    img.AfterLoading += (sender, ev) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            shimmer.IsActive = false;
                            shimmer.IsVisible = false;
                        });
                    };

                    // The shimmer and the image are both bound to HasImage, so an item without an
                    // image hides both and leaves the image column empty.
                    shimmer.SetBinding(Syncfusion.XForms.Shimmer.SfShimmer.IsActiveProperty, "HasImage");
                    img.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                    // The image URL comes from the item's "Image" property, passed through the
                    // converter ezf.
                    img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, ezf);
                    shimmer.SetBinding(VisualElement.IsVisibleProperty, "HasImage");
                    // Width and height of -1 let the block size itself, and YProportional with Y
                    // set to 0.5 centers it vertically in the row.
                    AbsoluteLayout.SetLayoutBounds(aslImg, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(aslImg, AbsoluteLayoutFlags.YProportional);

                    itemRow.Children.Add(new AbsoluteLayout
                    {
                        Children =
                        {
                            aslImg
                        }
                    }, 0, 0);
                }
                StackLayout inner = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, null);
                // The image's alt text is rebuilt every time the bound title changes, so it
                // follows the item when the cell is reused. On iOS the text prefix is left out, so
                // the result is a single space followed by the title.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        if (showImage)
                        {
                            img.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                        }
                    }
                };

                lblTitle.SetBinding(Label.TextProperty, "Title");
                inner.Children.Add(lblTitle);
                TextLabel lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null);
                lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                lblSubTitle.SetBinding(VisualElement.IsVisibleProperty, "SubTitleVisible");
                inner.Children.Add(lblSubTitle);
                if (showPartei)
                {
                    TextLabel lblSubParteiTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null);
                    lblSubParteiTitle.SetBinding(Label.TextProperty, "ParteiBez");
                    lblSubParteiTitle.SetBinding(VisualElement.IsVisibleProperty, "ParteiBezVisible");
                    inner.Children.Add(lblSubParteiTitle);
                }

                // Text goes in column 1 next to the image, or in column 0 when the row has no
                // image.
                itemRow.Children.Add(inner, showImage ? 1 : 0, 0);

                // The arrow must be added after the row's own columns are defined, because
                // AddArrowToList places it in the last column.
                AddArrowToList(itemRow);

                return new ViewCell
                {
                    View = itemRow,
                };
            });
        }
        /// <summary>
        /// Builds the same title and subtitle cell as the person template, without an image or
        /// party line: one star column, which becomes [star, arrow] after AddArrowToList.
        /// </summary>
        protected DataTemplate getSimpleItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                var itemRow = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(),
                    }
                };
                itemRow.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd"));

                itemRow.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);

                StackLayout inner = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, null);
                lblTitle.SetBinding(Label.TextProperty, "Title");
                inner.Children.Add(lblTitle);
                TextLabel lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem, null);
                lblSubTitle.SetBinding(Label.TextProperty, "SubTitle");
                lblSubTitle.SetBinding(VisualElement.IsVisibleProperty, "SubTitleVisible");
                inner.Children.Add(lblSubTitle);

                itemRow.Children.Add(inner, 0, 0);
                AddArrowToList(itemRow);

                return new ViewCell
                {
                    View = itemRow,
                };
            });
        }

        /// <summary>
        /// Appends an auto-width column and puts a chevron in row 0 of it. Calling this twice on
        /// one row adds two arrow columns.
        /// </summary>
        protected void AddArrowToList(Grid itemRow)
        {
            itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            FontAwesomeIconTextLabel rightArr = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge, null);
            rightArr.Text = FontAwesome.FAChevronRight;
            rightArr.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
            rightArr.VerticalOptions = LayoutOptions.Center;
            rightArr.HorizontalOptions = LayoutOptions.Center;
            rightArr.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
            // The chevron is decorative only, so it is hidden from screen readers.
            AutomationProperties.SetIsInAccessibleTree(rightArr, false);
            // Count minus one addresses the column added just above, whatever number of columns
            // the row had before.
            itemRow.Children.Add(rightArr, itemRow.ColumnDefinitions.Count - 1, 0);
        }
    }
}
