/*
 * Builds the vertical detail page: each content block is padded according to its ContainerType,
 * optionally given a tappable side image, and appended to stackView. Alternating even/odd theme
 * colours come from the size of the containerBlocks stack, which only grows when a block is
 * coloured automatically. Links tapped inside WebViewRender blocks are routed through NavigateTo,
 * which turns them into content-switch events. The second half collects ActionBarItem entries with
 * addActionBarItem and then renders them with addActionsGrid. addActionsGrid places the action
 * buttons, builds the filter panel, and repositions the footer and filter controls according to
 * the flags that EvaluateFilters sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using gem2go.data;
using Gem2Go.Contracts;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
        /// <summary>
        /// Core placement routine, which both other add methods end in. Block types without a
        /// padding branch keep whatever padding the caller set. autoColor false leaves the
        /// background alone and also keeps the block out of containerBlocks, so the next block
        /// takes the same parity colour.
        /// </summary>
        protected void addContainer(ContainerType type, Layout<View> container, bool useTopSpacing = true, bool useBotSpacing = true, string image = null, string altText = null, bool autoColor = true)
        {
            // Line blocks are dropped completely: they are never padded, coloured, counted or
            // added to stackView.
            if (type == ContainerType.Line){ return; }
            
            // With an image, the caller's layout moves into the right-hand column of a two-column
            // grid and the image sits on the left. From then on the grid is the block that
            // receives padding and colour.
            if (!string.IsNullOrEmpty(image))
            {
                Grid gridContainer = new Grid();
                // The first column is fixed at the sub-list image width; the second column takes
                // the remaining space.
                gridContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.SubListImage) });
                gridContainer.ColumnDefinitions.Add(new ColumnDefinition());

                //Image Column erzeugen
                CachedImageFF img = new CachedImageFF();
                LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.SubListImage);
                // Requests a resized image at the list-image width and height rather than the
                // original file.
                img.UrlSource = ezf.getResizedImageUrl(image, (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage)
                                                                , (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage)
                                                                , true
                                                                , true);
                // The accessibility text appends the "click to open" resource text, because
                // tapping the image opens it.
                if (!string.IsNullOrEmpty(altText)) { img.AltText = altText + ". " + AppResourceTexts.sprclicktoopen; }

                //button => opens fotoview in Fullscreen
                var imagetap = new TapGestureRecognizer();
                // Tapping opens the fullscreen photo view with the resized URL that the image
                // already shows.
                imagetap.Tapped += (sender, e) =>
                {
                    OnSwitchContent(sender, new LoadContentEventArgs() { Target = Gem2Go.LoadContentEventArgs.SwitchTarget.FullscreenFotoView, SourceItemData = new gem2go.data.sql.fotogalerieItem() { Foto = img.UrlSource } });
                };
                img.GestureRecognizers.Add(imagetap);

                //Add Items to Column
                gridContainer.Children.Add(
                    new StackLayout() { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Start, Padding = new Thickness(0, 5 * LayoutSettings.reduzeFaktor, 0, 0), Children = { img } }, 0, 0
                );
                // Column 1, row 0: the original content sits beside the image.
                gridContainer.Children.Add(container, 1, 0);

                // Reassigning the parameter makes the padding, colouring and final add below act
                // on the wrapping grid.
                container = gridContainer;
            }

            // Spacing stays 0 when a flag is false, so adjacent blocks can touch.
            int topPadding = 0;
            int botPadding = 0;
            if (useTopSpacing)
            {
                topPadding = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop);
                // In the bonus world the vertical spacing is halved with integer division, for
                // example 15 becomes 7.
                if (Tools.IsBonusWorld) topPadding /= 2;
            }
            if (useBotSpacing)
            {
                botPadding = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot);
                if (Tools.IsBonusWorld) botPadding /= 2;
            }
                

            // ContentToRight indents only on the left; ListRow and FormInput indent on both sides;
            // ListOnDetail and FullWidth get vertical spacing only.
            if (type == ContainerType.ContentToRight)
            {
                container.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                  , topPadding
                                                  , 0
                                                  , botPadding);
            }
            else if (type == ContainerType.ListRow)
            {
                container.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                  , topPadding
                                                  , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                                  , botPadding);
            }
            else if (type == ContainerType.ListOnDetail)
            {
                container.Padding = new Thickness(0
                                                  , topPadding
                                                  , 0
                                                  , botPadding);
            }
            else if (type == ContainerType.FormInput)
            {
                container.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                  , topPadding
                                                  , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                                  , botPadding);
            }
            else if (type == ContainerType.FullWidth)
            {
                container.Padding = new Thickness(0, topPadding, 0, botPadding);
            }

            // The parity of containerBlocks.Count picks the colour: with 0 or 2 blocks already
            // pushed the new one is Even, with 1 or 3 it is Odd. In the bonus world no colour is
            // set and the stack is not touched.
            if (autoColor && !Tools.IsBonusWorld)
            {
                //Background-Color
                container.SetBinding(VisualElement.BackgroundColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0
                                                                                    ? nameof(ThemeColor.ColorBackgroundEven)
                                                                                    : nameof(ThemeColor.ColorBackgroundOdd)));

                //Alle Web Views auf gleiche Farbe setzen
                    if (container.Children.Count > 0)
                    {
                    // Only direct children whose exact type is WebViewRender are recoloured, so
                    // the web content matches the block behind it. Nested or derived web views are
                    // not matched.
                    if (container.Children.Any(a => a.GetType() == typeof(WebViewRender)))
                    {
                        var query = container.Children.Where(w => w.GetType() == typeof(WebViewRender)).ToList();
                        query.ForEach(f =>
                        {
                            f.SetBinding(VisualElement.BackgroundColorProperty,
                                ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0
                                                                ? nameof(ThemeColor.ColorBackgroundEven)
                                                                : nameof(ThemeColor.ColorBackgroundOdd)));
                        });
                    }
                    }

                // The push comes after colouring, so the count used above refers only to earlier
                // blocks. Each push flips the parity for the next block.
                containerBlocks.Push(container);
            }

            // Every block that is not a Line ends up here, whether or not it was coloured.
            stackView.Children.Add(container);
        }

        /// <summary>
        /// Stacks an optional header, the main view, an optional second header and an optional
        /// second view in that order. It enables in-app link handling on web views and passes the
        /// stack to the Layout overload with default spacing and colouring.
        /// </summary>
        protected void addContainer(ContainerType type, View layout, View layoutHeader = null, View layout2 = null, View layoutHeader2 = null)
        {
            //Header and Layout
            StackLayout sl = new StackLayout();
            if (layoutHeader != null)
            {
                // A FullWidth block gets no side padding, so a header above a full-width web view
                // is indented by hand. Only an exact TextLabel or StackLayout header gets this
                // padding.
                if (type == ContainerType.FullWidth && layout.GetType() == typeof(WebViewRender))
                {
                    //Abstand Header
                    if (layoutHeader.GetType() == typeof(TextLabel))
                    {
                        ((TextLabel)layoutHeader).Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                                      , 0
                                                                      , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                                                      , 0);
                    }
                    else if (layoutHeader.GetType() == typeof(StackLayout))
                    {
                        ((StackLayout)layoutHeader).Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                                      , 0
                                                                      , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                                                      , 0);
                    }
                }

                sl.Children.Add(layoutHeader);
            }

            // The main view takes the colour the wrapping stack will get. The stack is pushed with
            // the same parity inside the inner addContainer call. Buttons keep their own
            // background.
            if (layout.GetType() != typeof(Button))
            {
                //Background-Color
                layout.SetBinding(VisualElement.BackgroundColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(containerBlocks.Count % 2 == 0
                                                                                    ? nameof(ThemeColor.ColorBackgroundEven)
                                                                                    : nameof(ThemeColor.ColorBackgroundOdd)));
            }

            sl.Children.Add(layout);

            if (layoutHeader2 != null)
            {
                // For the second header only an exact TextLabel is indented; the check still looks
                // at the first layout being a web view.
                if (type == ContainerType.FullWidth && layout.GetType() == typeof(WebViewRender) && layoutHeader2.GetType() == typeof(TextLabel))
                {
                    //Abstand Header
                    ((TextLabel)layoutHeader2).Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                                                              , 0
                                                              , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                                                              , 0);

                }

                sl.Children.Add(layoutHeader2);
            }

            if (layout2 != null)
            {
                sl.Children.Add(layout2);
            }

            // When the platform check yields true, link taps in the web view are handed to
            // NavigateTo. The AllowLinkKlick guard keeps the handler from being attached twice
            // when the same view is added again.
            if (DeviceExtensions.OnPlatform<bool>(true, true, false)
                && layout is WebViewRender
                && !((WebViewRender)layout).AllowLinkKlick)
            {
                ((WebViewRender)layout).AllowLinkKlick = true;
                ((WebViewRender)layout).OnNavigateTo += (s, u) =>
                {
                    return NavigateTo(u);
                };
            }

            // Same wiring for the optional second view, again only when it has not already been
            // enabled.
            if (layout2 != null
                && DeviceExtensions.OnPlatform<bool>(true, true, false)
                && layout2 is WebViewRender
                && !((WebViewRender)layout2).AllowLinkKlick)
            {
                ((WebViewRender)layout2).AllowLinkKlick = true;
                ((WebViewRender)layout2).OnNavigateTo += (s, u) =>
                {
                    return NavigateTo(u);
                };
            }

            // Uses every default: top and bottom spacing, no image, automatic colouring.
            addContainer(type, sl);
        }

        /// <summary>
        /// Bonus blocks have fixed, full-size spacing that is not halved and are always
        /// Odd-coloured. The content is wrapped in a rounded, borderless, clipped frame before
        /// placement.
        /// </summary>
        protected void addBonusContainer(ContainerType type, View layout, string header = null)
        {
            StackLayout sl = new StackLayout();
            // Padding sits inside the rounded frame here, instead of the ContainerType padding
            // alone, so content keeps clear of the rounded edges.
            sl.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                , (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop)
                , LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight)
                , (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot));
            //Background-Color
            sl.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));

            // The optional header uses the bonus block-header label style and goes above the
            // content.
            if (!string.IsNullOrEmpty(header))
            {
                TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderBlockFrameBonus);
                lbl.Text = header;
                sl.Children.Add(lbl);
            }

            sl.Children.Add(layout);

            //Background-Color
            if (layout.GetType() == typeof(WebViewRender))
                layout.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));

            // A zero-thickness transparent border with no shadow shows only the rounded
            // background. Clipping keeps children inside the corners.
            PancakeView pv = new PancakeView();
            pv.Border = new Border { Thickness = 0, Color = Xamarin.Forms.Color.Transparent };
            // The radius scales with reduzeFaktor, like the other fixed pixel values in this file.
            pv.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            pv.Padding = 0;
            pv.Content = sl;
            pv.HasShadow = false;
            pv.IsClippedToBounds = true;
            // The rounded frame is the view handed on for standard placement.
            addContainer(type, pv);
        }

        /// <summary>
        /// Maps a URL the web view wants to open to an app action. The result is the value returned
        /// from the OnNavigateTo handlers above.
        /// </summary>
        private bool NavigateTo(Uri u)
        {
            string value = u.ToString();

            // Links with the app's own scheme load app content directly by URL and are logged.
            if (value.StartsWith("zentero://"))
            {
                OnSwitchContent(this, new LoadContentByUrlEventArgs() { Url = value });
                Logger.Log.Invoke("intern Link: " + value);
                return true;
            }

            if (value.StartsWith("http") || value.StartsWith("mailto:") || value.StartsWith("tel:"))
            {
                // Links to the image handlers, matched case-insensitively, open the fullscreen
                // photo view instead of a browser.
                if (value.ToLower().Contains("getimage.ashx") || value.ToLower().Contains("getremoteimage.ashx"))
                {
                    OnSwitchContent(this, new LoadContentEventArgs() { Target = Gem2Go.LoadContentEventArgs.SwitchTarget.FullscreenFotoView, SourceItemData = new gem2go.data.sql.fotogalerieItem() { Foto = value } });
                }
                else if (value.ToLower().Contains("kundenprojekte-extra.zentero.example/kampagne/")) //Bonusprojekt im aktiven Bonusprojektzeitraum des bestehenden Projektes
                {
                    // Links under the campaign path are loaded as app content by URL, like
                    // internal links.
                    OnSwitchContent(this, new LoadContentByUrlEventArgs() { Url = value });
                }
                else
                {
                    // Any other web, mail or phone link becomes a Web action carrying the raw URL.
                    OnSwitchContent(this, new ActionLoadEventArgs() { TypeOfAction = ActionType.Web, ActionValue = value });
                }
                    
                return true;
            }
            // Other schemes reach no handler here; the result is false only for about:blank.
            return value != "about:blank";
        }

        /// <summary>
        /// Queues one action for the action bar; nothing is drawn until addActionsGrid runs. Items
        /// keep the order in which they were added.
        /// </summary>
        protected void addActionBarItem(ActionType type
                                        , object actionData = null
                                        , string sText = null
                                        , List<View> filters = null
                                        , string FAIcon = null
                                        , bool isAktiv = false
                                        )
        {

            // The list is created on first use, so callers need no setup step.
            if (actionItemsData == null) actionItemsData = new List<ActionBarItem>();

            //kein Telefon im Tablet
            if (Device.Idiom != TargetIdiom.Phone && type == ActionType.Telefon) return;


            // IsHighPriority is true only for the listed action types, for example ShopUrl or
            // Info, and false for all others such as Filter or Telefon.
            actionItemsData.Add(new ActionBarItem()
            {
                actionData = actionData
                ,
                actionText = sText
                ,
                filters = filters
                ,
                FAIcon = FAIcon
                ,
                actionType = type
                ,
                IsHighPriority = type == ActionType.ShopUrl
                                    || type == ActionType.VAAnmeldung
                                    || type == ActionType.CalenderEvents
                                    || type == ActionType.File
                                    || type == ActionType.Review
                                    || type == ActionType.Firma
                                    || type == ActionType.BonusUnternehmen
                                    || type == ActionType.VereinAbo
                                    || type == ActionType.StartSchnitzeljagd
                                    || type == ActionType.SNLogin
                                    || type == ActionType.Bestenliste
                                    || type == ActionType.ResetSchnitzeljagd
                                    || type == ActionType.NextSnPoi
                                    || type == ActionType.Info
                ,

                IsAktiv = isAktiv
            }
            );
        }

        /// <summary>
        /// Reports whether addActionsGrid has anything to render.
        /// </summary>
        protected bool hasActionBarItems()
        {
            if (actionItemsData != null
                && actionItemsData.Count > 0)
            {
                // KioskGnr 0 means normal mode, where any queued item counts. A negative KioskGnr
                // always yields false.
                if (App.KioskGnr != 0)
                {
                    // With a positive KioskGnr, at least one item must be of a kiosk-usable type
                    // from this list. A queue that holds only Telefon, for example, yields false.
                    return App.KioskGnr > 0
                                //Actions für den Kiosk
                                && actionItemsData.Any(a => a.actionType == ActionType.File
                                             || a.actionType == ActionType.DetailPage
                                             || a.actionType == ActionType.Filter
                                             || a.actionType == ActionType.Reminder
                                             || a.actionType == ActionType.Provider
                                             || a.actionType == ActionType.CalenderEvents
                                             || a.actionType == ActionType.Review
                                             || a.actionType == ActionType.Firma
                                             || a.actionType == ActionType.Info);
                }

                // Normal mode with at least one queued item.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Renders queued actions into the shared action grid and builds the filter panel. It then
        /// adjusts the filter and footer controls. addOnlyLast appends just the newest item to a
        /// grid that was built earlier.
        /// </summary>
        protected void addActionsGrid(bool addOnlyLast = false)
        {
            // The counter is reset on every call, even when nothing is rendered.
            actionBarItems = 0;
            // Without items, or in kiosk mode without kiosk actions, the grid, filters and footer
            // stay as they are.
            if (!hasActionBarItems()) return;

            //Action Grid Buttons primary und secondary
            if (grid == null)
            {
                // The grid is created once and kept, so later calls add to it rather than
                // rebuilding it.
                grid = new Grid() { VerticalOptions = LayoutOptions.CenterAndExpand
                                   ,HorizontalOptions = LayoutOptions.CenterAndExpand
                                   ,RowSpacing = 0};

                grid.RowDefinitions.Add(new RowDefinition());
            }

            // The addOnlyLast path skips the filter panel, so filters on that item are not laid
            // out here.
            if (addOnlyLast)
            {
                if (addActionGridItem(grid, actionItemsData.Last()))
                    EvaluateFilters(actionItemsData.Last());
            }
            else
            { 
                int cnt = actionItemsData.Count();
                // More than five items are cut to five by keeping the first four plus the last.
                // With 7 items, RemoveRange(4, 2) drops indexes 4 and 5 and keeps 0–3 and 6.
                if (cnt > 5) actionItemsData.RemoveRange(4, cnt - 5);
                foreach (var i in actionItemsData)
                {
                    if (addActionGridItem(grid, i))
                        EvaluateFilters(i);

                    // Each filter view becomes a row of gridMainContaienr. i2 counts those rows
                    // and sets their alternating colours; row counts lines inside the shared combo
                    // grid.
                    if (i.filters != null)
                    {
                        // Filter container
                        Grid gridMainContaienr = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(0,0,0,0) };
                        gridMainContaienr.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        Grid gridFilterContainer = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor) };
                        //Spalten            1                            2
                        gridFilterContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });                        //Labeltext
                        gridFilterContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });                        //Picker
                        
                        int row = 0;
                        int i2 = 0;
                        foreach (var f in i.filters)
                        {
                            // Types are compared exactly, so subclasses of these controls fall
                            // through and are not placed.
                            if (f.GetType() == typeof(CalendarButton))
                            {
                                Grid gridCalendarContainer = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor) };
                                gridCalendarContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                                gridCalendarContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(i2 % 2 == 0 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                                CalendarButton cb = (CalendarButton)f;
                                // The click handler keeps a reference to this button, so
                                // SaveCalendar gets the button and its own action.
                                cb.Clicked += (s, e) =>
                                {
                                    SaveCalendar(cb, cb.action);
                                };

                                gridCalendarContainer.Children.Add(f, 0, 0);

                                gridMainContaienr.Children.Add(gridCalendarContainer, 0, i2);

                                i2++;
                            }
                            else if (f.GetType() == typeof(FlexLayout))
                            {
                                Grid gridFlexContainer = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor) };
                                gridFlexContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                                gridFlexContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(i2 % 2 == 0 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));


                                gridFlexContainer.Children.Add(f, 0, 0);

                                gridMainContaienr.Children.Add(gridFlexContainer, 0, i2);

                                i2++;
                            }
                            else if (f.GetType() == typeof(FilterCombo))
                            {
                                // Any combo makes the delete-filter label and badge visible and
                                // exposes the delete label to accessibility.
                                FilterCombo filterCbo = (FilterCombo)f;
                                lblDelFilter.IsVisible = true;
                                lblBadge.IsVisible = true;
                                AutomationProperties.SetIsInAccessibleTree(lblDelFilter, true);

                                if (gridFilterContainer.Children.Count < 1)
                                {
                                    gridFilterContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(i2 % 2 == 0 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                    gridMainContaienr.Children.Add(gridFilterContainer, 0, i2);
                                    
                                    i2++;
                                }

                                // The combo's own label goes in the auto-width column, the picker
                                // in the star column.
                                gridFilterContainer.Children.Add(filterCbo.lbl, 0, row);
                                gridFilterContainer.Children.Add(f, 1, row);

                                row++;
                            }
                            else if (f.GetType() == typeof(PushPicker))
                            {
                                Grid gridCalendarContainer = new Grid() { ColumnSpacing = 0, RowSpacing = 0, Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor) };
                                gridCalendarContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                                gridCalendarContainer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(i2 % 2 == 0 ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                
                                gridCalendarContainer.Children.Add(f, 0, 0);
                                // The picker is kept in a field, and each selection change
                                // triggers UpdatePushes.
                                pushPicker = (PushPicker)f;
                                ((PushPicker)f).SelectionChanged += (s, e) => 
                                {
                                    UpdatePushes();

                                };
                                gridMainContaienr.Children.Add(gridCalendarContainer, 0, i2);

                                i2++;
                            }
                        }

                        // Only non-empty panels are added, so items whose filters were all
                        // unmatched types leave no empty row.
                        if (gridMainContaienr.Children.Any())
                        {
                            slFilterContent.Children.Add(gridMainContaienr);
                        }
                    }
                }
            }

            // The grid is attached once; on later calls slActionBar already holds it.
            if (slActionBar.Children.Count <= 0) slActionBar.Children.Add(grid);

            if(actionItemsData.Count() > 0)
            {
                //Filter or Reminder like calendar
                if (!hasMoreFilters && hasFilterOnly)
                {
                    //Remove Hide Filter and place filter in the middle
                    fALabelBack.IsVisible = false;
                    // With only Filter or Reminder actions, the back label is hidden and moved out
                    // of bounds. The filter label is centred at 0.5; otherwise it sits at 0.7 next
                    // to the back label.
                    fALabelBack.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                    AbsoluteLayout.SetLayoutBounds(fALabelFilter, new Rectangle(0.5d, 0.5d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    AbsoluteLayout.SetLayoutFlags(fALabelFilter, AbsoluteLayoutFlags.PositionProportional);
                }
                else
                {
                    fALabelBack.IsVisible = true;
                    fALabelBack.TranslationX = 0;
                    AbsoluteLayout.SetLayoutBounds(fALabelFilter, new Rectangle(0.7d, 0.5d, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                    AbsoluteLayout.SetLayoutFlags(fALabelFilter, AbsoluteLayoutFlags.PositionProportional);
                }
                
                // Kiosk landscape swaps the footer bar for the hot filter button. The hidden
                // control is also moved out of bounds, not just made invisible.
                if(LayoutSettings.isKioskLandscape)
                {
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
                

                // Marks that the action area is shown. stackView then gets bottom padding so
                // content is not covered by it.
                hasFilter = true;

                stackView.Padding = new Thickness(0, 0, 0, GetBottomSpacerSize());
            }
        }

        /// <summary>
        /// Sorts a rendered item into one of two flags. The flags are only ever set to true here,
        /// so after mixed items both are true and the filter label is not centred.
        /// </summary>
        void EvaluateFilters(ActionBarItem i)
        {
            // Filter and Reminder count as filter-only; every other action type counts as a
            // further action.
            if (i.actionType == ActionType.Filter || i.actionType == ActionType.Reminder)
            {
                hasFilterOnly = true;
                return;
            }
            else
            {
                hasMoreFilters = true;
                return;
            }
        }
    }
}
