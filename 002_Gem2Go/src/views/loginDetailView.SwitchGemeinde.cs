using System;
using System.Linq;
using System.Threading.Tasks;
using Gem2Go.Contracts;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.BehaviorsPack;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        public delegate void SwitchGemeinde(int gnr, FavoritenView.GemeindeSwitchMode switchMode,
            bool navigateToFavoritenView = false, LoadBottomInfoSheetEventArgs bottomInfoSheet = null);

#if false // older version of the class: needs fields it no longer has; unreferenced
        private void showUserData(userLoging user)
        {
            // Entry backgrounds are reset before the null check, so they change even when no user
            // is given.
            SetInputBackgroundColor(entryUserName, "ColorBackgroundOdd", null);
            SetInputBackgroundColor(entryPasswort, "ColorBackgroundOdd", null);
            SetInputBackgroundColor(entryPasswortBestaetigen, "ColorBackgroundOdd", null);
            if (user != null)
            {
                imgFontExpander.Text = FontAwesome.FAChevronUp;
                lblHeader.SetBinding(Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                imgFont.SetBinding(Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                imgFontExpander.SetBinding(Label.TextColorProperty,
                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                // In the bonus world the header and expander border use the bonus colour,
                // otherwise the action bar colour; both stay bound so theme changes update them.
                if (Tools.IsBonusWorld)
                {
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
                    frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
                }
                else
                {
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
                    frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty,
                        ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
                }

                setIsVisible(gUserData, true);
                // The accessible name repeats the header text plus the localized "click to close"
                // hint, matching the expanded state set by the chevron above.
                gridHeader.SetValue(AutomationProperties.NameProperty, lblHeader.Text + " " + string.Format(AppResourceTexts.lblClickToClose, lblHeader.Text));
                entryUserName.Text = user.UserName;
                slChangeUserDataContent.IsVisible = true;
            }

            // The loader is hidden on every path, including a null user.
            busyLoader.setLoading(false);
        }

        private void registerMailTap(TapGestureRecognizer tgrMail)
        {
            // The event args are read from CommandParameter at tap time, so a later change to the
            // parameter takes effect without re-registering.
            tgrMail.Tapped += (s, e) => OnSwitchContent(this, (ActionLoadEventArgs)tgrMail.CommandParameter);
        }

        private async Task setContentAsync()
        {
            try
            {
                busyLoader.setLoading(true);
                // The user list is fetched only once; later calls reuse the cached benutzerDaten
                // until something else resets it to null.
                if (benutzerDaten == null)
                {
                    // Blocks on .Result until the list arrives, so this method runs synchronously
                    // up to the main-thread dispatch; a failed request surfaces here and lands in
                    // the catch below, which only hides the loader.
                    benutzerDaten = httpConnection.getDataList<jsonBenutzer>("getbenutzer").Result;
                }
                // UI controls may only be touched on the main thread, so every view change is
                // posted there; the loader is hidden inside the posted delegate, after the
                // updates.
                Device.BeginInvokeOnMainThread(delegate
                    {
                        // All header, code and visibility updates run only when the list has at
                        // least one entry, and only entry 0 is read; with an empty or null result
                        // just the loader is hidden.
                        if (benutzerDaten!=null && benutzerDaten.Any())
                        {
                            imgFontExpander.Text = FontAwesome.FAChevronUp;
                            lblHeader.SetBinding(Label.TextColorProperty,
                                ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                            imgFont.SetBinding(Label.TextColorProperty,
                                ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                            imgFontExpander.SetBinding(Label.TextColorProperty,
                                ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                            if (Tools.IsBonusWorld)
                            {
                                gridHeader.SetBinding(VisualElement.BackgroundColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
                                frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));
                            }
                            else
                            {
                                gridHeader.SetBinding(VisualElement.BackgroundColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
                                frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));
                            }

                            var headerText = AppResourceTexts.lblBonusWirbDeineFreunde;
                            // Points are cast to int before display and before choosing singular
                            // or plural, so 1.0 shows as "1 Punkt" and 2.7 shows as "2 Punkte".
                            if (benutzerDaten[0].werberpunkte > 0)
                            {
                                headerText += "\r\n" + string.Format(AppResourceTexts.lblBonusHinweisFreundWerben,
                                                  ((int)benutzerDaten[0].werberpunkte).ToString() + " " +
                                                  ((int)benutzerDaten[0].werberpunkte == 1
                                                      ? AppResourceTexts.lblPunkt
                                                      : AppResourceTexts.lblPunkte));
                            }

                            if (benutzerDaten[0].geworbenpunkte > 0)
                            {
                                headerText += "\r\n" + string.Format(AppResourceTexts.lblBonusHinweisDeinFreund,
                                                  ((int)benutzerDaten[0].geworbenpunkte).ToString() + " " +
                                                  ((int)benutzerDaten[0].geworbenpunkte == 1
                                                      ? AppResourceTexts.lblPunkt
                                                      : AppResourceTexts.lblPunkte));
                            }

                            // The invite-code line is always appended last, so it sits directly
                            // above lblYourCode whatever point lines came before.
                            headerText += "\r\n" + AppResourceTexts.lblBonusDeinEinladungsCode;
                            lblReferralIntro.Text = headerText;
                            lblYourCode.Text = benutzerDaten[0].promotionid;


                            // The scanned link carries the user number, Gnr and language id as
                            // path segments, in that order, each after a slash; the prefix comes
                            // from Tools.instanceRootDomain and must end with a slash itself.
                            qrCode.BarcodeValue = Tools.instanceRootDomain + "app/bonusweltaffiliate/" +
                                                  httpConnection.UserOnr.ToString() + '/' +
                                                  httpConnection.Gnr.ToString() + '/' +
                                                  httpConnection.SprachId.ToString();

                            // The referral block shows only if either side of a referral earns
                            // points; with both at zero the code and QR stay hidden.
                            setIsVisible(gMyReferalCodeMain, benutzerDaten[0].geworbenpunkte > 0 || benutzerDaten[0].werberpunkte > 0);
                            // Users who were themselves promoted do not see this part, even when
                            // points are offered.
                            setIsVisible(gReferral, !benutzerDaten[0].promoted && (benutzerDaten[0].geworbenpunkte > 0 || benutzerDaten[0].werberpunkte >0));

                            gridHeader.SetValue(AutomationProperties.NameProperty, lblHeader.Text + " " + string.Format(AppResourceTexts.lblClickToClose, lblHeader.Text));
                            slChangeUserDataContent.IsVisible = true;
                        }

                        busyLoader.setLoading(false);
                    }
                );
            }
            catch (Exception)
            {
                busyLoader.setLoading(false);
            }
        }
#endif
    }
}
