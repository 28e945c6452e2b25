/*
 * Builds the data template for list rows in MasterListView and its subclasses. The factory runs
 * once for each row the list creates. It lays out a two-column grid: the first column holds an
 * optional leading visual chosen by ListPicturesTyp(), which is a day/month badge, a framed
 * ranking number, or a photo with a shimmer placeholder and an icon fallback. The second column
 * stacks the bound title, subtitles and rows that only certain subclasses get. Runtime `is` checks
 * against the concrete subclass add extra columns, labels or a push switch. The template yields a
 * bare Grid when collectionvItems is set, and otherwise a ViewCell wrapping that grid for lvItems.
 */
using FFImageLoading.Forms;
using Syncfusion.SfComboBox.XForms;
using Syncfusion.XForms.Shimmer;
using Syncfusion.XForms.TextInputLayout;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Gem2Go.views.MasterListView;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// Every child is bound by property name to the row's binding context, so the item type
        /// must expose the names used below (Title, SubTitle, HasImage and so on).
        /// ListPicturesTyp() is called again for each row, so the image kind is read whenever a row
        /// is built.
        /// </summary>
        DataTemplate itemTemplate()
        {
            // Captured by the factory closure and read for the row background and the shimmer
            // colors. Nothing in this method changes it, so each row built here binds the
            // ColorBackgroundEven key.
            bool even = true;
            return new DataTemplate(() =>
            {
                // Zero spacing means the column widths and the row padding alone set the gap
                // between the leading visual and the text.
                Xamarin.Forms.Grid itemRow = new Xamarin.Forms.Grid { RowSpacing = 0, ColumnSpacing = 0 };
                itemRow.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>((even) ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                // Photos start flush at the left edge, while every other image kind, including
                // none, gets ContentSpacingLeft. The right padding applies in all cases.
                itemRow.Padding = new Thickness((ListPicturesTyp() != eListImageTyp.Foto) ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) : 0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                // Column 0 width by image kind: None gives 0, Foto gives ListImageWithSpaceing,
                // and any other kind (Datum, Ranking) gives ListImagePlaceholder. Column 1 has no
                // width set, so it takes the remaining space as a star column.
                itemRow.ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection()
                {
                    new Xamarin.Forms.ColumnDefinition { Width=((ListPicturesTyp() != eListImageTyp.None) ? ((ListPicturesTyp() == eListImageTyp.Foto) ? LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing) : LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImagePlaceholder)) : 0) },
                    new Xamarin.Forms.ColumnDefinition
                    {}
                };

                // In the collection path the single row either has the fixed ListItem height or
                // sizes to its content (Auto) when setRowHeight is false. The filler added near
                // the end then gives the Auto case a minimum height.
                if (collectionvItems != null)
                    itemRow.RowDefinitions = new Xamarin.Forms.RowDefinitionCollection
                                {new Xamarin.Forms.RowDefinition {   Height=(collectionvItems.setRowHeight?LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem):Xamarin.Forms.GridLength.Auto) } };
                else
                {
                    // In the ListView path the row starts as a star row, which fills the height
                    // the cell gets.
                    itemRow.RowDefinitions = new Xamarin.Forms.RowDefinitionCollection { new Xamarin.Forms.RowDefinition { } };

                    // Device.OnPlatform runs the first action on iOS and the third on the Windows
                    // platform; Android gets null and keeps the star row. With uneven rows the row
                    // must size to its content, so it switches to Auto.
                    Device.OnPlatform(() =>
                    {
                        if (lvItems.HasUnevenRows)
                        {
                            itemRow.RowDefinitions[0].Height = GridLength.Auto;
                        }
                    }, null, () =>
                    {
                        if (lvItems.HasUnevenRows)
                        {
                            itemRow.RowDefinitions[0].Height = GridLength.Auto;
                        }
                    });
                }


                // Created before the image branch because the Foto branch hooks its
                // PropertyChanged to build alt texts. Its Text binding is only set further down.
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                if (ListPicturesTyp() != eListImageTyp.None)
                {
                    View image = null;
                    if (ListPicturesTyp() == eListImageTyp.Datum)
                    {
                        // Two equal star rows: the day is bottom-aligned in the top row and the
                        // month top-aligned in the bottom row, so the two meet at the vertical
                        // centre.
                        Xamarin.Forms.Grid dateView = new Xamarin.Forms.Grid { RowSpacing = 0, ColumnSpacing = 0 };
                        dateView.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        dateView.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
                        dateView.RowDefinitions = new RowDefinitionCollection { new RowDefinition(), new RowDefinition()};
                        var day = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        // The same DateListViewDate value feeds both labels. Only the converter
                        // parameter differs ("dd" versus "MM"), and stringFormat appends a dot, so
                        // a converter result "5" shows as "5.".
                        day.SetBinding(TextLabel.TextProperty, new Binding("DateListViewDate", converter: listSourceValueConverter, converterParameter: "dd", stringFormat: "{0}."));
                        day.HorizontalOptions = LayoutOptions.Center;
                        day.VerticalOptions = LayoutOptions.End;
                        dateView.Children.Add(day, 0, 0);
                        var month = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListDateItem);
                        month.SetBinding(TextLabel.TextProperty, new Binding("DateListViewDate", converter: listSourceValueConverter, converterParameter: "MM", stringFormat: "{0}."));
                        month.HorizontalOptions = LayoutOptions.Center;
                        month.VerticalOptions = LayoutOptions.Start;
                        dateView.Children.Add(month, 0, 1);
                        image= dateView;
                    }
                    else if (ListPicturesTyp() == eListImageTyp.Ranking)
                    {
                        Xamarin.Forms.Grid dateView = new Xamarin.Forms.Grid { RowSpacing = 0, ColumnSpacing = 0 };
                        dateView.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                        dateView.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 0, 0, 0);
                        dateView.RowDefinitions = new RowDefinitionCollection { new RowDefinition()};
                        // The ranking number and the frame outline both bind ColorAction, so they
                        // change together with the theme.
                        var ranking = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListRankingItem);
                        ranking.SetBinding(TextLabel.TextProperty, "Ranking");
                        ranking.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        ranking.HorizontalOptions = LayoutOptions.Center;
                        ranking.VerticalOptions = LayoutOptions.Center;
                        dateView.Children.Add(ranking, 0, 0);
                        var border = new ExtendedFrame()
                        {
                            Content = dateView,
                            BorderWidth = 2,
                            BorderRadius = 10,
                            VerticalOptions = LayoutOptions.Center,
                            HorizontalOptions = LayoutOptions.Center,
                            Padding = 0
                            
                        };
                        border.SetBinding(ExtendedFrame.OutlineColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
                        // The frame is a square one eighth of the container width. For example, a
                        // width of 320 gives a 40 by 40 badge.
                        border.WidthRequest = LayoutSettings.appContainerWidth * 0.125;
                        border.HeightRequest = LayoutSettings.appContainerWidth * 0.125;
                        image = border;
                    }
                    else if (ListPicturesTyp() == eListImageTyp.Foto)
                    {
                        CachedImageFF img = new CachedImageFF();
                        img.Aspect = Aspect.AspectFill;
                        // setLayoutImage supplies the image size. The next line makes it one unit
                        // shorter, and the shimmer, the icon stack and the icon font size copy
                        // this reduced height.
                        LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                        img.HeightRequest = img.HeightRequest - 1;
                        BoxView shimmerBackground = new BoxView
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };
                        shimmerBackground.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>((even) ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        // The shimmer's custom view is a single star cell filled by the background
                        // box, so the placeholder takes the row color while the wave runs in
                        // ColorWhite.
                        SfShimmer shimmer = new SfShimmer()
                        {
                            CustomView = new Xamarin.Forms.Grid
                            {
                                ColumnDefinitions = new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition()
                                    {
                                       Width = GridLength.Star
                                    }
                                },

                                RowDefinitions = new RowDefinitionCollection
                                {
                                    new RowDefinition()
                                    {
                                       Height = GridLength.Star
                                    }
                                },
                                Children =
                                {
                                    { shimmerBackground, 0, 0 }
                                }
                            }
                        };
                        shimmer.SetBinding(SfShimmer.WaveColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                        shimmer.SetBinding(SfShimmer.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>((even) ? "ColorBackgroundEven" : "ColorBackgroundOdd"));
                        // The placeholder matches the image size so it covers exactly the area the
                        // photo will fill.
                        shimmer.WidthRequest = img.WidthRequest;
                        shimmer.HeightRequest = img.HeightRequest;
                        // AbsoluteLayout draws children in the order they are added. The image
                        // therefore lies over the shimmer, and the icon stack and the badge added
                        // later lie over both.
                        AbsoluteLayout imgViewAll = new AbsoluteLayout
                        {
                            Children = { shimmer, img }
                        };

                        // Created here, before the handler below, so the title change can set this
                        // label's AltText together with the image's.
                        FontAwesomeIconTextLabel imgFA = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon, null);

                        // Each time the title text changes, both alt texts are rebuilt. On iOS the
                        // prefix is left out, so a title "Hall" gives " Hall". Elsewhere the
                        // result is the resource text, two spaces and "Hall".
                        lblTitle.PropertyChanged += (object sender, PropertyChangedEventArgs ev) =>
                        {
                            if (ev.PropertyName == TextLabel.TextProperty.PropertyName)
                            {
                                img.AltText = imgFA.AltText = (Device.RuntimePlatform != Device.iOS ? AppResourceTexts.sprbildfor + " " : "") + " " + lblTitle.Text;
                            }
                        };

                        // The loaded event may arrive off the UI thread, so hiding the placeholder
                        // is posted to the main thread.
                        img.AfterLoading += (object sender, EventArgs ev) =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                shimmer.IsActive = false;
                                shimmer.IsVisible = false;
                            });
                        };

                        // HasImage drives the shimmer animation and the visibility of both image
                        // and shimmer. Items without an image show neither, and the icon path
                        // below takes over through FAHasImage.
                        shimmer.SetBinding(SfShimmer.IsActiveProperty, "HasImage");
                        // The item's Image value goes through imageSrcConverter before it reaches
                        // the cache URL property; OneWay means the view never writes back.
                        img.SetBinding(CachedImageFF.CacheUrlSource, new Binding("Image", BindingMode.OneWay, imageSrcConverter));
                        img.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");
                        shimmer.SetBinding(CachedImageFF.IsVisibleProperty, "HasImage");


                        imgFA.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
                        // The glyph is sized at half the image height; for example, a height of 59
                        // gives a font size of 29.5.
                        imgFA.CustomFontSize = img.HeightRequest / 2;
                        imgFA.SetBinding(TextLabel.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorListArrow"));
                        imgFA.VerticalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.HorizontalOptions = LayoutOptions.CenterAndExpand;
                        imgFA.VerticalTextAlignment = TextAlignment.Center;
                        imgFA.HorizontalTextAlignment = TextAlignment.Center;
                        imgFA.SetBinding(TextLabel.TextProperty, "FAImage");
                        imgFA.SetBinding(TextLabel.IsVisibleProperty, "FAHasImage");
                        // The stack has the image's size so the centred icon sits in the middle of
                        // the image area. Its visibility is bound to FAHasImage just like the
                        // label's.
                        StackLayout imgFASl = new StackLayout
                        {
                            Spacing = 0,
                            WidthRequest = img.WidthRequest,
                            HeightRequest = img.HeightRequest,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                        };

                        imgFASl.SetBinding(TextLabel.IsVisibleProperty, "FAHasImage");
                        imgFASl.Children.Add(imgFA);                       
                        imgViewAll.Children.Add(imgFASl);

                        // Only yellow-pages lists get the small badge image over the photo. It is
                        // a quarter of the image height, shown when IsVerein is true, and kept out
                        // of the accessibility tree.
                        if (this is gelbeseiteListView)
                        {
                            var imgVM = new Image
                            {
                                IsVisible = false,
                                HeightRequest = img.HeightRequest / 4,
                                Source = ImageSource.FromFile(Device.OnPlatform("vmSign.png", "vmSign.png", "Assets/vmSign.png"))
                            };
                            AutomationProperties.SetIsInAccessibleTree(imgVM, false);
                            imgVM.SetBinding(TextLabel.IsVisibleProperty,"IsVerein");
                            // With only X proportional, x = 1 pins the badge to the right edge, y
                            // = -1 is an absolute offset one unit above the top, and width and
                            // height of -1 let it size itself.
                            AbsoluteLayout.SetLayoutBounds(imgVM, new Rectangle(1,-1, -1,-1));
                            AbsoluteLayout.SetLayoutFlags(imgVM, AbsoluteLayoutFlags.XProportional);
                            imgViewAll.Children.Add(imgVM);
                        }
                        image = imgViewAll;
                    }

                    // The image stays null for any image kind other than the three handled here.
                    // Column 0 then keeps its width but stays empty.
                    if (image != null)
                    {
                        // With Y proportional, 0.5 centres the visual vertically in the wrapping
                        // AbsoluteLayout, while x = 0 keeps it at the left. Width and height of -1
                        // keep its own requested size.
                        AbsoluteLayout.SetLayoutBounds(image, new Rectangle(0, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.YProportional);
                        itemRow.Children.Add(new AbsoluteLayout
                        {
                            Children =
                                {
                                    image
                                }}, 0, 0);

                    }
                }

                // Holds the title, subtitle rows and place name, and is centred vertically in
                // column 1.
                StackLayout titleView = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand };
                lblTitle.SetBinding(TextLabel.TextProperty, "Title");
                // These four list types wrap long titles over several lines; all others cut the
                // title off with an ellipsis at the end.
                if (this is amtstafelSolnorenListView || this is amtstafelListView || this is amtswegeListView || this is faqListView)
                {
                    lblTitle.LineBreakMode = LineBreakMode.WordWrap;
                }
                else
                {
                    lblTitle.LineBreakMode = LineBreakMode.TailTruncation;
                }
                // Ranking lists color each title from the item's OwnerTextColor binding.
                if (this is snRankingListView)
                {
                    lblTitle.SetBinding(TextLabel.TextColorProperty, "OwnerTextColor");
                }

                // The star marker appears only when there is no image column, which shows the
                // badge otherwise, and the list reports hasVerein. Each row's star is then shown
                // or hidden by IsVerein.
                if (this is gelbeseiteListView && ListPicturesTyp() == eListImageTyp.None && ((gelbeseiteListView)this).hasVerein)
                {
                    var sl = new StackLayout { Orientation = StackOrientation.Horizontal };
                    var vm = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                    vm.CustomFont = TextLabel.FontStyle.FontAwesomeLight;
                    vm.Text = FontAwesome.FAStar;
                    // On iOS the icon label is centred vertically so it lines up with the title
                    // text beside it.
                    if (Device.RuntimePlatform == Device.iOS)
                       vm.VerticalTextAlignment = TextAlignment.Center;
                    vm.SetBinding(TextLabel.IsVisibleProperty, "IsVerein");
                    sl.Children.Add(vm);
                    sl.Children.Add(lblTitle);
                    titleView.Children.Add(sl);
                }
                else
                    titleView.Children.Add(lblTitle);
                // Subtitle rows appear only when the subclass reports ListHasSubtitle();
                // SubTitleVisible can still hide them per item.
                if (ListHasSubtitle())
                {
                    var lblSubTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    if(this is personListView)
                    {
                        // Person subtitles wrap only when the app runs as either SOLNOREN variant;
                        // everywhere else they keep the label layout default.
                        if(App.ApplicationRunAs==App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
                        {
                            lblSubTitle.LineBreakMode = LineBreakMode.WordWrap;
                        }
                    }

                    lblSubTitle.SetBinding(TextLabel.TextProperty, "SubTitle");
                    lblSubTitle.SetBinding(TextLabel.IsVisibleProperty, "SubTitleVisible");
                    titleView.Children.Add(lblSubTitle);
                    // Real-estate lists add the provider name as a second subtitle. It has no
                    // visibility binding, so the line is always added.
                    if (this is immobilienListView)
                    {
                        var lblSubTitle1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                        lblSubTitle1.SetBinding(TextLabel.TextProperty, "ProviderName");
                        titleView.Children.Add(lblSubTitle1);
                    }
                }
                // gelbSeiten
                if (this is gelbeseiteListView)
                {
                    Xamarin.Forms.Grid clmRows = new Xamarin.Forms.Grid
                    {
                        ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection {
                        new Xamarin.Forms.ColumnDefinition(),
                        new Xamarin.Forms.ColumnDefinition()}
                        ,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };
                    var lblDistance = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblDistance.SetBinding(TextLabel.TextProperty, "Distance");
                    clmRows.Children.Add(lblDistance, 0, 0);
                    var lblOpenNow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblOpenNow.SetBinding(TextLabel.TextColorProperty, "OpenColor");
                    lblOpenNow.SetBinding(TextLabel.TextProperty, "Oeffnungstext");
                    lblOpenNow.HorizontalTextAlignment = TextAlignment.End;
                    clmRows.SetBinding(Xamarin.Forms.Grid.IsVisibleProperty, "SubVisible");
                    clmRows.Children.Add(lblOpenNow, 1, 0);
                    var lblBranche = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblBranche.LineBreakMode = LineBreakMode.TailTruncation;
                    lblBranche.SetBinding(TextLabel.TextProperty, "Branchen");
                    lblBranche.SetBinding(TextLabel.IsVisibleProperty, "BranchenVisible");
                    titleView.Children.Add(lblBranche);
                    titleView.Children.Add(clmRows);
                    titleView.SetBinding(StackLayout.SpacingProperty, "Spacing");
                }
                else if (this is gemeindebetriebListView)
                {
                    Xamarin.Forms.Grid clmRows = new Xamarin.Forms.Grid
                    {
                        ColumnDefinitions = new Xamarin.Forms.ColumnDefinitionCollection {
                        new Xamarin.Forms.ColumnDefinition(),
                        new Xamarin.Forms.ColumnDefinition()}
                        ,
                        VerticalOptions = LayoutOptions.CenterAndExpand
                    };

                    var lblOpenNow = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                    lblOpenNow.SetBinding(TextLabel.TextColorProperty, "OpenColor");
                    lblOpenNow.SetBinding(TextLabel.TextProperty, "Oeffnungstext");
                    lblOpenNow.HorizontalTextAlignment = TextAlignment.End;
                    clmRows.SetBinding(Xamarin.Forms.Grid.IsVisibleProperty, "SubVisible");
                    clmRows.Children.Add(lblOpenNow, 1, 0);
                    titleView.Children.Add(clmRows);
                }
                
                // Calendar lists get a push switch unless KioskGnr is non-zero. The new Auto
                // column comes after columns 0 and 1, so Count - 1 places the switch in column 2.
                if (this is kalenderListView && App.KioskGnr == 0)
                {
                    var pushswitch = new PushSwitch(default);
                    pushswitch.SetBinding(PushSwitch.ItemProperty,"Item");
                    pushswitch.SetBinding(PushSwitch.IsSwitchOnProperty,"PushSwitchStatus");
                    pushswitch.OnSwitchStatusChanged += (s, e) => Sw_OnSwitchStatusChanged(s, e);
                    itemRow.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = GridLength.Auto });
                    itemRow.Children.Add(pushswitch, itemRow.ColumnDefinitions.Count - 1, 0);
                    // Each created switch is kept in pushSwitchesList, and its status change is
                    // forwarded to Sw_OnSwitchStatusChanged. ForceLayout asks the grid to lay out
                    // again after the extra column.
                    pushSwitchesList.Add(pushswitch);
                    itemRow.ForceLayout();
                }
                else if(!(this is snRankingListView))
                {
                    AddArrowToList(itemRow);
                }
                // The place name is added last, so it always sits below any subtitle, branch or
                // opening-time rows.
                var lblGemeinde = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItemItalic);
                lblGemeinde.SetBinding(TextLabel.TextProperty, "GemeindeName");
                lblGemeinde.SetBinding(TextLabel.IsVisibleProperty, "GemeindeNameVisible");
                titleView.Children.Add(lblGemeinde);
                // The text stack goes into column 1 and row 0, next to the leading visual.
                itemRow.Children.Add(titleView, 1, 0);


                if (collectionvItems != null)
                {
                    // For an Auto row, a one-unit transparent column with a ListItem-tall box sets
                    // a minimum height. For example, content 30 high with a ListItem height of 48
                    // still gives a 48-high row, while taller content grows past it.
                    if (!collectionvItems.setRowHeight)
                    {
                        itemRow.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = 1 });
                        BoxView fill = new BoxView();
                        fill.BackgroundColor = Color.Transparent;
                        fill.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                        itemRow.Children.Add(fill, itemRow.ColumnDefinitions.Count - 1, 0);
                    }
                    // The collection path uses the grid directly as the item view.
                    return itemRow;
                }
                else
                {
                    // The ListView path needs a Cell, so the grid is wrapped in a ViewCell.
                    return new ViewCell { View = itemRow };
                }
            });
        }
    }
}
