/*
 * Builds and refreshes the bonus-world strip in a host grid row, showing the user's points or a
 * running coupon countdown. SetStatusBar fetches points on a background task and may log the user
 * out or update the stored bonus status, then asks the host to reload through OnGemeindeSwitch.
 * Otherwise it rebuilds the strip on the main thread. While a redeemed ticket is inside its
 * 300-second window, StartTimer counts down the static ticket item once per second, and the time
 * label is bound to that item. The static TimerRunning flag is shared by all instances and stops
 * the countdown.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Syncfusion.SfImageEditor.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaStatusBar : views.ViewContainer
    {
        /// <summary>
        /// Root of the strip. SetStatusBar clears and refills its children on every call and
        /// rebinds its background colour for each state.
        /// </summary>
        StackLayout slStatusBar;
        /// <summary>
        /// Holds only the time label from the most recent active-ticket build.
        /// </summary>
        TextLabel lblTicketTime;
        /// <summary>
        /// Static, so every instance and the timer share one ticket state. The time label binds to
        /// it, so the timer's TimeLeftString updates appear without a rebuild. Its fields are
        /// overwritten rather than the object replaced, which keeps that binding valid.
        /// </summary>
        public static bonusTicketEingeloestItem bonusTicketItem = new bonusTicketEingeloestItem();
        /// <summary>
        /// Signature of the reload request. This class only raises it with ReloadGemeinde and
        /// reloadBar true, leaving the other parameters at their defaults.
        /// </summary>
        public delegate void SwitchGemeinde(int gnr, FavoritenView.GemeindeSwitchMode switchMode, bool reloadBar = false, App.AppStartParameter Params = null, LoadBottomInfoSheetEventArgs bottomInfoSheet = null);
        /// <summary>
        /// Static guard against starting a second timer. Setting it false makes a running timer
        /// stop at its next tick.
        /// </summary>
        private static bool TimerRunning = false;

        public event SwitchGemeinde OnGemeindeSwitch;

        public TorreviaStatusBar()
        {
            // Left and right padding come from the layout's content spacing, so the strip lines up
            // with the page content.
            slStatusBar = new StackLayout()
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
            };
            // Default background. SetStatusBar rebinds it to the coupon colour while a ticket is
            // active and back to this colour otherwise.
            slStatusBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));

            Content = slStatusBar;
        }

        /// <summary>
        /// The row passed in is the host grid row. Its height is set to match the strip, or to 0
        /// when the strip is hidden.
        /// </summary>
        public void SetStatusBar(Gem2GoHttpConnection instanceHttpConnection, RowDefinition row)
        {
            // Outside the bonus world the strip is hidden and any countdown is stopped, as the
            // else branch shows.
            if (Tools.IsBonusWorld)
            {
                // Network and database work runs off the UI thread, and every view change is
                // posted back with BeginInvokeOnMainThread. The started task is not awaited, so
                // SetStatusBar returns before the strip is rebuilt.
                Task.Factory.StartNew(async () =>
                {
                    bool isLoggedIn = false;
                    bool isTicketAktiv = false;
                    string punkte = "";

                    var userPunkte = await instanceHttpConnection.getDataList<jsonBonusUserInfo>("bonusweltuserpunkte");

                    // Only a user with a positive UserOnr is checked against the server. For such
                    // a user, a null or empty points list is handled as a lost session.
                    if (instanceHttpConnection.UserOnr > 0)
                    {
                        if (userPunkte == null || userPunkte.Count == 0)
                        {
                            // Logs out and deletes the stored login for this municipality. It then
                            // resets the session, user number and bonus status and asks the host
                            // to reload, without rebuilding the strip in this call.
                            await instanceHttpConnection.setLogout(false);

                            SqlDatabase.userLoginDel(instanceHttpConnection.Gnr);

                            instanceHttpConnection.SessionId = null;
                            instanceHttpConnection.UserOnr = int.MinValue;
                            instanceHttpConnection.BonusStatusTypId = (int)Gem2GoHttpConnection.BonusweltUserStatusTyp.nichtAngemeldet;

                            Device.BeginInvokeOnMainThread(() => { OnGemeindeSwitch(instanceHttpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true); });
                            return;
                        }
                        else
                        {
                            // This branch fires only when the server's bonus status type differs
                            // from the one held in memory.
                            if (userPunkte != null && userPunkte.Count > 0 && instanceHttpConnection.BonusStatusTypId != userPunkte[0].bonusStatusTypId)
                            {
                                instanceHttpConnection.BonusStatusTypId = userPunkte[0].bonusStatusTypId;

                                // The stored login is updated as well, so the new status is
                                // persisted. A missing entry is skipped. The requested reload then
                                // takes over from this call.
                                var userLogin = SqlDatabase.userLoginGet(instanceHttpConnection.Gnr);
                                if (userLogin != null)
                                {
                                    userLogin.BonusStatusTypId = instanceHttpConnection.BonusStatusTypId;
                                    SqlDatabase.userLoginAdd(userLogin);
                                }

                                Device.BeginInvokeOnMainThread(() => { OnGemeindeSwitch(instanceHttpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true); });
                                return;
                            }
                        }
                    }

                    // The logged-in display requires both a points entry and the kundenkarteKey
                    // status. Any other status falls through to the sign-up or login text.
                    if (userPunkte != null && userPunkte.Count > 0 && instanceHttpConnection.BonusweltUserStatus == Gem2GoHttpConnection.BonusweltUserStatusTyp.kundenkarteKey)
                    {
                        isLoggedIn = true;
                        // Positive points are shown as an int; zero or negative points show "0".
                        punkte = userPunkte[0].punkte > 0 ? ((int)userPunkte[0].punkte).ToString() : "0";

                        //Punkte werden in Datenbank geschrieben, da die Kachel darauf zugreift
                        SqlDatabase.userBonusAdd(new userBonus()
                        {
                            Gnr = instanceHttpConnection.Gnr,
                            BenutzerOnr = instanceHttpConnection.UserOnr,
                            Punkte = userPunkte[0].punkte,
                        });

                        //überprüfen ob ticket/coupon aktiv ist
                        bonusTicketEingeloestItem ticket = SqlDatabase.ticketEingeloestGet(instanceHttpConnection.Gnr);
                        // With no stored redemption for this municipality there is no countdown:
                        // TimeLeft is zeroed and the flag is cleared so a running timer stops.
                        if (ticket != null)
                        {
                            // Holds the elapsed time in seconds since redemption, computed from
                            // DateTime.Now and the stored tick count.
                            double totalMinutesSinceRedeem = TimeSpan.FromTicks(DateTime.Now.Ticks - ticket.RedeemTicks).TotalSeconds;

                            // A ticket stays valid for 300 seconds. Older ones, or a negative
                            // elapsed time when the stored ticks lie in the future, are deleted
                            // and the countdown is stopped.
                            if (totalMinutesSinceRedeem > 300 || totalMinutesSinceRedeem < 0)
                            {
                                SqlDatabase.ticketEingeloestDel(instanceHttpConnection.Gnr);

                                bonusTicketItem.TimeLeft = 0;
                                TimerRunning = false;
                            }
                            else
                            {
                                // Remaining whole seconds. For example, a ticket redeemed 120.6
                                // seconds ago gives 300 - 120 = 180.
                                ticket.TimeLeft = 300 - ((int)totalMinutesSinceRedeem);

                                // Copies the ticket into the shared item field by field, so the
                                // existing binding on the time label keeps working.
                                bonusTicketItem.TimeLeft = ticket.TimeLeft;
                                bonusTicketItem.onr = ticket.onr;
                                bonusTicketItem.Gnr = ticket.Gnr;
                                bonusTicketItem.onrgnr = ticket.onrgnr;
                                bonusTicketItem.KachelFunktion = ticket.KachelFunktion;

                                isTicketAktiv = true;

                                //Timer anzeige starten
                                if (!TimerRunning)
                                {
                                    // Only one timer runs. A repeated call while it is ticking
                                    // just refreshes TimeLeft.
                                    StartTimer();
                                }
                            }
                        }
                        else
                        {
                            bonusTicketItem.TimeLeft = 0;
                            TimerRunning = false;
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Rebuilding starts from an empty strip, so repeated calls do not stack
                        // grids.
                        ClearStatusBar();

                        // Undoes the hiding and off-screen translation applied by the non-bonus
                        // branch.
                        slStatusBar.TranslationY = 0;
                        slStatusBar.IsVisible = true;

                        // Column 0 takes the remaining width for the status content, and column 1
                        // sizes to the chevron.
                        var grid = new Grid
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand,

                            RowDefinitions =
                            {
                                new RowDefinition {Height = GridLength.Star},
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition {Width = GridLength.Star},
                                new ColumnDefinition {Width = GridLength.Auto},
                            },
                            ColumnSpacing = 0,
                            RowSpacing = 0,
                        };

                        var statusContainer = new StackLayout
                        {
                            Spacing = 0,
                            Orientation = StackOrientation.Horizontal,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };

                        // The tap handler is wired further down and attached to the grid, not to
                        // the strip.
                        var tg = new TapGestureRecognizer();

                        TextLabel lblStatusEintrag = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelStatusBar);

                        // There are three layouts. An active ticket shows a bag icon, a prefix and
                        // a bound countdown on the coupon colour. A logged-in user sees a coin
                        // icon and points text. Anyone else sees a single sign-up or login prompt.
                        if (isLoggedIn)
                        {
                            if (isTicketAktiv)
                            {
                                slStatusBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltCouponAktiv)));

                                var lblIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelStatusBar);
                                lblIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                                lblIcon.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
                                lblIcon.Text = FontAwesome.FAShoppingBag;
                                lblIcon.AltText = AppResourceTexts.lblPunkte;
                                lblIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                                lblIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
                                AutomationProperties.SetIsInAccessibleTree(lblIcon, false);
                                statusContainer.Children.Add(lblIcon);

                                // The prefix names a stamp pass when the ticket came from that
                                // tile function, and a coupon otherwise.
                                lblStatusEintrag.Text = (bonusTicketItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.BonusWeltStempelpass ? AppResourceTexts.lblBonusStempelpassGueltigFuer : AppResourceTexts.lblBonusCouponGueltigFuer) + " ";
                                lblStatusEintrag.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                                lblStatusEintrag.Margin = new Thickness(10, 0, 0, 0);
                                lblStatusEintrag.HorizontalOptions = LayoutOptions.CenterAndExpand;
                                lblStatusEintrag.VerticalOptions = LayoutOptions.CenterAndExpand;
                                AutomationProperties.SetIsInAccessibleTree(lblStatusEintrag, false);
                                statusContainer.Children.Add(lblStatusEintrag);

                                lblTicketTime = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelStatusBar);
                                lblTicketTime.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                                // Binds to the static ticket item, so the timer's per-second
                                // TimeLeftString updates show here.
                                lblTicketTime.BindingContext = bonusTicketItem;
                                lblTicketTime.SetBinding(Label.TextProperty, $"{nameof(bonusTicketItem.TimeLeftString)}");
                                lblTicketTime.HorizontalOptions = LayoutOptions.CenterAndExpand;
                                lblTicketTime.VerticalOptions = LayoutOptions.CenterAndExpand;
                                AutomationProperties.SetIsInAccessibleTree(lblTicketTime, false);
                                statusContainer.Children.Add(lblTicketTime);
                            }
                            else
                            {
                                slStatusBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));

                                var lblIcon = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelStatusBar);
                                lblIcon.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
                                lblIcon.Text = FontAwesome.FACoins;
                                lblIcon.AltText = AppResourceTexts.lblPunkte;
                                lblIcon.HorizontalOptions = LayoutOptions.CenterAndExpand;
                                lblIcon.VerticalOptions = LayoutOptions.CenterAndExpand;
                                AutomationProperties.SetIsInAccessibleTree(lblIcon, false);
                                statusContainer.Children.Add(lblIcon);

                                lblStatusEintrag.Text = punkte + " " + AppResourceTexts.lblBonusCoinsGesammelt;
                                lblStatusEintrag.Margin = new Thickness(10, 0, 0, 0);
                                lblStatusEintrag.HorizontalOptions = LayoutOptions.CenterAndExpand;
                                lblStatusEintrag.VerticalOptions = LayoutOptions.CenterAndExpand;
                                AutomationProperties.SetIsInAccessibleTree(lblStatusEintrag, false);
                                statusContainer.Children.Add(lblStatusEintrag);
                            }
                        }
                        else
                        {
                            slStatusBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBonusWeltMainColor)));

                            //Text am Status der Bonuswelt anpassen
                            lblStatusEintrag.Text = instanceHttpConnection.BonusweltUserStatus != Gem2GoHttpConnection.BonusweltUserStatusTyp.kundenkarteKey && instanceHttpConnection.UserOnr > 0 ? AppResourceTexts.lblBonusHierMitmachen : AppResourceTexts.lblBonusHierAnmelden;
                            lblStatusEintrag.HorizontalOptions = LayoutOptions.CenterAndExpand;
                            lblStatusEintrag.VerticalOptions = LayoutOptions.CenterAndExpand;
                            AutomationProperties.SetIsInAccessibleTree(lblStatusEintrag, false);
                            statusContainer.Children.Add(lblStatusEintrag);
                        }

                        // The chevron turns white only over the coupon colour; otherwise it keeps
                        // the label style's default colour.
                        var lblArrowRight = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelStatusBar);
                        if (isTicketAktiv)
                        {
                            lblArrowRight.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));
                        }
                        lblArrowRight.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
                        lblArrowRight.Text = FontAwesome.FAChevronRight;
                        lblArrowRight.HorizontalTextAlignment = TextAlignment.End;
                        lblArrowRight.HorizontalOptions = LayoutOptions.End;
                        lblArrowRight.VerticalOptions = LayoutOptions.CenterAndExpand;
                        AutomationProperties.SetIsInAccessibleTree(lblArrowRight, false);

                        grid.Children.Add(statusContainer, 0, 0);
                        grid.Children.Add(lblArrowRight, 1, 0);

                        // The handler uses the state captured in this build. A tap opens the
                        // ticket's own view, the businesses info through a pseudo menu item, or
                        // the login view.
                        tg.Tapped += (s, e) =>
                        {
                            if (isTicketAktiv)
                            {
                                OnSwitchContent(s, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = bonusTicketItem.KachelFunktion,
                                    SourceItemData = bonusTicketItem,
                                });
                            }
                            else if (isLoggedIn)
                            {
                                // The pseudo menu item uses BonusWelleGeschaefte, cast to int, as
                                // its tile id.
                                OnSwitchContent(s, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusWeltGeschaefteInfo,
                                    SourceItemData = new menuItem()
                                    {
                                        KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusWeltGeschaefteInfo,
                                        KachelId = (int)BonusWeltTag.BonusWelleGeschaefte,
                                    },
                                });
                            }
                            else
                            {
                                OnSwitchContent(s, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.BonusWeltLogin,
                                });
                            }
                        };
                        grid.GestureRecognizers.Add(tg);

                        // The child labels are hidden from the accessibility tree, and the whole
                        // strip is read as one element named by the status text. During an active
                        // ticket that name is only the prefix, without the remaining time.
                        AutomationProperties.SetName(slStatusBar, lblStatusEintrag.Text);
                        AutomationProperties.SetIsInAccessibleTree(slStatusBar, true);

                        slStatusBar.Children.Add(grid);

                        // Row and strip height are set together: 0 in kiosk landscape, otherwise
                        // 72% of the orientation-dependent top/bottom bar height.
                        row.Height = slStatusBar.HeightRequest = LayoutSettings.isKioskLandscape ? 0 : LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBarByOrientation) * 0.72;
                    });

                });
            }
            else
            {
                // Clearing the flag makes any running countdown stop at its next tick.
                TimerRunning = false;
                Device.BeginInvokeOnMainThread(() => {
                    slStatusBar.IsVisible = false;
                    // Moves the strip out of bounds in addition to making it invisible.
                    slStatusBar.TranslationY = LayoutSettings.appContainerOutOfBounds;
                    ClearStatusBar();

                    row.Height = slStatusBar.HeightRequest = 0;

                    AutomationProperties.SetIsInAccessibleTree(slStatusBar, false);
                });
            }
        }

        void ClearStatusBar()
        {
            if (slStatusBar.Children.Count > 0)
                slStatusBar.Children.Clear();
        }

        public void StartTimer()
        {
            // Does nothing when a timer is already running.
            if (!TimerRunning)
            {
                TimerRunning = true;

                Device.StartTimer(new TimeSpan(0, 0, 0, 1, 0), () =>
                {
                    // TimeLeft is decremented before the flag check, so a stopped timer still
                    // takes one second off it on its last tick.
                    bonusTicketItem.TimeLeft--;

                    // Returning false ends Device.StartTimer's repetition.
                    if (TimerRunning == false)
                    {
                        return false;
                    }

                    // Once TimeLeft drops below 0 the countdown ends. The code asks the host to
                    // reload the status bar, then raises an empty bottom info sheet request.
                    if (bonusTicketItem.TimeLeft < 0)
                    {
                        TimerRunning = false;

                        OnSwitchContent(this, new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar,
                        });

                        OnSwitchContent(this, new LoadBottomInfoSheetEventArgs());
                        return false;
                    }
                    else
                    {
                        TimeSpan t = TimeSpan.FromSeconds(bonusTicketItem.TimeLeft);
                        // Formats the remaining time as minutes and seconds; for example, 180
                        // seconds gives "03m 00sec".
                        bonusTicketItem.TimeLeftString = t.ToString("mm") + "m " + t.ToString("ss") + "sec";
                    }

                    return true;
                });
            }
        }
    }

    // the tile id of the status bar's pseudo tile for the bonus world's businesses
    public enum BonusWeltTag
    {
        BonusWelleGeschaefte
    }
}
