/*
 * Builds a messages page with two parts: a horizontal carousel of highlighted notifications and a
 * list of the remaining notifications, both filled from the shared Tools.notifications collection.
 * loadDetailData fetches the notifications, stores the connection and builds both views on the
 * main thread, and OnSizeAllocated later refills them when the width changes. Taps on a carousel
 * card go through UpdateList, which removes the card, refreshes the carousel and saves the change
 * locally or on the server; taps on the list, and opening a card, go through DoSwitchContent to
 * navigate and mark the message as read. Both handlers rely on the connection stored by
 * loadDetailData, so the page must be loaded before any tap is handled.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Splits Tools.notifications between two views: items with ShowInSlider and a real onr, or any
    /// item with DataRecordId above zero, go to the carousel; items with neither ShowInSlider nor a
    /// positive DataRecordId go to the archive list.
    /// </summary>
    public class nachrichtencenterView: MasterDetailView
    {
        /// <summary>
        /// Created in loadDetailData and null until then; OnSizeAllocated and UpdateList reassign
        /// its ItemsSource and Position.
        /// </summary>
        CarouselView carousel;

        /// <summary>
        /// Shared by every carousel card, so all card images ask for the same target size; the same
        /// PreferedHeight also sets the height of the carousel, its container and each card.
        /// </summary>
        private ImageSourceValueConverter imageSrcConverter;
        
        /// <summary>
        /// Archive list of non-slider notifications; its ItemTapped event goes to
        /// LvArchivOnItemTapped, and DoSwitchContent only marks items as read when this list
        /// exists.
        /// </summary>
        private TorreviaListView lvArchiv;

        /// <summary>
        /// Stored by loadDetailData; DoSwitchContent and UpdateList call setPushGelesen and
        /// setPushGeloescht on it, so a tap handled before loading would find it null.
        /// </summary>
        private Gem2GoHttpConnection con;
        
        /// <summary>
        /// Last width used for layout, starting at the app container width, so the first size
        /// allocation at that same width does not trigger a refill.
        /// </summary>
        private double curWidth = LayoutSettings.appContainerWidth;
        
        public bool scrollTaskRunning = false;

        public nachrichtencenterView()
        {
            // Image width is the container width minus five left content spacings, e.g. 400 - 5 ×
            // 10 = 350; height is the ImageHighLight layout height, truncated to int.
            this.imageSrcConverter = new ImageSourceValueConverter
            {
                PreferedWidth = (int)(LayoutSettings.appContainerWidth - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) * 5 ),
                PreferedHeight = (int)LayoutSettings.getLayoutHeight( LayoutSettings.LayoutHeight.ImageHighLight),
                UseCentering = false
            };
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Ignores zero widths and repeated allocations at the stored width, so the lists are
            // refilled only on a real width change such as a rotation.
            if (width > 0 && width != curWidth)
            {
                curWidth = width;
                
                // The refill runs on the main thread because it replaces the ItemsSource of live
                // controls; either control may still be null if the page has not been loaded yet.
                Device.BeginInvokeOnMainThread((() =>
                {
                    if(carousel != null)
                    {
                        // Sets an empty collection first, then the filtered set, so the control
                        // gets a new source even when the filtered items are the same.
                        carousel.ItemsSource = new ObservableCollection<notificationItem>();
                        // Same rule as in loadDetailData: if any item has ShowInSlider with an onr
                        // other than int.MinValue, or a DataRecordId above zero, the carousel
                        // shows those items; otherwise it shows the ShowInSlider items whose onr
                        // is int.MinValue.
                        carousel.ItemsSource = Tools.notifications.Any(w => (w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0) ? Tools.notifications.Where(w => (w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0) : Tools.notifications.Where(w => w.ShowInSlider  && w.onrAsInt == int.MinValue);
                    }

                    if (lvArchiv != null)
                    {
                        // Cleared first for the same reason as the carousel; the archive gets
                        // every item that is neither ShowInSlider nor has a positive DataRecordId,
                        // or an empty collection when there are none.
                        lvArchiv.ItemsSource = new ObservableCollection<itemBase>();
                        lvArchiv.ItemsSource = new ObservableCollection<itemBase>(Tools.notifications.Any(w => w.ShowInSlider == false && !(w.DataRecordId > 0)) ? Tools.notifications.Where(w => w.ShowInSlider == false && !(w.DataRecordId > 0)) : new ObservableCollection<notificationItem>());
                    }
                }));
            }
        }

        /// <summary>
        /// Fetches the notifications by blocking on the task's Result, then queues the whole view
        /// build on the main thread, so the queued block sees the updated Tools.notifications list.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            this.con = connection;

            #region NachrichtenListe

            
            // The second argument is true only when the page was opened for the nachrichten
            // function.
            _ = Tools.GetNewNotifications(con, data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.nachrichten, true).Result;
            Device.BeginInvokeOnMainThread((() =>
            {
                // Sets up the page frame with the messages title before the action bar, carousel
                // and list are added.
                LoadStartElements(null, AppResourceTexts.lblNachrichten
                    , null
                    , true
                    , false
                    , false
                    , true);
                
                // Action bar row: a star column holds the label and an auto column holds the bell
                // icon at its natural width.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition()
                        {
                            Height = GridLength.Star
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition()
                        {
                            Width = GridLength.Star
                        },
                        new ColumnDefinition()
                        {
                            Width = GridLength.Auto
                        }
                    },
                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 0 ,20 * LayoutSettings.reduzeFaktor,0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                var lb = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lb.LineBreakMode = LineBreakMode.TailTruncation;
                lb.VerticalTextAlignment = TextAlignment.Center;
                // In the bonus world the label uses the inactive filter highlight color, otherwise
                // the action bar text color; the bell icon below follows the same rule, so label
                // and icon always match.
                if (Tools.IsBonusWorld)
                {
                    lb.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorHighlightFilterInaktiv)));
                }
                else
                {
                    lb.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText))); 
                }
                lb.Text = AppResourceTexts.lblPushVerwalten;
                    
                grid.Children.Add(lb,0,0);

                var fal = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                fal.Text = FontAwesome.FABell;
                fal.VerticalTextAlignment = TextAlignment.Center;
                fal.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;

                #region FilterButton

                    
                if (Tools.IsBonusWorld)
                {
                    fal.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorHighlightFilterInaktiv)));
                }
                else
                {
                    fal.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText))); 
                }

                // Screen readers skip the label and icon and read the grid as one element named by
                // the label text.
                AutomationProperties.SetIsInAccessibleTree(lb, false);
                AutomationProperties.SetIsInAccessibleTree(fal, false);
                AutomationProperties.SetIsInAccessibleTree(grid, true);
                AutomationProperties.SetName(grid, lb.Text);
                    
                grid.Children.Add(fal,1,0);
                #endregion

                var containerTap = new TapGestureRecognizer();
                // Tapping anywhere on the action bar opens the generic view for the
                // nachrichtencenter function with an empty menuItem as its source.
                containerTap.Tapped += (s, ev) =>
                {
                    OnSwitchContent(s, new LoadContentEventArgs{Target = LoadContentEventArgs.SwitchTarget.GenericView, SourceItemData = new menuItem(), TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.nachrichtencenter});
                };
                slActionBar.GestureRecognizers.Add(containerTap);
                slActionBar.Children.Add(grid);

                // Bottom padding equals the TopBottomBar height, which leaves room below the
                // content for the footer action bar made visible next.
                stackView.Padding = new Thickness(0,0,0,LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar));
                
                slFooterAction.TranslationX = 0;
                slFooterAction.IsVisible = true;
                    
                var layout = new StackLayout()
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = (int)LayoutSettings.appContainerWidth,
                    HeightRequest = imageSrcConverter.PreferedHeight * 2
                };
                layout.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                layout.IsVisible = true;
                
                carousel = new CarouselView();
                layout.Children.Add(carousel);

                // Peek insets of two left content spacings let the edges of the neighbouring cards
                // show at both sides.
                carousel.PeekAreaInsets = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft ) * 2;
                carousel.Position = 0;
                carousel.VerticalOptions = LayoutOptions.FillAndExpand;
                carousel.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Horizontal layout with mandatory centre snapping, so a swipe always settles with
                // one card centred.
                carousel.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
                {
                    ItemSpacing = 0,
                    SnapPointsAlignment = SnapPointsAlignment.Center,
                    SnapPointsType = SnapPointsType.Mandatory
                };
                AutomationProperties.SetIsInAccessibleTree(carousel, false);
                // The fixed height matches the container and each card; all three use
                // PreferedHeight × 2.
                carousel.MinimumHeightRequest = carousel.HeightRequest = imageSrcConverter.PreferedHeight * 2;
                carousel.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                // Card template: row 0 is a header bar with title and close icon, row 1 the image
                // with an optional icon glyph, and row 2 the text block that takes the remaining
                // height.
                var dt = new DataTemplate(() =>
                {

                    var frm = new Grid
                    {
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        RowDefinitions =
                        {
                            new RowDefinition()
                            {
                                Height = GridLength.Auto
                            },
                            new RowDefinition()
                            {
                                Height = GridLength.Auto
                            },
                            new RowDefinition()
                            {
                                Height = GridLength.Star
                            }
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition()
                            {
                                Width = GridLength.Star
                            }
                        },
                        
                    };
                    frm.SetBinding(VisualElement.BackgroundColorProperty , ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                    frm.VerticalOptions = LayoutOptions.FillAndExpand;
                    frm.HorizontalOptions = LayoutOptions.FillAndExpand;
                    frm.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft ) / 2,0 , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight ) / 2,0);
                    // Same fixed height as the carousel, so a card fills the whole carousel
                    // height.
                    frm.MinimumHeightRequest = frm.HeightRequest = imageSrcConverter.PreferedHeight * 2;

                    var g = new Grid{HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),Padding = new Thickness(5,0,0,0),ColumnDefinitions =
                    {
                        new ColumnDefinition()
                            {
                                Width = GridLength.Star
                            }
                    }};
                    
                    g.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                    
                    var lbHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
                    lbHeader.LineBreakMode = LineBreakMode.TailTruncation;
                    lbHeader.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    lbHeader.VerticalOptions = LayoutOptions.Center;
                    lbHeader.HorizontalOptions = LayoutOptions.Center;
                    
                    // The header text comes from each item's Header property, like the other
                    // bindings in this template, which resolve against the notificationItem the
                    // card shows.
                    lbHeader.SetBinding(Label.TextProperty, "Header");

                    g.Children.Add(lbHeader,0,0);

                    TapGestureRecognizer tap = new TapGestureRecognizer();
                    // Binding the parameter to Item puts the card's notificationItem into
                    // TappedEventArgs.Parameter, which UpdateList and DoSwitchContent cast to
                    // notificationItem.
                    tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                    tap.Tapped += (s, ev) =>
                    {
                        // The close icon calls UpdateList with gelesen false, so a card with
                        // neither DataRecordId nor the external-link case is sent to
                        // setPushGeloescht instead of setPushGelesen.
                        UpdateList(ev, false);
                    };
                    
                    var icon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
                    icon.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                    // The close glyph is 95% of the header height, and its width and height
                    // request are set to that size, so the icon takes a square area.
                    icon.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader) * 0.95;
                    icon.Text = FontAwesome.FATimes;
                    icon.WidthRequest = icon.CustomFontSize;
                    icon.HeightRequest = icon.CustomFontSize;
                    icon.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                    
                    icon.GestureRecognizers.Add(tap);
                    icon.AltText = AppResourceTexts.sprrempve;
                    // Cards whose IsVisible is false show no close icon.
                    icon.SetBinding(IsVisibleProperty, "IsVisible");
                    AbsoluteLayout.SetLayoutBounds(icon, new Rectangle(1, 0, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(icon, AbsoluteLayoutFlags.PositionProportional);
                    icon.VerticalOptions = LayoutOptions.Center;
                    icon.HorizontalOptions = LayoutOptions.End;
                    g.Children.Add(icon,0,0);
                    
                    frm.Children.Add(g,0,0);

                    
                    var stack1 = new AbsoluteLayout();
                    var img = new CachedImageFF()
                    {
                        HeightRequest = imageSrcConverter.PreferedHeight,
                        WidthRequest = imageSrcConverter.PreferedWidth,
                        Aspect = Aspect.AspectFill,
                    };

                    // The image source goes through the shared converter, which receives the
                    // preferred width and height and has centering turned off.
                    img.SetBinding(CachedImageFF.CacheUrlSource, "Image", BindingMode.OneWay, imageSrcConverter);
                    img.VerticalOptions = LayoutOptions.Start;
                    AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
                    stack1.Children.Add(img);

                    var lbIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                    // Glyph size is 71% of the menu image width, truncated to int twice, e.g. 56 →
                    // 39.76 → 39.
                    var customFontSize = (int)((int) LayoutSettings.getLayoutWidth( LayoutSettings.LayoutWidth.MenuImage) * 0.71);
                    lbIcon.CustomFontSize = customFontSize;
                    lbIcon.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                    lbIcon.SetBinding(Label.TextProperty, "FontChar");
                    // The glyph is shown only for items with HasFontAwesomeIcon and is centred on
                    // top of the image.
                    lbIcon.SetBinding(VisualElement.IsVisibleProperty, "HasFontAwesomeIcon");
                    AbsoluteLayout.SetLayoutBounds(lbIcon, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(lbIcon, AbsoluteLayoutFlags.PositionProportional);

                    stack1.Children.Add(lbIcon);
                    AbsoluteLayout.SetLayoutBounds(stack1, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(stack1, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
                    stack1.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    AbsoluteLayout.SetLayoutBounds(stack1, new Rectangle(0, 0, 1, 1));
                    AbsoluteLayout.SetLayoutFlags(stack1, AbsoluteLayoutFlags.WidthProportional | AbsoluteLayoutFlags.HeightProportional);
                    
                    frm.Children.Add(stack1,0,1);
                    
                    var gfContainer = new Grid{ColumnSpacing = 0,RowSpacing = 0, RowDefinitions =
                    {
                        new RowDefinition()
                        {
                            Height = GridLength.Star
                        }
                    }};
                    gfContainer.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    gfContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                    gfContainer.HorizontalOptions = LayoutOptions.FillAndExpand;

                    // Four auto rows, top to bottom: header info, title, date line and body text;
                    // each label has its own visibility binding, so hidden rows take no space.
                    var gf = new Grid{ColumnSpacing = 0,RowSpacing = 0, Padding = new Thickness(5, 5, 5, 0),RowDefinitions =
                    {
                        new RowDefinition()
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition()
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition()
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition()
                        {
                            Height = GridLength.Auto
                        }
                    }};
                    gf.SetBinding(VisualElement.BackgroundColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    gf.VerticalOptions = LayoutOptions.Center;
                    gf.HorizontalOptions = LayoutOptions.FillAndExpand;
                    
                    var label1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelNotificationTitle);
                    // Title and body text are limited to two lines each, which keeps the text
                    // block within the fixed card height.
                    label1.Lines = 2;
                    label1.SetBinding(Label.TextProperty, "HeaderInfo");
                    label1.SetBinding(IsVisibleProperty, "HeaderInfosVisible");

                    gf.Children.Add(label1, 0, 0);

                    var label2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelNotificationSubTitle);
                    label2.Lines = 2;
                    label2.SetBinding(Label.TextProperty, "Title");
                    label2.SetBinding(IsVisibleProperty, "BezeichnungVisible");
                    
                    gf.Children.Add(label2, 0, 1);
                    
                    var lblContact = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelNotificationDate);
                    lblContact.SetBinding(Label.TextProperty, "SubTitle");
                    lblContact.SetBinding(IsVisibleProperty, "DatumVisible");

                    gf.Children.Add(lblContact, 0, 2);
                    
                    var stackContactButtons = new StackLayout{VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center};

                    var label3 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelNotificationText);
                    label3.Lines = 2;
                    label3.SetBinding(Label.TextProperty, "Text");
                    label3.SetBinding(IsVisibleProperty, "DetailTextVisible");
                    stackContactButtons.Children.Add(label3);
                    
                    gf.Children.Add(stackContactButtons,0,3);

                    
                    // The tap action on image and text depends on how the page was opened: under
                    // the nachrichten function a tap returns to the menu view, otherwise it runs
                    // UpdateList with gelesen true and then opens the item's target.
                    if (data.Funktion == Gem2GoHttpConnection.Gem2GoFunktion.nachrichten)
                    {
                        var tap2 = new TapGestureRecognizer();
                        
                        tap2.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                        tap2.Tapped += (s,ev) =>
                        {
                            OnSwitchContent(s, new LoadContentEventArgs{Target = LoadContentEventArgs.SwitchTarget.MenuView});
                        };
                        
                        gf.GestureRecognizers.Add(tap2);
                        stack1.GestureRecognizers.Add(tap2);
                    }
                    else
                    {
                        var tap2 = new TapGestureRecognizer();
                        
                        tap2.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Item");
                        tap2.Tapped += (s, ev) =>
                        {
                            // UpdateList removes the card and saves the change before
                            // DoSwitchContent navigates, using the same TappedEventArgs.
                            UpdateList(ev, true);
                            DoSwitchContent(s, ev);
                        };
                        
                        // The same recognizer is added to the text grid and the image area, so
                        // both respond to a tap the same way.
                        gf.GestureRecognizers.Add(tap2);
                        stack1.GestureRecognizers.Add(tap2);
                    }
                    
                    gfContainer.Children.Add(gf,0,0);

                    frm.Children.Add(gfContainer,0,2);
                    // On iOS the card is not put into the accessibility tree; on other platforms
                    // it is one accessible element.
                    if (Device.RuntimePlatform!="iOS")
                    {
                        AutomationProperties.SetIsInAccessibleTree(frm, true);
                    }
                    
                    return frm;
                });
                carousel.BindingContext = new notificationItem();
                
                carousel.ItemTemplate = dt;

                // Initial fill with the same two-step rule as OnSizeAllocated and UpdateList; keep
                // the three filters in step when changing one.
                carousel.ItemsSource = Tools.notifications.Any(w =>(w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0) ? Tools.notifications.Where(w => (w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0) : Tools.notifications.Where(w => w.ShowInSlider && w.onrAsInt == int.MinValue);
                
                // The carousel container is added full width, before the list container, so it
                // appears above the list.
                addContainer(ContainerType.FullWidth, layout, false, false);
                var stackList = new StackLayout
                {
                    Spacing = 0
                };

                lvArchiv = new TorreviaListView(false);
                lvArchiv.ItemTapped += LvArchivOnItemTapped;
                lvArchiv.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
                // Rows alternate between the even and odd templates, which differ only in
                // background color.
                var dtSender = new AlternateColorDataTemplateSelector();
                dtSender.EvenTemplate = getArchivItemTemplate(true);
                dtSender.OddTemplate = getArchivItemTemplate(false);
                lvArchiv.ItemTemplate = dtSender;
                // The archive gets the notifications that are neither ShowInSlider nor have a
                // positive DataRecordId; when none match, the Any check falls back to an empty
                // collection.
                var notifications = new ObservableCollection<itemBase>(Tools.notifications.Any(w => w.ShowInSlider == false && !(w.DataRecordId > 0)) ? Tools.notifications.Where(w => w.ShowInSlider == false && !(w.DataRecordId > 0)) : new ObservableCollection<notificationItem>());
                lvArchiv.ItemsSource = notifications;
                var stackHeader = new StackLayout()
                {
                    Spacing = 0
                };
                var lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlock);
                lblHeader.Text = AppResourceTexts.nachrichtendienstBenachrichtigungen;
                stackHeader.Padding = new Thickness(0, 5, 0, 5);
                stackHeader.Children.Add(lblHeader);
                stackList.Children.Add(stackHeader);
                stackList.Children.Add(lvArchiv);
                // Sizes the list to hold every row: with a row height of 60 and 3 items the
                // request is 60 × 3 + 10 = 190.
                lvArchiv.HeightRequest = (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) * notifications.Count + 10;
                lvArchiv.BackgroundColor = Color.Transparent;
                // With no archive items, a centred no-reminders label is added below the empty
                // list.
                if (notifications == null || !notifications.Any())
                {
                    var label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                    label.VerticalOptions = LayoutOptions.Center;
                    label.LineBreakMode = LineBreakMode.TailTruncation;
                    label.HorizontalTextAlignment = TextAlignment.Center;
                    label.Text = AppResourceTexts.lblNoReminders;
                    
                    stackList.Children.Add(label);
                }

                addContainer(ContainerType.ListOnDetail, stackList,true,false);

                OnBarButtons(MainPage.BarButtons.ButtonHome, false);
            }));
            
            if (data.SourceItem is App.AppStartParameter appStartParameter && !string.IsNullOrEmpty(appStartParameter.Onrs))
            {
                var onr = appStartParameter.Onrs.Split(',')[0];
                var onrGnr = appStartParameter.OnrGnr;
                if (Tools.notifications.Where(w => w.ShowInSlider || w.DataRecordId > 0).Any(a => a.onr.Equals(onr) && a.onrGnrAsInt==onrGnr))
                {
                    var pos = Tools.notifications.Where(w => w.ShowInSlider || w.DataRecordId > 0).ToList()
                        .IndexOf(Tools.notifications.FirstOrDefault(a => a.onr.Equals(onr) && a.onrGnrAsInt==onrGnr));
                }

            }
            #endregion
        }

        /// <summary>
        /// Builds one archive row template: the left column holds the title over the archive
        /// subtitle, the right column the unread dot over the time; even selects the even
        /// background color, false the odd one.
        /// </summary>
        protected DataTemplate getArchivItemTemplate(bool even)
        {
            var item = new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition()
                        {
                            Width = GridLength.Star 
                        },
                        new ColumnDefinition()
                        {
                            Width = GridLength.Auto
                        }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition(),
                        new RowDefinition()
                    }
                };
                grid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? "ColorBackgroundEven" : "ColorBackgroundOdd") );
                grid.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft ), 0, LayoutSettings.getLayoutWidth( LayoutSettings.LayoutWidth.ContentSpacingRight),0);
                var label = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                label.VerticalOptions = LayoutOptions.End; 
                label.LineBreakMode = LineBreakMode.TailTruncation;
                label.SetBinding(Label.TextProperty, "Title");
                // Text color follows the item's Gelesen flag through BoolToColorConverter, the
                // same as every label in this row, so read and unread rows differ in color.
                label.SetBinding(Label.TextColorProperty, "Gelesen", BindingMode.OneWay,
                    new BoolToColorConverter());
                grid.Children.Add(label, 0, 0);
                
                var label2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                label2.VerticalOptions = LayoutOptions.Start;
                label2.SetBinding(Label.TextProperty, "SubTitleArchiv");
                label2.SetBinding(IsVisibleProperty, "SubTitleArchivVisible");
                label2.SetBinding(Label.TextColorProperty, "Gelesen", BindingMode.OneWay,
                    new BoolToColorConverter());
                grid.Children.Add(label2, 0, 1);
                
                var label3 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                label3.VerticalOptions = LayoutOptions.End;
                label3.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                label3.Text = FontAwesome.FACircle;
                label3.HorizontalTextAlignment = TextAlignment.End;
                // The solid circle appears only when UnGelesen is true, marking unread messages.
                label3.SetBinding(IsVisibleProperty, "UnGelesen");
                label3.SetBinding(Label.TextColorProperty, "Gelesen", BindingMode.OneWay,
                    new BoolToColorConverter());
                grid.Children.Add(label3, 1, 0);
                
                var label4 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
                label4.VerticalOptions = LayoutOptions.Start;
                label4.HorizontalTextAlignment = TextAlignment.End;
                label4.SetBinding(Label.TextProperty, "SubTitleTimeArchiv");
                // The time uses the same visibility flag as the subtitle, so both are shown or
                // hidden together.
                label4.SetBinding(IsVisibleProperty, "SubTitleArchivVisible");
                label4.SetBinding(Label.TextColorProperty, "Gelesen", BindingMode.OneWay,
                    new BoolToColorConverter());
                grid.Children.Add(label4, 1, 1);
                return new ViewCell
                {
                    View = grid
                };
            });
            return item;
        }

        /// <summary>
        /// Takes the notificationItem from a card tap's Parameter or a list tap's Item; other event
        /// types do nothing, and either cast fails if the payload is not a notificationItem.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is TappedEventArgs || e is ItemTappedEventArgs)
            {
                var selectedItem = (e is TappedEventArgs) ? ((notificationItem) ((TappedEventArgs) e).Parameter) : ((notificationItem)((ItemTappedEventArgs)e).Item);
                // Items with a DataRecordId open the tile whose KachelGid matches the item's
                // Kachelgid in the local tile list for its Gnr; if no tile matches, nothing opens.
                if (selectedItem.DataRecordId > 0)
                {
                    var gmkl = SqlDatabase.gemeindeKachelGetList(selectedItem.Gnr);
                    if(gmkl != null && gmkl.Any(a => a.KachelGid == selectedItem.Kachelgid))
                    {
                        OnSwitchContent(sender, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = selectedItem.KachelFunktion,
                            SourceItemData = gmkl.FirstOrDefault(a => a.KachelGid == selectedItem.Kachelgid)
                        });
                    }
                } 
                else if (selectedItem.KachelFunktion != (Gem2GoHttpConnection.Gem2GoFunktion) 0)
                {
                    OnSwitchContent(sender, new LoadContentEventArgs
                    {
                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                        TargetFunktion = selectedItem.KachelFunktion,
                        SourceItemData = selectedItem
                    });
                }

                // Only list taps mark an unread item as read here; card taps are handled by
                // UpdateList before this method is called.
                if (e is ItemTappedEventArgs && lvArchiv != null && !selectedItem.Gelesen)
                {
                    // The second id is onrAsInt when positive and the item is not infoTvProgramm,
                    // the third is onrAsInt when positive; otherwise each is int.MinValue, e.g.
                    // onr 12 on infoTvProgramm sends int.MinValue and 12.
                    con.setPushGelesen(selectedItem.MsgId, (selectedItem.onrAsInt > 0 && selectedItem.Funktiontypid != (int) Gem2GoHttpConnection.Gem2GoFunktion.infoTvProgramm) ? selectedItem.onrAsInt : int.MinValue,  (selectedItem.onrAsInt > 0) ? selectedItem.onrAsInt : int.MinValue);
                    // Setting Gelesen locally updates the row colors and the unread dot through
                    // their bindings, and prevents a second server call on the next tap.
                    selectedItem.Gelesen = true;

                    Gem2GoBotBarController.SetBadge(false);
                }
            }
        }

        /// <summary>
        /// Clears the selection after handling the tap, so the row loses its highlight and a later
        /// tap on it is handled again.
        /// </summary>
        private void LvArchivOnItemTapped(object sender, ItemTappedEventArgs e)
        {
            DoSwitchContent(sender, e);
            lvArchiv.SelectedItem = null;
        }

        /// <summary>
        /// Maps a read flag to a text color: true gives the detail text color, false the action
        /// color, and any value that is not a bool gives null.
        /// </summary>
        private class BoolToColorConverter: IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is bool)
                {
                    return (bool)value ? ThemeColor.Instance.ColorDetailText : ThemeColor.Instance.ColorAction;
                }
                return null;
            }

            /// <summary>
            /// Only used in one-way bindings, so converting back always returns null.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return null;
            }
        }
        

        /// <summary>
        /// Handles a carousel card tap: it removes the card from the shared list, refreshes the
        /// carousel, and then saves the change; gelesen selects mark-as-read over delete for plain
        /// server messages.
        /// </summary>
        private void UpdateList(System.EventArgs e, bool gelesen)
        {
            try
            {
                if (e is TappedEventArgs)
                {
                    var selectedItem = (notificationItem) ((TappedEventArgs) e).Parameter;

                    // Cards with no onr and no DataRecordId are the fallback carousel items and
                    // are left unchanged.
                    if (selectedItem.onrAsInt == int.MinValue && selectedItem.DataRecordId <= 0)
                    {
                        return;
                    }

                    // The removal and carousel refresh are queued on the main thread, while the
                    // saving steps below run at once on the calling thread without waiting for the
                    // refresh.
                    Device.BeginInvokeOnMainThread((() =>
                    {
                        #region CarouselRefresh

                        try
                        {
                            // The count is taken before the card is removed, so it includes the
                            // tapped card when that card matches the carousel filter.
                            var count = Tools.notifications.Where(w =>(w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0).Count();
                            
                            if (count > 0)
                            {
                                // The new position is the index just before the removed item in
                                // the full list, e.g. removing at index 3 gives position 2, while
                                // indexes 0 and -1 stay unchanged and lead to position 0.
                                var pos = Tools.notifications.IndexOf(selectedItem);
                                Tools.notifications.Remove(selectedItem);
                                if (pos > 0)
                                {
                                    --pos;
                                }
                                if (Tools.notifications.Any(w => (w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0))
                                {
                                    carousel.ItemsSource = Tools.notifications.Where(w =>
                                        (w.ShowInSlider && w.onrAsInt != int.MinValue) || w.DataRecordId > 0);
                                    try
                                    {
                                        // If setting the position throws, the carousel falls back
                                        // to the first card.
                                        carousel.Position = pos > 0 ? pos : 0;
                                    }
                                    catch (Exception)
                                    {
                                        carousel.Position = 0;
                                    }
                                }
                                else
                                {
                                    carousel.ItemsSource = Tools.notifications.Where(w =>
                                        w.ShowInSlider && w.onrAsInt == int.MinValue);
                                    carousel.Position = 0;
                                }
                            }
                            else
                            {
                                carousel.ItemsSource = Tools.notifications.Where(w =>
                                    w.ShowInSlider && w.onrAsInt == int.MinValue);
                                carousel.Position = 0;
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        #endregion

                        Gem2GoBotBarController.SetBadge(false);

                    }));

                    // Local records are deleted by DataRecordId from the new tile list for the
                    // item's Gnr; no server call is made for them.
                    if (selectedItem.DataRecordId > 0)
                    {
                        var gml = SqlDatabase.gemeindeKachelGetListNew(selectedItem.Gnr);
                        if(gml != null && gml.Any(a => a.DataRecordId == selectedItem.DataRecordId))
                        {
                            var menuItem = gml.FirstOrDefault(a => a.DataRecordId == selectedItem.DataRecordId);
                            if (menuItem != null)
                            {
                                SqlDatabase.gemeindeKachelDelNew(menuItem);
                            }
                        }
                    }
                    else if (selectedItem.MsgId == Guid.Empty && selectedItem.onrAsInt == 0 &&  !string.IsNullOrEmpty(selectedItem.ExternalLink))
                    {
                        int.TryParse(Gem2GoHttpConnection.IfVersion, out var maxIfVersion);
                        SqlDatabase.setSetting(0, userSetting.SettingType.NewsNotificationMaxIfVersion, maxIfVersion);
                    }
                    else if (gelesen)
                    {
                        // For other messages the onr is sent when it is positive, otherwise
                        // int.MinValue.
                        con.setPushGelesen(selectedItem.MsgId, (selectedItem.onrAsInt > 0) ? selectedItem.onrAsInt : int.MinValue, int.MinValue);
                    }
                    else
                    {
                        con.setPushGeloescht(selectedItem.MsgId, (selectedItem.onrAsInt > 0) ? selectedItem.onrAsInt : int.MinValue);
                    }
                }
            }
            catch (Exception ex)
            {

                // Any failure, including a failed cast of the tap parameter, is logged with its
                // message and not rethrown.
                Logger.Log("Tapped failed: " + ex.Message);
            }
        }
    }

}
