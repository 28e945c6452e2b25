/*
 * Builds the lower part of the municipality start view from a list of recently used menu entries.
 * BuildMostUsed reuses or creates the shared slTop container in row 2 of the alStartImage grid. It
 * derives a tile height from the space left below the grid's first two rows. It then takes one of
 * two paths: in kiosk landscape, a two-column grid of tiles filled through AddLastUsed plus one
 * action tile; otherwise, a horizontal scroll strip of rounded entry boxes followed by a bottom
 * bar. Taps leave this code through MenuItemClicked, AreaItemClicked or OnSwitchContent. The
 * fields lastUsed, slTop, slMainLastUsed and slMore are overwritten or cleared on every call that
 * receives a non-empty list.
 */
using FFImageLoading;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Gem2Go.Contracts.Models;
using gem2go.data;
using gem2go.data.sql;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RedCorners.Forms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfRotator.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Shadow = Sharpnado.Shadows.Shadow;
using System.Net.Http;
using sql = gem2go.data.sql;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : ViewContainer, Contracts.Views.IGemeindeStartView
    {
        /// <summary>
        /// Does nothing for a null or empty list: the stored field and whatever slTop already shows
        /// stay as they were. Every non-empty call rebuilds the area from scratch, because slTop is
        /// cleared and slMainLastUsed and slMore are replaced rather than updated. The height step
        /// below reads the first two row definitions of alStartImage and innerHeight, so both must
        /// be in place before the call.
        /// </summary>
        public void BuildMostUsed(List<sql.menuItem> lastUsed)
        {
            if (lastUsed != null && lastUsed.Any())
            {
                // Stored only after the empty check, so an empty call never overwrites the last
                // list that was shown.
                this.lastUsed = lastUsed;
                // Clearing instead of recreating keeps slTop's binding, position and column span
                // inside alStartImage. Repeated calls therefore refill one container and never add
                // a second one.
                if(slTop != null)
                {
                    slTop.Children.Clear();
                }
                else
                {
                    // First call only: create the vertical container with no padding or spacing,
                    // so its children sit edge to edge.
                    slTop = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Padding = 0,
                        Spacing = 0
                    };
                    // Bound through ThemeColor rather than set once, so the background follows the
                    // theme value behind "ColorWhite".
                    slTop.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                    // Proportional bounds x 0 and y 1 with width and height -1 mean bottom-left at
                    // natural size.
                    AbsoluteLayout.SetLayoutBounds(slTop, new Rectangle(0, 1, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(slTop, AbsoluteLayoutFlags.All);
                    // Column 0, row 2 of alStartImage, widened to both columns on the next line.
                    alStartImage.Children.Add(slTop, 0, 2);
                    Grid.SetColumnSpan(slTop, 2);
                }

                // set height of menu
                var heightTopLeft = alStartImage.RowDefinitions[0].Height.Value + alStartImage.RowDefinitions[1].Height.Value;
                // The height left below the first two rows is split into thirds, one per possible
                // tile row. The int cast happens before the division, so the result is whole.
                // Example: innerHeight 900 with rows of 300 and 150 gives (900 - 450) / 3 = 150.
                origLastUsedHeight = (int)(innerHeight - heightTopLeft) / 3; // 3 boxen passen maximal ins menu hinein

                // In kiosk landscape the value just computed is discarded and the top/bottom bar
                // height is used as the tile height instead.
                if (LayoutSettings.isKioskLandscape)
                {
                    // abhängig von der breite um die mindesthöhe zu erreichen
                    origLastUsedHeight = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation); // minimale anvisierte höhe der top bar
                }

                // A new container on every call. Its left and right padding is 2.5% of the app
                // container height, e.g. 20 for a height of 800. The bottom gap is RowSpacing,
                // except in kiosk landscape where it is 0.
                slMainLastUsed = new StackLayout()
                {
                    Spacing = 0,
                    Padding = new Thickness(LayoutSettings.appContainerHeight * 0.025, 0, LayoutSettings.appContainerHeight * 0.025, LayoutSettings.isKioskLandscape ? 0 : RowSpacing)
                };

                // Two tile rows in kiosk landscape, three otherwise. With the 150 example above,
                // that is 300 or 450.
                slMainLastUsed.HeightRequest = origLastUsedHeight * (LayoutSettings.isKioskLandscape? 2: 3);

                // Kiosk landscape path: a grid of tiles followed by one action tile. It ends in an
                // early return, so the bottom bar built further down never appears in this layout.
                if (LayoutSettings.isKioskLandscape)
                {
                    var iconWidth = LayoutSettings.appContainerWidthCurrentWithFaktor;

                    if (LayoutSettings.isKioskLandscape)
                    {
                        var lMenuFaktor = LayoutSettings.menuFaktor;
                    }
                    // Row spacing scales with reduzeFaktor, while the column gap stays a fixed 1.
                    var lastUsedGrid = new Grid() { RowSpacing = 1 * LayoutSettings.reduzeFaktor, ColumnSpacing = 1 };
                    // Both defined rows are fixed at the tile height, and the two equal star
                    // columns split the width in half.
                    lastUsedGrid.RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition{ Height = origLastUsedHeight },
                        new RowDefinition{ Height = origLastUsedHeight }
                    };
                    lastUsedGrid.ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } ,
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) } ,
                    };

                    var gridWithChildren = lastUsedGrid;
                    ImageSourceValueConverter ImageConv = new ImageSourceValueConverter();

                    // Preferred icon size is half the bar height in both directions, e.g. 40 for
                    // an 80 bar. The action tile's glyph below reuses PreferedHeight as its font
                    // size.
                    ImageConv = new ImageSourceValueConverter()
                    {
                        PreferedWidth = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) / 2,
                        PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) / 2,
                    };

                    // Cursor for the next free grid cell. The column wraps to 0 and the row
                    // advances once the column passes 1.
                    var columnIndex = 0;
                    var rowIndex = 0;

                    var lastItems = new List<menuItem>();

                    // Set only when a hotel or kiosk-home entry is found. It decides whether the
                    // held-back first entry is placed after the regular tiles.
                    bool foundHomeScreen = false;

                    // schauen ob wir auf der aktuellen Gemeinde sind
                    if (App.KioskGnr > 0)
                    {
                        // wenn hotel button nicht vorhanden dann auch start nicht
                        var hotelButton = lastUsed.FirstOrDefault(f => f.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.HotelSearch);

                        // The HomeScreenKiosk entry is only looked for when no HotelSearch entry
                        // exists; either one counts as a match.
                        if (hotelButton == null)
                        {
                            hotelButton = lastUsed.FirstOrDefault(f => f.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.HomeScreenKiosk);
                        }

                        // The matched entry itself is not used for placement: the code works by
                        // position in lastUsed.
                        if (hotelButton != null)
                        {
                            // On a match, positions 1 and 2 become the regular tiles, and position
                            // 0 is held back for the slot placed with lastUsed.First() below.
                            // Example: [A, B, C, D] shows B and C first, then A.
                            lastItems.AddRange(lastUsed.Skip(1).Take(2));
                            foundHomeScreen = true;
                        }
                        else
                        {
                            // No match for a kiosk municipality: every entry becomes a regular
                            // tile.
                            lastItems.AddRange(lastUsed);
                        }
                    }
                    else
                    {
                        // Outside kiosk mode (KioskGnr 0 or below), every entry becomes a regular
                        // tile.
                        lastItems.AddRange(lastUsed);
                    }

                    // wir möchten nur zwei einträge anzeigen, ausser wir haben sie gefunden auf welche wir springen können. dann zeigen wir 3
                    if (lastItems.Any())
                    {
                        // wir gehen durch alle und bauen sie auf
                        foreach (var item in lastItems)
                        {
                            // Wrap after the second column. Example with three entries: (0,0),
                            // then (1,0), then (0,1).
                            if (columnIndex > 1)
                            {
                                columnIndex = 0;
                                rowIndex++;
                            }
                            // columnIndex has already been wrapped to 0 or 1 here, so the modulo
                            // leaves it unchanged.
                            AddLastUsed(gridWithChildren, item, ImageConv, columnIndex % 2, rowIndex);
                            columnIndex++;
                        }
                    }

                    // Places the held-back first entry. After two regular tiles the cursor wraps
                    // to (0,1), so rowIndex == 1 and the last argument asks for the larger
                    // display.
                    if ((App.KioskGnr > 0 && foundHomeScreen))
                    {
                        if (columnIndex > 1)
                        {
                            columnIndex = 0;
                            rowIndex++;
                        }
                        AddLastUsed(gridWithChildren, lastUsed.First(), ImageConv, columnIndex, rowIndex, rowIndex == 1 /* wenn die 1. Reihe dann größer darstellen */ );
                        columnIndex++;
                    }

                    // Advance past a filled second column so the action tile gets the next free
                    // cell.
                    if (columnIndex > 1)
                    {
                        columnIndex = 0;
                        rowIndex++;
                    }

                    // The action tile is one tile row high and uses the action bar colour. Its
                    // vertical padding is 5 units scaled by reduzeFaktor, and its side padding
                    // comes from the content spacing settings.
                    var StartSpace = new StackLayout()
                    {
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        HeightRequest = origLastUsedHeight,
                        Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 5 * LayoutSettings.reduzeFaktor, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 5 * LayoutSettings.reduzeFaktor)
                    };
                    StartSpace.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));

                    // The tile itself is the accessible element. In every variant below, its label
                    // and icon are taken out of the tree, so a screen reader announces only the
                    // name set on the tile.
                    AutomationProperties.SetIsInAccessibleTree(StartSpace, true);

                    // Three variants are checked in this order: no app for the municipality,
                    // Kommunalmesse run mode, and otherwise the radius search. They differ only in
                    // name, text, icon and tap target.
                    if (gmdConfig.HasApp == false)
                    {
                        // The accessible name repeats the visible "not available" text.
                        AutomationProperties.SetName(StartSpace, AppResourceTexts.lblNotavailableStartseite);
                        var labelStackSpace = new StackLayout()
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand
                        };
                        var textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        // Long texts are cut in the middle rather than wrapped, keeping the label
                        // on the row.
                        textLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                        textLabel.Text = AppResourceTexts.lblNotavailableStartseite;
                        // wenn die Höhe mehr als 10 pixel höher ist als die Zeile, dann reduzieren wir die text höhe entsprechend
                        if (StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor > 0 && textLabel.CustomFontSize > StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor)
                        {
                            // The font is capped at the tile height minus 10 scaled units.
                            // Example: height 60 and factor 1 cap a font of 56 at 50. The first
                            // test skips the cap when that difference is 0 or less, so the font
                            // never becomes zero or negative.
                            textLabel.CustomFontSize = StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor;
                        }

                        AutomationProperties.SetIsInAccessibleTree(textLabel, false);
                        labelStackSpace.Children.Add(textLabel);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // Tapping opens the generic "more" content view. It passes a synthetic
                        // menu item carrying the same function and the "more" text, since no real
                        // entry stands behind this tile.
                        tapGestureRecognizer.Tapped += (s, e) => { OnSwitchContent(s, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion._ContentView_Expander_More, SourceItemData = new sql.menuItem { KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion._ContentView_Expander_More, Text = AppResourceTexts.lblMehr } }); };
                        StartSpace.GestureRecognizers.Add(tapGestureRecognizer);

                        StartSpace.Children.Add(labelStackSpace);
                        var lastUsedIconGrid = new AbsoluteLayout();

                        // The glyph size is the converter's preferred height, i.e. half the bar
                        // height.
                        var startIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                        startIcon.CustomFontSize = ImageConv.PreferedHeight;
                        startIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        startIcon.Text = FontAwesome.FAExclamationCircle;

                        // Centred in its own AbsoluteLayout at natural size.
                        AbsoluteLayout.SetLayoutBounds(startIcon, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(startIcon, AbsoluteLayoutFlags.All);
                        lastUsedIconGrid.Children.Add(startIcon);
                        startIcon.AltText = null;

                        StartSpace.Children.Add(lastUsedIconGrid);
                        // Added at the cursor cell computed above.
                        gridWithChildren.Children.Add(StartSpace, columnIndex, rowIndex);

                        // When the grid holds an odd number of children after this add, the tile
                        // is stretched across both columns.
                        if (gridWithChildren.Children.Count % 2 == 1)
                        {
                            Grid.SetColumnSpan(StartSpace, 2);
                        }
                    }
                    else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
                    {
                        // Fixed name and text here, not a resource string, so it is the same in
                        // every language.
                        AutomationProperties.SetName(StartSpace, "Kommunal.at");

                        var labelStackSpace = new StackLayout()
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand
                        };

                        var textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        textLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                        textLabel.Text = "Kommunal.at";
                        
                        // wenn die Höhe mehr als 10 pixel höher ist als die Zeile, dann reduzieren wir die text höhe entsprechend
                        if (StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor > 0 && textLabel.CustomFontSize > StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor)
                        {
                            textLabel.CustomFontSize = StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor;
                        }

                        AutomationProperties.SetIsInAccessibleTree(textLabel, false);
                        labelStackSpace.Children.Add(textLabel);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += (s, e) =>
                        {
                            // The sender is this view rather than the tapped layout. The target is
                            // the generic view for external URLs, fed by an htmlLinkItem that
                            // holds only the address.
                            OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Common_GetAndShowExternalUrl, SourceItemData = new sql.htmlLinkItem { Url = "https://kommunal.at" } });
                        };
                        StartSpace.GestureRecognizers.Add(tapGestureRecognizer);

                        StartSpace.Children.Add(labelStackSpace);
                        var lastUsedIconGrid = new AbsoluteLayout();

                        var startIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                        startIcon.CustomFontSize = ImageConv.PreferedHeight;
                        startIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        startIcon.Text = FontAwesome.FAAngleRight;
                        // The arrow glyph is nudged 3 scaled units to the left inside its centred
                        // slot.
                        startIcon.TranslationX = -3 * LayoutSettings.reduzeFaktor;

                        AbsoluteLayout.SetLayoutBounds(startIcon, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(startIcon, AbsoluteLayoutFlags.All);
                        lastUsedIconGrid.Children.Add(startIcon);
                        startIcon.AltText = null;

                        StartSpace.Children.Add(lastUsedIconGrid);
                        gridWithChildren.Children.Add(StartSpace, columnIndex, rowIndex);

                        // Same odd-count rule as in the first variant.
                        if (gridWithChildren.Children.Count % 2 == 1)
                        {
                            Grid.SetColumnSpan(StartSpace, 2);
                        }
                    }
                    else
                    {
                        // Default variant: the radius search, named with the same resource text it
                        // shows.
                        AutomationProperties.SetName(StartSpace, AppResourceTexts.lblUmkreissuche);
                        var labelStackSpace = new StackLayout()
                        {
                            Spacing = 0,
                            VerticalOptions = LayoutOptions.CenterAndExpand,
                            HorizontalOptions = LayoutOptions.StartAndExpand
                        };
                        var textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabel.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        textLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                        textLabel.Text = AppResourceTexts.lblUmkreissuche;
                        // wenn die Höhe mehr als 10 pixel höher ist als die Zeile, dann reduzieren wir die text höhe entsprechend
                        if (StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor > 0 && textLabel.CustomFontSize > StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor)
                        {
                            textLabel.CustomFontSize = StartSpace.HeightRequest - 10 * LayoutSettings.reduzeFaktor;
                        }

                        AutomationProperties.SetIsInAccessibleTree(textLabel, false);
                        labelStackSpace.Children.Add(textLabel);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // Raises AreaItemClicked with the tapped layout as sender and the tap
                        // arguments unchanged.
                        tapGestureRecognizer.Tapped += (s, e) => { AreaItemClicked.Invoke(s, e); };
                        StartSpace.GestureRecognizers.Add(tapGestureRecognizer);

                        StartSpace.Children.Add(labelStackSpace);
                        var lastUsedIconGrid = new AbsoluteLayout();

                        var startIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                        startIcon.CustomFontSize = ImageConv.PreferedHeight;
                        startIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        startIcon.Text = FontAwesome.FAMap;

                        AbsoluteLayout.SetLayoutBounds(startIcon, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(startIcon, AbsoluteLayoutFlags.All);
                        lastUsedIconGrid.Children.Add(startIcon);
                        startIcon.AltText = null;

                        StartSpace.Children.Add(lastUsedIconGrid);
                        gridWithChildren.Children.Add(StartSpace, columnIndex, rowIndex);

                        if (gridWithChildren.Children.Count % 2 == 1)
                        {
                            Grid.SetColumnSpan(StartSpace, 2);
                        }
                    }

                    // The grid is centred vertically in the new container, which is appended to
                    // the cleared slTop.
                    slMainLastUsed.Children.Add(gridWithChildren);
                    slMainLastUsed.VerticalOptions = LayoutOptions.CenterAndExpand;
                    slTop.Children.Add(slMainLastUsed);
                    // Returning here leaves slMore exactly as an earlier call left it and adds no
                    // bottom bar to the kiosk layout.
                    return;
                }
                else
                {

                    ImageSourceValueConverter ImageConv = new ImageSourceValueConverter();
                    var ImageConvFavs = new ImageSourceValueConverter { PreferedWidth = (int)((origLastUsedHeight - (10 * LayoutSettings.reduzeFaktor)) / 2), PreferedHeight = (int)((origLastUsedHeight - (10 * LayoutSettings.reduzeFaktor)) / 2) };

                    // Non-kiosk path: a horizontally scrolling strip. Any number of entries fits,
                    // with about three visible at once.
                    var scrollView = new ScrollView { Orientation = ScrollOrientation.Horizontal, VerticalOptions = LayoutOptions.CenterAndExpand };

                    // The side padding moves onto slFavInner instead, so it sits inside the
                    // scrolled content.
                    slMainLastUsed.Padding = 0;

                    // The inner row is as high as slMainLastUsed, i.e. three tile heights, and
                    // keeps RowSpacing as its bottom gap.
                    var slFavInner = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = slMainLastUsed.HeightRequest,
                        Padding = new Thickness(LayoutSettings.appContainerHeight * 0.025, 0, LayoutSettings.appContainerHeight * 0.025, RowSpacing)
                    };
                    scrollView.Content = slFavInner;

                    // hier erstellen wir die eigentlichen anwendungsbuttons
                    foreach (var item in lastUsed)
                    {
                        // One box per entry, with no cap on the count. Unlike the kiosk path,
                        // there is no reordering by hotel or home entry.
                        var slBoxedItem = new StackLayout
                        {
                            Spacing = 0
                        };

                        // Background from the "ColorBackgroundEven" theme value, so each box
                        // stands out from the white container.
                        slBoxedItem.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                        // Width is a third of the container width after the strip's side padding,
                        // two gaps and one scaled unit. Example: 390 wide, 20 padding per side,
                        // spacing 6, factor 1 gives (390 - 40 - 12 - 1) / 3 ≈ 112.3. Entries
                        // beyond the third are reached by scrolling.
                        slBoxedItem.WidthRequest = (LayoutSettings.appContainerWidthCurrentWithFaktor - slFavInner.Padding.Left - slFavInner.Padding.Right - (2 * slFavInner.Spacing) - (1 * LayoutSettings.reduzeFaktor)) / 3; // Abstände links und rechts speziell beachten
                        AutomationProperties.SetIsInAccessibleTree(slBoxedItem, true);
                        // Each box is announced by its entry text; the inner label and icons are
                        // hidden from the tree.
                        AutomationProperties.SetName(slBoxedItem, item.Text);
                        slBoxedItem.HeightRequest = slMainLastUsed.HeightRequest;

                        slBoxedItem.VerticalOptions = LayoutOptions.FillAndExpand;
                        slBoxedItem.HorizontalOptions = LayoutOptions.FillAndExpand;

                        // The gap between icon and text is 5% of the box height, e.g. 22.5 for
                        // 450.
                        var labelStackSpace = new StackLayout()
                        {
                            Spacing = slMainLastUsed.HeightRequest * 0.05,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        var textLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabel.Padding = new Thickness(2 * LayoutSettings.reduzeFaktor, 0, 2 * LayoutSettings.reduzeFaktor, 0);
                        textLabel.LineBreakMode = LineBreakMode.MiddleTruncation;
                        // Font reduced to three quarters of the layout label's default size.
                        textLabel.CustomFontSize *= 0.75;
                        textLabel.Text = item.Text;
                        textLabel.HorizontalTextAlignment = TextAlignment.Center;
                        AutomationProperties.SetIsInAccessibleTree(textLabel, false);

                        var itemTap = new TapGestureRecognizer();
                        // Each lambda captures the item of its own iteration, so a tap reports
                        // that entry's KachelGid, GruppeReihung and KachelFunktion.
                        itemTap.Tapped += (sender, e) => { MenuItemClicked.Invoke(sender, new MenuItemClickedEventArgs { MenuGuid = item.KachelGid, MenuGroupReihung = item.GruppeReihung, KachelFunktion = item.KachelFunktion }); };
                        slBoxedItem.GestureRecognizers.Add(itemTap);

                        // hier erstellen wir das icon, wichtig um vernünftig zusammenzukommen wird das icon als absoluteLayout angelegt
                        var lastUsedIconGrid = new AbsoluteLayout();

                        // Icon side is a third of the box height, e.g. 150 for a box of 450. The
                        // background comes from the municipality configuration.
                        var itemIcon = new CachedImageFF()
                        {
                            WidthRequest = slMainLastUsed.HeightRequest / 3,
                            HeightRequest = slMainLastUsed.HeightRequest / 3,
                            BackgroundColor = gmdConfig.GetBackgroundColor,
                            Aspect = Aspect.AspectFit
                        };

                        if(item.Image != null)
                        {
                            // The resized URL is requested only when the entry has an image. The
                            // icon width is passed for both dimensions, giving a square request.
                            itemIcon.UrlSource = item.getResizedImageUrl(item.Image, (int)itemIcon.WidthRequest, (int)itemIcon.WidthRequest, true, true);
                        }

                        // The image and the font glyph share one centred spot. HasIconImage and
                        // HasFontAwesomeIcon decide which of the two is visible.
                        itemIcon.IsVisible = item.HasIconImage;
                        AbsoluteLayout.SetLayoutBounds(itemIcon, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(itemIcon, AbsoluteLayoutFlags.All);
                        lastUsedIconGrid.Children.Add(itemIcon);

                        var itemFontIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
                        // The glyph's font size equals the image width, so both icon kinds take
                        // the same room.
                        itemFontIcon.CustomFontSize = itemIcon.WidthRequest;
                        itemFontIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                        itemFontIcon.Text = item.FontChar;
                        itemFontIcon.IsVisible = item.HasFontAwesomeIcon;
                        AbsoluteLayout.SetLayoutBounds(itemFontIcon, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(itemFontIcon, AbsoluteLayoutFlags.All);
                        lastUsedIconGrid.Children.Add(itemFontIcon);

                        // Icons werden im CMS bereits mit Texten versehen, wodurch zB. der Menüpunkt | Anwendungsname | Umkreissuche doppelt vorgetragen wird
                        itemFontIcon.AltText = null;
                        itemIcon.AltText = null;

                        // The icon block is centred above the label inside the box.
                        lastUsedIconGrid.VerticalOptions = LayoutOptions.Center;

                        labelStackSpace.Children.Add(lastUsedIconGrid);
                        labelStackSpace.Children.Add(textLabel);

                        slBoxedItem.Children.Add(labelStackSpace);
                        // A wrapper with no border and no shadow that gives each box corners of 10
                        // scaled units. Clipping makes the box background follow those corners.
                        var pvFavItem = new PancakeView();
                        pvFavItem.Border = new Border() { Thickness = 0, Color = Color.Transparent };
                        pvFavItem.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
                        pvFavItem.Padding = 0;
                        pvFavItem.Content = slBoxedItem;
                        pvFavItem.HasShadow = false;
                        pvFavItem.IsClippedToBounds = true;

                        slFavInner.Children.Add(pvFavItem);
                    }

                    // The strip is added below any earlier slTop content. The bottom bar follows
                    // after it.
                    slMainLastUsed.Children.Add(scrollView);
                    slMainLastUsed.VerticalOptions = LayoutOptions.CenterAndExpand;
                    slTop.Children.Add(slMainLastUsed);
                }

                // Bottom bar, reached only outside kiosk landscape. A fresh layout replaces the
                // field on every such call.
                slMore = new StackLayout
                {
                    Spacing = 0
                };

                // hier erstellen wir den button für "Mehr"
                if (Tools.eWorlds != Tools.Worlds.Default)
                {
                    // Outside the default world, the bar takes that world's main colour; in the
                    // default world, it takes the action bar colour.
                    slMore.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWeltMainColor"));
                }
                else
                {
                    slMore.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBar"));
                }
                // Height of one top/bottom bar. EndAndExpand pushes it to the end of slTop, below
                // the strip.
                slMore.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation);
                slMore.HorizontalOptions = LayoutOptions.FillAndExpand;
                slMore.VerticalOptions = LayoutOptions.EndAndExpand;
                // The text fills the star column; the icon takes only its natural width in the
                // auto column. The side padding matches the strip's 2.5% rule.
                var moreGrid = new Grid
                {
                    RowSpacing = 0,
                    ColumnSpacing = 0,
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star}
                    },
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    Padding = new Thickness(LayoutSettings.appContainerHeight * 0.025, 0, LayoutSettings.appContainerHeight * 0.025, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                {
                    // The same "no app" test as the kiosk tile. Here the bar shows the "not
                    // available" text with a warning icon.
                    if (gmdConfig.HasApp == false)
                    {
                        var textLabelNotAvailable = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabelNotAvailable.LineBreakMode = LineBreakMode.MiddleTruncation;
                        textLabelNotAvailable.VerticalTextAlignment = TextAlignment.Center;
                        textLabelNotAvailable.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        textLabelNotAvailable.Text = AppResourceTexts.lblNotavailableStartseite;
                        moreGrid.Children.Add(textLabelNotAvailable, 0, 0);

                        var moreIconNotAvailable = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
                        moreIconNotAvailable.Text = FontAwesome.FAExclamationCircle;
                        moreIconNotAvailable.VerticalTextAlignment = TextAlignment.Center;
                        // The icon font is half the bar height, e.g. 40 for an 80 bar.
                        moreIconNotAvailable.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) / 2;
                        moreIconNotAvailable.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        AutomationProperties.SetIsInAccessibleTree(textLabelNotAvailable, false);
                        AutomationProperties.SetIsInAccessibleTree(moreIconNotAvailable, false);
                        // Only the grid stays in the accessibility tree, named after the label
                        // text set just before.
                        AutomationProperties.SetIsInAccessibleTree(moreGrid, true);
                        AutomationProperties.SetName(moreGrid, textLabelNotAvailable.Text);
                        moreGrid.Children.Add(moreIconNotAvailable, 1, 0);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // Same target as the kiosk "not available" tile: the generic "more" view
                        // with a synthetic menu item.
                        tapGestureRecognizer.Tapped += (s, e) => { OnSwitchContent(s, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion._ContentView_Expander_More, SourceItemData = new sql.menuItem { KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion._ContentView_Expander_More, Text = AppResourceTexts.lblMehr } }); };
                        slMore.GestureRecognizers.Add(tapGestureRecognizer);
                    }
                    else
                    {
                        var textLabelFunkt = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                        textLabelFunkt.LineBreakMode = LineBreakMode.MiddleTruncation;
                        textLabelFunkt.VerticalTextAlignment = TextAlignment.Center;
                        textLabelFunkt.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        moreGrid.Children.Add(textLabelFunkt, 0, 0);

                        var moreIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction);
                        moreIcon.VerticalTextAlignment = TextAlignment.Center;
                        moreIcon.CustomFontSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) / 2;
                        moreIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorActionBarText"));
                        AutomationProperties.SetIsInAccessibleTree(textLabelFunkt, false);
                        AutomationProperties.SetIsInAccessibleTree(moreIcon, false);
                        AutomationProperties.SetIsInAccessibleTree(moreGrid, true);

                        // The world decides text and icon now. The tap handler reads Tools.eWorlds
                        // again at tap time, so the two can differ if the world changes in
                        // between.
                        if (Tools.eWorlds == Tools.Worlds.Bonus)
                        {
                            textLabelFunkt.Text = AppResourceTexts.lblBonusScanCode;
                            moreIcon.Text = FontAwesome.FABarcodeRead;
                        }
                        else
                        {
                            textLabelFunkt.Text = AppResourceTexts.lblUmkreissuche;
                            moreIcon.Text = FontAwesome.FAMap;
                        }

                        AutomationProperties.SetName(moreGrid, textLabelFunkt.Text);
                        moreGrid.Children.Add(moreIcon, 1, 0);

                        var tapGestureRecognizer = new TapGestureRecognizer();
                        // The Bonus world opens the code scanner view with an empty menu item.
                        // Every other world raises AreaItemClicked with the tapped layout as
                        // sender.
                        tapGestureRecognizer.Tapped += (s, e) => { if (Tools.eWorlds == Tools.Worlds.Bonus) { OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion._ContentView_BonusCodeScanner, SourceItemData = new sql.menuItem() }); } else { AreaItemClicked.Invoke(s, e); } };
                        slMore.GestureRecognizers.Add(tapGestureRecognizer);
                    }
                    slMore.Children.Add(moreGrid);
                    // CornerRadius values run top-left, top-right, bottom-left, bottom-right, so
                    // only the two top corners are rounded, at 10 scaled units.
                    var mainGridForPancake = new PancakeView
                    {
                        Border = new Border { Thickness = 0, Color = Color.Transparent },
                        CornerRadius = new CornerRadius(System.Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), System.Convert.ToSingle(10 * LayoutSettings.reduzeFaktor), 0, 0),
                        Padding = 0,
                        Content = slMore,
                        HasShadow = false,
                        IsClippedToBounds = true
                    };
                    // In Kommunalmesse mode the bar is built but never added to slTop, so it does
                    // not show.
                    if (App.ApplicationRunAs != App.AppRunAs.Kommunalmesse)
                    {
                        slTop.Children.Add(mainGridForPancake);
                    }
                }
            }
        }
    }
}
