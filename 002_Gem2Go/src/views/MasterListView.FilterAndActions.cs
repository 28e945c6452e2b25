/*
 * Builds a list view's filter overlay and the action bar that opens it. AddFilter creates a hidden
 * panel with three parts: a title header, a scrolling area, and a footer with delete and apply
 * labels. It puts this panel on top of alRootLayout. addActionBarItem queues ActionBarItem entries
 * in actionItemsData. addActionsGrid then turns those entries into controls in FilterGrid, and it
 * turns their filter views into rows inside slFilterContent, which AddFilter creates. Along the
 * way EvaluateFilters sets hasFilterOnly and hasMoreFilters, and addActionsGrid reads both flags
 * afterwards to place fALabelFilter and fALabelBack.
 */
using Gem2Go.Api.TalberexMobileApi;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RedCorners.Forms;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfComboBox.XForms;
using Syncfusion.SfNumericTextBox.XForms;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using static Gem2Go.LayoutSettings;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// Builds the filter panel once and stores slFilter, slFilterContent, slFooterFilter and
        /// lblDelFilter in fields, so the other methods here can fill or hide parts of it later.
        /// </summary>
        public void AddFilter()
        {
            // The panel starts invisible and shifted down by twice appContainerHeight. This keeps
            // it off the visible area until other code changes IsVisible and TranslationY.
            this.slFilter = new StackLayout()
            {
                IsVisible = false,
                TranslationY = 2 * LayoutSettings.appContainerHeight
            };
            // Binding to ThemeColor instead of assigning a color lets the background follow later
            // theme changes.
            this.slFilter.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));

            // Three rows: an Auto header, a Star content row and an Auto footer. The Star row
            // takes all leftover height, which keeps the action footer pinned to the bottom of the
            // panel.
            Grid footer = new Grid()
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star }, new RowDefinition { Height = GridLength.Auto } },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
            };
            // Both the minimum and the requested height use the TopBottomBar height, so the header
            // matches the height of the app's other bars.
            StackLayout headerview = new StackLayout()
            {
                MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar),
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle),
                Spacing = 0
            };

            var lblDetailTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblDetailTitle.Text = AppResourceTexts.lblFilter;
            AutomationProperties.SetIsInAccessibleTree(lblDetailTitle, true);
            lblDetailTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblDetailTitle.VerticalTextAlignment = TextAlignment.Center;
            headerview.Children.Add(lblDetailTitle);
            footer.Children.Add(headerview, 0, 0);

            // addActionsGrid appends one row container here for each ActionBarItem whose filters
            // produce at least one recognized view.
            slFilterContent = new StackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0, 0, 0)
            };
            // Only the filter content scrolls; the header and the footer stay fixed in their Auto
            // rows.
            ScrollView scrollView = new ScrollView()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = slFilterContent
            };

            footer.Children.Add(scrollView, 0, 1);



            // The footer height comes from GetBottomSpacerSize and is used as both the minimum and
            // the requested height.
            this.slFooterFilter = new StackLayout()
            {
                MinimumHeightRequest = GetBottomSpacerSize(),
                HeightRequest = GetBottomSpacerSize(),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };
            this.slFooterFilter.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));

            // The Auto column sizes to the delete label; the Star column holds the apply label and
            // takes the remaining width.
            Grid btnGrid = new Grid()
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

            //del filter
            lblDelFilter = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            // Tail truncation keeps a long localized text on one line inside the fixed-height
            // footer.
            lblDelFilter.LineBreakMode = LineBreakMode.TailTruncation;
            lblDelFilter.VerticalTextAlignment = TextAlignment.Center;
            lblDelFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
            lblDelFilter.Text = AppResourceTexts.lblFilterLoeschen;
            AutomationProperties.SetIsInAccessibleTree(lblDelFilter, true);

            // Tapping "delete" only calls SetFilterBadge with the arguments true and false; the
            // filter state itself is not touched in this method.
            TapGestureRecognizer tDel = new TapGestureRecognizer();
            tDel.Tapped += (s, e) =>
            {
                SetFilterBadge(true, false);
            };
            lblDelFilter.GestureRecognizers.Add(tDel);
            btnGrid.Children.Add(lblDelFilter, 0, 0);

            // EndAndExpand pushes the apply label to the right edge of the Star column.
            StackLayout slRow = new StackLayout()
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };

            //confirm filter
            var lblConfirmFilter = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblConfirmFilter.LineBreakMode = LineBreakMode.TailTruncation;
            lblConfirmFilter.VerticalTextAlignment = TextAlignment.Center;
            lblConfirmFilter.HorizontalTextAlignment = TextAlignment.End;
            lblConfirmFilter.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
            lblConfirmFilter.Text = AppResourceTexts.lblAnwenden;
            AutomationProperties.SetIsInAccessibleTree(lblConfirmFilter, true);



            // Applying goes through OnBackButtonPressed rather than its own handler, so whatever
            // the back path does also happens on apply.
            TapGestureRecognizer tConfirm = new TapGestureRecognizer();
            tConfirm.Tapped += (s, e) =>

            {
                OnBackButtonPressed();
            };
            // The wrapper layouts are removed from the accessibility tree while the labels inside
            // stay in it, so screen readers land directly on the tappable texts.
            AutomationProperties.SetIsInAccessibleTree(slRow, false);
            slRow.Children.Add(lblConfirmFilter);
            lblConfirmFilter.GestureRecognizers.Add(tConfirm);
            btnGrid.Children.Add(slRow, 1, 0);

            this.slFooterFilter.Children.Add(btnGrid);
            footer.Children.Add(this.slFooterFilter, 0, 2);

            this.slFilter.Children.Add(footer);

            AutomationProperties.SetIsInAccessibleTree(btnGrid, false);
            AutomationProperties.SetIsInAccessibleTree(slFilter, false);

            // Bounds (0,0,1,1) with AbsoluteLayoutFlags.All are proportional, so the panel covers
            // the whole of alRootLayout.
            AbsoluteLayout.SetLayoutBounds(this.slFilter, new Xamarin.Forms.Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.slFilter, AbsoluteLayoutFlags.All);

            // Added as the newest child, the panel draws above the children that alRootLayout
            // already holds.
            alRootLayout.Children.Add(this.slFilter);
        }

        /// <summary>
        /// Resets actionBarItems and returns early when there are no queued items. With addOnlyLast
        /// the method adds only the newest item to FilterGrid. In that mode it builds no filter
        /// rows and leaves lblDelFilter unchanged.
        /// </summary>
        protected void addActionsGrid(bool addOnlyLast = false)
        {
            actionBarItems = 0;
            if (actionItemsData == null || actionItemsData.Count < 1)
            {
                return;
            }


            // FilterGrid is created on the first call and reused afterwards, so later calls add
            // items to the same grid.
            if (FilterGrid == null)
            {
                this.FilterGrid = new Grid()
                {
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new RowDefinition { Height = GridLength.Star},
                    },
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    RowSpacing = 0
                };
                this.FilterGrid.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar);
            }

            if (addOnlyLast)
            {
                // EvaluateFilters runs only when addActionGridItem reports true for the item.
                if (addActionGridItem(this.FilterGrid, actionItemsData.Last()))
                {
                    EvaluateFilters(actionItemsData.Last());
                }
            }
            else
            {
                // The list itself is trimmed in place, so later calls see the shortened list.
                // Example with 7 items: RemoveRange(4, 2) drops the items at indices 4 and 5 and
                // keeps 0–3 and 6.
                int actionItemsCount = actionItemsData.Count();
                if (actionItemsCount > 5)
                {
                    //5 are MAX: the first four and the last one are kept
                    actionItemsData.RemoveRange(4, actionItemsCount - 5);
                }

                // These flags record whether any combo, slider or checkbox appears. They decide
                // below whether the delete label stays.
                bool hasCombos = false;
                bool hasSliders = false;
                bool hasCheckboxes = false;
                foreach (ActionBarItem i in actionItemsData)
                {
                    if ( addActionGridItem(this.FilterGrid, i))
                    {
                        EvaluateFilters(i);
                    }

                    // Each item's filter views go into one single-column topView. Every combo
                    // shares one inner grid; every other recognized view gets its own padded
                    // wrapper in a new Auto row.
                    if (i.filters != null)
                    {
                        Grid topView = new Grid()
                        {
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                            Padding = new Thickness(0, 0, 0, 0)
                        };
                        topView.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        Grid filterGrid = new Grid()
                        {
                            ColumnSpacing = 5 * LayoutSettings.reduzeFaktor,
                            RowSpacing = 0,
                            Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor)
                        };
                        filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                        filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        // gridRow counts the rows of topView and drives the even/odd background
                        // alternation. comboGridRow counts the rows inside the shared combo grid.
                        int gridRow = 0;
                        int comboGridRow = 0;
                        foreach (var v in i.filters)
                        {
                            // The type checks compare exact types, so subclasses of these views
                            // match no branch and are skipped silently.
                            if (v.GetType() == typeof(FilterButtonsView))
                            {
                                Grid buttonGrid = new Grid()
                                {
                                    ColumnSpacing = 0,
                                    RowSpacing = 0,
                                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 30 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor)
                                };
                                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                                // Row 0 uses ColorBackgroundEven, row 1 ColorBackgroundOdd, and so
                                // on, which gives alternating stripes.
                                buttonGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((gridRow % 2) == 0) ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                buttonGrid.Children.Add(v, 0, 0);
                                topView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                topView.Children.Add(buttonGrid, 0, topView.RowDefinitions.Count - 1);

                                //set datepickers to control enabled state
                                FilterButtonsView btnView = (FilterButtonsView)v;
                                // datePickers is replaced each time a button view holds
                                // TorreviaDatePicker spacers, so the last such view wins.
                                if (btnView.spacers != null)
                                {
                                    if(btnView.spacers.Any(a => a.GetType() == typeof(TorreviaDatePicker)))
                                    {
                                        datePickers = btnView.spacers.Where(w => w.GetType() == typeof(TorreviaDatePicker)).Select(s => (TorreviaDatePicker)s).ToList();
                                    }
                                }

                                gridRow++;
                            }
                            else if (v.GetType() == typeof(FilterCombo))
                            {
                                //if we are inside combos (="inner grid") we hae differnt placements of the views....
                                hasCombos = true;
                                // The shared combo grid enters topView only at the first combo,
                                // while it still has no children, and it takes that row's stripe
                                // color. Example: a button view and then two combos give the
                                // buttons gridRow 0 (even) and the combo grid row 1 (odd), with
                                // the combos at inner rows 0 and 1.
                                if (filterGrid.Children.Count < 1)
                                {
                                    //add combo grid if not already added
                                    filterGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((gridRow % 2) == 0) ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                                    topView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                    topView.Children.Add(filterGrid, 0, topView.RowDefinitions.Count - 1);

                                    gridRow++;
                                }

                                // The label sits in the Auto column and the combo itself in the
                                // Star column of the same inner row.
                                filterGrid.Children.Add(((FilterCombo)v).lbl, 0, comboGridRow);
                                filterGrid.Children.Add(v, 1, comboGridRow);
                                
                                comboGridRow++;
                            }
                            else if (v.GetType() == typeof(PushPicker))
                            {
                                Grid buttonGrid = new Grid()
                                {
                                    ColumnSpacing = 0,
                                    RowSpacing = 0,
                                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor)
                                };
                                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                                buttonGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((gridRow % 2) == 0) ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                buttonGrid.Children.Add((PushPicker)v, 0, 0);

                                // Only the last PushPicker is kept in pushPicker. Its selection
                                // changes call UpdatePushes right away, without waiting for apply.
                                // A PushPicker sets none of the three flags.
                                pushPicker = (PushPicker)v;
                                ((PushPicker)v).SelectionChanged += ((s, e) => {
                                    UpdatePushes();
                                });

                                //update pushes on the go...

                                topView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                topView.Children.Add(buttonGrid, 0, topView.RowDefinitions.Count - 1);

                                gridRow++;
                            }
                            else if (v.GetType() == typeof(FilterUmkreisSlider))
                            {
                                //if we are inside Umkreis Slider we make new Grid...
                                hasSliders = true;
                                Grid buttonGrid = new Grid()
                                {
                                    ColumnSpacing = 0,
                                    RowSpacing = 0,
                                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor)
                                };
                                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                                buttonGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((gridRow % 2) == 0) ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                buttonGrid.Children.Add(v, 0, 0);
                                topView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                topView.Children.Add(buttonGrid, 0, topView.RowDefinitions.Count - 1);

                                gridRow++;
                            }
                            else if (v.GetType() == typeof(FilterCheckbox))
                            {
                                //if we are inside checkboxes we make new Grid...
                                hasCheckboxes = true;
                                Grid buttonGrid = new Grid()
                                {
                                    ColumnSpacing = 0,
                                    RowSpacing = 0,
                                    Padding = new Thickness(20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor, 20 * LayoutSettings.reduzeFaktor)
                                };
                                buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                                buttonGrid.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(((gridRow % 2) == 0) ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));
                                buttonGrid.Children.Add(v, 0, 0);
                                topView.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                                topView.Children.Add(buttonGrid, 0, topView.RowDefinitions.Count - 1);

                                gridRow++;
                            }
                        }

                        // topView is added only when at least one filter view was placed, so items
                        // without recognized views leave no empty row.
                        if (topView.Children.Any())
                        {
                            this.slFilterContent.Children.Add(topView);
                        }
                    }
                }
                // Runs only in the full build. When no combo, slider or checkbox was found, the
                // delete label is hidden and removed from the accessibility tree; nothing here
                // shows it again.
                if (!hasCombos && !hasSliders && !hasCheckboxes && lblDelFilter != null)
                {
                    lblDelFilter.IsVisible = false;
                    AutomationProperties.SetIsInAccessibleTree(lblDelFilter, false);
                }
            }

            // FilterGrid is added only while slActionBar is empty, which stops repeated calls from
            // adding it twice.
            if (this.slActionBar.Children.Count <= 0)
            {
                this.slActionBar.Children.Add(this.FilterGrid);
            }

            if (actionItemsData.Count() > 0)
            {
                // The label and footer layout below changes only when at least one child of
                // FilterGrid is visible.
                if (this.FilterGrid.Children.Any(a => a.IsVisible))
                {
                    // When only Filter or Reminder items were evaluated, the back label is hidden
                    // and moved out of bounds, and the filter label is centered at x 0.5.
                    // Otherwise the back label shows and the filter label moves to x 0.7. A size
                    // of -1 lets AbsoluteLayout use the label's natural size.
                    if (!this.hasMoreFilters && this.hasFilterOnly)
                    {
                        this.fALabelBack.IsVisible = false;
                        this.fALabelBack.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        AbsoluteLayout.SetLayoutBounds(this.fALabelFilter, new Xamarin.Forms.Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(this.fALabelFilter, AbsoluteLayoutFlags.PositionProportional);
                    }
                    else
                    {
                        this.fALabelBack.IsVisible = true;
                        this.fALabelBack.TranslationX = 0;
                        AbsoluteLayout.SetLayoutBounds(this.fALabelFilter, new Xamarin.Forms.Rectangle(0.7, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(this.fALabelFilter, AbsoluteLayoutFlags.PositionProportional);
                    }

                    // In kiosk landscape the hot filter button replaces the footer action bar. The
                    // element not in use is both hidden and moved by appContainerOutOfBounds.
                    if (LayoutSettings.isKioskLandscape)
                    {
                        this.slFooterAction.IsVisible = false;
                        this.slFooterAction.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        this.hotButtonFilter.TranslationX = 0;
                        this.hotButtonFilter.IsVisible = true;
                    }
                    else
                    {
                        this.hotButtonFilter.IsVisible = false;
                        this.hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        this.slFooterAction.TranslationX = 0;
                        this.slFooterAction.IsVisible = true;
                    }

                    this.hasFilter = true;

                }
            }

            
        }






        /// <summary>
        /// Filter and Reminder items set hasFilterOnly; every other type sets hasMoreFilters.
        /// Neither flag is cleared here or in addActionsGrid, so their values build up across
        /// calls.
        /// </summary>
        private void EvaluateFilters(ActionBarItem i)
        {
            if (i.actionType == ActionType.Filter || i.actionType == ActionType.Reminder)
            {
                hasFilterOnly = true;
            }
            else
            {
                hasMoreFilters = true;
            }
        }


        /// <summary>
        /// Creates the list on first use and appends an item without any checks. Order matters: the
        /// five-item cap in addActionsGrid keeps the first four and the last, and addOnlyLast
        /// renders the entry added most recently.
        /// </summary>
        protected void addActionBarItem(ActionType type, object actionData = null, string sText = null, List<View> filters = null)
        {
            if (actionItemsData == null)
            {
                actionItemsData = new List<ActionBarItem>();
            }

            actionItemsData.Add(new ActionBarItem
            {
                actionData = actionData,
                actionText = sText,
                actionType = type,
                filters = filters
            });
        }



    }
}
