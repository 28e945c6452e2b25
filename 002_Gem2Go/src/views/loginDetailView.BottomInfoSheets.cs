/*
 * Builds the two bottom info sheets used by loginDetailView: one for a blocked user, with a
 * tappable card that starts a mail action, and one that asks to confirm logout, with two
 * side-by-side choice cards. Each method fills a LoadBottomInfoSheetEventArgs with message, icon,
 * red status and auto-hide flag, then builds Xamarin.Forms views and stores them in Content before
 * returning it. Every card uses the same layout: a padded two-column grid with a text label and a
 * chevron glyph, inside a rounded PancakeView with a white theme background. Confirming logout
 * starts a background task that logs out through httpConnection, deletes the stored login, resets
 * session fields and then calls OnGemeindeSwitch on the main thread with a green confirmation
 * sheet.
 */
using System;
using System.Threading.Tasks;
using gem2go.data;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        #region BottomInfos
        /// <summary>
        /// The autoHide argument is passed straight into AutoHide, so the caller decides whether
        /// this sheet closes on its own. The content is one tappable card, not a choice.
        /// </summary>
        private LoadBottomInfoSheetEventArgs getUserBlockedBottomInfoSheet(bool autoHide)
        {
            var info = new LoadBottomInfoSheetEventArgs()
            {
                Meldung = AppResourceTexts.lblBonusBenutzerGesperrtMeldung.ToUpper(),
                FAMeldungIcon = FontAwesome.FAExclamationCircle,
                AutoHide = autoHide,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Red
            };


            StackLayout slRoot = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // The background is bound to the theme's "White" entry rather than set once, so it
            // follows later ThemeColor changes.
            slRoot.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            // The star column takes whatever width is left for the text, and the Auto column sizes
            // to the chevron glyph, which keeps the chevron at the right edge. The padding values
            // match the logout cards, so the cards line up.
            Grid gridLoadOption = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star},
                    new ColumnDefinition{ Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                )
            };

            TapGestureRecognizer tgrMail = new TapGestureRecognizer();
            // The handler reads CommandParameter when the tap happens, not when it is attached, so
            // it sees the value assigned just below. It casts that value to ActionLoadEventArgs,
            // so assigning any other type would make the cast throw InvalidCastException on tap.
            tgrMail.Tapped += (s, e) =>
             {
                 OnSwitchContent(this, (ActionLoadEventArgs)tgrMail.CommandParameter);
             };

            tgrMail.CommandParameter =
                 new ActionLoadEventArgs() { TypeOfAction = ActionType.Mail, ActionValue = new ContactData() { EMail = "office@contact.example" } };

            TextLabel lblSubject = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblSubject.Text = AppResourceTexts.lblBonusSupportKontaktieren.ToUpper();
            lblSubject.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            // The labels are left out of the accessibility tree. The whole card gets the
            // accessible name instead, so a screen reader meets one element rather than the text
            // and the chevron glyph separately.
            AutomationProperties.SetIsInAccessibleTree(lblSubject, false);
            gridLoadOption.Children.Add(lblSubject, 0, 0);

            TextLabel lblSubjectImage = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblSubjectImage.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
            lblSubjectImage.Text = FontAwesome.FAChevronRight;
            lblSubjectImage.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblSubjectImage, false);
            gridLoadOption.Children.Add(lblSubjectImage, 1, 0);

            slRoot.Children.Add(gridLoadOption);

            // The corner radius scales with reduzeFaktor; for example, a factor of 0.8 gives a
            // radius of 8. IsClippedToBounds makes the white stack background follow the rounded
            // corners.
            PancakeView pv = new PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Border() { Thickness = 0, Color = Color.Transparent },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = new Thickness(0),
                Content = slRoot,
                HasShadow = false,
                IsClippedToBounds = true,
            };

            // The recognizer sits on the PancakeView, so a tap anywhere on the card, padding
            // included, raises the mail action, not only a tap on the label.
            pv.GestureRecognizers.Add(tgrMail);

            AutomationProperties.SetName(pv, AppResourceTexts.lblBonusSupportKontaktieren);
            AutomationProperties.SetIsInAccessibleTree(pv, true);

            info.Content = pv;

            return info;


        }

        /// <summary>
        /// AutoHide is false, so the sheet stays until a choice is made. The root stack holds one
        /// grid with two equal halves, and each half is its own rounded card.
        /// </summary>
        private LoadBottomInfoSheetEventArgs GetLogoutBottomInfoSheet()
        {
            var logoutInfo = new LoadBottomInfoSheetEventArgs()
            {
                Meldung = AppResourceTexts.lblHinweisLogoutConfirm.ToUpper(),
                FAMeldungIcon = FontAwesome.FAExclamationCircle,
                AutoHide = false,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Red
            };

            StackLayout slRoot = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // Both columns use 0.5 star. Only their ratio matters, so 1* and 1* would split the
            // width the same way.
            Grid gridLogout = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = new GridLength(.5, GridUnitType.Star) },
                    new ColumnDefinition{ Width = new GridLength(.5, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                }
            };


            StackLayout slLogoutOption1 = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            slLogoutOption1.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            Grid gridOption1 = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star},
                    new ColumnDefinition{ Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                )
            };

            TapGestureRecognizer tgrDoLogout = new TapGestureRecognizer();
            tgrDoLogout.Tapped += (s, e) =>
            {
                // The work runs on a separate task, and the tap handler returns without waiting
                // for it. Because the lambda is async, StartNew's task completes at the first
                // await, not when the logout finishes.
                Task.Factory.StartNew(async () =>
                {
                    // The busy loader is turned on before the network call. Only the catch block
                    // below turns it off again.
                    busyLoader.setLoading(true);
                    try
                    {
                        // The server logout is awaited before any local cleanup. If it throws,
                        // control jumps to the catch, so the stored login and the httpConnection
                        // fields below keep their values.
                        await httpConnection.setLogout(false);
                        SqlDatabase.userLoginDel(httpConnection.Gnr);

                        httpConnection.SessionId = null;
                        httpConnection.UserOnr = int.MinValue;
                        httpConnection.BonusStatusTypId = Gem2GoHttpConnection.BonusWeltUserStatuses.someone;
                        httpConnection.IsValidToEditBonussystem = false;

                        Tools.ClearBonusNeighborsGemeinde(httpConnection.Gnr);

                        // OnGemeindeSwitch works with views, so it is sent to the main thread
                        // instead of running on the background task. It gets the success sheet,
                        // with green status and AutoHide set to true, to show after the reload.
                        Device.BeginInvokeOnMainThread(() =>
                         {
                             OnGemeindeSwitch(httpConnection.Gnr,
                             FavoritenView.GemeindeSwitchMode.ReloadGemeinde,
                             true,
                             new LoadBottomInfoSheetEventArgs()
                             {
                                 Meldung = AppResourceTexts.lblLogoutConfirm.ToUpper(),
                                 FAMeldungIcon = FontAwesome.FACheckCircle,
                                 AutoHide = true,
                                 EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                             });
                         });


                    }
                    catch(Exception) {
                        // On failure the exception is discarded with no message to the user. Only
                        // the loader is reset, and the confirmation sheet's state stays as it was.
                        busyLoader.setLoading(false);
                    }
                });
            };




            TextLabel lblOption1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblOption1.Text = AppResourceTexts.lblJa.ToUpper();
            lblOption1.VerticalTextAlignment = TextAlignment.Center;
            lblOption1.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblOption1, false);
            gridOption1.Children.Add(lblOption1, 0, 0);

            TextLabel lblOptionPointingfinger = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblOptionPointingfinger.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
            lblOptionPointingfinger.Text = FontAwesome.FAChevronRight;
            lblOptionPointingfinger.VerticalTextAlignment = TextAlignment.Center;
            lblOptionPointingfinger.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblOptionPointingfinger, false);
            gridOption1.Children.Add(lblOptionPointingfinger, 1, 0);

            // This recognizer is attached to gridOption1, not to the PancakeView, so the tap area
            // is the grid including its padding.
            gridOption1.GestureRecognizers.Add(tgrDoLogout);
            slLogoutOption1.Children.Add(gridOption1);

            PancakeView pvOption1 = new PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Border() { Thickness = 0, Color = Color.Transparent },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = new Thickness(0),
                Content = slLogoutOption1,
                HasShadow = false,
                IsClippedToBounds = true,
            };

            gridLogout.Children.Add(pvOption1, 0, 0);
            // The accessible name is set on the card because its labels are hidden from the
            // accessibility tree.
            AutomationProperties.SetName(pvOption1, AppResourceTexts.lblJa);
            AutomationProperties.SetIsInAccessibleTree(pvOption1, true);

            StackLayout slLogoutOption2 = new StackLayout()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            slLogoutOption2.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            Grid gridOption2 = new Grid()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition{ Width = GridLength.Star},
                    new ColumnDefinition{ Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                )
            };

            var tgrCacheDelete = new TapGestureRecognizer();
            // The second option only passes a new, empty LoadBottomInfoSheetEventArgs to
            // OnSwitchContent. No logout call or state change happens on this path.
            tgrCacheDelete.Tapped += (s, e) => { OnSwitchContent(this, new LoadBottomInfoSheetEventArgs()); };

            TextLabel lblOption2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblOption2.Text = AppResourceTexts.lblNein.ToUpper();
            lblOption2.VerticalTextAlignment = TextAlignment.Center;
            lblOption2.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblOption2, false);
            gridOption2.Children.Add(lblOption2, 0, 0);

            TextLabel lblOption2Pointingfinger = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblOption2Pointingfinger.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
            lblOption2Pointingfinger.VerticalTextAlignment = TextAlignment.Center;
            lblOption2Pointingfinger.Text = FontAwesome.FAChevronRight;
            lblOption2Pointingfinger.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblOption2Pointingfinger, false);
            gridOption2.Children.Add(lblOption2Pointingfinger, 1, 0);

            gridOption2.GestureRecognizers.Add(tgrCacheDelete);
            slLogoutOption2.Children.Add(gridOption2);

            PancakeView pvOption2 = new PancakeView()
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Border() { Thickness = 0, Color = Color.Transparent },
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = new Thickness(0),
                Content = slLogoutOption2,
                HasShadow = false,
                IsClippedToBounds = true,
            };

            gridLogout.Children.Add(pvOption2, 1, 0);
            // gridLogout is added only after both halves are in it. The root stack itself has no
            // background binding or rounding; each half carries its own.
            slRoot.Children.Add(gridLogout);

            AutomationProperties.SetName(pvOption2, AppResourceTexts.lblNein);
            AutomationProperties.SetIsInAccessibleTree(pvOption2, true);

            logoutInfo.Content = slRoot;

            return logoutInfo;
        }
        #endregion

    }
}
