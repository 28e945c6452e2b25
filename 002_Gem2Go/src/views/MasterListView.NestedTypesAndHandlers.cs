/*
 * Counts the active filters in the filter panel and shows that number as a badge, and can reset
 * those filters first; it also forwards list and collection taps to DoSwitchContent and slides the
 * footer filter panel in and out. Selection handlers clear the selection after forwarding, so the
 * same row can be tapped again. The two footer animations are mirror images: each swaps the open
 * and close buttons once its 250 ms slide ends. The nested classes only carry data between
 * callers.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Syncfusion.DataSource.Extensions;
using Xamarin.Essentials;
using gem2go.data;
using gem2go.data.sql;
using ZXing.Mobile;
using FFImageLoading;
using ZXing.Net.Mobile.Forms;
using ZXing;
using ZXing.QrCode;
using Xamarin.Forms;
using Gem2Go.Contracts.Models;
using Syncfusion.SfPicker.XForms;
using SelectionChangedEventArgs = Xamarin.Forms.SelectionChangedEventArgs;
using FFImageLoading.Transformations;
using Gem2Go.Api.TalberexMobileApi;


namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// Searches exactly three levels: Grid children of slFilterContent, then Grid children of
        /// those, then the filter controls inside. Type checks use exact GetType equality, so
        /// subclasses of Grid or of the filter types are skipped. With reset true, the filters are
        /// cleared and the badge is still recomputed from what remains. Filter buttons are not
        /// reset, so they can still count.
        /// </summary>
        void SetFilterBadge(bool reset, bool init = false)
        {
            // When the panel is missing or empty, SetBadgeCount is not called, so the previous
            // badge stays.
            if (slFilterContent != null && slFilterContent.Children != null && slFilterContent.Children.Any())
            {
                int badgeCount = 0;
                foreach (View rv in slFilterContent.Children)
                {
                    if (rv.GetType() == typeof(Grid))
                    {
                        var gridRv = rv as Grid;
                        if ((gridRv.Children != null))
                        {
                            foreach (View rv2 in gridRv.Children)
                            {
                                if (rv2.GetType() == typeof(Grid))
                                {
                                    var gridRv2 = rv2 as Grid;
                                    if ((gridRv2.Children != null))
                                    {
                                        foreach (View rv3 in gridRv2.Children)
                                        {
                                            if (rv3.GetType() == typeof(FilterCombo))
                                            {
                                                FilterCombo rv3Combo = rv3 as FilterCombo;
                                                if (rv3Combo.IsMultiselect)
                                                {
                                                    // A reset multiselect combo adds nothing to the
                                                    // count, because its selected items are not read on
                                                    // this path.
                                                    if (reset) { rv3Combo.SelectedIndices = null; }
                                                    else
                                                    {
                                                        // Each selected entry counts on its own; for
                                                        // example, three chosen items add 3 to the badge.
                                                        List<int> rvInt = rv3Combo.SelectedItems;
                                                        if (rvInt != null) badgeCount = badgeCount + rvInt.Count;
                                                    }
                                                }
                                                else
                                                {
                                                    // After a reset to index 0, the check below still
                                                    // runs. It counts only when the selected value
                                                    // parses as an int above zero. For example, "0" or
                                                    // non-numeric text adds nothing, while "5" adds one.
                                                    if (reset) { rv3Combo.SelectedIndex = 0; }
                                                    int rv3ComboValue = 0;
                                                    if (rv3Combo.SelectedItem != null && int.TryParse(rv3Combo.SelectedItem.Value.ToString(), out rv3ComboValue) && rv3ComboValue > 0)
                                                    {
                                                        badgeCount++;
                                                    }
                                                }
                                                // Every combo's dropdown is closed, whether it was
                                                // reset or only counted.
                                                rv3Combo.IsDropDownOpen = false;
                                            }


                                            if (rv3.GetType() == typeof(FilterUmkreisSlider))
                                            {
                                                FilterUmkreisSlider sUmkreis = rv3 as FilterUmkreisSlider;
                                                // 100 is the slider's neutral value. Reset or init
                                                // restores it, and any other value adds one.
                                                if (reset || init)
                                                    sUmkreis.Value = 100;
                                                else if (sUmkreis.Value != 100)
                                                {
                                                    badgeCount++;
                                                }
                                            }

                                            if (rv3.GetType() == typeof(FilterButtonsView))
                                            {
                                                FilterButtonsView sfButtons = rv3 as FilterButtonsView;
                                                if (sfButtons.filterButtons != null)
                                                {
                                                    foreach (TerminFilter.FilterButton fButton in sfButtons.filterButtons)
                                                    {
                                                        // A button counts as active when its background
                                                        // equals the action bar colour and its Value is a
                                                        // boxed int other than -1. A long value of 5, for
                                                        // instance, would not match typeof(int) and is not
                                                        // counted.
                                                        if (fButton.BackgroundColor == ThemeColor.Instance.ColorActionBar && fButton.Value != null && (fButton.Value.GetType() == typeof(int)) && (int)fButton.Value != -1)
                                                        {
                                                            badgeCount++;
                                                        }
                                                    }
                                                }
                                            }

                                            if (rv3.GetType() == typeof(FilterCheckbox))
                                            {
                                                FilterCheckbox sfCheckbox = rv3 as FilterCheckbox;
                                                if (reset)
                                                {
                                                    // ClearFilter runs instead of counting, so a reset
                                                    // checkbox contributes nothing.
                                                    sfCheckbox.ClearFilter();
                                                }
                                                else if (sfCheckbox.IsSwitchOn == gem2go.data.sql.itemBase.SwitchStatus.on)
                                                {
                                                    badgeCount++;
                                                };
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }

                // Runs for both counting and reset, so a full reset normally shows zero unless
                // buttons remain active.
                SetBadgeCount(badgeCount);
            }
        }

        #region "Custom Image Selector"



        /// <summary>
        /// Event arguments that name a tile by id and function for a default image request.
        /// </summary>
        public class DefaultImageRequestEventArgs : EventArgs
        {
            public int KachelId { get; set; }
            public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        }

        #endregion
        /// <summary>
        /// Holds one action bar entry: its action type, data, text, priority and skip flag, and any
        /// filter views attached to it.
        /// </summary>
        private class ActionBarItem
        {
            public ActionType actionType { get; set; }
            public object actionData { get; set; }
            public string actionText { get; set; }
            public bool IsHighPriority { get; set; }
            public bool SkipOnActionBar { get; set; }
            public List<View> filters { get; set; }
        }
        /// <summary>
        /// Sets both the minimum and the requested height from GetBottomSpacerSize, so layout
        /// cannot shrink the spacer below that size.
        /// </summary>
        private View CreateBottomSpacer()
        {
            StackLayout slBottomSpacer = new StackLayout() { Spacing = 0 };
            slBottomSpacer.BackgroundColor = Color.Transparent;
            slBottomSpacer.MinimumHeightRequest = GetBottomSpacerSize();
            slBottomSpacer.HeightRequest = GetBottomSpacerSize();
            slBottomSpacer.VerticalOptions = LayoutOptions.FillAndExpand;
            slBottomSpacer.HorizontalOptions = LayoutOptions.FillAndExpand;
            return slBottomSpacer;
        }

        #region List

        /// <summary>
        /// Setting SelectedItem to null raises this event again with no selection. The null check
        /// makes that second call do nothing, so the content switch happens once per tap. The
        /// selected item is passed as both item and group.
        /// </summary>
        private void OnListItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (lvItems.SelectedItem != null)
            {
                ItemTappedEventArgs args = new ItemTappedEventArgs(e.SelectedItem, e.SelectedItem, e.SelectedItemIndex);
                DoSwitchContent(sender, args);
                lvItems.SelectedItem = null;
            }
        }

        /// <summary>
        /// Index 0 is always passed, because the item's real position is not looked up. Clearing
        /// the selection afterwards re-raises the event, and the null check stops it.
        /// </summary>
        private void OnCollectionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((collectionvItems.SelectedItem) != null)
            {
                ItemTappedEventArgs args = new ItemTappedEventArgs(collectionvItems.SelectedItem, collectionvItems.SelectedItem, 0);
                DoSwitchContent(sender, args);
                collectionvItems.SelectedItem = null;
            }
        }

        #endregion
        #region List Filter
        /// <summary>
        /// Carries the parameters for loading one list: function, tile identifiers and position,
        /// type and category ids, caption, the loaded items and the extra-filter flag.
        /// </summary>
        public class ListLoadingData
        {
            public Gem2GoHttpConnection.Gem2GoFunktion Funktion { get; set; }
            public Guid KachelGuid { get; set; }
            public int KachelPosition { get; set; }
            public int KachelId { get; set; }
            public int NotDienstTyp { get; set; }
            public int GelbeSeiteTypId { get; set; }
            public int GelbeSeiteBranchenId { get; set; }
            public int TypoId { get; set; }
            public int TypId { get; set; }
            public string KatId { get; set; }
            public string Capiton { get; set; }
            public object ListItems { get; set; }
            public bool ShowAdditionalFilter { get; set; }
            public string RoutesColor { get; set; }
        }
        /// <summary>
        /// When only the plain filter exists, the filter view is shown directly and no footer
        /// animation runs. Otherwise the footer is sized to half a list item and slid in from the
        /// right. The close button appears only after the slide finishes.
        /// </summary>
        void OnFilterButtonClicked(object s, EventArgs e)
        {
            if (!hasMoreFilters && hasFilterOnly)
            {
                ShowFilter(false);
                return;
            }
            // Starts the footer one container width to the right, so that TranslateTo(0, 0) slides
            // it into view.
            slFooterAction.TranslationX = LayoutSettings.appContainerWidthCurrent;
            slFooterAction.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
            slFooterAction.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 2;
            slFooterAction.IsVisible = true;
            hotButtonFilter.IsVisible = false;
            hotButtonFilter.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            // ContinueWith may run off the UI thread, so the button changes are posted back with
            // BeginInvokeOnMainThread.
            slFooterAction.TranslateTo(0, 0, 250).ContinueWith(t => {
                Device.BeginInvokeOnMainThread(() =>
                {
                    hotButtonFilterClose.TranslationX = 0;
                    hotButtonFilterClose.IsVisible = true;
                });
            });
        }
        /// <summary>
        /// Reverses OnFilterButtonClicked: the footer slides out to the right and only then is
        /// hidden. It is then parked off-screen left and restored to the top/bottom bar height.
        /// </summary>
        void OnFilterCloseClicked(object s, EventArgs e)
        {
            hotButtonFilterClose.IsVisible = false;
            hotButtonFilterClose.TranslationX = -LayoutSettings.appContainerOutOfBounds;
            slFooterAction.TranslateTo(LayoutSettings.appContainerWidthCurrent, 0, 250).ContinueWith(t => {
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
        }
        /// <summary>
        /// Reset works through SetFilterBadge, which clears combos, sliders and checkboxes and then
        /// recounts the badge.
        /// </summary>
        void OnFilterResetClicked(object s, EventArgs e)
        {
            SetFilterBadge(true);
        }
        /// <summary>
        /// Routes the back button through the same OnBackButtonPressed path as hardware back.
        /// </summary>
        void OnBackClicked(object s, EventArgs e)
        {
            OnBackButtonPressed();
        }
        #endregion

        /// <summary>
        /// Same forwarding as OnCollectionSelectionChanged: the tapped item is passed with index 0
        /// and the selection is cleared, so the item can be selected again.
        /// </summary>
        void OnCollectionItemSelected(object sender, SelectionChangedEventArgs e)
        {
            if (collectionvItems.SelectedItem != null)
            {
                ItemTappedEventArgs args = new ItemTappedEventArgs(collectionvItems.SelectedItem, collectionvItems.SelectedItem, 0);
                DoSwitchContent(sender, args);
                collectionvItems.SelectedItem = null;
            }
        }
        /// <summary>
        /// Tells the receiver which list to switch to, either the invoice list or the coupon list.
        /// </summary>
        public class ListSwitchEventArgs : EventArgs
        {
            public enum ListType
            {
                RechnungList,
                CouponList
            }
            public ListType eListType;
        }
    }
}
