/*
 * Handles the main page's top, bottom and menu bars and what happens when their icons are tapped.
 * TapEvent_Tapped finds the tapped image's tag and then acts on it: it switches views through
 * MainPage_SwitchContent, goes back, or opens settings, search, map or login. SetBarButtons reads
 * the topmost entry of viewContainers to choose a header title and the button state it hands to
 * the top, bottom and menu bar controllers. OpenPDFViewer checks on a background task whether an
 * action's target is a PDF, then opens it in a generic view or falls back to a link panel or an
 * error on the main thread. The methods share viewContainers, isSettingsAktiv, _userTapped, the
 * bottom sheets and the three bar controllers.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Essentials;
using Gem2Go.Contracts.Models;
using System.Linq;
using gem2go.data;
using Gem2Go.views.Xaml.Talberex.Detail;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Decides whether the action's target is a PDF and then opens it or falls back. A FileData
        /// is judged by its extension, and anything else by asking the server. The busy indicator
        /// is switched on before the check starts.
        /// </summary>
        private void OpenPDFViewer(MasterDetailView.ActionLoadEventArgs ale)
        {
            busyIndicator.setLoading(true);

            // The work runs as an async lambda on a started Task, so the caller returns at once.
            // Everything that touches views is posted back with Device.BeginInvokeOnMainThread.
            Task t = new Task(async () =>
            {
                try
                { 
                    // url stays null when the extension check has already found a PDF. It is read
                    // only in the non-PDF kiosk fallback, and that branch is reached only after
                    // url was set below.
                    string url = null;
                    bool isPdf = false;

                    // Only an exact FileData counts, because GetType is compared rather than
                    // tested with is. The extension is lowered first, so ".PDF" becomes ".pdf" and
                    // matches through Contains.
                    if (ale.ActionValue.GetType() == typeof(MasterDetailView.FileData) && ((MasterDetailView.FileData)ale.ActionValue).FileExtension != null && ((MasterDetailView.FileData)ale.ActionValue).FileExtension.ToLower().Contains(".pdf"))
                    {
                        isPdf = true;
                    }
                    else
                    {
                        // Any action value that is not a FileData is cast to string here. A value
                        // of another type throws InvalidCastException and ends in the catch block
                        // with the generic load error.
                        url = ale.ActionValue.GetType() == typeof(MasterDetailView.FileData) ? ((MasterDetailView.FileData)ale.ActionValue).FileUrl : (string)ale.ActionValue;
                        HttpClient client = new HttpClient();
                        // A HEAD request fetches only the headers, so the content type is learned
                        // without downloading the body.
                        var request = new HttpRequestMessage(HttpMethod.Head, new Uri(url));

                        HttpResponseMessage response = await client.SendAsync(request);

                        // Only a success status together with a media type of exactly
                        // "application/pdf" counts. A 404, a missing Content-Type or "text/html"
                        // each leave isPdf false, and a network failure throws into the catch
                        // block instead.
                        if (response.IsSuccessStatusCode && response.Content.Headers.ContentType != null && response.Content.Headers.ContentType.MediaType == "application/pdf")
                        {
                            isPdf = true;
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (isPdf)
                        {
                            // sourceItemData stays null for plain URLs and becomes the FileData's
                            // Item otherwise. It is handed on as SenderItem.
                            gem2go.data.sql.itemBase sourceItemData = null;
                            gem2go.data.sql.dateiItem target = new gem2go.data.sql.dateiItem();

                            // A plain URL (a Web action, or a file whose Open choice handed on its
                            // URL) becomes the file; a FileData's Item becomes the SenderItem.
                            if (ale.TypeOfAction == MasterDetailView.ActionType.Web || ale.ActionValue is string)
                            {
                                target = new gem2go.data.sql.dateiItem
                                {
                                    datei = (string)ale.ActionValue
                                };
                            }
                            else
                            {
                                // For a FileData the item carries the label and the size as well
                                // as the URL.
                                target = new gem2go.data.sql.dateiItem
                                {
                                    dateibez = ((MasterDetailView.FileData)ale.ActionValue).FileBez,
                                    datei = ((MasterDetailView.FileData)ale.ActionValue).FileUrl,
                                    dateisize = ((MasterDetailView.FileData)ale.ActionValue).FileSize
                                };
                                sourceItemData = ((MasterDetailView.FileData)ale.ActionValue).Item;
                            }

                            // Kiosk load events open the target with the page-screen function, and
                            // all other events with the file-screen function. Both go to the
                            // generic view with the dateiItem as source data.
                            MainPage_SwitchContent(this, new LoadContentEventArgs
                            {
                                TargetFunktion = ale is kioskView.KioskLoadEventArgs ? Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Page_Screen : Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_Datei,
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                SourceItemData = target,
                                SenderItem = sourceItemData
                            });
                        }
                        else
                        {
                            // With a kiosk number set, a non-PDF is not opened in place: its link
                            // is offered in the linker panel. Outside kiosk mode only the
                            // could-not-open-file error is shown.
                            if (App.KioskGnr > 0)
                            {
                                string linkToOpen = null;

                                // The link comes from the topmost container. A MasterDetailView
                                // that can share gives its share link, and any other content gives
                                // the checked URL. With no container or no content, linkToOpen
                                // stays null and the error below is shown.
                                if(viewContainers != null && viewContainers.Count > 0 && viewContainers.Last().Content != null)
                                {
                                    if (viewContainers.Last().Content is MasterDetailView && ((MasterDetailView)viewContainers.Last().Content).CanShare())
                                    {
                                        linkToOpen = ((MasterDetailView)viewContainers.Last().Content).getShareLink();
                                    }
                                    else
                                    {
                                        linkToOpen = url;
                                    }
                                }

                                // A null or empty link, for example an empty share link, ends in
                                // the kiosk error message instead of the panel.
                                if (string.IsNullOrEmpty(linkToOpen))
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblCouldNotOpenLinkKiosk, App.MessageBoxButtons.Ok);
                                }
                                else
                                {
                                    ShowLinkerPanel(AppResourceTexts.dlgTitleNote, linkToOpen);
                                }
                            }
                            else
                            {
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblCouldNotOpenFile, App.MessageBoxButtons.Ok);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Failures that happen before the UI work is posted are logged and reported as
                    // a load error on the main thread. These include the cast, a malformed URI and
                    // a failed request.
                    Logger.Log(ex.ToString());
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok);
                    });
                }
                finally
                {
                    // Runs after both the try and the catch paths, so the busy flag is cleared
                    // whether or not a PDF was found.
                    busyIndicator.setLoading(false);
                }
            });
            // Start schedules the lambda on the thread pool, and OpenPDFViewer returns before the
            // check has finished.
            t.Start();
        }

        /// <summary>
        /// Recomputes the header title and the bar button state from the topmost view container and
        /// the sender, then pushes them to the top, bottom and menu controllers. The optional
        /// tapImageType lets a logo tap in the bottom-sheet world mark the menu as scrollable.
        /// </summary>
        void SetBarButtons(object sender, ViewContainer.BarButtonEventArgs e, IconImage.TapImageType tapImageType = IconImage.TapImageType.None)
        {
            // The event args are changed in place: an active flag also gets its plain flag. For
            // example, ButtonSearchActive alone becomes ButtonSearchActive | ButtonSearch for
            // whoever reads e afterwards.
            if ((e.barButtons & BarButtons.ButtonMapActive) == BarButtons.ButtonMapActive)
            {
                e.barButtons |= BarButtons.ButtonMap;
            }
            if ((e.barButtons & BarButtons.ButtonSearchActive) == BarButtons.ButtonSearchActive)
            {
                e.barButtons |= BarButtons.ButtonSearch;
            }
            // An active search stops bar button updates, because allowSetBarButtons starts out
            // false. Only the bottom-sheet logo branch below sets it back to true.
            bool allowSetBarButtons = !((e.barButtons & BarButtons.ButtonSearchActive) == BarButtons.ButtonSearchActive);

            if (BotBarController != null)
            {
                BotBarController.UpdateView(false);
            }

            // The flags default to false and the title to empty. These defaults are what the
            // controllers receive when there is no container or no content.
            bool isNotificationView = false;
            bool isMenuScrollable = false;
            bool isMenuView = false;
            bool isUserLogin = false;
            string headerTitle = "";

            if (viewContainers != null && viewContainers.Any())
            {
                MainPageViewContainer vcLast = viewContainers.Last();

                if (vcLast.Content != null)
                {

                    // In the Bestgemeindeapp mode outside kiosk, a logo tap while the bottom-sheet
                    // world exists only marks the menu as scrollable. The sheet is left as it is,
                    // and the other view-type flags stay false.
                    if (App.ApplicationRunAs == App.AppRunAs.Bestgemeindeapp
                        && App.KioskGnr == 0
                        && IsBottomSheetWorldAvailable
                        && tapImageType == IconImage.TapImageType.Icon
                        )
                    {
                        isMenuScrollable = true;
                        allowSetBarButtons = true; //necessary to reset the header text
                    }
                    else
                    {
                        // Any other call first closes an open bottom-sheet world, meaning one that
                        // has content and takes input, and turns the screen reader back on. Only
                        // then are the flags read from the top view.
                        if (IsBottomSheetWorldAvailable && bottomSheetWorld.HasContent && !bottomSheetWorld.InputTransparent)
                        {
                            bottomSheetWorld.CloseSheet(false);

                            EnableVoiceOver();
                        }

                        isNotificationView = vcLast.Content is nachrichtencenterView || vcLast.Content is pushListView || vcLast.Content is strassenSearchView;
                        // The login flag checks a different view type in the IxraLio and Valvolio
                        // modes than in all other modes. This matches the UserLogin tap handling
                        // further down.
                        if (App.ApplicationRunAs == App.AppRunAs.IxraLio || App.ApplicationRunAs == App.AppRunAs.Valvolio)
                        {
                            isUserLogin = vcLast.Content is userAuthentificationDetailView;
                        }
                        else
                        {
                            isUserLogin = vcLast.Content is loginDetailView;
                        }
                        isMenuScrollable = vcLast.Content is FavoritenView;
                        isMenuView = vcLast.Content is Gem2Go.Contracts.Views.IGemeindeStartView;
                    }

                    // A TorreviaColletionView sender acting as the menu always shows the instance
                    // header title, whatever view is on top. The same check is repeated inside the
                    // MasterDetailView branch and can never be reached there.
                    if (Tools.instanceConfig != null && sender != null && sender is TorreviaColletionView && ((TorreviaColletionView)sender).isMenu)
                    {
                        headerTitle = Tools.instanceConfig.HeaderTitle;
                    }
                    else if (vcLast.Content is MasterListView)
                    {
                        // The branches below are tried in order and the first match sets the
                        // title. A view that matches none of them keeps the empty title.
                        headerTitle = ((MasterListView)(vcLast.Content)).getPageTitle();
                    }
                    else if (vcLast.Content is MasterDetailView)
                    {
                        if (Tools.instanceConfig != null && sender != null && sender is TorreviaColletionView && ((TorreviaColletionView)sender).isMenu)
                        {
                            headerTitle = Tools.instanceConfig.HeaderTitle;
                        }
                        else
                        {
                            headerTitle = ((MasterDetailView)(vcLast.Content)).getPageTitle();
                        }

                        // When a detail view has no title yet, it takes the text already shown in
                        // the Gem2Go top bar. headerTitle stays null in that case, so the header
                        // is not updated further down.
                        if (headerTitle == null && TopBarController != null && TopBarController is Gem2GoTopBarController)
                        {
                            //we take the topBar.HeaderLabel.Text we got from the ActivityServices which was set first
                            ((MasterDetailView)(vcLast.Content)).SetPageTitle(((Gem2GoTopBarController)TopBarController).HeaderTitleText);
                        }
                    }
                    else if (vcLast.ContentType == MainPageViewContainer.ViewContentType.Settings)
                    {
                        headerTitle = AppResourceTexts.lblHdrEinstellungen;
                    }
                    else if (vcLast.Content is Grid && ((Grid)(vcLast.Content)).Children != null && ((Grid)(vcLast.Content)).Children[0] is MasterListView)
                    {
                        // An inner-layout Grid takes the title from its first child, trying
                        // MasterListView, MasterDetailView and ViewContainer in that order.
                        headerTitle = ((MasterListView)(((Grid)(vcLast.Content)).Children[0])).getPageTitle();
                    }
                    else if (vcLast.Content is Grid && ((Grid)(vcLast.Content)).Children != null && ((Grid)(vcLast.Content)).Children[0] is MasterDetailView)
                    {
                        headerTitle = ((MasterDetailView)(((Grid)(vcLast.Content)).Children[0])).getPageTitle();
                    }
                    else if (vcLast.Content is Grid && ((Grid)(vcLast.Content)).Children != null && ((Grid)(vcLast.Content)).Children[0] is ViewContainer)
                    {
                        headerTitle = ((ViewContainer)(((Grid)(vcLast.Content)).Children[0])).getPageTitle();
                    }
                    else if (vcLast.Content is bluecodeCardView || vcLast.Content is bluecodePinView || vcLast.Content is wikitudeView)
                    {
                        // These three view types are read as ViewContainer to get their title.
                        headerTitle = ((ViewContainer)(vcLast.Content)).getPageTitle();
                    }
                    else if (Tools.instanceConfig != null && !(vcLast.Content is MasterDetailView) && !(vcLast.Content is mapView) && !(vcLast.Content is wikitudeView))
                    {
                        // Any remaining content falls back to the instance header title. Maps and
                        // wikitude views are excluded, so they keep an empty title and leave the
                        // header text unchanged.
                        headerTitle = Tools.instanceConfig.HeaderTitle;
                    }
                }
            }

            // Outside the default world, the instance title overrides every title chosen above, as
            // long as an instance config exists.
            if (Tools.eWorlds != Tools.Worlds.Default && Tools.instanceConfig != null)
            {
                headerTitle = Tools.instanceConfig.HeaderTitle;
            }

            if (TopBarController != null)
            {
                // Only the Gem2Go top bar receives button state. It is told whether the instance
                // connection has a non-empty session id, along with the login, scroll and allow
                // flags computed above.
                if (TopBarController is Gem2GoTopBarController)
                {
                    ((Gem2GoTopBarController)TopBarController).SetBarButtons(instanceHttpConnection != null && !string.IsNullOrEmpty(instanceHttpConnection.SessionId), isUserLogin, isMenuScrollable, allowSetBarButtons);
                }

                // An empty or null title leaves the previous header text in place.
                if (!string.IsNullOrEmpty(headerTitle))
                {
                    TopBarController.UpdateHeader(headerTitle); //voiceover 
                }
            }

            // The bottom bar also receives isSettingsAktiv, which showSettings and the settings
            // tap set.
            if (BotBarController != null && BotBarController is Gem2GoBotBarController)
            {
                ((Gem2GoBotBarController)BotBarController).SetBarButtons(allowSetBarButtons, isSettingsAktiv, isNotificationView, isMenuScrollable, isMenuView);
            }

            if (MenuController != null && MenuController is Gem2GoMenuController)
            {
                ((Gem2GoMenuController)MenuController).SetBarButtons(allowSetBarButtons, isMenuView);
            }
            // In the Torrotra mode the header is hidden only on the start view while buttons may be
            // set and settings are closed. In every other state it is shown again.
            if(App.ApplicationRunAs == App.AppRunAs.Torrotra)
            {
                if (isMenuView && allowSetBarButtons && !isSettingsAktiv)
                {
                    HideKommunalAppHeader();
                }
                else
                {
                    ShowKommunalAppHeader();
                }
            }            
        }

        /// <summary>
        /// Moves mainContainer to row 0 with a span of three, so it covers the rows of the hidden
        /// top bar. Outside the Torrotra mode it does nothing.
        /// </summary>
        private void HideKommunalAppHeader()
        {
            if(App.ApplicationRunAs == App.AppRunAs.Torrotra)
            {
                Grid.SetRow(mainContainer, 0);
                Grid.SetRowSpan(mainContainer, 3);

                TopBar.IsVisible = false;
            }
        }

        /// <summary>
        /// Reverses HideKommunalAppHeader by putting mainContainer back in row 2 with a span of one
        /// and showing the top bar again. It also acts only in the Torrotra mode.
        /// </summary>
        private void ShowKommunalAppHeader()
        {
            if(App.ApplicationRunAs == App.AppRunAs.Torrotra)
            {
                Grid.SetRow(mainContainer, 2);
                Grid.SetRowSpan(mainContainer, 1);

                TopBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Shared tap handler for the bar icons: it finds the tapped image, reads its TapImageType
        /// tag and runs the matching action. Taps are ignored while _userTapped is set, which
        /// showSettings does.
        /// </summary>
        private void TapEvent_Tapped(object sender, EventArgs e)
        {
            if(_userTapped)
            {
                return;
            }

            object senderTag = null;

            // The sender may be the image itself or a layout that wraps it.
            if (sender is TaggedImage)
            {
                senderTag = (TaggedImage)sender;
            }

            if (sender is AbsoluteLayout)
            {
                // Only the first visible child is considered, tried as TaggedImage, IconImage and
                // CachedImageFF in turn. If it is none of these, senderTag stays null and the tap
                // does nothing.
                senderTag = (sender as AbsoluteLayout).Children.Where(x => x.IsVisible).FirstOrDefault() as TaggedImage;
                if (senderTag == null)
                    senderTag = (sender as AbsoluteLayout).Children.Where(x => x.IsVisible).FirstOrDefault() as Gem2Go.IconImage;
                if (senderTag == null)
                    senderTag = (sender as AbsoluteLayout).Children.Where(x => x.IsVisible).FirstOrDefault() as CachedImageFF;
            }
            else
            {
                if (sender is Grid)
                {
                    var senderGrid = sender as Grid;

                    senderTag = senderGrid.Children.Where(x => x.IsVisible).FirstOrDefault() as TaggedImage;
                    if (senderTag == null)
                        senderTag = senderGrid.Children.Where(x => x.IsVisible).FirstOrDefault() as IconImage;
                    if (senderTag == null)
                        senderTag = senderGrid.Children.Where(x => x.IsVisible).FirstOrDefault() as CachedImageFF;
                }
                else
                {
                    if (sender is IconImage)
                    {
                        senderTag = (IconImage)sender;
                    }
                }
            }

            if (senderTag != null)
            {
                //we need to reset the Idle-Timer here to make sure, user taps could be used too
                resetIdleTimer();

                // GetType is compared exactly, so anything that is not exactly CachedImageFF or
                // IconImage is read through the TaggedImage cast. The tag value found is then cast
                // to TapImageType.
                var type = (IconImage.TapImageType)(senderTag.GetType() == typeof(CachedImageFF) ? ((CachedImageFF)senderTag).Tag : senderTag.GetType() == typeof(IconImage) ? ((IconImage)senderTag).Tag : ((TaggedImage)senderTag).Tag);
                Logger.Log($"Tapped event: {type}");

                // Logs the container stack before acting, so the log shows the state each tap saw.
                tools.LogViewContainerStatus(viewContainers, "TapEvent_Tapped");

                switch (type)
                {
                    case IconImage.TapImageType.Icon:
                        // In the Torrotra mode the logo loads a fixed portal page in a generic
                        // html view. It skips this when the top view is an html view whose current
                        // URL already starts with that address.
                        if (App.ApplicationRunAs == App.AppRunAs.Torrotra)
                        {
                            MainPageViewContainer vcHome = viewContainers.Last();
                            bool isHome = false;
                            if (vcHome != null && vcHome.Content is htmlDetailView)
                            {
                                isHome = ((htmlDetailView)vcHome.Content).currentUrl.StartsWith("https://expo-portal.example");
                            }

                            if (!isHome)
                            {
                                MainPage_SwitchContent(this, new LoadContentEventArgs
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_htmlLink,
                                    SourceItemData = new gem2go.data.sql.htmlLinkItem { Url = "https://expo-portal.example" }
                                });
                            }
                        }
                        else
                        {

                            // In other modes the logo first closes an open favourites search
                            // through the back action.
                            var favView = viewContainers.Last();
                            if (favView != null && favView.Content is FavoritenView && ((FavoritenView)favView.Content).slSearchView != null && ((FavoritenView)favView.Content).slSearchView.IsVisible)
                            {
                                SendBackButton();
                            }
                            else
                            {
                                // In the Bestgemeindeapp mode outside kiosk with a bottom-sheet
                                // world, there are three cases. A sheet that takes input is closed
                                // through SetBarButtons, whose else branch closes it. A hidden
                                // sheet with content is reopened. Without content the container
                                // stack is cleared.
                                if (App.ApplicationRunAs == App.AppRunAs.Bestgemeindeapp
                                    && App.KioskGnr == 0
                                    && IsBottomSheetWorldAvailable
                                    )
                                {
                                    if (!bottomSheetWorld.InputTransparent)
                                    {
                                        SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None });
                                    }
                                    else if (bottomSheetWorld.HasContent)
                                    {
                                        SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None }, IconImage.TapImageType.Icon);
                                        //disable screen reader for all inner Views
                                        foreach (MainPageViewContainer vcIn in viewContainers.Where(w => w.ParkPosition == MainPageViewContainer.ViewParking.Visible))
                                        {
                                            // Maps in the visible containers are also disabled
                                            // while the sheet covers them.
                                            vcIn.RemoveAccessibility = true;
                                            if (vcIn.Content is mapView)
                                            {
                                                ((mapView)vcIn.Content).DisableMap();
                                            }
                                        }

                                        // The sheet is made visible before OpenSheet is called,
                                        // after the bars were set with the Icon tap type so the
                                        // menu counts as scrollable.
                                        bottomSheetWorld.IsVisible = true;
                                        bottomSheetWorld.OpenSheet(false);
                                    }
                                    else
                                    {
                                        cleanViewContainer(false);
                                    }
                                }
                                else
                                {
                                    cleanViewContainer(false);
                                }
                            }
                        }

                        // Runs after either logo branch, but only on Android in kiosk mode.
                        if (App.KioskGnr > 0 && Device.RuntimePlatform == Device.Android)
                        {
                            //we need to close Keyboard while tapping on the logo as for the kiosk-mode the tracking might be wrong
                            App.CloseKeyboard();
                        }
                        break;
                    case IconImage.TapImageType.SwitchLanguage:


                        // The tap is ignored when the top container is a Grid that already holds a
                        // SprachenListView.
                        var changeLangAllow = true;
                        var vcSwitch = viewContainers.Last();
                        if (vcSwitch != null && vcSwitch.Content is Grid && ((Grid)vcSwitch.Content).Children != null && ((Grid)vcSwitch.Content).Children.Any(a => a is SprachenListView))
                        {
                            changeLangAllow = false;
                        }

                        if (!changeLangAllow)
                        {
                            break;
                        }

                        MainPage_SwitchContent(this, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.SprachenVerwalten
                        });
                        break;
                    case IconImage.TapImageType.NotificationCenter:



                        MainPage_SwitchContent(this, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_PushMitteilungPage
                        });
                        break;

                    case IconImage.TapImageType.BackButton:
                        Logger.Log("BackButton pressed");

                        SendBackButton();
                        break;
                    case IconImage.TapImageType.MenuButton:
                        // In the kiosk landscape layout the menu button does nothing.
                        if (LayoutSettings.isKioskLandscape == true)
                        {
                            break;
                        }

                        // A shifted root grid is closed when no reduction applies, and otherwise
                        // only when the shift differs from MainTranslationX. For example, with
                        // reduzeFaktor 1.0 and TranslationX 250, closeMenu runs. With reduzeFaktor
                        // 0.8 and TranslationX equal to MainTranslationX, the tap falls through
                        // and opens the menu view.
                        if (rootGrid.TranslationX != 0.0d)
                        {
                            if (LayoutSettings.reduzeFaktor == 1.0d || (LayoutSettings.reduzeFaktor < 1 && (rootGrid.TranslationX != LayoutSettings.MainTranslationX)))
                            {
                                closeMenu();
                                break;
                            }
                        }

                        // Here the tapped image, not the page, is passed as the sender.
                        MainPage_SwitchContent(senderTag, new LoadContentEventArgs
                        {
                            Target = LoadContentEventArgs.SwitchTarget.MenuView
                        });
                        break;
                    case IconImage.TapImageType.NotificationButton:
                        MainPage_SwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_InfoList });
                        break;
                    case IconImage.TapImageType.HomeButton:

                        // Home clears the container stack and reloads the current instance by its
                        // Gnr in the without-welcome mode.
                        cleanViewContainer(false);

                        MainPage_OnGemeindeSwitch(Tools.instanceConfig.Gnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                        break;
                    case IconImage.TapImageType.SettingsButton:
                        // Settings is chosen by where settingLayout is parked, with three cases:
                        // parked Left and still in the stack, Visible, or anything else, which
                        // simply opens settings.
                        if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Left && viewContainers.IndexOf(settingLayout) >= 0)
                        {
                            int aadPos = viewContainers.IndexOf(settingLayout);

                            if (aadPos >= 0)
                            {
                                // Removes every container above settingLayout, starting from the
                                // top. For example, with 5 containers and settings at index 2, i
                                // runs 4 then 3 and removes the two top ones; settingLayout itself
                                // is removed next.
                                for (var i = viewContainers.Count - 1; i - aadPos > 0; i--)
                                {
                                    removeViewContainer(viewContainers.Last());
                                }

                                removeViewContainer(settingLayout);

                                MainPage_SwitchContent(senderTag, new LoadContentEventArgs
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.Settings
                                });

                                EnableVoiceOver();
                                isSettingsAktiv = false;
                            }
                        }
                        else if (settingLayout.ParkPosition == MainPageViewContainer.ViewParking.Visible) //this means we switched in the meantime like to map or 
                        {
                            // When settings is visible on top, the container below it is made
                            // visible on the main thread, and the back action then leaves
                            // settings.
                            MainPageViewContainer vcPrev = viewContainers.Count >= 2 ? viewContainers[viewContainers.Count - 2] : null;
                            if (vcPrev != null)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    vcPrev.IsVisible = true;
                                });
                            }
                            EnableVoiceOver();
                            SendBackButton();
                        }
                        else
                        {
                            MainPage_SwitchContent(senderTag, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.Settings
                            });
                        }

                        // Every settings tap ends with the header shown. This only has an effect
                        // in the Torrotra mode.
                        ShowKommunalAppHeader();
                        break;
                    case IconImage.TapImageType.SearchButton:
                        // Search acts on the topmost container's view type, and the first matching
                        // branch wins.
                        var vcSearch = viewContainers.Last();
                        // Talberex detail views handle their own search toggle, and in the Talberex
                        // world any other non-favourites view opens the product list instead.
                        if (vcSearch.Content is TalberexTransactionsDetailView || vcSearch.Content is TalberexProductsDetailView)
                        {
                            ((MasterDetailView)vcSearch.Content).toggleSearch();
                        }
                        else if (Tools.IsTalberexWorld && !(vcSearch.Content is FavoritenView))
                        {
                            MainPage_SwitchContent(this, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_Products
                            });
                        }
                        else if (vcSearch.Content is MasterListView)
                        {
                            ((MasterListView)vcSearch.Content).toggleSearch();
                        }
                        else if (vcSearch.Content is Gem2Go.Contracts.Views.IGemeindeStartView)
                        {
                            // On the start view, search opens the text search list. When that list
                            // is on top, the same button goes back instead.
                            MainPage_SwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_SearchTextList });
                        }
                        else if (vcSearch.Content is textSearchListView)
                        {
                            SendBackButton();
                        }
                        else if (vcSearch.Content is FavoritenView)
                        {
                            ((FavoritenView)vcSearch.Content).toggleSearch();
                            // Back button accessibility follows the favourites search panel and is
                            // on while the panel is visible after the toggle.
                            SetBackButtonAccessibility(((FavoritenView)vcSearch.Content).slSearchView != null && ((FavoritenView)vcSearch.Content).slSearchView.IsVisible);
                        }
                        else if (vcSearch.Content is mapView)
                        {
                            ((mapView)vcSearch.Content).toggleSearch();
                        }
                        else if (vcSearch.ContentType == MainPageViewContainer.ViewContentType.InnerLayout)
                        {
                            // Inner layouts toggle search on a favourites or list view in their
                            // first child. Any other child gets the no-search note.
                            if (vcSearch.Content != null && vcSearch.Content is Grid && ((Grid)vcSearch.Content).Children[0] is FavoritenView)
                            {
                                ((FavoritenView)((Grid)vcSearch.Content).Children[0]).toggleSearch();
                            }
                            else if (vcSearch.Content != null && vcSearch.Content is Grid && ((Grid)vcSearch.Content).Children[0] is MasterListView)
                            {
                                ((MasterListView)((Grid)vcSearch.Content).Children[0]).toggleSearch();
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblNoSearch, App.MessageBoxButtons.Ok);
                                });
                            }
                        }
                        else
                        {
                            // All remaining views get the no-search note, shown on the main
                            // thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblNoSearch, App.MessageBoxButtons.Ok);
                            });
                        }
                        break;
                    case IconImage.TapImageType.MapButton:
                        // The current view is taken from a Grid's first child or from the content
                        // itself. If a mapView is on top, the button goes back; otherwise the map
                        // opens with that view's map click data.
                        ViewContainer vc = null;
                        var vcMap = viewContainers.Last();
                        if (vcMap.Content is Grid)
                        {
                            vc = (ViewContainer)((Grid)vcMap.Content).Children[0];
                        }

                        if (vcMap.Content is ViewContainer)
                        {
                            vc = (ViewContainer)vcMap.Content;
                        }

                        if (vc != null && vc is mapView)
                        {
                            SendBackButton();
                        }
                        else
                        {
                            mapViewData mapClickData = vc.getOnMapClickData();

                            MainPage_SwitchContent(senderTag, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.MapView,
                                MapData = mapClickData
                            });
                        }
                        break;
                    case IconImage.TapImageType.UserLogin:
                            // Without an instance connection the login button does nothing.
                            // Otherwise it toggles: on the login view it goes back, and elsewhere
                            // it opens the login screen. The view type and function depend on the
                            // mode, as in SetBarButtons.
                            if (instanceHttpConnection != null)
                            {
                                var vcLD = viewContainers.Last();
                                if (App.ApplicationRunAs == App.AppRunAs.IxraLio || App.ApplicationRunAs == App.AppRunAs.Valvolio)
                                {
                                    if (vcLD != null && vcLD.Content != null && vcLD.Content is userAuthentificationDetailView)
                                    {
                                        SendBackButton();
                                    }
                                    else
                                    { //loginpage in TVB starten
                                        MainPage_SwitchContent(this, new LoadContentEventArgs
                                        {
                                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_UserAuthentification
                                        });
                                    }
                                }
                                else
                                {
                                    if (vcLD != null && vcLD.Content != null && vcLD.Content is loginDetailView)
                                    {
                                        SendBackButton();
                                    }
                                    else
                                    {
                                        MainPage_SwitchContent(this, new LoadContentEventArgs
                                        {
                                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.iApiCall_Content_Screen_Login
                                        });
                                    }
                                }
                            }
                        break;
                }
            }
        }

        /// <summary>
        /// Passes the back button accessibility state to each bar controller that exists. The menu
        /// controller is cast to the nav bar interface first.
        /// </summary>
        public void SetBackButtonAccessibility(bool isVisible)
        {
            if (TopBarController != null)
            {
                TopBarController.SetBackButtonAccessibility(isVisible);
            }

            if (BotBarController != null)
            {
                BotBarController.SetBackButtonAccessibility(isVisible);
            }

            if (MenuController != null)
            {
                ((Gem2Go.Contracts.Views.INavBarController)MenuController).SetBackButtonAccessibility(isVisible);
            }
        }

        /// <summary>
        /// Stores the settings flag and sets _userTapped, which makes TapEvent_Tapped ignore later
        /// taps. It then recomputes the bars with no buttons requested.
        /// </summary>
        private void showSettings(bool show)
        {
            isSettingsAktiv = show;

            //we need to fix the visibility of the 3 buttons (in the case that we have the background service which can fire any second) - it happened and we need to hide 2 of the 3 buttons again - as we show and hide the settingsbutton above - while the 2 others should be never displayed
            _userTapped = true;
            SetBarButtons(null, new ViewContainer.BarButtonEventArgs { addButton = false, barButtons = BarButtons.None });
        }

        #region add TorreviaStatusBar-Layout
        /// <summary>
        /// Creates the status bar, wires its content switch to MainPage_SwitchContent and its
        /// instance switch to MainPage_OnGemeindeSwitch, and places it in the main layout grid.
        /// When reloadBar is true, the bar is reloaded in the callback passed to
        /// MainPage_OnGemeindeSwitch.
        /// </summary>
        private void AddStatusBar()
        {
            torreviaStatusBar = new TorreviaStatusBar();
            torreviaStatusBar.SwitchContent += MainPage_SwitchContent;
            torreviaStatusBar.OnGemeindeSwitch += delegate (int gnr, FavoritenView.GemeindeSwitchMode switchMode, bool reloadBar, App.AppStartParameter param, LoadBottomInfoSheetEventArgs bottomInfoSheet)
            {
                MainPage_OnGemeindeSwitch(gnr, switchMode, delegate
                {
                    if (reloadBar == true)
                    {
                        ReloadStatusBar();
                    }

                }, param);
            };

            ((Grid)mainLayout.Content).Children.Add(torreviaStatusBar);
            // Row 1 is the same row whose definition ReloadStatusBar passes to SetStatusBar.
            Grid.SetRow(torreviaStatusBar, 1);
        }
        private void ReloadStatusBar()
        {
            // Does nothing until the status bar, the connection and the layout content all exist.
            // The layout content is then read as a Grid.
            if (torreviaStatusBar != null && instanceHttpConnection != null && mainLayout != null && mainLayout.Content != null)
            {
                torreviaStatusBar.SetStatusBar(instanceHttpConnection, ((Grid)mainLayout.Content).RowDefinitions[1]);
            }
        }
        #endregion

        public bool IsBottomInfoSheetAvailable
        {
            get
            {
                // True once bottomInfoSheet exists. It says nothing about whether the sheet has
                // content or is open.
                return bottomInfoSheet != null;
            }
        }

        private void CloseBottomInfoSheet()
        {
            // Closes only a sheet that has content and takes input, then turns the screen reader
            // back on. CloseSheet gets true here, where SetBarButtons passes false for the world
            // sheet.
            if (IsBottomInfoSheetAvailable && bottomInfoSheet.HasContent && !bottomInfoSheet.InputTransparent)
            {
                bottomInfoSheet.CloseSheet(true);

                EnableVoiceOver();
            }
        }
    }
}
