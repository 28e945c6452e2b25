/*
 * Builds a list screen in code: a root absolute layout that holds a header, search and list stack,
 * a bottom action bar that slides in and out, and two round buttons that open and close that bar.
 * Items and GroupItems feed either a ListView or, on iOS, on Android or on request, a
 * CollectionView. Both views share one alternating even/odd template. Picking a row turns the
 * selection into ItemTappedEventArgs for DoSwitchContent and then clears it. The ShowMapButton
 * handler, subscribed at construction, shows or hides the list and map icons. It also decides
 * whether the bar or the collapsed filter button is visible, using the shared fields
 * hotButtonFilter, hotButtonFilterClose, slFooterAction and hasFilter.
 */
using System;
using System.Collections.ObjectModel;
using Syncfusion.XForms.TextInputLayout;

using gem2go.data.sql;

using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

using System.Linq;
using gem2go.data;

namespace Gem2Go.views
{
	public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// With setRowHeight true, ListView rows get the fixed ListItem height; with false, rows
        /// may differ in height, and the flag is passed on to the collection view too.
        /// useCollectionView only matters on platforms other than iOS and Android, where it is
        /// forced to true anyway.
        /// </summary>
        public MasterListView(bool setRowHeight = true, bool useCollectionView = false)
        {
            alRootLayout = new AbsoluteLayout();
            ShowMapButton += MasterListView_ShowMapButton;
            IsClippedToBounds = true;
          
            // Sizes list images to the ListItem image width and height from the layout settings;
            // the casts to int drop any fraction.
            imageSrcConverter = new ImageSourceValueConverter
            {
                PreferedWidth = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage),
                PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage),
            };

            listSourceValueConverter = new ListSourceValueConverter();
            Items = new ObservableCollection< itemBase>();
            GroupItems = new ObservableCollection<groupItem>();

            // Both collections are created and subscribed once, here, so every later change to
            // them reaches the class's change handlers.
            Items.CollectionChanged += Items_CollectionChanged;
            GroupItems.CollectionChanged += GroupItems_CollectionChanged;

            // The local flag is overwritten here, and the checks further down read the new value,
            // so on iOS and Android the collection view is what gets added to the list stack.
            if (useCollectionView || Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                useCollectionView = true;

                collectionvItems = new TorreviaColletionView(setRowHeight);
                collectionvItems.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical);
            }

            // The ListView is created in every case, even when the collection view is the one
            // shown.
            lvItems = new TorreviaListView();
            lvItems.BackgroundColor = Color.Transparent;
            // The item is passed both as the group and as the item, with the real index. Setting
            // SelectedItem back to null raises ItemSelected again with no selection, which the
            // null check ignores, and it lets the same row be picked again.
            lvItems.ItemSelected += (object sender, SelectedItemChangedEventArgs e) => {
                if (lvItems.SelectedItem != null)
                {
                    ItemTappedEventArgs selectedData = new ItemTappedEventArgs(e.SelectedItem, e.SelectedItem, e.SelectedItemIndex);
                    DoSwitchContent(sender, selectedData);
                    lvItems.SelectedItem = null;
                }
            };

            // A fixed row height and uneven rows are alternatives: only one of the two is set.
            if (setRowHeight)
            {
                lvItems.RowHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem);
            }
            else
            {
                lvItems.HasUnevenRows = true;
            }

            lvItems.SeparatorColor = Color.Transparent;
            lvItems.SeparatorVisibility = SeparatorVisibility.None;

            // One selector object serves both views: GetTemplate(true) renders even rows and
            // GetTemplate(false) odd rows.
            AlternateColorDataTemplateSelector TheItemTemplate = new AlternateColorDataTemplateSelector();
            TheItemTemplate.EvenTemplate = this.GetTemplate(true);
            TheItemTemplate.OddTemplate = this.GetTemplate(false);

            lvItems.ItemTemplate = TheItemTemplate;

            //Fullfills the pattern of an idle row
            ObservableCollection<itemBase> footer = new ObservableCollection<itemBase>();
            footer.Add(new textItem() { Text = "Footer" });
            lvItems.Footer = footer;
            lvItems.FooterTemplate = this.GetFooterTemplate();

            if (useCollectionView)
            {
                collectionvItems.BackgroundColor = Color.Transparent;
                collectionvItems.SelectionChanged += (object sender, SelectionChangedEventArgs e) => {
                    if (collectionvItems.SelectedItem != null)
                    {
                        // CollectionView selection carries no index, so 0 is passed and the
                        // selected object again fills both argument slots.
                        ItemTappedEventArgs selectedData = new ItemTappedEventArgs(collectionvItems.SelectedItem, collectionvItems.SelectedItem, 0);
                        DoSwitchContent(sender, selectedData);
                        collectionvItems.SelectedItem = null;
                    }
                };

                collectionvItems.ItemTemplate = TheItemTemplate;

                //Fullfills the pattern of an idle row
                ObservableCollection<itemBase> footerCollection = new ObservableCollection<itemBase>();
                footerCollection.Add(new textItem() { Text = "Footer" });
                collectionvItems.Footer = footerCollection;
                collectionvItems.FooterTemplate = this.GetFooterTemplate();
            }

            // ItemsSource points at the same Items collection whose changes are observed above.
            ItemsSource = Items;

            slHeaderAndList = new TorreviaStacklayout()
            {
                Spacing = 0
            };

            lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListHeader);

            // Horizontal padding is ContentSpacingLeft on both sides, and vertical padding is 5
            // scaled by reduzeFaktor; with reduzeFaktor 0.8 the top and bottom come out at 4.
            gHeader = new Grid
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor)
            };

            gHeader.Children.Add(lblHeader);
            


            // The search bar starts hidden; it sits in row 0, column 0 of a single auto-height
            // row, so the container collapses while it is invisible.
            slSearch = getSearchBar();
            slSearch.IsVisible = false;

            TorreviaGrid gContainer = new TorreviaGrid
            {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto }
                },

            };

            AbsoluteLayout.SetLayoutBounds(gContainer, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(gContainer, AbsoluteLayoutFlags.SizeProportional);

            headerTitleSearch = new AbsoluteLayout();

            // The height is the SearchStack layout height plus a fixed 5.
            headerTitleSearch.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack) + 5;

            gContainer.Children.Add(slSearch, 0, 0);

            headerTitleSearch.IsVisible = false;
            slSearch.IsVisible = false;

            slBeforeList = new StackLayout();

            // FillAndExpand lets the list take the vertical space left by the header stack. It
            // holds either the collection view or the ListView, with the hidden no-entries grid
            // below it.
            slList = new TorreviaStacklayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            if (useCollectionView)
            {
                slList.Children.Add(collectionvItems);
            }
            else
            {
                slList.Children.Add(lvItems);
            }

            // The no-entries label sits in a grid that starts hidden; its padding reuses the
            // content side spacing and the detail top spacing, with no bottom padding.
            lblNoEntries = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
            lblNoEntries.Text = AppResourceTexts.lblNoEntries;

            slNoEntries = new Grid()
            {
                IsVisible = false,
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0)
            };

            slNoEntries.Children.Add(lblNoEntries);
            slList.Children.Add(slNoEntries);
            
            // Child order sets the vertical stack: the search container, then the slBeforeList
            // slot, then the list, then the map.
            slHeaderAndList.Children.Add(gContainer);
            slHeaderAndList.Children.Add(slBeforeList);
            slHeaderAndList.Children.Add(slList);

            // Bottom padding is the bottom spacer size minus 10 scaled by reduzeFaktor; a spacer
            // of 60 with factor 1 gives 50.
            slMap = new TorreviaStacklayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, GetBottomSpacerSize() - (10 * LayoutSettings.reduzeFaktor))
            };

            slMap.IsVisible = false;

            slHeaderAndList.Children.Add(slMap);

            // The header and list stack fills the whole root, because position and size are both
            // proportional over 0,0,1,1.
            AbsoluteLayout.SetLayoutBounds(slHeaderAndList, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(slHeaderAndList, AbsoluteLayoutFlags.All);

            alRootLayout.Children.Add(slHeaderAndList);

            #region PancakeViewForm
            slActionBar = new StackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                
            };

            // The background is a theme binding rather than a fixed color, so it follows theme
            // changes: white in the bonus world, the action bar color otherwise.
            if (Tools.IsBonusWorld)
            {
                slActionBar.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            }
            else
            {
                slActionBar.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
            }
            
            PancakeView pv = new PancakeView();
            pv.Border = new Border() { Color = Color.Transparent, Thickness = 0 };
            // Only the two top corners are rounded, each by 10 times reduzeFaktor, so the bar
            // looks like a sheet rising from the bottom edge.
            pv.CornerRadius = new CornerRadius(Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), Convert.ToSingle(10 * LayoutSettings.reduzeFaktor),0, 0);
            pv.Padding = 0;
            pv.Content = slActionBar;
            pv.IsClippedToBounds = false;


            // Only the bonus world gets a shadow, with a blur of 1 on iOS and 5 elsewhere and its
            // color bound to the theme black; otherwise the shadow is turned off.
            if (Tools.IsBonusWorld)
            {
                DropShadow shadow = new DropShadow
                {
                    Offset = new Point(0, 0),
                    BlurRadius = (Device.RuntimePlatform == Device.iOS ? 1 : 5)
                };
                shadow.SetBinding(DropShadow.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                pv.Shadow = shadow;
            }
            else
            {
                pv.HasShadow = false;
            }

            // Throughout this class, a hidden bar is invisible and shifted left by
            // appContainerOutOfBounds, and a shown bar is visible at TranslationX 0. The hot
            // buttons follow the same pair of states.
            slFooterAction = new StackLayout()
            {
                Spacing = 0,
                MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                IsVisible = false,
                TranslationX = -LayoutSettings.appContainerOutOfBounds
            };

            // The bar is anchored at the bottom-left and spans the full width; the height of -1
            // means it takes its own requested height, the TopBottomBar height.
            AbsoluteLayout.SetLayoutBounds(slFooterAction, new Rectangle(0, 1, 1, -1));
            AbsoluteLayout.SetLayoutFlags(slFooterAction, AbsoluteLayoutFlags.PositionProportional | AbsoluteLayoutFlags.WidthProportional);

            slFooterAction.Children.Add(pv);

            alRootLayout.Children.Add(slFooterAction);
            #endregion

            #region Hottbutton
            // The collapsed button is a square half the ListItem height, with a left chevron at
            // 20% and the filter icon at 70% across, both centered vertically. With a ListItem
            // height of 80, the box is 40, the filter glyph 20 and the chevron 10.
            hotButtonFilter = new TorreviaAbsolutelayout();

            BoxView hotBox = new BoxView() 
            {
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2,
                WidthRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2,
                BackgroundColor = ThemeColor.Instance.ColorActionBar,
            };

            hotButtonFilter.Children.Add(hotBox);

            fALabelFilter = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            fALabelFilter.Text = FontAwesome.FAFilter;
            fALabelFilter.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);
            fALabelFilter.AltText = AppResourceTexts.lblFilter;

            fALabelBack = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            fALabelBack.Text = FontAwesome.FAChevronLeft;
            fALabelBack.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 8);
            fALabelBack.AltText = AppResourceTexts.lblFilter;

            AbsoluteLayout.SetLayoutBounds(fALabelBack,new Rectangle(0.2,0.5,-1,-1));
            AbsoluteLayout.SetLayoutFlags(fALabelBack, AbsoluteLayoutFlags.PositionProportional);

            AbsoluteLayout.SetLayoutBounds(fALabelFilter, new Rectangle(0.7, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(fALabelFilter, AbsoluteLayoutFlags.PositionProportional);

            
            // Only the chevron stays in the accessibility tree, and it carries the filter alt
            // text, so the button is announced once.
            AutomationProperties.SetIsInAccessibleTree(fALabelFilter, false);

            hotButtonFilter.Children.Add(fALabelBack);
            hotButtonFilter.Children.Add(fALabelFilter);

            hotButtonFilter.IsVisible = false;
            hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;

            TapGestureRecognizer gestureRecognizerHB = new TapGestureRecognizer();
            gestureRecognizerHB.Tapped += (s, e) => {

                // With exactly one filter and no further ones, the tap opens the filter directly
                // instead of showing the bar.
                if (!hasMoreFilters && hasFilterOnly)
                {
                    ShowFilter(false);
                }
                else
                {
                    // The bar is parked at the current container width, just off the right edge,
                    // and cut to half the ListItem height before it is shown. It then slides to 0
                    // over 250 ms.
                    slFooterAction.TranslationX = LayoutSettings.appContainerWidthCurrent;
                    slFooterAction.MinimumHeightRequest = (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2);
                    slFooterAction.HeightRequest = (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2);
                    slFooterAction.IsVisible = true;
                    hotButtonFilter.IsVisible = false;
                    hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                    // The continuation may run off the UI thread, so the close button is shown
                    // through the main thread, only after the slide ends.
                    slFooterAction.TranslateTo(0, 0, 250).ContinueWith((t) =>
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            hotButtonFilterClose.TranslationX = 0;
                            hotButtonFilterClose.IsVisible = true;
                        });

                    });
                }
            };

            hotButtonFilter.GestureRecognizers.Add(gestureRecognizerHB);

            // The filter button sits in the bottom-right corner and sizes itself to its content.
            AbsoluteLayout.SetLayoutBounds(hotButtonFilter, new Rectangle(1, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(hotButtonFilter, AbsoluteLayoutFlags.PositionProportional);

            alRootLayout.Children.Add(hotButtonFilter);

            // The close button is a round chevron pointing right, its circle half the ListItem
            // height and its glyph a quarter. Like the other controls, it starts hidden and parked
            // off screen.
            hotButtonFilterClose = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAChevronRight, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            hotButtonFilterClose.CircleSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
            hotButtonFilterClose.IsVisible = false;
            hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            hotButtonFilterClose.CustomFontSize = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 4);

            TapGestureRecognizer gestureRecognizerHBClose = new TapGestureRecognizer();
            // Closing reverses the opening. The close button hides at once and the bar slides
            // right off screen in 250 ms. Then, on the main thread, the filter button returns, and
            // the bar is hidden, parked left and given back its TopBottomBar height, ready for the
            // next opening.
            gestureRecognizerHBClose.Tapped += (s, e) => {

                hotButtonFilterClose.IsVisible = false;
                hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                slFooterAction.TranslateTo(LayoutSettings.appContainerWidthCurrent, 0, 250).ContinueWith((t) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        hotButtonFilter.TranslationX = 0;
                        hotButtonFilter.IsVisible = true;
                        slFooterAction.IsVisible = false;
                        slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        slFooterAction.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                        slFooterAction.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
                    });

                });
            };

            hotButtonFilterClose.GestureRecognizers.Add(gestureRecognizerHBClose);

            // The close button sits in the bottom-left corner, opposite the filter button.
            AbsoluteLayout.SetLayoutBounds(hotButtonFilterClose, new Rectangle(0, 1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(hotButtonFilterClose, AbsoluteLayoutFlags.PositionProportional);

            alRootLayout.Children.Add(hotButtonFilterClose);
            #endregion

            // The close text is built by putting the filter label into the close text pattern.
            hotButtonFilterClose.AltText = string.Format(AppResourceTexts.lblClickToClose, AppResourceTexts.lblFilter);
            this.Content = alRootLayout;

            // Bar buttons depend on the concrete subclass: schnitzeljagdListView gets search and
            // map, beaconListView gets none, and every other list gets search only.
            if (this is schnitzeljagdListView)
            {
                OnBarButtons(MainPage.BarButtons.ButtonSearch | MainPage.BarButtons.ButtonMap, false);
            }
            else if (this is beaconListView)
            {
                OnBarButtons(MainPage.BarButtons.None, false);
            }
            else
            {
                OnBarButtons(MainPage.BarButtons.ButtonSearch, false);
            }

            // AddFilter runs last, once the bar, both hot buttons and the content are in place.
            AddFilter();
        }

        /// <summary>
        /// The handler does nothing unless there is at least one action item and the filter grid
        /// and both icons exist.
        /// </summary>
        public void MasterListView_ShowMapButton(Object sender, ShowMapEventArgs e)
        {
            if (actionItemsData != null && actionItemsData.Count() > 0 && FilterGrid != null && imgListIcon != null && imgMapIcon != null)
            {
                // When the map is shown, the icon containers become visible and accessible. If any
                // filter grid child is visible, kiosk landscape gets the collapsed filter button,
                // while every other layout gets the open bar, and hasFilter becomes true. With no
                // visible filter child, the bar and hasFilter are left as they were.
                if (e.showMap)
                {
                    // Only an exact StackLayout grandparent matches; a subclass such as
                    // TorreviaStacklayout fails the type comparison.
                    if (imgListIcon.Parent != null && imgListIcon.Parent.Parent != null && imgListIcon.Parent.Parent.GetType() == typeof(StackLayout))
                    {
                        ((StackLayout)imgListIcon.Parent.Parent).IsVisible = true;
                        AutomationProperties.SetIsInAccessibleTree(imgListIcon, true);
                    }

                    if (imgMapIcon.Parent != null && imgMapIcon.Parent.Parent != null && imgMapIcon.Parent.Parent.GetType() == typeof(StackLayout))
                    {
                        ((StackLayout)imgMapIcon.Parent.Parent).IsVisible = true;
                        AutomationProperties.SetIsInAccessibleTree(imgMapIcon, true);
                    }

                    if (FilterGrid.Children.Any(a => a.IsVisible))
                    {
                        // In kiosk landscape the close button and the bar are parked off screen
                        // before the filter button is shown, so only one of the three is visible.
                        if (LayoutSettings.isKioskLandscape)
                        {
                            hotButtonFilterClose.IsVisible = false;
                            hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                            slFooterAction.IsVisible = false;
                            slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                            hotButtonFilter.TranslationX = 0;
                            hotButtonFilter.IsVisible = true;
                        }
                        else
                        {
                            hotButtonFilter.IsVisible = false;
                            hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                            slFooterAction.TranslationX = 0;
                            slFooterAction.IsVisible = true;
                        }
                        hasFilter = true;
                    }
                }
                else
                {
                    // Hiding the map hides the icon containers and takes both icons out of the
                    // accessibility tree.
                    if (imgListIcon.Parent != null && imgListIcon.Parent.Parent != null && imgListIcon.Parent.Parent.GetType() == typeof(StackLayout))
                    {
                        ((StackLayout)imgListIcon.Parent.Parent).IsVisible = false;
                        AutomationProperties.SetIsInAccessibleTree(imgListIcon, false);
                    }

                    if (imgMapIcon.Parent != null && imgMapIcon.Parent.Parent != null && imgMapIcon.Parent.Parent.GetType() == typeof(StackLayout))
                    {
                        ((StackLayout)imgMapIcon.Parent.Parent).IsVisible = false;
                        AutomationProperties.SetIsInAccessibleTree(imgMapIcon, false);
                    }

                    // The button and bar are hidden, and hasFilter cleared, only when no filter
                    // child is visible; otherwise their current state stays as it is.
                    if (!FilterGrid.Children.Any(a => a.IsVisible))
                    {
                        hotButtonFilter.IsVisible = false;
                        hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                        slFooterAction.IsVisible = false;
                        slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;

                        hasFilter = false;
                    }
                }
            }
        }
    }
}
