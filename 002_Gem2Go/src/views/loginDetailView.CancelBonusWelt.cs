/*
 * Builds and handles the confirmation sheets for leaving the bonus program and for logging out,
 * and toggles a section that shows the user's promotion code as a QR image. The confirming
 * handlers run on a thread-pool task. They call the server through the shared httpConnection,
 * update the login record kept in SqlDatabase and the in-memory connection state, then raise
 * OnGemeindeSwitch on the main thread so the current Gemeinde (httpConnection.Gnr) reloads with a
 * green confirmation. The declining handlers only raise OnSwitchContent with empty arguments.
 * busyLoader is shared by all network paths and is switched off here only when something fails.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Syncfusion.SfImageEditor.XForms;
using Gem2Go;
using Gem2Go.Contracts;
using Gem2Go.views;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Core;
using Syncfusion.XForms.Expander;
using Syncfusion.XForms.Picker;
using Syncfusion.XForms.RangeSlider;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;
using TorreviaButton = Gem2Go.TorreviaButton;
using Syncfusion.XForms.TextInputLayout;
using Entry = Xamarin.Forms.Entry;
using FFImageLoading.Transformations;
using SkiaSharp;
using Point = Xamarin.Forms.Point;
using SKColor = System.Drawing.Color;
using Rectangle = Xamarin.Forms.Rectangle;
using Syncfusion.SfImageEditor.XForms.Helper;
using Xamarin.Forms.PancakeView;
using RedCorners.Forms;
using Xamarin.Essentials;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        /// <summary>
        /// Returns sheet arguments carrying a red, uppercased warning with an exclamation icon, and
        /// attaches a custom Content: a stack holding one grid with a Yes button and a No button
        /// side by side. AutoHide is false, so the sheet does not hide on its own timer. Both
        /// buttons are built the same way: a themed StackLayout inside a rounded PancakeView,
        /// holding a grid with the label and a chevron.
        /// </summary>
        private LoadBottomInfoSheetEventArgs GetCancelBonusWeltBottomInfoSheet()
        {
            var result = new LoadBottomInfoSheetEventArgs
            {
                Meldung = AppResourceTexts.lblBonusVerlassenHinweis.ToUpper(),
                FAMeldungIcon = FontAwesome.FAExclamationCircle,
                AutoHide = false,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Red
            };

            var contentMainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };

            // The two 0.5-star columns split the width equally between Yes and No. The single Auto
            // row takes the height of the taller button.
            var gridMenüButtons = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = new GridLength(.5, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(.5, GridUnitType.Star)},
                },
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };

            //Button1
            var stackLayoutB1 = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Spacing = 0
            };
            // The binding to the theme's "White" entry supersedes the fixed White set in the
            // initializer, so the button background follows theme changes.
            stackLayoutB1.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            // The star column holds the text and stretches, and the Auto column keeps the chevron
            // at its natural width on the right. The padding comes from LayoutSettings so the
            // button lines up with other content spacing.
            var grdB1 = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness
                (
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                ),
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Auto},
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                }
            };

            var tapB1 = new TapGestureRecognizer();
            // Task.Factory.StartNew with an async lambda returns a task that is never awaited, so
            // the tap returns at once. All error handling for this flow lives in the try/catch
            // inside the lambda.
            tapB1.Tapped += (s, e) => Task.Factory.StartNew(async () =>
            {
                // Only the failure paths switch the loader off here. On success it stays on while
                // the Gemeinde reload is requested.
                busyLoader.setLoading(true);
                try
                {
                    // A result of zero or more counts as success. For example, -1 goes to the
                    // error sheet, and 0 continues to the local update.
                    if (await httpConnection.setJoinBonusProgram(int.MinValue, userAgent, true) >= 0)
                    {
                        // The server is updated first, then the stored login record, then the
                        // in-memory status, so both local copies agree with what the server
                        // accepted. If no stored login exists for Gnr, nothing further happens:
                        // there is no reload, no message, and the loader stays on.
                        var user = SqlDatabase.userLoginGet(httpConnection.Gnr);
                        if (user != null)
                        {
                            user.BonusStatusTypId = Gem2GoHttpConnection.BonusWeltUserStatuses.someone;
                            // The changed record is written back through userLoginAdd, so the new
                            // status survives restarts.
                            SqlDatabase.userLoginAdd(user);
                            httpConnection.BonusStatusTypId = user.BonusStatusTypId;
                            // The event is marshalled to the main thread because this code runs on
                            // the thread-pool task started above.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // With ?. a missing subscriber means no reload and no
                                // confirmation. ReloadGemeinde with the auto-hiding green sheet
                                // shows the success message after the switch.
                                OnGemeindeSwitch?.Invoke(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde,
                                    true, new LoadBottomInfoSheetEventArgs
                                    {
                                        Meldung = AppResourceTexts.lblBonusVerlassenConfirm.ToUpper(),
                                        FAMeldungIcon = FontAwesome.FACheckCircle,
                                        AutoHide = true,
                                        EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                                    });
                            });
                        }
                    }
                    else
                    {
                        // A negative server result shows the generic load error and clears the
                        // loader. The user stays on the sheet and can try again.
                        ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        busyLoader.setLoading(false);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the server call or from the database take the same path as a
                    // negative result.
                    ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    busyLoader.setLoading(false);
                }
            });

            // The visible text is uppercased, but the label is hidden from the accessibility tree.
            // A screen reader then reads the frame's name set further down, which uses the
            // non-uppercased text.
            var lblB1 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblB1.Text = AppResourceTexts.lblJa.ToUpper();
            lblB1.VerticalTextAlignment = TextAlignment.Center;
            lblB1.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblB1, false);
            grdB1.Children.Add(lblB1, 0, 0);

                // The chevron is a glyph in the FontAwesome solid font, placed in the Auto column
                // next to the text.
                var lblB1Image = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lblB1Image.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                lblB1Image.VerticalTextAlignment = TextAlignment.Center;
                lblB1Image.Text = FontAwesome.FAChevronRight;
                lblB1Image.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
                AutomationProperties.SetIsInAccessibleTree(lblB1Image, false);
                grdB1.Children.Add(lblB1Image, 1, 0);

            // The tap recognizer sits on the inner grid, so the whole padded text area, chevron
            // included, reacts to taps.
            grdB1.GestureRecognizers.Add(tapB1);
            stackLayoutB1.Children.Add(grdB1);

            // CornerRadius is 10 scaled by reduzeFaktor. IsClippedToBounds trims the white
            // StackLayout background to the rounded corners, and the zero-thickness transparent
            // border leaves no visible outline.
            var frameButton1 = new Xamarin.Forms.PancakeView.PancakeView
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border {Thickness = 0, Color = Color.Transparent},
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = stackLayoutB1,
                HasShadow = false,
                IsClippedToBounds = true
            };

            // Yes takes column 0. It is the only accessibility element for this button because
            // both of its labels were excluded.
            gridMenüButtons.Children.Add(frameButton1, 0, 0);
            AutomationProperties.SetName(frameButton1, AppResourceTexts.lblJa);
            AutomationProperties.SetIsInAccessibleTree(frameButton1, true);

            //Button2
            var stackLayoutB2 = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Spacing = 0
            };
            stackLayoutB2.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("White"));

            // The No button repeats the Yes layout exactly. Only its text, grid column and tap
            // action differ.
            var grdB2 = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness
                (
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)
                ),
                ColumnDefinitions =
                {
                    new ColumnDefinition {Width = GridLength.Star},
                    new ColumnDefinition {Width = GridLength.Auto},
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                }
            };

            var tapB2 = new TapGestureRecognizer();
            // The handler runs synchronously on the UI thread and makes no server call.
            tapB2.Tapped += (s, e) =>
            {
                // OnSwitchContent is invoked without a null check, so it must have a subscriber
                // when No is tapped.
                OnSwitchContent(this, new LoadBottomInfoSheetEventArgs());
            };

            var lblB2 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
            lblB2.Text = AppResourceTexts.lblNein.ToUpper();
            lblB2.VerticalTextAlignment = TextAlignment.Center;
            lblB2.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
            AutomationProperties.SetIsInAccessibleTree(lblB2, false);
            grdB2.Children.Add(lblB2, 0, 0);

                var lblB2Image = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeStartTopUsed);
                lblB2Image.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                lblB2Image.VerticalTextAlignment = TextAlignment.Center;
                lblB2Image.Text = FontAwesome.FAChevronRight;
                lblB2Image.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusActionRed"));
                AutomationProperties.SetIsInAccessibleTree(lblB2Image, false);
                grdB2.Children.Add(lblB2Image, 1, 0);

            grdB2.GestureRecognizers.Add(tapB2);
            stackLayoutB2.Children.Add(grdB2);

            var frameButton2 = new Xamarin.Forms.PancakeView.PancakeView
            {
                VerticalOptions = LayoutOptions.Center,
                Border = new Xamarin.Forms.PancakeView.Border {Thickness = 0, Color = Color.Transparent},
                CornerRadius = 10 * LayoutSettings.reduzeFaktor,
                Padding = 0,
                Content = stackLayoutB2,
                HasShadow = false,
                IsClippedToBounds = true
            };

            // No takes column 1, to the right of Yes.
            gridMenüButtons.Children.Add(frameButton2, 1, 0);
            AutomationProperties.SetName(frameButton2, AppResourceTexts.lblNein);
            AutomationProperties.SetIsInAccessibleTree(frameButton2, true);

            contentMainStack.Children.Add(gridMenüButtons);

            // Content is set only after both buttons are fully built, so the returned arguments
            // are complete.
            result.Content = contentMainStack;
            return result;
        }
        /// <summary>
        /// Expands or collapses a section whose controls are all passed in, and keeps no state of
        /// its own. The current visibility of slChangeUserDataContent decides the direction.
        /// Expanding also fetches the user's promotions and fills the QR image and code text.
        /// </summary>
        private void TogglePromotionView(Grid gReferral, Grid gMyReferalCodeMain, TextLabel lblReferralIntro, TextLabel lblYourCode,
            ZXingBarcodeImageView qrCode, StackLayout slChangeUserDataContent, Grid gridHeader, TextLabel lblHeader, FontAwesomeIconTextLabel imgFont,
            FontAwesomeIconTextLabel imgFontExpander, Xamarin.Forms.PancakeView.PancakeView frameExpander)
        {
            if (slChangeUserDataContent.IsVisible)
            {
                // The collapsed look uses a down chevron, the detail text colour and the odd
                // background, and the frame border takes the same odd background so it blends in.
                imgFontExpander.Text = FontAwesome.FAChevronDown;
                lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundOdd"));
                // Hiding the content and both referral grids together means a later expand starts
                // from a fully hidden state.
                slChangeUserDataContent.IsVisible = false;
                setIsVisible(gMyReferalCodeMain, false);
                setIsVisible(gReferral, false);

                // The accessible name becomes the header text plus the open hint, so screen
                // readers announce that tapping will open the section.
                AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
            }
            else
            {
                // The expand path runs in a task so getMyPromotions can be awaited. The caller
                // returns before the promotion data arrives.
                Task.Factory.StartNew(async () =>
                {
                    // The expanded look mirrors the collapsed one with an up chevron, ColorPrimary
                    // text and border, and the even background.
                    imgFontExpander.Text = FontAwesome.FAChevronUp;
                    lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorPrimary"));
                    imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorPrimary"));
                    imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorPrimary"));
                    gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
                    frameExpander.Border.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorPrimary"));
                    slChangeUserDataContent.IsVisible = true;
                    if (slChangeUserDataContent.IsVisible)
                    {
                        // Before loading, the QR image and code grid are hidden and the code text
                        // is emptied. If the fetch returns null or an empty list, only the centred
                        // intro stays visible.
                        setIsVisible(gReferral, true);
                        qrCode.IsVisible = false;
                        gMyReferalCodeMain.IsVisible = false;
                        lblReferralIntro.HorizontalTextAlignment = TextAlignment.Center;
                        lblReferralIntro.Text = AppResourceTexts.lblClear;
                        lblYourCode.Text = "";

                        // A null list and an empty list both leave the reset state shown above.
                        var promotionList = await httpConnection.getMyPromotions();
                        if (promotionList != null)
                        {
                            // Only the first promotion is used; any further entries are ignored.
                            var myPromotion = promotionList.FirstOrDefault();
                            if (myPromotion != null)
                            {
                                // The QR value is read from getMyPromotion(), while the code text
                                // below uses myPromotion.Code2. If that Promotion list is empty,
                                // ?. leaves the barcode value null.
                                qrCode.BarcodeValue = httpConnection.getMyPromotion()
                                    .Promotion.FirstOrDefault()?.FullName;
                                qrCode.IsVisible = true;
                                setIsVisible(gMyReferalCodeMain, true);
                                lblReferralIntro.HorizontalTextAlignment = TextAlignment.Center;
                                lblReferralIntro.Text = AppResourceTexts.lblClear;
                                // For example, with a Code2 of "AB12" the label shows both
                                // localized code captions joined by "/", then a colon, a line
                                // break and "AB12" on the second line.
                                lblYourCode.Text = AppResourceTexts.lblPromotionCode + "/" + AppResourceTexts.lblReferralCode + ":\n" +
                                    myPromotion.Code2;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Logs out on a background task. Local state is cleared only after setLogout completes
        /// without throwing: the stored login for Gnr, the session id, the user number, the bonus
        /// status, the edit flag and the cached bonus neighbours. A reload of the current Gemeinde
        /// with a green confirmation follows.
        /// </summary>
        private void LogoutYesTapped(object s, EventArgs e)
        {
            Task.Factory.StartNew(async () =>
            {
                busyLoader.setLoading(true);
                try
                {
                    // If this call throws, every later step is skipped, so the local login and
                    // session stay as they were.
                    await httpConnection.setLogout(false);

                    SqlDatabase.userLoginDel(httpConnection.Gnr);
                    httpConnection.SessionId = null;
                    // UserOnr is reset to int.MinValue, the same value this file passes to
                    // setJoinBonusProgram.
                    httpConnection.UserOnr = int.MinValue;
                    httpConnection.BonusStatusTypId = Gem2GoHttpConnection.BonusWeltUserStatuses.someone;
                    httpConnection.IsValidToEditBonussystem = false;
                    Tools.ClearBonusNeighborsGemeinde(httpConnection.Gnr);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The invoke runs later on the main thread, outside the surrounding
                        // try/catch. It has no null check, so OnGemeindeSwitch must have a
                        // subscriber.
                        OnGemeindeSwitch.Invoke(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde, true,
                            new LoadBottomInfoSheetEventArgs
                            {
                                Meldung = AppResourceTexts.lblLogoutConfirm.ToUpper(),
                                FAMeldungIcon = FontAwesome.FACheckCircle,
                                AutoHide = true,
                                EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                            });
                    });
                }
                catch (Exception ex)
                {
                    // A failed logout only turns the loader off and shows no message to the user.
                    busyLoader.setLoading(false);
                }
            });
        }

        /// <summary>
        /// Declining logout returns to the previous content with empty sheet arguments and makes no
        /// server call.
        /// </summary>
        private void LogoutNoTapped(object s, EventArgs e)
        {
            OnSwitchContent(this, new LoadBottomInfoSheetEventArgs());
        }

        /// <summary>
        /// Repeats the Yes tap handler built in GetCancelBonusWeltBottomInfoSheet step for step, so
        /// a change to one flow needs the same change in the other. It differs only in raising
        /// OnGemeindeSwitch without ?.
        /// </summary>
        private void CancelBonusWeltYesTapped(object s, EventArgs e)
        {
            Task.Factory.StartNew(async () =>
            {
                busyLoader.setLoading(true);
                try
                {
                    // As in the sheet's handler, a result of zero or more counts as success.
                    if (await httpConnection.setJoinBonusProgram(int.MinValue, userAgent, true) >= 0)
                    {
                        var user = SqlDatabase.userLoginGet(httpConnection.Gnr);
                        if (user != null)
                        {
                            user.BonusStatusTypId = Gem2GoHttpConnection.BonusWeltUserStatuses.someone;
                            SqlDatabase.userLoginAdd(user);
                            httpConnection.BonusStatusTypId = user.BonusStatusTypId;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Invoked without ?., so OnGemeindeSwitch must have a subscriber.
                                // Any exception here happens on the main thread, outside this
                                // try/catch.
                                OnGemeindeSwitch.Invoke(httpConnection.Gnr, FavoritenView.GemeindeSwitchMode.ReloadGemeinde,
                                    true, new LoadBottomInfoSheetEventArgs
                                    {
                                        Meldung = AppResourceTexts.lblBonusVerlassenConfirm.ToUpper(),
                                        FAMeldungIcon = FontAwesome.FACheckCircle,
                                        AutoHide = true,
                                        EStatus = LoadBottomInfoSheetEventArgs.Status.Green
                                    });
                            });
                        }
                    }
                    else
                    {
                        // A negative result shows the generic load error and clears the loader,
                        // leaving the local bonus status unchanged.
                        ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
                        busyLoader.setLoading(false);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the server or the database get the same error sheet.
                    ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    busyLoader.setLoading(false);
                }
            });
        }

        /// <summary>
        /// Switches back without a message. As with LogoutNoTapped, OnSwitchContent must already be
        /// subscribed.
        /// </summary>
        private void CancelBonusWeltNoTapped(object s, EventArgs e)
        {
            OnSwitchContent(this, new LoadBottomInfoSheetEventArgs());
        }
    }
}
