/*
 * Builds and updates an app's top navigation bar. The bar has a left area with a back chevron and
 * a Wappen image in a rounded frame, a centred header title, and a right area that holds either a
 * logo (kiosk) or a login icon, plus a BlueCode icon. GetView must run first: it creates the
 * controls and stores them in fields, and every other method checks those fields for null, so
 * before GetView they mostly do nothing. UpdateView, SetBarButtons and LoadBarriereFreiheitsView
 * later recompute the same LayoutSettings-based sizes and AbsoluteLayout bounds, and show, hide,
 * recolour or move the right-hand icons for the current run mode, kiosk number, instance config
 * and login state. Taps on the back or login area raise TapBarClicked, and a BlueCode tap raises
 * SwitchContent.
 */
using System;

using Xamarin.Forms;
using Gem2Go.Contracts.Views;
using System.ComponentModel;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Transformations;
using PancakeView = Xamarin.Forms.PancakeView.PancakeView;
using Border = Xamarin.Forms.PancakeView.Border;
using FFImageLoading.Svg.Forms;
using gem2go.data;
using static gem2go.data.sql.userSetting;

namespace Gem2Go
{
    public class Gem2GoTopBarController : INavBarController
    {
        /// <summary>
        /// Root row of the bar. GetView sets its height, and UpdateView sets it again. The left
        /// area alBack, the title and the right area alRight are its children.
        /// </summary>
        AbsoluteLayout alTopBar;
        AbsoluteLayout alBack;
        IconImage imgBack;

        /// <summary>
        /// Rounded background drawn behind imgWappen. It is half the bar height, while the image is
        /// a third, so a ring of background shows around the image.
        /// </summary>
        PancakeView wappenFrame;
        CachedImageFF imgWappen;
        TextLabel HeaderTitle;

        /// <summary>
        /// Right-hand container. Its width and the position of the BlueCode group inside it change
        /// between a default width and a wider width, depending on whether the login icon shares
        /// the area.
        /// </summary>
        AbsoluteLayout alRight;
        AbsoluteLayout alBlueCode;
        Frame blueCodeFrame;
        IconImage imgUserSetting;
        CachedImageFF imgLogo;
        CachedImageFF imgBlueCode;

        /// <summary>
        /// Set once by the constructor. It only picks the logo's alternative text in kiosk mode.
        /// </summary>
        bool IsBottomSheetAvailable;

        public event INavBarController.SwitchContentDelegate SwitchContent;
        public event INavBarController.TabBarDelegate TapBarClicked;

        /// <summary>
        /// Only stores the flag. No controls exist until GetView is called.
        /// </summary>
        public Gem2GoTopBarController(bool IsBottomSheetAvailable)
        {
            this.IsBottomSheetAvailable = IsBottomSheetAvailable;
        }

        /// <summary>
        /// Creates the whole bar and returns a StackLayout holding the bar row and a separator line
        /// below it. Each call creates new controls and overwrites the fields, so later update
        /// methods act on the most recently built view.
        /// </summary>
        public View GetView()
        {
            // Icon Image für Zurück Taste im TopBar
            var imageTapBack = new TapGestureRecognizer();
            // The sender is passed on unchanged, so subscribers get whichever view was tapped.
            // This recognizer is attached to both the left area and the login area.
            imageTapBack.Tapped += (s, e) => {
                OnTapBarClicked(s, e);
            };

            alTopBar = new AbsoluteLayout() { VerticalOptions = LayoutOptions.FillAndExpand };
            // Normally the full TopBottomBar height, halved in kiosk landscape. For example, a
            // value of 60 gives 60, or 30 in kiosk landscape. UpdateView repeats this formula.
            alTopBar.HeightRequest = alTopBar.MinimumHeightRequest = (LayoutSettings.isKioskLandscape == false) ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) : (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * 0.5);

            alBack = new AbsoluteLayout();
            alBack.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, 0, 0);
            // Only the height is proportional (1 means the full bar). X, Y and the width are
            // absolute units, so the area is 1.3 button-container widths wide and pinned to the
            // left edge.
            AbsoluteLayout.SetLayoutBounds(alBack, new Rectangle(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
            AbsoluteLayout.SetLayoutFlags(alBack, AbsoluteLayoutFlags.HeightProportional);

            // The back chevron exists only outside kiosk mode. In kiosk mode imgBack stays null,
            // and SetBackButtonAccessibility and LoadBarriereFreiheitsView skip it.
            if (App.KioskGnr <= 0)
            {
                imgBack = new IconImage(FontAwesome.FAChevronLeft, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton, IconImage.TapImageType.BackButton);
                imgBack.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorBlack)));
                imgBack.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
                // Proportional position (0, 0.5) puts the icon at the left edge, centred
                // vertically. A size of -1 lets it size itself.
                AbsoluteLayout.SetLayoutBounds(imgBack, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(imgBack, AbsoluteLayoutFlags.PositionProportional);

                imgBack.AltText = AppResourceTexts.sprback;
                alBack.Children.Add(imgBack);
            }

            // Wappen der Gemeinde (separat in rundem Rahmen)
            ImageSourceValueConverter converter = new ImageSourceValueConverter() { PreferedWidth = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3), PreferedHeight = (int)(LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3), UseCentering = false };
            AbsoluteLayout alWappen = new AbsoluteLayout();
            wappenFrame = new PancakeView() { Border = new Border { Thickness = 0, Color = Color.Transparent }, CornerRadius = (2 * LayoutSettings.reduzeFaktor), Padding = 0, BackgroundColor = ThemeColor.Instance.ColorNavBarInaktiv, HasShadow = false };
            imgWappen = new CachedImageFF(enableProgressCircle: false, enableIndicator: true) { Tag = IconImage.TapImageType.BackButton };
            // imgWappen's visibility is bound to HasWappen. This handler copies each change to the
            // whole Wappen group and to the frame's accessibility, so when there is no Wappen, the
            // frame and image both vanish and screen readers skip them.
            imgWappen.PropertyChanged += (object sender, PropertyChangedEventArgs ev) => { 
                if (ev.PropertyName == VisualElement.IsVisibleProperty.PropertyName) {
                    alWappen.IsVisible = imgWappen.IsVisible;
                    AutomationProperties.SetIsInAccessibleTree(wappenFrame, imgWappen.IsVisible);
                }
            };
            imgWappen.WidthRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3;
            imgWappen.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3;
            imgWappen.Aspect = Aspect.AspectFit;
            // Both bindings resolve against the BindingContext that SetBindingContext passes in.
            // HeaderIcon goes through the converter before it reaches the cache URL.
            imgWappen.SetBinding(CachedImageFF.CacheUrlSource, "HeaderIcon", BindingMode.OneWay, converter);
            imgWappen.SetBinding(VisualElement.IsVisibleProperty, "HasWappen");
            // The image itself is hidden from screen readers. The frame carries the spoken name
            // set just below.
            AutomationProperties.SetIsInAccessibleTree(imgWappen, false);

            // Half the bar height versus a third for the image. With 60 the frame is 30 and the
            // image 20, leaving 5 on each side when both are centred.
            wappenFrame.WidthRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
            wappenFrame.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
            // The spoken name joins the Wappen and back texts, because tapping this area goes
            // back. SetBackButtonAccessibility drops the back part when the chevron is hidden.
            AutomationProperties.SetName(wappenFrame, AppResourceTexts.sprwappen + " " + AppResourceTexts.sprback);
            AutomationProperties.SetIsInAccessibleTree(wappenFrame, true);
            // In kiosk mode there is no chevron, so the Wappen moves to the left edge of alBack.
            // Otherwise it sits at the right edge, opposite the chevron.
            AbsoluteLayout.SetLayoutBounds(alWappen, new Rectangle(App.KioskGnr > 0 ? 0 : 1, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(alWappen, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(wappenFrame, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(wappenFrame, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(imgWappen, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(imgWappen, AbsoluteLayoutFlags.PositionProportional);

            alWappen.Children.Add(wappenFrame);
            alWappen.Children.Add(imgWappen);
            alBack.Children.Add(alWappen);
            // The recognizer is on the container, so the chevron, the Wappen and the empty space
            // between them all trigger the back tap.
            alBack.GestureRecognizers.Add(imageTapBack);

            HeaderTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelInstanceHeader);
            HeaderTitle.VerticalOptions = LayoutOptions.Center;
            HeaderTitle.AutoSizeLengthDependent = true;
            // Runs on every Text change, including binding updates, so the spoken label always
            // follows the title. On Android only the heading suffix is used, not the title text.
            // UpdateHeader and LoadBarriereFreiheitsView build the same string.
            HeaderTitle.PropertyChanged += (object sender, PropertyChangedEventArgs ev) => { if (ev.PropertyName == Label.TextProperty.PropertyName) HeaderTitle.AltText = (Device.RuntimePlatform == "Android" ? "" : HeaderTitle.Text) + " " + AppResourceTexts.lblUeberschrift; };
            AbsoluteLayout.SetLayoutBounds(HeaderTitle, new Rectangle(0.5, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(HeaderTitle, AbsoluteLayoutFlags.PositionProportional);

            alTopBar.Children.Add(alBack);
            alTopBar.Children.Add(HeaderTitle);

            alRight = new AbsoluteLayout();
            alRight.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
            // Mirrors alBack: X is proportional (1 means the right edge), the height fills the
            // bar, and the width is absolute. UpdateView and SetBarButtons may later widen it.
            AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
            AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);

            AbsoluteLayout alLogin = new AbsoluteLayout();
            // The login icon is created in every mode, even kiosk mode. Later width calculations
            // read its font size, and SetBarButtons sets its icon, colour and visibility.
            imgUserSetting = new IconImage(((App.ApplicationRunAs == App.AppRunAs.Valvolio) ? FontAwesome.FAUser : FontAwesome.FAUser), LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularLoginIcon, IconImage.TapImageType.UserLogin);
            imgUserSetting.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorNavBarInaktiv)));
            imgUserSetting.AltText = AppResourceTexts.frmLogin;

            // Kiosk builds other than Kommunalmesse show a tappable logo in the right area instead
            // of the login icon. imgLogo stays null in every other case.
            if (App.KioskGnr > 0 && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse)
            {
                imgLogo = new CachedImageFF(enableProgressCircle: false, enableIndicator: true) { Tag = IconImage.TapImageType.Icon };
                // colorReplace recolours the black fill of the SVG to match the run mode and
                // theme. Valvolio and FensaRen replace the default colour pair.
                Dictionary<string, string> colorReplace = new Dictionary<string, string>() { { "#000000", (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("e00034").ToHex() : Color.White.ToHex()) } };
                if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                    colorReplace = new Dictionary<string, string>() { { "#000000", (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark ? Color.FromHex("be9e55").ToHex() : Color.FromHex("7f6000").ToHex()) } };
                if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
                    colorReplace = new Dictionary<string, string>() { { "#000000", (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("646F02").ToHex() : Color.White.ToHex()) } };
                // The same SVG file is used on each platform. The third platform argument carries
                // an Assets/ folder prefix. Black in the SVG is replaced with the colour chosen
                // above.
                imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")), colorReplace: colorReplace);

                // The alternative text names what a logo tap leads to: the menu when a bottom
                // sheet exists; otherwise favourites or the start page, depending on kiosk number
                // and run mode.
                if (IsBottomSheetAvailable)
                {
                    imgLogo.AltText = AppResourceTexts.sprshowmenu;
                }
                else if (App.KioskGnr == 0 && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.CompanyGreen && App.ApplicationRunAs != App.AppRunAs.Company && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse)
                {
                    imgLogo.AltText = AppResourceTexts.sprshowfavorit;
                }
                else
                {
                    imgLogo.AltText = AppResourceTexts.sprshowstartseite;
                }

                // Applies the shared top or bottom bar image size. UpdateView and SetBarButtons
                // apply it again and halve it in kiosk landscape.
                LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
                AbsoluteLayout.SetLayoutBounds(imgLogo, new Rectangle(1, 0.5, -1, -1));
                // Only Y is proportional, so the logo is centred vertically while X is one
                // absolute unit from the left of alLogin.
                AbsoluteLayout.SetLayoutFlags(imgLogo, AbsoluteLayoutFlags.YProportional);
                imgLogo.IsVisible = true;
                alLogin.Children.Add(imgLogo);
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(imgUserSetting, new Rectangle(1, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(imgUserSetting, AbsoluteLayoutFlags.PositionProportional);
                imgUserSetting.AltText = AppResourceTexts.frmLogin;
                // Outside kiosk mode the login icon is added to the right area. A Kommunalmesse
                // kiosk gets neither the logo nor the login icon.
                if (App.KioskGnr == 0)
                {
                    alLogin.Children.Add(imgUserSetting);
                }
            }

            // In kiosk mode alBlueCode, blueCodeFrame and imgBlueCode all stay null. The update
            // methods null-check the frame and image where they use them.
            if (App.KioskGnr == 0) // kein BlueCode für Kiosk
            {
                alBlueCode = new AbsoluteLayout();
                imgBlueCode = new CachedImageFF(enableProgressCircle: false, enableIndicator: true) { Tag = IconImage.TapImageType.SettingsButton };
                blueCodeFrame = new Frame() { BackgroundColor = ThemeColor.Instance.White, BorderColor = ThemeColor.Instance.White, HasShadow = false, CornerRadius = 2f, Padding = (2d) };
                blueCodeFrame.Content = imgBlueCode;
                imgBlueCode.Aspect = Aspect.Fill;
                imgBlueCode.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("bluecodepay.svg", "bluecodepay.svg", "Assets/bluecodepay.svg")));
                LayoutSettings.setLayoutImage(imgBlueCode, LayoutSettings.LayoutImage.TopBotBarImage);
                imgBlueCode.AltText = AppResourceTexts.lblBluecodeIcon;
                // Für BlueCode Icon abweichende Größenangaben
                imgBlueCode.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.5;
                imgBlueCode.WidthRequest = imgBlueCode.HeightRequest * 2;
                if (App.KioskGnr == 0)
                {
                    // The default right-area width, minus 1.5 right spacings, must fit the
                    // BlueCode width plus the login icon's font size. For example, a container of
                    // 40 and a spacing of 10 give 52 - 15 = 37. With a BlueCode width of 48 and an
                    // icon of 20, 37 < 68, so the width becomes 68 + 15 = 83.
                    double minWidth = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3 - 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                    if (minWidth < imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize)
                        minWidth = imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize + 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                    AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, minWidth, 1));
                }
                // The frame fills its slot, so the white background with rounded corners wraps the
                // icon plus the 2-unit padding.
                blueCodeFrame.HorizontalOptions = LayoutOptions.Fill;
                blueCodeFrame.VerticalOptions = LayoutOptions.Fill;
                // Under Valvolio, BlueCode is placed at the left of the right area so the login
                // icon keeps the right edge. Otherwise BlueCode is centred at the right edge.
                if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                {
                    AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                    AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(1, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                    AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                }

                alBlueCode.Children.Add(blueCodeFrame);

                var imageTapBlueCode = new TapGestureRecognizer();
                // The sender is this controller, not the tapped view, and the target is the
                // BlueCode PIN view.
                imageTapBlueCode.Tapped += (s, e) => {
                    if (Device.RuntimePlatform == Device.iOS)
                        OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.BlueCodePinView });
                    else
                        OnSwitchContent(this, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.BlueCodePinView });
                };
                imgBlueCode.GestureRecognizers.Add(imageTapBlueCode);
                // The BlueCode group is added to the visual tree only in the Company run mode. In
                // other modes its controls still exist and are repositioned and shown or hidden by
                // the update methods.
                if (App.ApplicationRunAs == App.AppRunAs.Company)
                {
                    alRight.Children.Add(alBlueCode);
                }
            }

            AbsoluteLayout.SetLayoutBounds(alLogin, new Rectangle(1, 0.5, -1, -1));
            AbsoluteLayout.SetLayoutFlags(alLogin, AbsoluteLayoutFlags.PositionProportional);
            // The login area shares the back area's recognizer, so a tap there also raises
            // TapBarClicked.
            alLogin.GestureRecognizers.Add(imageTapBack);
            alRight.Children.Add(alLogin);

            alTopBar.Children.Add(alRight);

            // The background is bound through ThemeColor, so it follows theme changes without
            // rebuilding the view.
            var stlMain = new StackLayout() { Spacing = 0 };
            stlMain.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
            stlMain.Children.Add(alTopBar);
            stlMain.Children.Add(LayoutSettings.getLayoutLine());

            return stlMain;
        }

        /// <summary>
        /// Re-applies the bar height and forces a layout on every call. Only when forceUpdate is
        /// true does it also recompute image sizes and the right-area layout from the current
        /// LayoutSettings. Kiosk landscape shrinks the Wappen by 1.5 and halves the logo and
        /// BlueCode.
        /// </summary>
        public void UpdateView(bool forceUpdate = false)
        {
            if (alTopBar != null)
            {
                alTopBar.HeightRequest = alTopBar.MinimumHeightRequest = (LayoutSettings.isKioskLandscape == false) ? LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) : (LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) * 0.5);
                alTopBar.ForceLayout();
            }
            if (forceUpdate)
            {
                // With a bar of 60 the Wappen is 20 by 20, or about 13.3 in kiosk landscape.
                if (imgWappen != null)
                {
                    imgWappen.WidthRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3;
                    imgWappen.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 3;
                    if (LayoutSettings.isKioskLandscape)
                    {
                        imgWappen.WidthRequest /= 1.5;
                        imgWappen.HeightRequest /= 1.5;
                    }
                    // The frame is resized only when the first child of the Wappen's parent layout
                    // is a CircledImage. It then gets half the bar height, divided by 1.5 in kiosk
                    // landscape.
                    if (imgWappen.Parent != null && imgWappen.Parent.GetType() == typeof(AbsoluteLayout) && ((AbsoluteLayout)imgWappen.Parent).Children.First().GetType() == typeof(CircledImage))
                    {
                        CircledImage WappenFrame = (CircledImage)((AbsoluteLayout)imgWappen.Parent).Children.First();
                        WappenFrame.WidthRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
                        WappenFrame.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2;
                        if (LayoutSettings.isKioskLandscape)
                        {
                            WappenFrame.WidthRequest /= 1.5;
                            WappenFrame.HeightRequest /= 1.5;
                        }
                    }
                }
                if (imgLogo != null)
                {
                    // Resets the logo to the shared size before halving it, so repeated calls do
                    // not keep shrinking it.
                    LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
                    if (LayoutSettings.isKioskLandscape)
                    {
                        imgLogo.WidthRequest /= 2;
                        imgLogo.HeightRequest /= 2;
                    }
                }
                if (imgBlueCode != null)
                {
                    LayoutSettings.setLayoutImage(imgBlueCode, LayoutSettings.LayoutImage.TopBotBarImage);
                    // Für BlueCode Icon abweichende Größenangaben
                    imgBlueCode.HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.TopBottomBar) / 2.5;
                    imgBlueCode.WidthRequest = imgBlueCode.HeightRequest * 2;
                    if (LayoutSettings.isKioskLandscape)
                    {
                        imgBlueCode.WidthRequest /= 2;
                        imgBlueCode.HeightRequest /= 2;
                    }
                }

                // Runs only outside kiosk mode, after GetView and once the instance config is
                // loaded. Otherwise the else branch restores the default layout for whatever
                // controls exist.
                if (App.KioskGnr == 0 && imgUserSetting != null && alRight != null && Tools.instanceConfig != null)
                {
                    // BlueCode moves left and the right area widens when login is offered: the
                    // instance has an app and login, the server version is above 409, and the run
                    // mode is not Valvolio. Valvolio on the independent Gnr also qualifies.
                    if ((Tools.instanceConfig.HasApp && Tools.instanceConfig.HasLogin && App.ApplicationRunAs != App.AppRunAs.Valvolio && Gem2GoHttpConnection.IfVersionId > 409) || (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig.Gnr == App.IndependentGnr))
                    {
                        // Same width rule as in GetView: grow the area when the BlueCode and login
                        // icon together would not fit.
                        double minWidth = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3 - 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                        if (minWidth < imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize)
                            minWidth = imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize + 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                        AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, minWidth, 1));
                        AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(0, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                        AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                    }
                    else
                    {
                        // Without login, the right area returns to its default width, and the
                        // BlueCode group goes back to the right edge with the frame centred in it.
                        AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                        AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
                        AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(1, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                        AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                    }
                }
                else
                {
                    // Kiosk mode or no instance config: default width, and the BlueCode group at
                    // the right if it exists.
                    if (alRight != null)
                    {
                        AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                        AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
                        if (alBlueCode != null)
                        {
                            AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(1, 0.5, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                        }
                        if (blueCodeFrame != null)
                        {
                            AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0.5, 0.5, -1, -1));
                            AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Before GetView this does nothing. The update is posted to the main thread, so callers on
        /// any thread can use it. The text change also fires the Text handler from GetView, which
        /// sets the same AltText.
        /// </summary>
        public void UpdateHeader(string HeaderText)
        {
            if (HeaderTitle != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    HeaderTitle.Text = HeaderText;
                    HeaderTitle.AltText = (Device.RuntimePlatform == "Android" ? "" : HeaderText) + " " + AppResourceTexts.lblUeberschrift;
                });
            }
        }

        /// <summary>
        /// The context supplies the HeaderIcon and HasWappen values that imgWappen binds to. Each
        /// control is updated only if GetView has created it.
        /// </summary>
        public void SetBindingContext(object context)
        {
            if (HeaderTitle != null)
            {
                HeaderTitle.BindingContext = context;
            }
            if (imgWappen != null)
            {
                imgWappen.BindingContext = context;
            }
        }

        /// <summary>
        /// Reconfigures the right area after login or view changes. It sets the login icon's glyph,
        /// colour, font, visibility and space, the BlueCode visibility, and the logo colours, which
        /// depend on whether the start view (favourites active, search inactive) is shown.
        /// </summary>
        public void SetBarButtons(bool isLoggedIn, bool isLoginAktiv, bool isFavoritenViewAktiv, bool searchInaktiv)
        {
            Color bonusworldButtonColor = Tools.GetBonusWorldButtonColor();
            // The login icon's resting colour is the inactive navigation colour, or the action
            // colour in the Company mode.
            string bindingColor = nameof(ThemeColor.ColorNavBarInaktiv);
            if (App.ApplicationRunAs == App.AppRunAs.Company)
                bindingColor = nameof(ThemeColor.ColorAction);
            if (App.KioskGnr == 0 && imgUserSetting != null && alRight != null && Tools.instanceConfig != null)
            {
                // Unlike UpdateView, this layout test does not exclude Valvolio. A Valvolio
                // instance with app, login and a server version above 409 also gets the wider area
                // here, while icon visibility is decided separately below.
                if ((Tools.instanceConfig.HasApp && Tools.instanceConfig.HasLogin && Gem2GoHttpConnection.IfVersionId > 409) || (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig.Gnr == App.IndependentGnr))
                {
                    if (isLoggedIn || (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig.Gnr == App.IndependentGnr))
                    {
                        // A logged-in user sees the sign-out icon. Valvolio on the independent Gnr
                        // always keeps the user icon.
                        imgUserSetting.fIcon.Text = (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig.Gnr == App.IndependentGnr) ? FontAwesome.FAUser : FontAwesome.FASignOut;
                    }
                    else
                    {
                        imgUserSetting.fIcon.Text = FontAwesome.FAUser;
                    }
                    // Same widening rule as in GetView and UpdateView, so a visible login icon and
                    // the BlueCode icon fit side by side.
                    double minWidth = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3 - 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                    if (minWidth < imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize)
                        minWidth = imgBlueCode.WidthRequest + imgUserSetting.fIcon.CustomFontSize + 1.5 * LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
                    AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, minWidth, 1));
                    AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                    AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                    AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
                    AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(1, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                    AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                }
                imgUserSetting.AltText = AppResourceTexts.frmLogin;
                // FensaRen never shows the login icon, and Valvolio shows it only on the
                // independent Gnr, even when the icon takes part in the layout above.
                imgUserSetting.IsVisible = ((Tools.instanceConfig.HasApp && Tools.instanceConfig.HasLogin && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.FensaRen && Gem2GoHttpConnection.IfVersionId > 409) || (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig.Gnr == App.IndependentGnr));
                AutomationProperties.SetName(imgUserSetting, AppResourceTexts.frmLogin);
                AutomationProperties.SetIsInAccessibleTree(imgUserSetting, imgUserSetting.IsVisible);
                // A hidden icon is shifted upward by the current app container width, and a
                // visible one stays at 0.
                imgUserSetting.TranslationY = imgUserSetting.IsVisible ? 0 : - LayoutSettings.appContainerWidthCurrent;
            }
            else
            {
                if (alRight != null)
                {
                    // No login is offered here. The icon is hidden, shifted, removed from the
                    // accessibility tree, and the right area is reset to its default layout.
                    imgUserSetting.IsVisible = false;
                    AutomationProperties.SetIsInAccessibleTree(imgUserSetting, false);
                    imgUserSetting.TranslationY = imgUserSetting.IsVisible ? 0 : -LayoutSettings.appContainerWidthCurrent;
                    AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                    AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
                    if (alBlueCode != null)
                    {
                        AbsoluteLayout.SetLayoutBounds(alBlueCode, new Rectangle(1, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(alBlueCode, AbsoluteLayoutFlags.PositionProportional);
                    }
                    if (blueCodeFrame != null)
                    {
                        AbsoluteLayout.SetLayoutBounds(blueCodeFrame, new Rectangle(0.5, 0.5, -1, -1));
                        AbsoluteLayout.SetLayoutFlags(blueCodeFrame, AbsoluteLayoutFlags.PositionProportional);
                    }
                }
            }
            if (imgBlueCode != null)
            {
                bool isVisible = true;
                // Visible by default. When the instance has DisableBluecode and a positive Gnr,
                // visibility comes from the stored BluecodeDisabled setting for that Gnr, which
                // defaults to false.
                if (Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0 && Tools.instanceConfig.DisableBluecode)
                {
                    isVisible = SqlDatabase.getSetting<bool>(Tools.instanceConfig.Gnr, SettingType.BluecodeDisabled, false);
                }
                imgBlueCode.IsVisible = isVisible;
                AutomationProperties.SetIsInAccessibleTree(imgBlueCode, isVisible);
                // The surrounding Frame is hidden along with the icon, so its white background
                // does not stay behind on its own.
                if (imgBlueCode.Parent != null && imgBlueCode.Parent.GetType() == typeof(Frame))
                {
                    ((Frame)imgBlueCode.Parent).IsVisible = isVisible;
                }
            }
            if (imgUserSetting != null)
            {
                // When login is active the icon uses the action colour and the solid font.
                // Otherwise it uses the resting colour: the light font for Company outside kiosk
                // mode, the regular font elsewhere.
                imgUserSetting.fIcon.SetBinding(Label.TextColorProperty, (isLoginAktiv) ? ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorAction)) : ThemeColor.Instance.GetBinding(bindingColor));
                imgUserSetting.fIcon.CustomFont = (isLoginAktiv) ? TextLabel.FontStyle.FontAwesomeSolid : (App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Company) ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeRegular;
            }
            if (imgLogo != null)
            {
                // The start view means favourites are active and search is inactive. Valvolio and
                // FensaRen colour the logo only there and use the inactive navigation colour
                // elsewhere.
                bool isStartview = isFavoritenViewAktiv && searchInaktiv;
                // The default logo colour is the bonus-world button colour in non-dark themes and
                // white in the dark theme.
                string colorCompSolnorenLight = ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? bonusworldButtonColor.ToHex() : Color.White.ToHex();
                Dictionary<string, string> colorReplace = new Dictionary<string, string>() { { "#000000", colorCompSolnorenLight } };
                if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                    colorReplace = new Dictionary<string, string>() { { "#000000", (isStartview ? (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("7f6000").ToHex() : Color.FromHex("be9e55").ToHex()) : ThemeColor.Instance.ColorNavBarInaktiv.ToHex()) } };
                if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
                    colorReplace = new Dictionary<string, string>() { { "#000000", (isStartview ? (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("646F02").ToHex() : Color.White.ToHex()) : ThemeColor.Instance.ColorNavBarInaktiv.ToHex()) } };
                // The target is 5% of the container height, for example 40 when the height is 800.
                // The size is re-applied, and halved in kiosk landscape, only when the logo's
                // current Width differs from that value.
                double imgLogoWidth = LayoutSettings.appContainerHeight * 0.05;
                if (imgLogo.Width != imgLogoWidth)
                {
                    LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
                    if (LayoutSettings.isKioskLandscape)
                    {
                        imgLogo.WidthRequest /= 2;
                        imgLogo.HeightRequest /= 2;
                    }
                }
                // Any exception thrown while replacing the logo source or transformations is
                // caught and discarded, and the method returns normally.
                try
                {
                    // On the start view in the Company mode, the plain SVG is loaded and
                    // recoloured with FFImageLoading transformations instead of colorReplace. The
                    // light theme tints it white, fills it with the bonus-world colour and rounds
                    // it; the dark theme fills and rounds it. Other theme modes keep the current
                    // transformations.
                    if(isStartview && App.ApplicationRunAs == App.AppRunAs.Company)
                    {
                        imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")));
                        switch (ThemeColor.Instance.eThemeMode)
                        {
                            case ThemeColor.ThemeMode.Light:
                                imgLogo.Transformations = new List<FFImageLoading.Work.ITransformation>() {
                                    new TintTransformation(Color.White.ToHex()) { EnableSolidColor = true },
                                    new ColorFillTransformation(bonusworldButtonColor.ToHex()),
                                    new RoundedTransformation(100),
                                };
                                break;
                            case ThemeColor.ThemeMode.Dark:
                                imgLogo.Transformations = new List<FFImageLoading.Work.ITransformation>() {
                                    new ColorFillTransformation(colorCompSolnorenLight),
                                    new RoundedTransformation(100),
                                };
                                break;
                        }
                        imgLogo.ReloadImage();
                    }
                    else
                    {
                        // Everywhere else the colour-replaced SVG is used. In the Company mode,
                        // transformations left over from the start view are cleared, and the image
                        // is reloaded only if some were present.
                        imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform<string>("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")), colorReplace: colorReplace);
                        if(App.ApplicationRunAs == App.AppRunAs.Company)
                        {
                            if (imgLogo.Transformations != null && imgLogo.Transformations.Any())
                            {
                                imgLogo.Transformations.Clear();
                                imgLogo.ReloadImage();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Shows or hides the back chevron. Its alternative text is cleared while hidden. The
        /// Wappen frame's spoken name includes the back phrase only when isVisible is true, and is
        /// updated only while the Wappen image is visible.
        /// </summary>
        public void SetBackButtonAccessibility(bool isVisible)
        {
            if (imgBack != null)
            {
                imgBack.IsVisible = isVisible;
                imgBack.AltText = imgBack.IsVisible ? AppResourceTexts.sprback : null;
            }
            if (wappenFrame != null && imgWappen != null && imgWappen.IsVisible)
            {
                AutomationProperties.SetName(wappenFrame, AppResourceTexts.sprwappen + (isVisible ? " " + AppResourceTexts.sprback : ""));
            }
        }

        /// <summary>
        /// Re-reads paddings, container widths, the back icon size and the header font size from
        /// LayoutSettings, and applies them to the existing controls. Controls that GetView has not
        /// created are skipped.
        /// </summary>
        public void LoadBarriereFreiheitsView()
        {
            FontAwesomeIconTextLabel largeIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar);
            if (alRight != null)
            {
                alRight.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                AbsoluteLayout.SetLayoutBounds(alRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                AbsoluteLayout.SetLayoutFlags(alRight, AbsoluteLayoutFlags.XProportional | AbsoluteLayoutFlags.HeightProportional);
            }
            if (alBack != null)
            {
                alBack.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, 0, 0);
                AbsoluteLayout.SetLayoutBounds(alBack, new Rectangle(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer) * 1.3, 1));
                AbsoluteLayout.SetLayoutFlags(alBack, AbsoluteLayoutFlags.HeightProportional);
            }
            if (imgBack != null)
            {
                if (App.KioskGnr > 0)
                {
                    imgBack.fIcon.CustomFontSize = largeIcon.CustomFontSize;
                }
                else
                {
                    imgBack.fIcon.CustomFontSize = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton).CustomFontSize;
                }
                imgBack.fIcon.VerticalTextAlignment = TextAlignment.Center;
                AbsoluteLayout.SetLayoutBounds(imgBack, new Rectangle(0, 0.5, -1, -1));
                AbsoluteLayout.SetLayoutFlags(imgBack, AbsoluteLayoutFlags.PositionProportional);
            }
            if (HeaderTitle != null)
            {
                // The text is cleared and then restored around the font-size change. The label
                // therefore sees two Text changes and is laid out again with the new size, and the
                // Text handler runs for each change.
                string temp = HeaderTitle.Text;
                HeaderTitle.Text = "";
                HeaderTitle.CustomFontSize = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelInstanceHeader).CustomFontSize;
                HeaderTitle.Text = temp;
                HeaderTitle.AltText = (Device.RuntimePlatform == "Android" ? "" : temp) + " " + AppResourceTexts.lblUeberschrift;
            }
        }

        /// <summary>
        /// Returns an empty string before GetView, otherwise the current title text.
        /// </summary>
        public string HeaderTitleText
        {
            get
            {
                if (HeaderTitle == null)
                    return "";
                return HeaderTitle.Text;
            }
        }

        /// <summary>
        /// Directly sets the visibility of the BlueCode icon and its Frame. A later SetBarButtons
        /// call recalculates the visibility and overwrites it.
        /// </summary>
        public void EnableDisableBlueCode(bool Enabled)
        {
            if (imgBlueCode != null)
            {
                imgBlueCode.IsVisible = Enabled;
                AutomationProperties.SetIsInAccessibleTree(imgBlueCode, imgBlueCode.IsVisible);
                if (imgBlueCode.Parent != null && imgBlueCode.Parent.GetType() == typeof(Frame))
                {
                    ((Frame)imgBlueCode.Parent).IsVisible = imgBlueCode.IsVisible;
                }
            }
        }
        #region Events

        protected void OnSwitchContent(object sender, EventArgs e)
        {
            // The null-conditional call makes raising the event harmless when nobody has
            // subscribed.
            SwitchContent?.Invoke(sender, e);
        }

        protected void OnTapBarClicked(object sender, EventArgs e) {
            // Raised for taps on the back area and on the login area. Nothing happens without
            // subscribers.
            TapBarClicked?.Invoke(sender, e);
        }
        #endregion
    }
}
