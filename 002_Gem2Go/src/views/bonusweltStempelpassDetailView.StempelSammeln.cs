/*
 * Builds the stamp-collecting bottom sheet for a stamp pass and handles what it scans. The sheet
 * holds a card with the pass name, a hint card and a square QR scanner, and it stays open until
 * closed. A scanned text ending in "/qr/<number>" with a positive number turns on the loading
 * indicator and starts CollectStempelPass on a worker task. CollectStempelPass waits for the
 * server call, then on the main thread raises the local collected count, redraws the stamps,
 * closes the third-level menu and shows the server's message in a green or red sheet. Scan text in
 * any other form gives a red error sheet.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

using gem2go.data;

using MvvmHelpers;

using FFImageLoading.Forms;

using gem2go.data.sql;

using ZXing;
using System.Text.RegularExpressions;

using gem2go.data.json;
using Xamarin.Essentials;

namespace Gem2Go.views
{
    public partial class bonusweltStempelpassDetailView: MasterDetailView
    {
        /// <summary>
        /// Sends one stamp collection for the scanned QR number and pass number. It always returns
        /// true, whatever the server answers. refreshStempelPass updates the stamps on screen after
        /// a success, and triggerLoading turns off the loading indicator that the caller turned on.
        /// </summary>
        private async Task<bool> CollectStempelPass(Gem2GoHttpConnection connection, int qrOnr, int onrGnr, bool refreshStempelPass = false, bool triggerLoading = false)
        {
            // The red "could not load" sheet is the default result, kept when the response is null
            // and changed to green only on success.
            var aItem = new LoadBottomInfoSheetEventArgs
            {
                Meldung = AppResourceTexts.dlgErrCouldNotLoadData.ToUpper(),
                FAMeldungIcon = FontAwesome.FAExclamationCircle,
                AutoHide = true,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Red
            };
            // The server call is awaited before any UI work, and every change after it is posted
            // to the main thread, because the caller runs this on a worker task.
            var response = await connection.setCollectStempelpass(qrOnr, onrGnr, this.userAgent);
            Device.BeginInvokeOnMainThread(() =>
            {
                if (response != null)
                {
                    // When the response is not a success, the sheet stays red but may still show
                    // the server's own message through the assignment below.
                    if (response.success)
                    {
                        if (refreshStempelPass)
                        {
                            if (itemData != null)
                            {
                                // The local count goes up by one instead of reloading the pass, so
                                // FillStempel can draw the new stamp at once.
                                itemData.AnzahlGesammelt = itemData.AnzahlGesammelt + 1;
                            }
                            FillStempel();

                            HideThirdLevelMenu();
                        }
                        aItem.EStatus = LoadBottomInfoSheetEventArgs.Status.Green;
                        aItem.FAMeldungIcon = FontAwesome.FACheckCircle;
                    }
                    // The server's text is shown upper-cased on success and on failure alike. A
                    // null or empty text falls back to the generic error message.
                    aItem.Meldung = !string.IsNullOrEmpty(response.response) ? response.response.ToUpper() : AppResourceTexts.dlgErrCouldNotLoadData.ToUpper();
                }
                if (aItem != null)
                {
                    OnSwitchContent(this, aItem);
                }
                // This pairs with biv.setLoading(true) in the scan handler, so the indicator is
                // cleared after the result is shown.
                if (triggerLoading)
                {
                    biv.setLoading(false);
                }
            });
            return true;
        }

        /// <summary>
        /// Builds the sheet's content and hands it to OnSwitchContent. The scan handler keeps the
        /// connection it is given and uses it for every later collection call.
        /// </summary>
        private void LoadStempelSammeln(Gem2GoHttpConnection connection)
        {
            // AutoHide is false and the colour is Lila, so the sheet stays open while the user
            // aims the camera.
            var aItem = new LoadBottomInfoSheetEventArgs
            {
                FAMeldungIcon = FontAwesome.FAStamp,
                EStatus = LoadBottomInfoSheetEventArgs.Status.Lila,
                AutoHide = false
            };
            aItem.Meldung = AppResourceTexts.lblBonusStempelpassSammeln.ToUpper();

            var stackContainer = new StackLayout { Spacing = 10 };

            #region Stempelpass

            var stackStempelpass = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };
            stackStempelpass.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBonusWeltMainColor)));

            var lblGutscheinBezeichnung = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldung, null, false);
            // itemData must be set before this runs, because it is read here without a null check.
            lblGutscheinBezeichnung.Text = itemData.Bezeichnung;
            lblGutscheinBezeichnung.VerticalTextAlignment = TextAlignment.Center;
            lblGutscheinBezeichnung.HorizontalTextAlignment = TextAlignment.Center;
            // The label is hidden from accessibility, and its text becomes the frame's accessible
            // name further down, so screen readers announce the card once.
            AutomationProperties.SetIsInAccessibleTree(lblGutscheinBezeichnung, false);
            stackStempelpass.Children.Add(lblGutscheinBezeichnung);

            var frameInfoSheetItem = new Xamarin.Forms.PancakeView.PancakeView()
            {
                IsVisible = true,
                HasShadow = true,
                VerticalOptions = LayoutOptions.Center
            };

            frameInfoSheetItem.Border = new Xamarin.Forms.PancakeView.Border
            {
                Thickness = 1,
                Color = Color.White,
                DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside
            };
            // The corner radius is scaled by the same reduzeFaktor used for the other layout
            // sizes.
            frameInfoSheetItem.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            frameInfoSheetItem.Padding = 0;

            frameInfoSheetItem.Content = stackStempelpass;

            frameInfoSheetItem.HasShadow = false;
            frameInfoSheetItem.IsClippedToBounds = false;

            // The frame takes the pass name as its accessible name and stays in the accessibility
            // tree in place of its hidden label.
            AutomationProperties.SetName(frameInfoSheetItem, lblGutscheinBezeichnung.Text);
            AutomationProperties.SetIsInAccessibleTree(frameInfoSheetItem, true);

            stackContainer.Children.Add(frameInfoSheetItem);
            #endregion

            #region Hinweis
            var stackHinweis = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)) };
            stackHinweis.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBonusWeltMainColor)));

            var lblHinweis = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelActionInfoSheetMeldungRegular, null, false);
            lblHinweis.Text = AppResourceTexts.lblBonusScanQrAndCollectStamps;
            lblHinweis.VerticalTextAlignment = TextAlignment.Center;
            lblHinweis.HorizontalTextAlignment = TextAlignment.Center;
            AutomationProperties.SetIsInAccessibleTree(lblHinweis, false);
            stackHinweis.Children.Add(lblHinweis);

            var frameInfoSheetHinweisItem = new Xamarin.Forms.PancakeView.PancakeView()
            {
                IsVisible = true,
                HasShadow = true,
                VerticalOptions = LayoutOptions.Center
            };

            frameInfoSheetHinweisItem.Border = new Xamarin.Forms.PancakeView.Border
            {
                Thickness = 1,
                Color = Color.White,
                DrawingStyle = Xamarin.Forms.PancakeView.BorderDrawingStyle.Outside
            };
            frameInfoSheetHinweisItem.CornerRadius = 10 * LayoutSettings.reduzeFaktor;
            frameInfoSheetHinweisItem.Padding = 0;

            frameInfoSheetHinweisItem.Content = stackHinweis;

            frameInfoSheetHinweisItem.HasShadow = false;
            frameInfoSheetHinweisItem.IsClippedToBounds = false;

            // Screen readers hear lblBonusStempelpassTimeInfo for this card, not the hint text
            // shown in lblHinweis.
            AutomationProperties.SetName(frameInfoSheetHinweisItem, AppResourceTexts.lblBonusStempelpassTimeInfo);
            AutomationProperties.SetIsInAccessibleTree(frameInfoSheetHinweisItem, true);
            stackContainer.Children.Add(frameInfoSheetHinweisItem);
            #endregion

            TorreviaZXingScannerView qrScanner = new TorreviaZXingScannerView();
            qrScanner.IsVisible = true;
            qrScanner.IsScanning = true;
            qrScanner.HorizontalOptions = LayoutOptions.Center;
            // The scanner is square, sized at the container height divided by 2.5 and capped at
            // the width left inside the side spacing. Example: height 800 gives 320, but a width
            // of 300 with 16 spacing on each side caps it at 268.
            double squareSize = LayoutSettings.appContainerHeightCurrentWithFaktor/2.5;
            if (squareSize > LayoutSettings.appContainerWidthCurrentWithFaktor - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight))
            {
                squareSize = LayoutSettings.appContainerWidthCurrentWithFaktor - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
            }
            qrScanner.WidthRequest = squareSize;
            qrScanner.HeightRequest = squareSize;
            qrScanner.OnScanResult += (Result scanResult) =>
            {
                // Null results and empty texts are ignored, and the scanner keeps running.
                if (scanResult != null && !string.IsNullOrEmpty(scanResult.Text))
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Scanning stops on the main thread after the first readable code, so one
                        // sheet does not go on sending the same stamp.
                        qrScanner.IsScanning = false;
                    });
                    int qrOnr = int.MinValue;
                    // The text must end in "/qr/" followed by digits. For example, a text ending
                    // in "/qr/42" gives "qr/42" in group 1 and "42" in group 2.
                    Match objStempelPastTest = Regex.Match(scanResult.Text, @"/(qr/(\d+)$)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    if (objStempelPastTest.Success == true && objStempelPastTest.Groups.Count >= 3)
                    {
                        // Zero is rejected here. So are digit strings too long for an int, because
                        // TryParse fails on them, and both cases lead to the error sheet.
                        if (int.TryParse(objStempelPastTest.Groups[2].Value, out qrOnr) && qrOnr > 0)
                        {
                            biv.setLoading(true);
                            // The collection runs off the scan callback with refresh and loading
                            // flags set, so a success updates the stamps and the indicator is
                            // always cleared.
                            Task.Factory.StartNew(async () =>
                            {
                                await CollectStempelPass(connection, qrOnr, itemData.onrGnrAsInt, true, true);
                            });
                        }
                        else
                        {
                            // The QR number matched the pattern but was zero or did not fit an
                            // int.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                OnSwitchContent(this, new LoadBottomInfoSheetEventArgs
                                {
                                    Meldung = AppResourceTexts.dlgErrCouldNotLoadData.ToUpper(),
                                    FAMeldungIcon = FontAwesome.FAExclamationCircle,
                                    AutoHide = true,
                                    EStatus = LoadBottomInfoSheetEventArgs.Status.Red
                                });
                            });
                        }
                    }
                    else
                    {
                        // The scanned text does not end in "/qr/<digits>", so it is not a stamp
                        // code.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            OnSwitchContent(this, new LoadBottomInfoSheetEventArgs
                            {
                                Meldung = AppResourceTexts.dlgErrCouldNotLoadData.ToUpper(),
                                FAMeldungIcon = FontAwesome.FAExclamationCircle,
                                AutoHide = true,
                                EStatus = LoadBottomInfoSheetEventArgs.Status.Red
                            });
                        });
                    }
                }
            };
            // The scanner goes last, below the name and hint cards.
            stackContainer.Children.Add(qrScanner);

            aItem.Content = stackContainer;
            this.OnSwitchContent(this, aItem);
        }
    }
}
