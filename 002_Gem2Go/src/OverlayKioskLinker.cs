/*
 * Builds a full-screen modal overlay that shows a title, an intro text, a QR code for a link, and
 * an e-mail form that asks a server connection to mail that link. The constructor builds the whole
 * tree: a half-transparent black background, then a centered panel holding a header grid with a
 * close icon and a scrollable row with the QR code beside the e-mail form. The QR code and the
 * form start shifted off-screen to opposite sides, and stay there until the host calls
 * AnimateEmailAndQrCode after showing the overlay. Tapping the background or the close icon raises
 * CloseOverlay, and removing the overlay is left to subscribers.
 */
using System;
using System.Linq;
using FFImageLoading.Transformations;
using gem2go.data;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace Gem2Go
{
    public class OverlayKioskLinker : AbsoluteLayout
    {
        /// <summary>
        /// Kept as fields rather than locals because AnimateEmailAndQrCode moves this form back
        /// on-screen after construction.
        /// </summary>
        private StackLayout slEntryEmail;
        /// <summary>
        /// Kept as a field for the same reason as the form: AnimateEmailAndQrCode slides it in
        /// later.
        /// </summary>
        private ZXingBarcodeImageView qrCode;

        /// <summary>
        /// Delegate for closing the overlay
        /// </summary>
        public delegate void CloseOverlayDelegate();

        // event handlers
        public event CloseOverlayDelegate CloseOverlay;


        /// <summary>
        /// HeaderText becomes the header title, Link is both encoded in the QR code and sent by
        /// e-mail, and instanceHttpConnection is used only by the send button.
        /// </summary>
        public OverlayKioskLinker(string HeaderText, string Link, Gem2GoHttpConnection instanceHttpConnection) : base()
        {
            // Proportional bounds of 0,0,1,1 with All flags make the overlay fill its parent
            // AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.All);

            // Dims whatever lies beneath at 50% opacity and also receives taps outside the panel,
            // which close the overlay.
            View elOverlayBG = new AbsoluteLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.5
            };
            AbsoluteLayout.SetLayoutBounds(elOverlayBG, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(elOverlayBG, AbsoluteLayoutFlags.All);

            StackLayout slContentCloseMain = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center
            };


            // Bound rather than assigned, so the panel background follows later changes of the
            // theme color.
            slContentCloseMain.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
            // Only the position is proportional, so 0.5,0.5 centers the panel while its width is
            // an absolute 90% of the container width and its height follows its content.
            AbsoluteLayout.SetLayoutBounds(slContentCloseMain, new Rectangle(0.5, 0.5, LayoutSettings.appContainerWidthWithoutFaktor * 0.9, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(slContentCloseMain, AbsoluteLayoutFlags.PositionProportional);

            // One recognizer is shared by the background and the close icon, so both paths end in
            // OnCloseOverlay.
            TapGestureRecognizer tapGestureRecognizerClose = new TapGestureRecognizer();
            tapGestureRecognizerClose.Tapped += (s, e) => {
                // handle the tap
                OnCloseOverlay();
            };


            // Header Layout
            Grid gdHeader = new Grid
            {
                HeightRequest = LayoutSettings.appContainerHeightWithoutFaktor * 0.052,
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
            };


            // Define Rows and Columns
            gdHeader.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });

            // This default star column takes the remaining width, so the title keeps its Auto
            // width and the close icon with End alignment sits at the right edge.
            gdHeader.ColumnDefinitions.Add(new ColumnDefinition());

            gdHeader.SetBinding(Xamarin.Forms.VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBar)));

            // Detail title
            TextLabel detailheadertitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle, null, true);

            detailheadertitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
            detailheadertitle.VerticalOptions = LayoutOptions.Center;
            detailheadertitle.HorizontalOptions = LayoutOptions.Start;
            detailheadertitle.Text = HeaderText;
            gdHeader.Children.Add(detailheadertitle, 0, 0);


            // detail close
            elOverlayBG.GestureRecognizers.Add(tapGestureRecognizerClose);

            var fontAwesomeClose = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
            fontAwesomeClose.Text = FontAwesome.FATimes;
            fontAwesomeClose.AltText = AppResourceTexts.sprclosewindow;
            fontAwesomeClose.CustomFontSize = LayoutSettings.appContainerHeightWithoutFaktor * 0.041;
            fontAwesomeClose.GestureRecognizers.Add(tapGestureRecognizerClose);


            fontAwesomeClose.AltText = AppResourceTexts.sprclosewindow;
            AbsoluteLayout.SetLayoutBounds(fontAwesomeClose, new Rectangle(1.0, 0.0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(fontAwesomeClose, AbsoluteLayoutFlags.PositionProportional);

            fontAwesomeClose.VerticalOptions = LayoutOptions.Center;
            fontAwesomeClose.HorizontalOptions = LayoutOptions.End;
            gdHeader.Children.Add(fontAwesomeClose, 1, 0);

            // Content layout
            StackLayout slContentLayout = new StackLayout
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop),
                                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                    LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = LayoutSettings.appContainerWidthWithoutFaktor * 0.9,
            };

            // Usable width inside the padding. For example, a container width of 400 gives a 360
            // request; with paddings of 20 on each side this leaves 320.
            double contentWidth = slContentLayout.WidthRequest - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);

            // Content
            TextLabel txtPopupIntro = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBoldLinkerPopup, null, true);
            txtPopupIntro.Text = AppResourceTexts.lblOpenKisokLinkIntro;
            txtPopupIntro.HorizontalOptions = LayoutOptions.Center;

            // With contentWidth 320 this gives (int)96. The same value sizes both the encoded
            // bitmap and the view, so the image is drawn at its generated size.
            int qrCodeDimension = (int)(contentWidth * 0.3);
            qrCode = new ZXingBarcodeImageView
            {
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                BarcodeOptions = new QrCodeEncodingOptions
                {
                    Height = qrCodeDimension,
                    Width = qrCodeDimension,
                },
                BarcodeValue = Link,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            qrCode.WidthRequest = qrCodeDimension;
            qrCode.HeightRequest = qrCodeDimension;
            qrCode.HorizontalOptions = LayoutOptions.Center;
            // Starts a full container width to the left, off-screen; AnimateEmailAndQrCode brings
            // it back to 0.
            qrCode.TranslationX = -LayoutSettings.appContainerWidth;

            // Only iOS gets top padding in the e-mail form; on other platforms it stays 0.
            var layoutOptionsHeader = 0;
            if (Device.RuntimePlatform == "iOS")
                layoutOptionsHeader = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop);

            slEntryEmail = new StackLayout
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                                        layoutOptionsHeader,
                                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                                        (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot))
            };
            slEntryEmail.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBackgroundOdd)));
            slEntryEmail.VerticalOptions = LayoutOptions.Center;
            // 70% of contentWidth minus the form's own side padding. With 320 and paddings of 20
            // this is 224 - 40 = 184, so the QR code and form together fit the row.
            slEntryEmail.WidthRequest = (int)(contentWidth * 0.7) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft)
                - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);

            TextLabel txtPhoneLabel = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFormInputLabel, null, true);
            txtPhoneLabel.HorizontalTextAlignment = TextAlignment.Center;
            // The asterisk marks the field as required. The label is added after the entry, so it
            // appears below the input.
            txtPhoneLabel.Text = AppResourceTexts.frmEMail + "*";

            EntryRender entryEMail = new EntryRender
            {
                ShowBorder = false,
                HorizontalTextAlignment = TextAlignment.Center,
                Placeholder = "user@mail.example"
            };

            slEntryEmail.Children.Add(entryEMail);
            slEntryEmail.Children.Add(txtPhoneLabel);

            // Starts off-screen to the right, the opposite side from the QR code, so the two slide
            // in toward each other.
            slEntryEmail.TranslationX = LayoutSettings.appContainerWidth;

            // create send button
            var btnSend = LayoutSettings.getLayoutButton();
            btnSend.Text = AppResourceTexts.frmSend;

            // A true return from Tools.IsInputInvalid means the entry failed the e-mail regex; the
            // out parameter supplies the address that is sent.
            btnSend.Clicked += async (s, e) =>
            {
                bool validationFailed = false;
                validationFailed |= Tools.IsInputInvalid(entryEMail,
                            ContactData.emailValidationRegex,
                            out string email);

                // Nothing is sent on invalid input, and this handler shows no message for it.
                if (!validationFailed)
                {
                    // delete email entry after click on button
                    entryEMail.Text = "";

                    int result = await instanceHttpConnection.setSendLink(Link, email);
                    // Any result above zero counts as sent; zero or a negative value shows the
                    // error dialog instead.
                    if (result > 0)
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblKioskLinkEmailSent, App.MessageBoxButtons.Ok, null);
                    else
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblKioskLinkEmailNotSent, App.MessageBoxButtons.Ok, null);
                }
            };

            slEntryEmail.Children.Add(btnSend);

            // stackLayout
            StackLayout slKioskImageText = new StackLayout
            {
                WidthRequest = contentWidth,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
            };

            StackLayout slImgageEmail = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Horizontal,

            };

            // The intro text sits above a horizontal row holding the QR code on the left and the
            // e-mail form on the right.
            slKioskImageText.Children.Add(txtPopupIntro);
            slImgageEmail.Children.Add(qrCode);
            slImgageEmail.Children.Add(slEntryEmail);
            slKioskImageText.Children.Add(slImgageEmail);

            slContentLayout.Children.Add(slKioskImageText);

            // setting all views to the grand layout AbsoluteLayout
            Children.Add(elOverlayBG);

            slContentCloseMain.Children.Add(gdHeader);

            // Only the content scrolls, so the header with its close icon stays visible when the
            // content is taller than the screen.
            ScrollView scrollView = new ScrollView();
            scrollView.Content = slContentLayout;
            slContentCloseMain.Children.Add(scrollView);

            Children.Add(slContentCloseMain);
            // Bounds are set again with SizeProportional only; at position 0,0 the overlay still
            // covers the whole parent.
            AbsoluteLayout.SetLayoutBounds(this, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this, AbsoluteLayoutFlags.SizeProportional);
        }

        /// <summary>
        /// open animations for qr code and email overlay
        /// </summary>
        public void AnimateEmailAndQrCode()
        {
            // With animations off, both views jump straight to their final place.
            if (!App.IsAnimationEnabled())
            {
                slEntryEmail.TranslationX = 0;
                qrCode.TranslationX = 0;
            }
            else
            {
                // TranslateTo runs with its default length and is not awaited, so both views slide
                // at the same time and the method returns at once.
                slEntryEmail.TranslateTo(0, 0);
                qrCode.TranslateTo(0, 0);
            }
        }

        /// <summary>
        /// Closes the overlay
        /// </summary>
        public void OnCloseOverlay()
        {
            // The null-conditional call makes closing a no-op when nobody has subscribed.
            CloseOverlay?.Invoke();
        }
    }
}
