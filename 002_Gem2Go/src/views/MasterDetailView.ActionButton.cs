using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using FFImageLoading.Svg.Forms;

using System.Threading.Tasks;
using gem2go.data;
using gem2go.data.sql;
using Sharpnado.Shadows;
using static gem2go.data.Gem2GoHttpConnection;
using gem2go.data.json;
using Xamarin.Essentials;
using FFImageLoading.Transformations;
using Plugin.NFC;
using System.Net.Http;

namespace Gem2Go.views
{
    public abstract partial class MasterDetailView : ViewContainer
    {
#if false // other version of ActionBarItem (ActionBarItemType/-Target, control, actionLevel), unreferenced
        /// <summary>
        /// Wires one toolbar icon. The sender must be an ActionBarItem, or the cast throws. Each
        /// call builds a new TapGestureRecognizer that replaces every recognizer on the icon, so
        /// calling this again for the same item rebinds it instead of adding to it.
        /// </summary>
        private void OnActionButtonClicked(object sender, EventArgs e)
        {
            TapGestureRecognizer tgr = new TapGestureRecognizer();
            ActionBarItem data = (ActionBarItem)sender;
            switch (data.actionType)
            {
                case ActionBarItem.ActionBarItemType.ImageSwitch:
                    switch (data.actionTarget)
                    {
                        case ActionBarItem.ActionBarItemTarget.BonusSammler:
                            string fav = "";
                            fav = "F";

                            Tools.piwikTracker.trackAction(null, string.Concat("[Aktion] ", _loaderData.PiwikTrackingAction, " ", fav), null);
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.Bonus, TargetFunktion = Gem2GoFunktion.Bonus };
                            // The handler reads tgr.CommandParameter when the tap happens, not
                            // when it is set up. It casts the parameter to EventArgs, so
                            // LoadContentEventArgs must stay an EventArgs subclass.
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.ProfileImage:
                            tgr.CommandParameter = new LoadContentEventArgs(() => { return new BonusSammelkarteView(Tools.instanceSettings, false, Tools.instanceConfig); });
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.More:
                            // This screen view is also tracked when the icon is set up, so it
                            // counts setups, not taps.
                            Tools.piwikTracker.trackScreenView(AppResourceTexts.txtmorescreen, "moreView");
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.More, TargetFunktion = Gem2GoFunktion.More };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.Help:
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.SchnitzeljagdReset, SourceItemData = (itemBase)data.actionData };
                            tgr.Tapped += (object sender1, EventArgs e1) =>
                            {
                                // The dialog is shown on the UI thread because the tap can come
                                // from gesture code and the dialog needs the main thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The first two platforms offer Yes/No and the others
                                    // Cancel/Ok. The confirmation check must use the same platform
                                    // order to find the positive button.
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.txtschnitzeljagdrestart,
                                    DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                    App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (se, em) =>
                                    {
                                        // Only Yes on the first two platforms, or Ok on the rest,
                                        // continues. No, Cancel or dismissing the dialog does
                                        // nothing.
                                        if (em.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                        {
                                            OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter);
                                        }
                                    }
                                    );
                                });
                            };
                            break;
                        case ActionBarItem.ActionBarItemTarget.Calendar:
                            FontAwesomeIconTextLabel imgFon = (FontAwesomeIconTextLabel)data.actionData;
                            if (_loaderData != null)
                            {
                                // A list serialized as "[]" counts as empty, like null or "".
                                if (string.IsNullOrEmpty(_loaderData.CalendarPlanList) || _loaderData.CalendarPlanList == "[]")
                                {
                                    tgr.Tapped += OnRemindClictToConfigList;
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(imgFon.Text))
                                    {
                                        ((Label)imgFon).TextColor = ThemeColor.Instance.ColorHighlightFilterAction;
                                    }
                                    else
                                    {
                                        ((Label)imgFon).TextColor = ThemeColor.Instance.ColorHighlightFilterInaktiv;
                                    }
                                    // With a plan list present, the tap handler is attached only
                                    // when reminders have no notifications. Otherwise the icon
                                    // only shows its colour and does nothing on tap.
                                    if (Tools.instanceConfig.HasReminderNoNotifications)
                                    {
                                        tgr.Tapped += OnRemindClictToConfigList;
                                    }
                                }
                            }
                            else
                            {
                                // Level -1 matches none of the icon levels at the end, so the icon
                                // glyph is left unchanged.
                                data.actionLevel = -1;
                            }
                            break;
                        case ActionBarItem.ActionBarItemTarget.Favorit:
                            FontAwesomeIconTextLabel imgFo = (FontAwesomeIconTextLabel)data.actionData;
                            ((Label)imgFo).TextColor = ThemeColor.Instance.ColorHighlightFilterInaktiv;

                            // Favourites are only touched when both detail ids are nonzero.
                            // Otherwise the icon stays in the inactive colour set just above.
                            if (_loaderData.DetailOnrGnr != 0 && _loaderData.DetailOnr != 0)
                            {
                                // actionValue must be a boxed bool here, or the cast throws.
                                if ((bool)data.actionValue)
                                {
                                    ((Label)imgFo).TextColor = ThemeColor.Instance.ColorHighlightFilterAction;
                                    // The colour changes at once and the server call runs on the
                                    // thread pool without being awaited. A failure is only logged
                                    // and the colour is not reset.
                                    _ = Task.Run(async () =>
                                    {
                                        try
                                        {
                                            var result = await connection.setBonusFavorit(_loaderData.DetailOnr, _loaderData.DetailOnrGnr, true);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.Log($"failed to delete favorit: {ex.ToString()}");
                                        }
                                    });
                                }
                                else
                                {
                                    ((Label)imgFo).TextColor = ThemeColor.Instance.ColorHighlightFilterInaktiv;
                                    _ = Task.Run(async () =>
                                    {
                                        try
                                        {
                                            var result = await connection.setBonusFavorit(_loaderData.DetailOnr, _loaderData.DetailOnrGnr, false);
                                        }
                                        catch (Exception ex)
                                        {
                                            Logger.Log($"failed to add favorit: {ex.ToString()}");
                                        }
                                    });
                                }
                            }

                            break;
                        case ActionBarItem.ActionBarItemTarget.Notavailable:
                            tgr.Tapped += async (object sender1, EventArgs e1) =>
#endif
        // Brought back from OnActionButtonClicked above: the "yes" of notavailableDetailView (the Verkehrsinfo)
        // sends the report once per municipality; a second one is refused.
        EventHandler NotavailableTapped => async (object sender1, EventArgs e1) =>
                            {
                                // The key holds the community number it was written for. For Gnr
                                // 4711 the key "notavailable_4711" stores 4711. The int.MinValue
                                // default means nothing was stored, so a match only happens after
                                // an earlier report. A missing connection also takes this branch.
                                if (connection == null || Xamarin.Essentials.Preferences.Get("notavailable_" + connection.Gnr.ToString(), int.MinValue) == connection.Gnr)
                                {
                                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgSucNotPossible,
                                            App.MessageBoxButtons.Ok, null);
                                }
                                else
                                {
                                    if (await connection.setNotavailable())
                                    {
                                        // The flag is written only when the server call reports
                                        // success. A failed call leaves the user free to try
                                        // again, and shows the error instead of the confirmation.
                                        Xamarin.Essentials.Preferences.Set("notavailable_" + connection.Gnr.ToString(), connection.Gnr);

                                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.dlgSucNotAvailable,
                                               App.MessageBoxButtons.Ok, null);
                                    }
                                    else
                                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.errorNoConnection,
                                               App.MessageBoxButtons.Ok, null);
                                }

                                // This event is logged on every tap, whether or not the report was
                                // possible.
                                Dictionary<string, string> actionValue = new Dictionary<string, string>();
                                actionValue.Add("gemeinde", Tools.instanceConfig.MobileName);
                                App.LogEvent("moreMessage", actionValue);
                            };
#if false // the rest of OnActionButtonClicked, as above
                            break;
                        case ActionBarItem.ActionBarItemTarget.Setting:
                            if (_loaderData.HasMoreActions)
                            {
                                tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.HauptebeneMehrOptionsView, SourceItemData = _loaderData.SourceModule };
                                tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };

                                // Level 2 later gives this icon the cogs glyph.
                                data.actionLevel = 2;
                            }
                            else if (_loaderData.HasDefaultSettings)
                            {
                                tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.DefaultSettings };
                                tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };

                                // Level 1 later gives this icon the FAIcons glyph.
                                data.actionLevel = 1;
                            }
                            else
                            {
                                // No settings target is available, so no handler is attached and
                                // the glyph is left unchanged.
                                data.actionLevel = -1;
                            }
                            break;
                        case ActionBarItem.ActionBarItemTarget.ImageTapSwitch:
                            FontAwesomeIconTextLabel imgFont = (FontAwesomeIconTextLabel)data.actionData;
                            tgr.Tapped += (object sender1, EventArgs e1) =>
                            {
                                // The current colour is the toggle state. Inactive means the light
                                // is off, so this tap turns it on and the alt text then offers
                                // switching it off.
                                if (((Label)imgFont).TextColor == ThemeColor.Instance.ColorHighlightFilterInaktiv)
                                {
                                    // Binding to the theme instead of setting a fixed colour lets
                                    // the icon follow later theme changes, and the comparison
                                    // above keeps working with the theme's values.
                                    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterAction"));
                                    imgFont.AltText = AppResourceTexts.lblBonusFlashLightAus;
                                }
                                else
                                {
                                    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorHighlightFilterInaktiv"));
                                    imgFont.AltText = AppResourceTexts.lblBonusFlashLightEin;
                                }

                                // The flash toggle runs after the colour has already changed, so
                                // the icon state does not depend on whether switching the light
                                // succeeds.
                                OnSwitchBonusFlash(sender1, e1);
                            };
                            break;
                        case ActionBarItem.ActionBarItemTarget.Share:
                            tgr.Tapped += (object sender1, EventArgs e1) =>
                            {
                                Tools.piwikTracker.trackAction(null, "Aktion, Eintrag teilen", null);

                                string header = getTrackingTitle();
                                // A placeholder or missing title is shared as an empty header
                                // instead of being shown to the recipient.
                                if (string.IsNullOrEmpty(header) || header == "-unkown-")
                                {
                                    header = "";
                                }

                                App.ShareUrl(header, getShareLink());
                            };
                            break;
                        case ActionBarItem.ActionBarItemTarget.AddToCalendar:
                            tgr.Tapped += (object sender1, EventArgs e1) =>
                            {
                                // This is an exact type match, so a subclass of CalendarButton
                                // does not save anything.
                                if (data != null && data.actionData != null && data.actionData.GetType() == typeof(CalendarButton))
                                {
                                    SaveCalendar(this, ((CalendarButton)data.actionData).action);
                                }
                            };
                            break;
                    }
                    break;
                case ActionBarItem.ActionBarItemType.PageSwitch:
                    switch (data.actionTarget)
                    {
                        case ActionBarItem.ActionBarItemTarget.Unternehmen:
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.Unternehmen };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };

                            break;
                        case ActionBarItem.ActionBarItemTarget.Backward:
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnGoBack(e1); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.Bonus:
                        case ActionBarItem.ActionBarItemTarget.Buergerservice:
                        case ActionBarItem.ActionBarItemTarget.HomeFallback:
                        case ActionBarItem.ActionBarItemTarget.Veranstaltungen:
                        case ActionBarItem.ActionBarItemTarget.Sightseeing:
                        case ActionBarItem.ActionBarItemTarget.Amtsblatt:
                        case ActionBarItem.ActionBarItemTarget.Restaurant:
                        case ActionBarItem.ActionBarItemTarget.Vereine:
                        case ActionBarItem.ActionBarItemTarget.Notdienst:
                        case ActionBarItem.ActionBarItemTarget.Schnellteilen:
                        case ActionBarItem.ActionBarItemTarget.Gaestebuch:
                        case ActionBarItem.ActionBarItemTarget.Umfragen:
                        case ActionBarItem.ActionBarItemTarget.Vereinsserver:
                        case ActionBarItem.ActionBarItemTarget.Gutscheinkarte:
                        case ActionBarItem.ActionBarItemTarget.Veranstaltungsser:
                        case ActionBarItem.ActionBarItemTarget.Gemeindeserver:
                        case ActionBarItem.ActionBarItemTarget.Schnitzeljagd:
                        case ActionBarItem.ActionBarItemTarget.Notdienstserver:
                        case ActionBarItem.ActionBarItemTarget.More:
                        case ActionBarItem.ActionBarItemTarget.Favoriten:
                        case ActionBarItem.ActionBarItemTarget.MoreGlobal:
                        case ActionBarItem.ActionBarItemTarget.InfoEntries:
                        case ActionBarItem.ActionBarItemTarget.BarcodeScanner:
                        case ActionBarItem.ActionBarItemTarget.BarcodeGenerator:
                        case ActionBarItem.ActionBarItemTarget.Buergerserver:
                        case ActionBarItem.ActionBarItemTarget.SitzungsserverGremiumSuche:
                        case ActionBarItem.ActionBarItemTarget.SitzungsserverSitzungSuche:
                        case ActionBarItem.ActionBarItemTarget.Kommunalverwaltung:
                        case ActionBarItem.ActionBarItemTarget.DirektMail:
                        case ActionBarItem.ActionBarItemTarget.ImageEditor:
                        case ActionBarItem.ActionBarItemTarget.WindreportMap:
                        case ActionBarItem.ActionBarItemTarget.DVWVortrag:
                        case ActionBarItem.ActionBarItemTarget.NFCScanner:
                        case ActionBarItem.ActionBarItemTarget.CVD19Map:
                            // For these targets actionLevel holds the Gem2GoFunktion value to
                            // open, not an icon level. If it is 1, 2 or 3, the icon-level block at
                            // the end also swaps the icon.
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = (Gem2GoFunktion)data.actionLevel, SourceItemData = _loaderData.SourceModule };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };

                            break;
                        case ActionBarItem.ActionBarItemTarget.More_Help:
                            // The help page reuses the more-options view and is told which list to
                            // show by the More_Help target number passed as moduleId.
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.HauptebeneMehrOptionsView, SourceItemData = new itemBase() { moduleId = (int)ActionBarItem.ActionBarItemTarget.More_Help } };
                            // This screen view is tracked when the icon is set up, not when it is
                            // tapped.
                            Tools.piwikTracker.trackScreenView(AppResourceTexts.txtAblageDownload, "moreHilfeView");
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.ScrollTo:
                            tgr.Tapped += (object s, EventArgs ev) =>
                            {
                                // The scroll is started and not awaited. actionData must be a View
                                // inside scrollView.
                                scrollView.ScrollToAsync((View)data.actionData, ScrollToPosition.End, true);
                            };
                            break;
                    }
                    break;
                case ActionBarItem.ActionBarItemType.GenericView:
                    switch (data.actionTarget)
                    {
                        case ActionBarItem.ActionBarItemTarget.Unternehmensseite:
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.BonusUnternehmen, SourceItemData = (itemBase)data.actionData };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.More_Unternehmen:
                        case ActionBarItem.ActionBarItemTarget.More_MeinUnternehmen:
                            // For these targets actionData must hold a boxed Gem2GoFunktion, or
                            // the cast throws.
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = (Gem2GoFunktion)data.actionData, SourceItemData = _loaderData.SourceModule };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                        case ActionBarItem.ActionBarItemTarget.More_Bgm:
                        case ActionBarItem.ActionBarItemTarget.More_Globalprofil:
                            // nothing todo here
                            break;
                        case ActionBarItem.ActionBarItemTarget.More_Ggp:
                            // Only a stored value of 1 counts as logged in. A missing key defaults
                            // to 0 and leads to the login prompt.
                            if ((int)Xamarin.Essentials.Preferences.Get("snprofilloggedin", 0) == 1)
                            {
                                tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.ProfilSN, SourceItemData = _loaderData.SourceModule };
                                tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            }
                            else
                            {
                                tgr.Tapped += (object sender1, EventArgs e1) =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.txtCreateSNProfil,
                                            DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                            App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (se, em) =>
                                            {
                                                if (em.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                                                {
                                                    // The login target gets the item from actionData,
                                                    // which must be an itemBase when the tap happens.
                                                    OnSwitchContent(sender1, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = Gem2GoFunktion.LoginSN, SourceItemData = (itemBase)data.actionData });
                                                }

                                            });
                                    });
                                };
                            }
                            break;
                        default:
                            // Unlisted generic targets expect actionData to be a Gem2GoFunktion as
                            // well. No source module is passed.
                            tgr.CommandParameter = new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.GenericView, TargetFunktion = (Gem2GoFunktion)data.actionData };
                            tgr.Tapped += (object sender1, EventArgs e1) => { OnSwitchContent(sender1, (EventArgs)tgr.CommandParameter); };
                            break;
                    }
                    break;
            }

            ((View)data.control).HeightRequest = ActionSize;

            // The exact-type check skips subclasses of FontAwesomeIconTextLabel.
            if (data.actionType == ActionBarItem.ActionBarItemType.ImageSwitch && data.control.GetType() == typeof(FontAwesomeIconTextLabel))
            {
                FontAwesomeIconTextLabel faLabel = (FontAwesomeIconTextLabel)data.control;
                ((View)data.control).SizeChanged += (ss, de) =>
                {
                    // Layout can report a height equal to the platform's zero value before
                    // measuring. Sizing is skipped then, so the font is not set to zero.
                    if (((View)faLabel).Height != DeviceGemeindeConfig.Default.JustReturnPlatformFloatVal(0))
                    {
                        // Every resize shows the first switch state again, so an icon whose text
                        // was changed elsewhere is reset on each layout pass.
                        faLabel.Text = data.actionImageSwitchStatus[0];
                        // The glyph is half the measured height. A 40-unit tall icon gets font
                        // size 20.
                        faLabel.FontSize = ((Label)data.control).Height / 2;
                    }
                };
            }

            // Clearing first keeps at most one handler on the icon, so a repeated setup does not
            // fire several actions on one tap.
            data.control.GestureRecognizers.Clear();
            // Every branch above only configures tgr. Nothing reacts to taps until it is attached
            // here. Branches that attach no handler leave the icon with an empty recognizer.
            data.control.GestureRecognizers.Add(tgr);

            // Levels 1 to 3 cast the control to FontAwesomeIconTextLabel, so any item that ends
            // with one of these levels must use that control type.
            if (data.actionLevel == 1)
            {
                FontAwesomeIconTextLabel faLabel = (FontAwesomeIconTextLabel)data.control;

                faLabel.IconText = FontAwesome.FAIcons;
            }
            else if (data.actionLevel == 2)
            {
                FontAwesomeIconTextLabel faLabel = (FontAwesomeIconTextLabel)data.control;

                faLabel.IconText = FontAwesome.CogsIcon;
            }
            else if (data.actionLevel == 3)
            {
                FontAwesomeIconTextLabel faLabel = (FontAwesomeIconTextLabel)data.control;

                // Level 3 is never set in this method. It comes from the item itself, or from a
                // page target whose function value is 3.
                faLabel.IconText = FontAwesome.NewspaperO;
            }
        }
#endif
    }
}
