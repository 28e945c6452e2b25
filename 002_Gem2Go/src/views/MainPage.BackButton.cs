/*
 * Handles the back action for the main page by closing the topmost open layer, in priority order:
 * the side menu, the bottom info sheet, the rating or linker overlay, any extra children over the
 * root grid, the current view's own back handling, and finally the view container stack. A true
 * result means the press was consumed; false leaves it to the platform default. Going back slides
 * the previous container in and the last one out to the right, then removes the last container on
 * the main thread once that animation finishes. The code reads and changes shared state:
 * viewContainers, rootGrid children, App flags and rating settings in SqlDatabase.
 */
namespace Gem2Go.views
{
    using FFImageLoading;
    using FFImageLoading.Transformations;
    using FFImageLoading.Work;
    using FFImageLoading.Forms;
    using gem2go.data.sql;
    using ZXing;
    using ZXing.QrCode;
    using ZXing.Net.Mobile.Forms;
    using Plugin.NFC;
    using Gem2Go.Contracts;
    using Newtonsoft.Json;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using gem2go.data;
    using System.Threading;
    using System.Web;
    using Syncfusion.SfPicker.XForms;
    using Syncfusion.SfComboBox.XForms;
    using static Gem2Go.Tools;

    public partial class MainPage : ContentPage
    {
        protected override bool OnBackButtonPressed()
        {
            // In kiosk mode on Android the soft keyboard is closed first, whatever the back press
            // ends up doing.
            if (App.KioskGnr > 0 && Device.RuntimePlatform == Device.Android) { App.CloseKeyboard.Invoke(); }
            // Every back press counts as user activity for the idle timer.
            resetIdleTimer();
            if (rootGrid.TranslationX != 0)
            {
                // A shifted rootGrid means the menu is open. With a reduced layout (reduzeFaktor
                // below 1) the grid rests at MainTranslationX, so only an offset other than that
                // counts as an open menu.
                if (LayoutSettings.reduzeFaktor == 1 || (LayoutSettings.reduzeFaktor < 1 && rootGrid.TranslationX != LayoutSettings.MainTranslationX))
                {
                    closeMenu();
                    return true;
                }
            }
            // The info sheet is closed only when it has content and is taking input; otherwise the
            // press falls through.
            if (IsBottomInfoSheetAvailable && bottomInfoSheet.HasContent && !bottomInfoSheet.InputTransparent)
            {
                CloseBottomInfoSheet();
                return true;
            }
            try
            {
                var showOverlayRating = false;
                var restoreContentContainer = false;
                // These App flags are cleared on every press that gets past the menu and sheet
                // checks, even if nothing else is closed afterwards.
                App.autoSwitched = false;
                App.solvingQuiz = false;
                App.PopUpVisible = false;
                if (overlayRating != null)
                {
                    App.LogEvent.Invoke("rateApp", new Dictionary<string, string> { { "closeDialog", "1" } });
                    closeRatingOverlay();
                    // Dismissing the rating overlay pushes the next possible prompt one day into
                    // the future.
                    SqlDatabase.setSetting<DateTime>(0, userSetting.SettingType.appRatingNextTimestamp, DateTime.Now.AddDays(1));
                    return true;
                }
                if (overlayKioskLinker != null) { RemoveLinkerPanel(); return true; }

                // vcLast is the top of the stack and vcPrev the one below it. vcPrev is null when
                // fewer than two containers exist, so a non-null vcPrev also guarantees a non-null
                // vcLast further down.
                var vcLast = viewContainers.LastOrDefault();
                var vcPrev = viewContainers.Count >= 2 ? viewContainers[viewContainers.Count - 2] : null;

                if (vcLast != null)
                    if (vcLast.Content != null)
                    {
                        // Leaving a PIN or bonus scanner view restores orientation according to
                        // Tools.AllowLandscape, while returning to a PIN view locks it again.
                        if (vcLast.Content is bluecodePinView || vcLast.Content is qrScanBonusView)
                            App.SetScreenOrientation.Invoke(Tools.AllowLandscape);
                    }

                if (vcPrev != null)
                    if (vcPrev.Content != null && vcPrev.Content is bluecodePinView)
                        App.SetScreenOrientation.Invoke(false);

                // The back button's accessibility state follows the page being returned to.
                // Favourites get it only while their search view is visible; the start page gets
                // it in kiosk mode or when the stack's root is favourites; an empty stack below
                // gets it only in kiosk mode; anything else always gets it.
                if (vcPrev != null && vcPrev.ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout)
                {
                    SetBackButtonAccessibility(vcPrev != null && vcPrev.Content != null && ((FavoritenView)vcPrev.Content).slSearchView != null && ((FavoritenView)vcPrev.Content).slSearchView.IsVisible);
                }
                else if (vcPrev != null && vcPrev.ContentType == MainPageViewContainer.ViewContentType.GemeindeStart)
                {
                    SetBackButtonAccessibility(App.KioskGnr > 0 || (viewContainers != null && viewContainers.Any() && viewContainers.First().ContentType == MainPageViewContainer.ViewContentType.FavoritenLayout));
                }
                else if (vcPrev == null)
                {
                    SetBackButtonAccessibility(App.KioskGnr > 0);
                }
                else
                {
                    SetBackButtonAccessibility(true);
                }



                // Removes every rootGrid child except mainLayout and Menu. The index advances only
                // when a child is kept, because RemoveAt shifts the later children down; for
                // example, removing index 2 brings the old index 3 to 2.
                for (int i = 0; i < rootGrid.Children.Count;)
                {
                    if (rootGrid.Children[i] != mainLayout && rootGrid.Children[i] != Menu)
                    {
                        restoreContentContainer = true;
                        rootGrid.Children.RemoveAt(i);
                    }
                    else
                        i++;
                }
                // Removing any overlay child counts as handling the press. mainLayout is restored
                // to full opacity, instantly when animations are off or with a 250 ms fade
                // otherwise.
                if (restoreContentContainer)
                {
                    if (!App.IsAnimationEnabled())
                        mainLayout.Opacity = 1;
                    else
                        mainLayout.FadeTo(1, 250);
                    if (vcLast != null)
                        if (vcLast.Content is ViewContainer)
                            ((ViewContainer)vcLast.Content).RestoreBarButtons();
                    return true;
                }

                // Settings parked on the left means they were open, so voice-over is re-enabled
                // and the settings flag is cleared.
                if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Left) { EnableVoiceOver(); isSettingsAktiv = false; }
                if (vcLast != null)
                {
                    if (vcLast.Content != null)
                    {
                        // The current view gets the first chance to handle back itself. A Grid
                        // whose first child is a MasterListView or FavoritenView is asked through
                        // that child.
                        if (vcLast.Content is ViewContainer && ((ViewContainer)vcLast.Content).OnBackButtonPressed()) return true;
                        if (vcLast.Content is Grid)
                        {
                            if (((Grid)vcLast.Content).Children[0] is MasterListView || ((Grid)vcLast.Content).Children[0] is FavoritenView)
                            {
                                if (((ViewContainer)((Grid)vcLast.Content).Children[0]).OnBackButtonPressed()) return true;
                            }
                        }
                    }
                }

                if (vcPrev != null)
                {
                    
                    // On the start page with the world bottom sheet available and outside kiosk
                    // mode, back is handed to the platform.
                    if (vcLast!=null && vcLast.ContentType == MainPageViewContainer.ViewContentType.GemeindeStart && IsBottomSheetWorldAvailable && App.KioskGnr == 0)
                        return false;

                    Task<bool> animationCompleted = null;
                    // eine Seite zurück
                    if (vcPrev.ContentType == MainPageViewContainer.ViewContentType.Menu || (vcPrev.ContentType == MainPageViewContainer.ViewContentType.GemeindeStart && vcLast != null && vcLast.ContentType != MainPageViewContainer.ViewContentType.Menu))
                    {
                        // The rating prompt needs a counter above 0, more than 3 runs on Android
                        // (more than 4 on iOS) and a past next-timestamp. For example, counter 2,
                        // run 4 and yesterday's timestamp show it on Android but not on iOS. A
                        // wider-than-tall container suppresses it. The counter grows only when no
                        // prompt is shown.
                        if (App.KioskGnr <= 0 && SqlDatabase.getSetting<bool>(0, userSetting.SettingType.appRatingEnabled, true))
                        {
                            var ratingHistoryPageCounter = SqlDatabase.getSetting<int>(0, userSetting.SettingType.appRatingHistoryPageCounter);
                            var ratingHistoryRun = SqlDatabase.getSetting<int>(0, userSetting.SettingType.appRatingHistoryRun);
                            var ratingShowNextTimestamp = SqlDatabase.getSetting<DateTime>(0, userSetting.SettingType.appRatingNextTimestamp);
                            showOverlayRating = ratingHistoryPageCounter > 0 && ratingHistoryRun> (Device.RuntimePlatform == Device.iOS ? 4 : 3) && ratingShowNextTimestamp < DateTime.Now;

                            if (LayoutSettings.appContainerWidthCurrent > LayoutSettings.appContainerHeightCurrent)
                                showOverlayRating = false;

                            if (!showOverlayRating)
                                SqlDatabase.setSetting<int>(0, userSetting.SettingType.appRatingHistoryPageCounter, ++ratingHistoryPageCounter);
                        }
                        if (vcPrev.ContentType == MainPageViewContainer.ViewContentType.Menu)
                        {
                            // Returning to the menu shows only the home and notification bar
                            // buttons.
                            SetBarButtons(null, new ViewContainer.BarButtonEventArgs
                            {
                                addButton = false,
                                barButtons = BarButtons.ButtonHome | BarButtons.ButtonNotification
                            }, IconImage.TapImageType.None);
                        }
                    }

                    if (vcPrev.ContentType != vcLast.ContentType)
                    {
                        vcPrev.viewMove(MainPageViewContainer.ViewParking.Visible, true, true);
                        // When the types differ and the top is plain Content, innerLayout slides
                        // out instead of vcLast itself, unless the target is the settings layout.
                        if (vcLast.ContentType == MainPageViewContainer.ViewContentType.Content && vcPrev != settingLayout)
                            animationCompleted = innerLayout.viewMove(MainPageViewContainer.ViewParking.Right, true, true);
                        else
                            animationCompleted = vcLast.viewMove(MainPageViewContainer.ViewParking.Right, true, true);
                    }
                    else
                    {
                        vcPrev.viewMove(MainPageViewContainer.ViewParking.Visible, true, true);
                        animationCompleted = vcLast.viewMove(MainPageViewContainer.ViewParking.Right, true, true);
                    }

                    if (animationCompleted != null)
                        // clean up viewcontainer and restore buttons after animation
                        animationCompleted.ContinueWith(t => 
                        {
                            // The continuation runs off the main thread, so cleanup is posted to
                            // the main thread and the wait handle blocks the continuation until
                            // that work ends. Setting the handle in finally keeps WaitOne from
                            // hanging when cleanup throws.
                            System.Threading.AutoResetEvent waitHandle = new System.Threading.AutoResetEvent(false);
                            Device.BeginInvokeOnMainThread(() => {
                                try
                                {
                                    removeViewContainer(vcLast);
                                    // Bar buttons are restored for the now-visible page: directly
                                    // from a ViewContainer, from the first child of an InnerLayout
                                    // grid, or cleared for Settings.
                                    if (vcPrev.Content is ViewContainer)
                                        ((ViewContainer)vcPrev.Content).RestoreBarButtons();
                                    else if (vcPrev.ContentType == MainPageViewContainer.ViewContentType.InnerLayout && ((Grid)vcPrev.Content).Children[0] is ViewContainer)
                                        ((ViewContainer)((Grid)vcPrev.Content).Children[0]).RestoreBarButtons();
                                    else if (vcPrev.ContentType == MainPageViewContainer.ViewContentType.Settings)
                                        SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None }, IconImage.TapImageType.None);
                                }
                                catch (Exception ex)
                                {
                                    Logger.Log.Invoke("Exception: " + ex.ToString());
                                }
                                finally
                                {
                                    waitHandle.Set();
                                    tools.printViewContainerInfo("del/clean", viewContainers);
                                }
                            });
                            waitHandle.WaitOne();
                        });
                    else
                        tools.printViewContainerInfo("del", viewContainers);

                    // The rating overlay opens after the back navigation has started, and only
                    // when App.RateApp is set.
                    if (showOverlayRating && App.RateApp != null)
                    {
                        App.LogEvent.Invoke("rateApp", new Dictionary<string, string> { { "showOverlay", "1" } });
                        showRatingOverlay();
                    }

                    return true;
                }

                // Nothing was left to close, so the platform handles back.
                return false;
            }
            finally
            {
                // Runs after every path through the try block, including the early returns.
                GC.Collect();
            }
        }
    }
}
