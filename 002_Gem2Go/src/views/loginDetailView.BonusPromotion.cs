/*
 * Builds a collapsible "invite friends" bonus panel for the login detail view, and redeems
 * promotion codes waiting in local settings. GetBonusPromotionView assembles a framed expander
 * with three parts: a header that toggles the body, a grid for entering a friend's code with
 * redeem and scan buttons, and a panel for the user's own code with copy and share icons and a QR
 * image. Redeeming first saves the entered code in settings under the current Gnr.
 * TryRedeemPromotionIds then reads that code and any numeric QR promotion, sends them on a
 * background task, and clears each setting once the server answers with text. The benutzerDaten
 * field is shared: copy and share fetch it when it is null, and a redemption resets it to null so
 * it is fetched again.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using gem2go.data;
using FFImageLoading.Forms;
using gem2go.data.json;
using gem2go.data.sql;
using System.Threading.Tasks;
using ZXing.Net.Mobile.Forms;
using ZXing;
using ZXing.QrCode;

namespace Gem2Go.views
{
    public partial class loginDetailView : MasterDetailView
    {
        /// <summary>
        /// Returns a container holding one rounded, bordered expander; the header and body elements
        /// are all passed together to TogglePromotionView, both on tap and when the panel opens at
        /// startup.
        /// </summary>
        private StackLayout GetBonusPromotionView()
        {
            StackLayout container = new StackLayout() { Spacing = 0 };
            // The outer container starts hidden, as do the two body sections below.
            setIsVisible(container, false);

            Grid gReferral = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } }, ColumnSpacing = 10 };
            TextLabel info = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            info.Text = AppResourceTexts.lblBonusEinladungsCodeInfo;
            info.HorizontalTextAlignment = TextAlignment.Start;
            info.VerticalTextAlignment = TextAlignment.Center;
            gReferral.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gReferral.Children.Add(info, 0, 0);
            TorreviaMaterialTextField entryWerberId = new TorreviaMaterialTextField() { Placeholder = AppResourceTexts.lblBonusEinladungsCode };
            Xamarin.Forms.PancakeView.PancakeView uiWerberId = GetFormInput(entryWerberId, true, true);
            gReferral.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gReferral.Children.Add(uiWerberId, 0, 1);
            TorreviaButton btnReferral = new TorreviaButton(AppResourceTexts.lblBonusEinloesen);
            btnReferral.Clicked += (s, e) =>
            {
                // The code field must match the pattern \w+ (one or more word characters);
                // otherwise a "required field" message naming the placeholder is collected and
                // shown in a red sheet.
                bool IsInvalid = false;
                string strError = "";
                string strPasswort = "";
                if (isInputInvalid(entryWerberId, @"\w+", out strPasswort))
                {
                    strError += string.Format(AppResourceTexts.frmErrorRequiredField, entryWerberId.Placeholder) + "\r\n\r\n";
                    IsInvalid = true;
                }

                if (!IsInvalid)
                {
                    // The loader is switched on here on the UI thread and switched off through
                    // BeginInvokeOnMainThread on both the success path and the error path.
                    busyLoader.setLoading(true);
                    // The async lambda is started and not awaited, so the click handler returns at
                    // once; the try/catch inside covers exceptions from the awaited redemption as
                    // well.
                    Task.Factory.StartNew(async () =>
                    {
                        try
                        {
                            // The code is written to settings before redeeming, because
                            // TryRedeemPromotionIds reads the code from settings and not from the
                            // text field; a null Text is stored as an empty string. If redemption
                            // does not run, for example when there is no session, the code stays
                            // stored.
                            SqlDatabase.setSetting<string>(httpConnection.Gnr, userSetting.SettingType.BonusPromotion, (entryWerberId.Text ?? "").Trim());
                            // gReferral is passed as senderView so that a successful redemption
                            // hides this entry grid; the status bar reload is also requested.
                            await TryRedeemPromotionIds(true, true, true, gReferral);
                            Device.BeginInvokeOnMainThread(() => busyLoader.setLoading(false));
                        }
                        catch (Exception)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowMessageInfoSheet(AppResourceTexts.dlgErrCouldNotLoadData, true, LoadBottomInfoSheetEventArgs.Status.Red);
                                busyLoader.setLoading(false);
                            });
                        }
                    });
                }
                else
                {
                    if (!string.IsNullOrEmpty(strError))
                    {
                        ShowMessageInfoSheet(strError, true, LoadBottomInfoSheetEventArgs.Status.Red);
                    }
                }
            };
            gReferral.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gReferral.Children.Add(btnReferral, 0, 2);

            TorreviaButton btnDecodeQR = new TorreviaButton(AppResourceTexts.lblBonusCodeScannen);
            btnDecodeQR.Clicked += (s, e) =>
            {
                // Scanning switches to the generic view with the Scanner function and an empty
                // menu item, instead of decoding anything here.
                OnSwitchContent(this, new LoadContentEventArgs()
                {
                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                    TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.Scanner,
                    SourceItemData = new menuItem()
                });
            };
            gReferral.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gReferral.Children.Add(btnDecodeQR, 0, 3);
            setIsVisible(gReferral, false);

            Grid gMyReferalCodeMain = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } }, ColumnSpacing = 10 };
            TextLabel lblReferralIntro = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblReferralIntro.HorizontalTextAlignment = TextAlignment.Start;
            lblReferralIntro.VerticalTextAlignment = TextAlignment.Center;
            gMyReferalCodeMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gMyReferalCodeMain.Children.Add(lblReferralIntro, 0, 0);
            // Three columns: the code label takes the remaining width, and the copy and share
            // icons size to their content.
            Grid gMyReferalCode = new Grid() { ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } }, ColumnSpacing = 10 };

            gMyReferalCode.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            TextLabel lblYourCode = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            // The code label and the QR value (set below) start empty; both are passed to
            // TogglePromotionView with the other elements.
            lblYourCode.Text = "";
            lblYourCode.HorizontalTextAlignment = TextAlignment.Start;
            lblYourCode.VerticalTextAlignment = TextAlignment.Center;
            gMyReferalCode.Children.Add(lblYourCode, 0, 0);

            FontAwesomeIconTextLabel lblCopy = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            lblCopy.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorDetailText)));
            lblCopy.Text = FontAwesome.FACopy;
            lblCopy.VerticalTextAlignment = TextAlignment.Center;
            // The icons reuse the code label's font size so the row lines up.
            lblCopy.CustomFontSize = lblYourCode.CustomFontSize;
            lblCopy.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2d, 0);
            TapGestureRecognizer tapCopyCode = new TapGestureRecognizer();
            tapCopyCode.Tapped += async (s, e) =>
            {
                // benutzerDaten is loaded lazily with "getbenutzer" and kept in the field;
                // TryRedeemPromotionIds sets it back to null after a redemption so the next tap
                // fetches fresh data.
                if (benutzerDaten == null)
                {
                    benutzerDaten = await httpConnection.getDataList<jsonBenutzer>("getbenutzer");
                }
                if (benutzerDaten != null && benutzerDaten.Any())
                {
                    // Only the first user record is used; its promotionid is copied. If the list
                    // is null or empty, the tap does nothing.
                    CopyToClipboard(benutzerDaten[0].promotionid, AppResourceTexts.lblBonusCopyClipboardTextCode);
                }

            };
            lblCopy.GestureRecognizers.Add(tapCopyCode);
            AutomationProperties.SetName(lblCopy, AppResourceTexts.lblBonusCopy);
            AutomationProperties.SetIsInAccessibleTree(lblCopy, true);
            gMyReferalCode.Children.Add(lblCopy, 1, 0);

            FontAwesomeIconTextLabel lblShare = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            lblShare.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorDetailText)));
            lblShare.Text = FontAwesome.FAShare;
            lblShare.VerticalTextAlignment = TextAlignment.Center;
            lblShare.CustomFontSize = lblYourCode.CustomFontSize;
            lblShare.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2d, 0);
            TapGestureRecognizer tapShareCode = new TapGestureRecognizer();
            tapShareCode.Tapped += async (s, e) =>
            {
                if (benutzerDaten == null)
                {
                    benutzerDaten = await httpConnection.getDataList<jsonBenutzer>("getbenutzer");
                }
                // The user list only has to exist and be non-empty here; the share link itself is
                // built from connection values, not from the list.
                if (benutzerDaten != null && benutzerDaten.Any())
                {
                    // The link is the root domain followed by
                    // app/bonusweltaffiliate/{UserOnr}/{Gnr}/{SprachId}; for example UserOnr 12,
                    // Gnr 3 and SprachId 1 give ".../app/bonusweltaffiliate/12/3/1".
                    App.ShareUrl(AppResourceTexts.lblBonusGetHeroPoints, Tools.instanceRootDomain + "app/bonusweltaffiliate/" + httpConnection.UserOnr.ToString() + "/" + httpConnection.Gnr.ToString() + "/" + httpConnection.SprachId.ToString());
                }

            };
            lblShare.GestureRecognizers.Add(tapShareCode);
            AutomationProperties.SetName(lblShare, AppResourceTexts.lblTeilen);
            AutomationProperties.SetIsInAccessibleTree(lblShare, true);
            gMyReferalCode.Children.Add(lblShare, 2, 0);

            // The QR side is 40 percent of the container width, truncated to an int: a width of
            // 375 gives 150, and a width of 333 gives 133.2, stored as 133.
            int qrCodeSize = (int)(LayoutSettings.appContainerWidth * 0.4);
            ZXingBarcodeImageView qrCodeImage = new ZXingBarcodeImageView
            {
                BarcodeFormat = BarcodeFormat.QR_CODE,
                BarcodeOptions = new QrCodeEncodingOptions
                {
                    Height = qrCodeSize,
                    Width = qrCodeSize
                },
                 
                BarcodeValue = "",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            // The same size is requested for the view, so the rendered image and its layout box
            // match.
            qrCodeImage.WidthRequest = qrCodeSize;
            qrCodeImage.HeightRequest = qrCodeSize;
            // This replaces the initializer's StartAndExpand, so the image is left-aligned without
            // claiming extra horizontal space.
            qrCodeImage.HorizontalOptions = LayoutOptions.Start;

            gMyReferalCode.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gMyReferalCode.Children.Add(qrCodeImage, 0, 1);

            gMyReferalCodeMain.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gMyReferalCodeMain.Children.Add(gMyReferalCode, 0, 1);
            setIsVisible(gMyReferalCodeMain, false);

            #region Expander für "Freunde werben"
            StackLayout expanderStackLayout = new StackLayout();
            // The expander body starts collapsed and holds both sections, the entry grid and the
            // user's own code panel.
            StackLayout slChangeUserDataContent = new StackLayout() { IsVisible = false };
            // Header columns: the title fills the width, then the users icon, then the chevron;
            // the right padding is half the usual right spacing.
            Grid gridHeader = new Grid
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 10, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2d, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = new ColumnDefinitionCollection() { new ColumnDefinition { Width = GridLength.Star }, new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } },
                ColumnSpacing = 0

            };

            TextLabel lblHeader = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblHeader.Text = AppResourceTexts.lblBonusFreundeWerben;
            lblHeader.HorizontalTextAlignment = TextAlignment.Start;
            lblHeader.VerticalTextAlignment = TextAlignment.Center;
            gridHeader.Children.Add(lblHeader, 0, 0);
            // The header's child labels are removed from the accessibility tree, and the whole
            // header is announced once with a combined name.
            AutomationProperties.SetIsInAccessibleTree(lblHeader, false);

            FontAwesomeIconTextLabel imgFont = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFont.Text = FontAwesome.FAUsers;
            imgFont.VerticalTextAlignment = TextAlignment.Center;
            imgFont.CustomFontSize = lblHeader.CustomFontSize;
            imgFont.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight) / 2d, 0);
            gridHeader.Children.Add(imgFont, 1, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFont, false);

            FontAwesomeIconTextLabel imgFontExpander = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction);
            imgFontExpander.Text = FontAwesome.FAChevronDown;
            imgFontExpander.VerticalTextAlignment = TextAlignment.Center;
            imgFontExpander.CustomFontSize = lblHeader.CustomFontSize;
            gridHeader.Children.Add(imgFontExpander, 2, 0);
            AutomationProperties.SetIsInAccessibleTree(imgFontExpander, false);

            // The spoken name is the header text plus the "click to open" resource text.
            AutomationProperties.SetName(gridHeader, lblHeader.Text + " " + AppResourceTexts.sprclicktoopen);
            AutomationProperties.SetIsInAccessibleTree(gridHeader, true);
            imgFontExpander.Text = FontAwesome.FAChevronDown;
            lblHeader.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorDetailText)));
            imgFont.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorDetailText)));
            imgFontExpander.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorDetailText)));
            // The header background and the frame border share ColorBackgroundOdd, so the header
            // blends into the 4-unit border.
            gridHeader.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));


            // The frame is created before the tap handler because the handler's closure passes it
            // to TogglePromotionView.
            PancakeView frameExpander = new PancakeView() { };

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                TogglePromotionView(gReferral, gMyReferalCodeMain, lblReferralIntro, lblYourCode, qrCodeImage, slChangeUserDataContent, gridHeader, lblHeader, imgFont, imgFontExpander, frameExpander);
            };

            slChangeUserDataContent.Children.Add(gReferral);
            slChangeUserDataContent.Children.Add(gMyReferalCodeMain);

            gridHeader.GestureRecognizers.Add(tapGestureRecognizer);
            AutomationProperties.SetIsInAccessibleTree(expanderStackLayout, false);
            expanderStackLayout.Children.Add(gridHeader);
            expanderStackLayout.Children.Add(slChangeUserDataContent);
            Grid frameExpanderContent = new Grid() { VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            frameExpanderContent.Children.Add(expanderStackLayout);
            AutomationProperties.SetIsInAccessibleTree(frameExpanderContent, false);
            frameExpander.Border = new Border { Thickness = 4 };
            frameExpander.Border.SetBinding(Border.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundOdd)));
            // The corner radius of 10 is scaled by reduzeFaktor, matching the other scaled layout
            // values.
            frameExpander.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            frameExpander.Padding = 0;
            frameExpander.Content = frameExpanderContent;
            frameExpander.HasShadow = false;
            frameExpander.IsClippedToBounds = false;
            AutomationProperties.SetIsInAccessibleTree(frameExpander, false);
            #endregion

            slChangeUserDataContent.Padding = 8;
            container.Padding = 2;
            container.Children.Add(frameExpander);

            // With ShowPromotion set and an active session, the panel is toggled once at build
            // time, the same way a header tap toggles it.
            if (ShowPromotion && !string.IsNullOrEmpty(httpConnection.SessionId))
            {
                TogglePromotionView(gReferral, gMyReferalCodeMain, lblReferralIntro, lblYourCode, qrCodeImage, slChangeUserDataContent, gridHeader, lblHeader, imgFont, imgFontExpander, frameExpander);
            }

            return container;
        }

        /// <summary>
        /// Returns true only when the app is a bonus world, a session exists and the user status is
        /// Registriert. It returns true after the background work ends, whether or not anything was
        /// redeemed. Otherwise it returns false without touching settings. The flags control
        /// whether benutzerDaten is reset, whether a message is shown and whether the status bar
        /// reloads.
        /// </summary>
        private async Task<bool> TryRedeemPromotionIds(bool reloadPromotionView = true, bool showMessage = true, bool reloadStatusBar = false, View senderView = null)
        {
            if (Tools.IsBonusWorld && !string.IsNullOrEmpty(httpConnection.SessionId) && httpConnection.BonusweltUserStatus == jsonBenutzer.UserStatusEnum.Registriert)
            {
                // The work runs on a background task, and server calls are awaited synchronously
                // there with .Result. Any exception inside is caught and discarded, so callers
                // still get true.
                await Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // First pending item: a text promotion id saved under the current Gnr, for
                        // example by the redeem button.
                        string promotionId = SqlDatabase.getSetting<string>(httpConnection.Gnr, userSetting.SettingType.BonusPromotion, null);
                        if (!string.IsNullOrEmpty(promotionId))
                        {
                            jsonStatusResponse response = httpConnection.setBonusPromotion(promotionId, userAgent).Result;
                            // The setting is cleared only when the server returns non-empty
                            // response text, whether it reports success or failure. A null
                            // response, or one with empty text, leaves the code stored for a later
                            // call.
                            if (response != null && !string.IsNullOrEmpty(response.response))
                            {
                                if (reloadPromotionView) benutzerDaten = null;
                                if (reloadStatusBar) OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar });
                                SqlDatabase.setSetting<string>(httpConnection.Gnr, userSetting.SettingType.BonusPromotion, null);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The server text is shown in upper case, as a green sheet on
                                    // success and red otherwise.
                                    if (showMessage) ShowMessageInfoSheet(response.response.ToUpper(), response.success, response.success ? LoadBottomInfoSheetEventArgs.Status.Green : LoadBottomInfoSheetEventArgs.Status.Red);
                                    // The sender view is hidden only on success, so after a
                                    // failure the entry grid stays visible for another try.
                                    if (response.success && senderView != null) setIsVisible(senderView, false);
                                });
                            }
                        }
                        // Second pending item: a QR promotion number, handled the same way after
                        // the text promotion.
                        string strQrPromo = SqlDatabase.getSetting<string>(httpConnection.Gnr, userSetting.SettingType.BonusQrPromo, null);
                        int qrpromo = 0;
                        // Only a positive integer is sent: "42" sends 42, while "0", "-5" or "abc"
                        // are skipped and stay in settings.
                        if (!string.IsNullOrEmpty(strQrPromo) && int.TryParse(strQrPromo, out qrpromo) && qrpromo > 0)
                        {
                            jsonStatusResponse response = httpConnection.setBonusQrPromotion(qrpromo, userAgent).Result;
                            if (response != null && !string.IsNullOrEmpty(response.response))
                            {
                                if (reloadPromotionView) benutzerDaten = null;
                                if (reloadStatusBar) OnSwitchContent(this, new LoadContentEventArgs() { Target = LoadContentEventArgs.SwitchTarget.ReloadStatusBar });
                                // As above, the QR setting is cleared only when the server answers
                                // with non-empty text.
                                SqlDatabase.setSetting<string>(httpConnection.Gnr, userSetting.SettingType.BonusQrPromo, null);
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // Unlike the text promotion, a QR result never hides the
                                    // sender view.
                                    if (showMessage) ShowMessageInfoSheet(response.response.ToUpper(), response.success, response.success ? LoadBottomInfoSheetEventArgs.Status.Green : LoadBottomInfoSheetEventArgs.Status.Red);
                                });
                            }
                        }
                            
                    }
                    catch (Exception)
                    {
                    }
                });
                return true;
            }
            return false;
        }
    }
}
