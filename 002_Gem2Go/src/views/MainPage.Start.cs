using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gem2Go.Contracts.Views;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Forms;
using static Gem2Go.App;
using static gem2go.data.Gem2GoHttpConnection;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Loads specified content.
        /// </summary>
        /// <param name="param">Param.</param>
        public void LoadMainPage(AppStartParameter param)
        {
            this.busyIndicator.setLoading(false);
            // Takes the last child of the main grid as the auth container and casts it; this
            // throws if the grid is empty or the last child is not a MainPageViewContainer.
            MainPageViewContainer vcAuth = (MainPageViewContainer)((Grid)this.mainLayout.Content).Children.Last();
            // The container is made visible before it is removed, so it is left visible if it is
            // added back later.
            vcAuth.IsVisible = true;
            this.removeViewContainer(vcAuth);

            // Only the Valvolio variant drops all other view containers before loading the
            // requested content.
            if (ApplicationRunAs == AppRunAs.Valvolio)
            {
                this.clearViewContainers();
            }
            this.loadContentFromStartParam(param);
        }


#if false // another version, uncalled; casts a MainPageViewContainer to TabbedPage, which cannot compile
        public void FavoritenView_OnGemeindeSwitch(object sender, EventArgs e)
        {
            var eArgs = (FavoritenView.FavoriteViewContentLoadedEventArgs)e;
            this.busyIndicator.setLoading(false);

            Logger.Log.Invoke("fav MainPage_OnGemeindeSwitch: " + eArgs.GnrToPrepare.ToString());

            // Only a start with no municipality number that asked for the user configuration, with
            // a loaded instance config, resets tabs to the first page; every other case only
            // clears isUrlLoading.
            if (this.param != null && this.param.Gnr == 0 && this.param.Funktion == Gem2GoFunktion.GetConfigByBenutzer && Tools.instanceConfig != null)
            { 

				// A municipality with its own app qualifies, and for the two SOLNOREN variants any
				// config with a non-zero Gnr does too.
				if (Tools.instanceConfig.HasApp || (Tools.instanceConfig.Gnr != 0 && (ApplicationRunAs == AppRunAs.FensaRen || ApplicationRunAs == AppRunAs.FensaRenShell)))  {
                    // The string forms are refreshed from the numeric Onr and OnrGnr so both
                    // representations agree after the switch.
                    this.param.onr = this.param.Onr.ToString();
                    this.param.onrgnr = this.param.OnrGnr.ToString();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        foreach (var vc in viewContainers.Where(x => x.containesTab))
                        {
                            ((TabbedPage)vc).CurrentPage = ((TabbedPage)vc).Children[0];
                        }
                    });
                    // This path returns without clearing isUrlLoading, so loading stays flagged
                    // here.
                    return;
                }
            }
            this.isUrlLoading = false;
        }
#endif

        /// <summary>
        /// Progress the content of the app start parameter.
        /// </summary>
        /// <param name="param">Parameter.</param>
        public void loadContentFromStartParam(AppStartParameter param)
        {
            // load content of hashparam with kachel
            if (param != null && param.MenuKachelId > 0)
            {
                // The tile is looked up before the UI hop, so the closure captures the result at
                // call time; a null result still runs the continuation and only resets
                // isUrlLoading.
                menuItem mi = this.instanceMenuItems.FirstOrDefault(x => x.KachelId == param.MenuKachelId);

                Device.BeginInvokeOnMainThread(() =>
                {
                    this.busyIndicator.setLoading(false);

                    // The busy indicator is switched off on the UI thread first, then the content
                    // switch is queued again through a background continuation and back to the UI
                    // thread, so the indicator change is processed before the new view is built.
                    Task.Factory.StartNew(async () =>
                    {
                        await Task.Delay(0).ContinueWith(t =>
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (mi != null)
                                {
                                    MainPage_SwitchContent(this, new LoadContentEventArgs
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                        TargetFunktion = mi.KachelFunktion,
                                        SourceItemData = mi,
                                        InstanceId = param.InstanceId
                                    });
                                }
                                this.isUrlLoading = false;
                            });
                            Logger.Log.Invoke("VIEWCONTAINERS (undefined but kachel): " + (this.viewContainers != null ? this.viewContainers.Count.ToString() : "null"));
                            Logger.Log.Invoke("BUSYLOADER: " + (this.busyIndicator != null ? this.busyIndicator.IsLoading.ToString() : "null"));
                        });
                    });
                });
                return;
            }

            // This dereferences param without a null check, so a null param is only handled by the
            // kachel branch above when it is not null; callers must pass a parameter here.
            if (param.Funktion == Gem2GoFunktion.UNKNOWN)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.busyIndicator.setLoading(false);
                    Logger.Log.Invoke("VIEWCONTAINERS (undefined): " + (this.viewContainers != null ? this.viewContainers.Count.ToString() : "null"));
                    Logger.Log.Invoke("BUSYLOADER: " + (this.busyIndicator != null ? this.busyIndicator.IsLoading.ToString() : "null"));
                    this.isUrlLoading = false;
                });
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                this.busyIndicator.setLoading(false);

                Task.Factory.StartNew(async () =>
                {
                    await Task.Delay(0).ContinueWith(t =>
                    {
                        if (param.IsListCampain)
                        {
                            menuItem mi = null;
                            // For the four list kinds the match is loose; every other function
                            // needs an exact KachelFunktion match, and no match opens nothing but
                            // still clears isUrlLoading.
                            if (this.instanceMenuItems != null && (param.Funktion.ToString().Contains("newslist") || param.Funktion.ToString().Contains("veranstaltunglist") || param.Funktion.ToString().Contains("zeitunglist") || param.Funktion.ToString().Contains("amtstafellist")))
                            {
                                // List functions match by substring of the tile function name, so
                                // the first tile whose function text contains the requested name
                                // wins; the order of instanceMenuItems decides between several
                                // matches.
                                mi = this.instanceMenuItems.FirstOrDefault(x => x.KachelFunktion.ToString().Contains(param.Funktion.ToString()));
                            }
                            else if (this.instanceMenuItems != null)
                            {
                                mi = this.instanceMenuItems.FirstOrDefault(x => x.KachelFunktion == param.Funktion );
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (mi != null)
                                {
                                    MainPage_SwitchContent(this, new LoadContentEventArgs
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                        TargetFunktion = mi.KachelFunktion,
                                        SourceItemData = mi,
                                        InstanceId = param.InstanceId
                                    });
                                    Logger.Log.Invoke("VIEWCONTAINERS: " + (this.viewContainers != null ? this.viewContainers.Count.ToString() : "null"));
                                    Logger.Log.Invoke("BUSYLOADER: " + (this.busyIndicator != null ? this.busyIndicator.IsLoading.ToString() : "null"));
                                }
                                this.isUrlLoading = false;
                            });

                            Dictionary<string, string> logparamvalue = new Dictionary<string, string>();
                            logparamvalue.Add("gemeinde", Tools.instanceConfig.MobileName);

                            var firebaseEventName = "dlc_" + param.Funktion.ToString();

                            // Event names are capped at 30 characters; a longer name keeps only
                            // its first 30, so "dlc_" plus a long function name is cut at the end.
                            firebaseEventName = firebaseEventName.Length >= 30 ? firebaseEventName.Substring(0, 30) : firebaseEventName; 

                            LogEvent.Invoke(firebaseEventName, logparamvalue);
                            return;
                        }

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MainPage_SwitchContent(this, new LoadContentEventArgs
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = param.Funktion,
                                SourceItemData = param,
                                TypId = param.Typ,
                                KachelGid = param.KachelGid,
                                Schnitzeljagd = param.Schnitzeljagd,
                                SenderOnr = param.SenderOnr,
                                LebenslagePageLk = param.Lk,
                                LebenslagePageContentId = param.ContentId,
                                InstanceId = param.InstanceId,
                                ProviderId = param.ProviderId,
                                PCardId = param.PCardId
                            });
                            Logger.Log.Invoke("VIEWCONTAINERS: " + (this.viewContainers != null ? this.viewContainers.Count.ToString() : "null"));
                            Logger.Log.Invoke("BUSYLOADER: " + (this.busyIndicator != null ? this.busyIndicator.IsLoading.ToString() : "null"));
                            this.isUrlLoading = false;
                        });
                    });
                });
            });
        }


        /// <summary>
        /// Sets the top standard view.
        /// </summary>
        /// <param name="param">Parameter.</param>
        private void SetTopStandardView(AppStartParameter param)
        {
            // ggf das gefäß der liste zurücksetzen
            this.menuGroupsView.Children.Clear();

            // anlgeben des "meist genutze" menüs
            menuGroupView newGemeindeGroupView = new menuGroupView(
                Tools.instanceConfig,
                AppResourceTexts.menuMostUsed,
                -1,
                "",
                menuGroupView.GroupMode.TopUsed
                );

            newGemeindeGroupView.OnMenuItemClicked += this.menuClicked;
            this.menuGroupsView.Children.Add(newGemeindeGroupView);


            // selecte unique menu items and groups, to allow sorted layout in the views
            List<int> alreadyAddedKachelId =
                new List<int>();


            // asign collection view first null.
            if (this.MenuController != null) ((INavBarController)this.MenuController).SetBindingContext(null);


            // item groups for collection view
            var newGroupCollectionViewItems = new ObservableCollection<groupItem>();


            // first create all groups
            foreach (var menugroup in this.instanceMenuGroups.Where(x=>x.Category.Contains("BOT_APP_BAR_STATE") == false))
            {
                bool groupHasAtLeastOne = false;
                var newGemGroupView = new groupItem(menugroup.Bez);

                // Transparent or white header colours are replaced by the theme header colour, so
                // a group header never shows as white or see-through.
                if (menugroup.getColor(menugroup.MenuTextColor) != Color.Transparent && menugroup.getColor(menugroup.MenuTextColor) != Color.White)
                {
                    newGemGroupView.BackgroundColor = menugroup.getColor(menugroup.MenuTextColor);
                }
                else
                {
                    newGemGroupView.BackgroundColor = ThemeColor.Instance.ColorMainMenuHeader;
                }

                // alle menu elemente laden 
                foreach (var menuitem in this.instanceMenuItems.Where(x => x.MenuId == menugroup.MenuesId))
                {
                    // safety for double tiles kachelid is unique over all gemeinden
                    if (alreadyAddedKachelId.Any(xy => xy == menuitem.KachelId) == false && menuitem.KachelFunktion != Gem2GoFunktion.UNKNOWN)
                    {
                        alreadyAddedKachelId.Add(menuitem.KachelId);

                        // settin color if hex value or hacien given
                        if (string.IsNullOrEmpty(menuitem.BackgroundColor))
                            menuitem.BackgroundColor = Tools.instanceConfig.BackgroundColor;

                        if (groupHasAtLeastOne == false)
                            groupHasAtLeastOne = true;

                        newGemGroupView.Add(menuitem);
                    }
                }

                // add group to the collectionview observable list
                if (groupHasAtLeastOne == true)
                    newGroupCollectionViewItems.Add(newGemGroupView);
            }

            // finally rebind the whole thing
            if (this.MenuController != null) ((INavBarController)this.MenuController).SetBindingContext(newGroupCollectionViewItems);

            // The current municipality is stored as non-favorite after the menu is rebuilt.
            Tools.SetFavorit(Tools.instanceConfig.Gnr, false);
        }


        /// <summary>
        /// Sets the standard view.
        /// </summary>
        /// <param name="param">Parameter.</param>
        private void SetStandardView(AppStartParameter param)
        {
            ThemeColor.Instance.ChangeMode( ThemeColor.Instance.eThemeMode, true, false);

            this.SetBarButtons(null, new ViewContainer.BarButtonEventArgs()
            {
                addButton = false,
                barButtons = BarButtons.None
            }, IconImage.TapImageType.None);

            this.InitHandicappedView(Tools.instanceConfig);
        }


        public void setMostUsedList()
        {
            if (this.BotBarController != null)
            {
                this.BotBarController.UpdateView(false);
            }
        }

        private void LockPanGesture(FavoritenView.GemeindeSwitchMode mode)
        {
            this.RemovePanGestureRecognizer = true;
            // The back button keeps its accessibility when the same municipality is only reloaded.
            if (mode != FavoritenView.GemeindeSwitchMode.ReloadGemeinde)
                SetBackButtonAccessibility(false);
        }

        private void MapButton_Tapped(object s, EventArgs e)
        {
            this.TapEvent_Tapped(new IconImage(FontAwesome.FAMap, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, IconImage.TapImageType.MapButton), e);
        }

        private void PushRequest_Answered(object sender, App.MessageBoxResult e)
        {
            // On the third platform the accepting button is Ok; on the first two it is Yes. Any
            // other button counts as a refusal.
            if (e.ButtonClicked == DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
            {
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> logparamvalue = new Dictionary<string, string>();
                    logparamvalue.Add("pushEnabled", "1");
                    LogEvent.Invoke("pushSubscribed", logparamvalue);
                });

                // Push consent is stored under key 0, so it holds for every municipality.
                SqlDatabase.setSetting<bool>(0, userSetting.SettingType.PushEnabled, true);

                // Shell, Valvolio and Kommunalmesse neither show the busy indicator nor open the
                // push settings page afterwards.
                if (ApplicationRunAs != AppRunAs.Shell && ApplicationRunAs != AppRunAs.Valvolio && ApplicationRunAs != AppRunAs.Kommunalmesse)
                {
                    this.busyIndicator.setLoading(true);
                }

                new TaskFactory().StartNew(this.SubscribeStandardPushes);
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    Dictionary<string, string> logparamvalue = new Dictionary<string, string>();
                    logparamvalue.Add("pushEnabled", "0");
                    LogEvent.Invoke("pushSubscribed", logparamvalue);
                });
            }

            // The time of asking is stored per municipality for either answer, in UTC.
            SqlDatabase.setSetting<DateTime>(Tools.instanceConfig.Gnr, userSetting.SettingType.PushQuestionAsked, DateTime.UtcNow);
        }

        private void SubscribeStandardPushes()
        {
            this.AddStandardPushes();

            if (ApplicationRunAs != AppRunAs.Shell && ApplicationRunAs != AppRunAs.Valvolio && ApplicationRunAs != AppRunAs.Kommunalmesse)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.MainPage_SwitchContent(null, new LoadContentEventArgs
                    {
                        TargetFunktion = Gem2GoHttpConnection.IfVersionId >= 300 && Device.RuntimePlatform != "WPF" ? Gem2GoFunktion.PUSHEINSTELLUNGEN : Gem2GoFunktion.GetConfigByBenutzer,
                        Target = LoadContentEventArgs.SwitchTarget.GenericView
                    });
                });
            }
        }

        private void ResumeAfterPrepare()
        {
            // Pending tasks resume before the kiosk guard starts.
            this.ResumeTasks();
            this.StartKioskGuard();
        }

        private void UpdateKioskSettings()
        {
            // The settings page is built in kiosk form only when a kiosk municipality number above
            // zero is set.
            this.updateSettingsPage(App.KioskGnr > 0);
        }

        private bool MarkPushAsRead(AppStartParameter Params)
        {
            Task.Factory.StartNew(async () =>
            {
                // Without an Onr above zero, int.MinValue is sent in its place; the last argument
                // is always int.MinValue.
                await this.instanceHttpConnection.setPushGelesen(Params.MsgId, Params.Onr > 0 ? Params.Onr : int.MinValue, int.MinValue);
            });
            // The call is started and not awaited, so false is returned before the server answers
            // and says nothing about its success.
            return false;
        }

        private bool LoadNewNotifications()
        {
            this.tools.GetNewNotificationsAsync(this.viewContainers, this.instanceHttpConnection);
            // The lookup is started without waiting, and false is always returned.
            return false;
        }
    }
}
