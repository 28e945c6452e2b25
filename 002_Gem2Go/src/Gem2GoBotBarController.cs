/*
 * Builds the app's bottom navigation bar as a Xamarin.Forms view and keeps it in step with app
 * state. GetView picks one of two builders by run mode and kiosk number. Each builder creates the
 * left logo or back button, the home, search, notification or kiosk slots and the menu slot inside
 * an AbsoluteLayout wrapped in a Sharpnado shadow, and keeps every element in fields. All
 * containers share one tap recognizer that forwards to the TapBarClicked event. SetBarButtons,
 * UpdateView, LoadBarriereFreiheitsView and SetBackButtonAccessibility restyle, resize or hide
 * those stored elements, so they only act after GetView has run, while the static SetBadge updates
 * the badge of the most recently built bar from a shared notification list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using RedCorners.Forms;
using Sharpnado.Shades;
using gem2go.data.sql;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using gem2go.data;
using FFImageLoading.Transformations;
using System.Linq;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Gem2Go.Contracts.Views;

namespace Gem2Go
{ 
    /// <summary>
    /// Implements INavBarController for the bottom bar; an instance holds references to the
    /// elements of the bar it last built, and building again replaces them.
    /// </summary>
    public class Gem2GoBotBarController : INavBarController
	{
		/// <summary>
		/// The left container holds the back button or logo and the right one the menu;
		/// alNotification wraps the envelope icon and badge, and alNotificationSprache the kiosk
		/// language switch. Each stays null until the builder branch that creates it runs.
		/// </summary>
		AbsoluteLayout alImageContainerBot, alImageContainerBotRight, alNotification, alNotificationSprache;
		/// <summary>
		/// Created only when KioskGnr is above zero; otherwise it stays null and the logo sits in
		/// the left container instead.
		/// </summary>
		IconImage imgBack;
		/// <summary>
		/// SVG logo; several builder branches may assign it, and SetBarButtons retints or
		/// transforms whichever one was assigned last.
		/// </summary>
		CachedImageFF imgLogo;
        /// <summary>
        /// World caption beside the logo, created only by the Gem2Go app builder and null in the
        /// other layout.
        /// </summary>
        TextLabel _lblWorldLogo;
		/// <summary>
		/// Language-switch image, built only for FensaRen and FensaRenShell kiosks.
		/// </summary>
		TaggedImage imgBotBarSwitchLang;
		/// <summary>
		/// Centre containers for the home icon and the search icon; their X positions depend on
		/// whether a fourth slot sits at 0.75.
		/// </summary>
		AbsoluteLayout alBotBarMapHome, alBotBarSearchNotifications;
		/// <summary>
		/// Static so the static SetBadge can reach it; every build that creates a notification
		/// button overwrites it, so the badge always belongs to the latest bar.
		/// </summary>
		public static AbsoluteLayout alBadge;
		/// <summary>
		/// Filled circle behind the badge count; its size requests also size lblBadge and feed the
		/// notification container's width.
		/// </summary>
		CircledImage nachrichtenbadge;
		/// <summary>
		/// Count label; SetBadge compares its Value with the new count to decide whether to call
		/// RaiseValue.
		/// </summary>
		public static BadgeLabel lblBadge;
		/// <summary>
		/// imgMenu is built in every layout; imgBotBarHome starts hidden until UpdateView sees a
		/// nonzero Tools.instanceConfig.Gnr.
		/// </summary>
		IconImage imgBotBarMap, imgBotBarSearch, imgBotBarMapActive, imgBotBarHome, imgMenu;
		/// <summary>
		/// Static for SetBadge, which shows the badge only while this icon is visible and swaps its
		/// glyph between FAEnvelope and FAEnvelopeOpenText.
		/// </summary>
		public static IconImage imgBotBarNotificationCenter;
		/// <summary>
		/// Root layout of the bar; callers get the Shadows wrapper around it, and SetBarButtons
		/// rebinds its background.
		/// </summary>
		AbsoluteLayout alBottomBar;
		/// <summary>
		/// Set once in the constructor and read only when choosing the logo's AltText.
		/// </summary>
		bool IsBottomSheetAvailable;

        /// <summary>
        /// Raised only through OnSwitchContent.
        /// </summary>
        public event INavBarController.SwitchContentDelegate SwitchContent;
        /// <summary>
        /// Raised for every tap on any bar container, with the tapped container as sender.
        /// </summary>
        public event INavBarController.TabBarDelegate TapBarClicked;

        /// <summary>
        /// Same test GetView uses to pick buildGem2GoAppBottomBar; the later restyling methods
        /// branch on it so their values match the layout that was built.
        /// </summary>
        bool IsGem2GoMobileApp {
            get {
                return App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Gem2Go;
            }
        }

        /// <summary>
        /// Only stores the flag; no view exists until GetView is called.
        /// </summary>
        public Gem2GoBotBarController (bool IsBottomSheetAvailable)
        {
			this.IsBottomSheetAvailable = IsBottomSheetAvailable;
        }

		/// <summary>
		/// The Gem2Go run mode with KioskGnr 0 gets the app layout; every other combination,
		/// meaning any kiosk or any other run mode, gets buildBottomBar. Each call builds a new
		/// view and overwrites the stored element references, including the static badge fields.
		/// </summary>
		public View GetView() {                             
            if (App.ApplicationRunAs == App.AppRunAs.Gem2Go && App.KioskGnr == 0) {
				return buildGem2GoAppBottomBar();
			}
			return buildBottomBar();
		}

		/// <summary>
		/// Builds the layout for the Gem2Go app outside kiosk mode: logo with world caption on the
		/// left, home at 0.28 (0.3 on iOS), search at 0.5 (0.52 on iOS), notifications at 0.75 and
		/// menu at the right edge, all as proportional X positions inside a full-height bar.
		/// </summary>
		View buildGem2GoAppBottomBar()
		{
			// One recognizer serves every container, so all taps arrive at OnTapBarClicked and are
			// told apart only by sender.
			TapGestureRecognizer tgrCall = new TapGestureRecognizer();
			tgrCall.Tapped += (s, e) => OnTapBarClicked(s, e);

			alBottomBar = new AbsoluteLayout();
			// The background is a theme binding so it follows theme changes; SetBarButtons may
			// later rebind it to another key.
			alBottomBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

			// Left padding comes from the shared content spacing; LoadBarriereFreiheitsView
			// reapplies the same value later.
			alImageContainerBot = new AbsoluteLayout { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, 0, 0) };
			alImageContainerBot.GestureRecognizers.Add(tgrCall);

			#region Zurueck Button
			// When reached through GetView, KioskGnr is 0 and the run mode is Gem2Go, so
			// BtnHasBorder becomes true and the home, search, notification and menu icons use the
			// solid FontAwesome style.
			bool BtnHasBorder = false;
			if (IsGem2GoMobileApp)
			{
				BtnHasBorder = true;
			}
			// Kiosk mode shows a back chevron instead of the logo; its colour key is ColorAction
			// for the Gem2Go run mode and ColorNavBarInaktiv otherwise.
			if (App.KioskGnr > 0)
			{
				imgBack = new IconImage(FontAwesome.FAChevronLeft, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, type: IconImage.TapImageType.BackButton);
				imgBack.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(App.ApplicationRunAs == App.AppRunAs.Gem2Go ? "ColorAction" : "ColorNavBarInaktiv"));
				// Width and height -1 let the icon size itself; X 0 and Y 0.5 with
				// PositionProportional pin it to the left edge, vertically centred.
				AbsoluteLayout.SetLayoutBounds(imgBack, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBack, AbsoluteLayoutFlags.PositionProportional);
				imgBack.AltText = AppResourceTexts.sprback;
				alImageContainerBot.Children.Add(imgBack);
			}
			else
			{
				#region logo
				imgLogo = new CachedImageFF(false, true) { Tag = IconImage.TapImageType.Icon };
				// replaceStringMap rewrites every "#000000" in the SVG text, so those parts of the
				// logo take the colour chosen here: one fixed hex colour outside dark mode, white
				// in dark mode. Valvolio and FensaRen replace the map below with their own colour
				// pair.
				var tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("e00034").ToHex() : Color.White.ToHex() }};
				if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
				{
					tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark ? Color.FromHex("be9e55").ToHex() : Color.FromHex("7f6000").ToHex() }};
				}
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
				{
					tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("646F02").ToHex() : Color.White.ToHex() }};
				}
				// DeviceExtensions.OnPlatform picks the file path per platform, the third path
				// carrying an Assets folder prefix.
				imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")),
					widthRequest: 0, heightRequest: 0, autodpi: true,
					replaceStringMap: tintColorBlack);
				// AltText order: an available bottom sheet makes the logo announce the menu;
				// otherwise, outside kiosk mode and outside the Shell, Valvolio, CompanyGreen and
				// Company run modes, it announces favourites; every remaining case announces the
				// start page.
				if (IsBottomSheetAvailable)
				{
					imgLogo.AltText = AppResourceTexts.sprshowmenu;
				}
				else if (App.KioskGnr == 0 && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.CompanyGreen && App.ApplicationRunAs != App.AppRunAs.Company)
				{
					imgLogo.AltText = AppResourceTexts.sprshowfavorit;
				}
				else
				{
					imgLogo.AltText = AppResourceTexts.sprshowstartseite;
				}
				// setLayoutImage sets the logo's size for the bar; the Center options then place
				// it inside its grid cell.
				LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
				imgLogo.HorizontalOptions = LayoutOptions.Center;
				imgLogo.VerticalOptions = LayoutOptions.Center;
				imgLogo.IsVisible = true;

				// Two columns: the star column holds the logo and the auto column sizes itself to
				// the world caption, 2 units apart. The grid carries the shared tap recognizer and
				// is kept out of the accessibility tree.
				var gdLogo = new Grid() { ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }, new ColumnDefinition { Width = GridLength.Auto }}, RowDefinitions = { new RowDefinition { Height = GridLength.Auto } } };
				AutomationProperties.SetIsInAccessibleTree(gdLogo, false);
				gdLogo.ColumnSpacing = 2;
				gdLogo.GestureRecognizers.Add(tgrCall);
				gdLogo.HorizontalOptions = LayoutOptions.FillAndExpand;
				gdLogo.VerticalOptions = LayoutOptions.FillAndExpand;
				gdLogo.Children.Add(imgLogo, 0, 0);

				// The caption starts as the bonus-world text for the Bonus world and the Gemeinde
				// text for every other world, with Text and AltText equal; SetBarButtons later
				// chooses among four texts.
				_lblWorldLogo = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelGemeindeBonusweltLogo);
				_lblWorldLogo.Text = _lblWorldLogo.AltText = Tools.eWorlds == Tools.Worlds.Bonus ? AppResourceTexts.lblFavoriteBonusWorldText : AppResourceTexts.lblFavoriteGemeindeText;
				_lblWorldLogo.HorizontalOptions = LayoutOptions.Start;
				_lblWorldLogo.VerticalOptions = LayoutOptions.Center;
				// Font size is 10 times getFontScaling for the Default and Gemeindekarte worlds
				// and 9 times it otherwise; with scaling 1.2 that gives 12 or 10.8.
				_lblWorldLogo.CustomFontSize = LayoutSettings.getFontScaling() * (Tools.eWorlds == Tools.Worlds.Default || Tools.eWorlds == Tools.Worlds.Gemeindekarte ? 10 : 9);
				gdLogo.Children.Add(_lblWorldLogo, 1, 0);

				// Only Y is proportional, so X 0 is an absolute offset from the container's padded
				// left edge.
				AbsoluteLayout.SetLayoutBounds(gdLogo, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(gdLogo, AbsoluteLayoutFlags.YProportional);
				alImageContainerBot.Children.Add(gdLogo);
				#endregion
			}

			// Height 1 with HeightProportional fills the bar height, while the width is the
			// absolute BotButtonBonusWorldContainer value, which LoadBarriereFreiheitsView
			// reapplies for this layout.
			AbsoluteLayout.SetLayoutBounds(alImageContainerBot, new Rectangle(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotButtonBonusWorldContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alImageContainerBot, AbsoluteLayoutFlags.HeightProportional);
			AutomationProperties.SetIsInAccessibleTree(alImageContainerBot, false);
			alBottomBar.Children.Add(alImageContainerBot);
			#endregion


			#region Karte Button
			alBotBarMapHome = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
			alBotBarMapHome.GestureRecognizers.Add(tgrCall);

			// The regular-style map icon gets the inactive colour binding; its solid twin below
			// gets no colour binding and the close-map AltText.
			imgBotBarMap = new IconImage(FontAwesome.FAMap, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, type: IconImage.TapImageType.MapButton);
			imgBotBarMap.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarMap, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarMap, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarMap.AltText = AppResourceTexts.sprshowmap;

			imgBotBarMapActive = new IconImage(FontAwesome.FAMap, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.MapButton);
			AbsoluteLayout.SetLayoutBounds(imgBotBarMapActive, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarMapActive, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarMapActive.AltText = AppResourceTexts.sprclosemap;

			// XProportional places a container at (barWidth − containerWidth) × fraction, so 0.28
			// on a 400-wide bar with an 80-wide container puts its left edge at 89.6; iOS uses 0.3
			// here and 0.52 for search.
			double WidthMapHome = Device.RuntimePlatform == Device.iOS ? 0.3 : 0.28;
			double WidthMapContainer = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer);
			AbsoluteLayout.SetLayoutBounds(alBotBarMapHome, new Rectangle(WidthMapHome, 0, WidthMapContainer, 1));
			AbsoluteLayout.SetLayoutFlags(alBotBarMapHome, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alBotBarMapHome);
			// start button
			imgBotBarHome = new IconImage(FontAwesome.FAHome, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.HomeButton);
			imgBotBarHome.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarHome, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarHome, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarHome.AltText = AppResourceTexts.sprshowstartseite;
			alBotBarMapHome.Children.Add(imgBotBarHome);
			imgBotBarHome.IsVisible = false;
			#endregion

			#region suche button
			// The search container sits near the middle of the bar; SetBarButtons swaps its glyph
			// to FASearchPlus while search is active.
			alBotBarSearchNotifications = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
			alBotBarSearchNotifications.GestureRecognizers.Add(tgrCall);

			// The style follows BtnHasBorder like home, notification and menu; SetBarButtons later
			// switches font and glyph by search state.
			imgBotBarSearch = new IconImage(FontAwesome.FASearch, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.SearchButton);
			imgBotBarSearch.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarSearch, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarSearch, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarSearch.AltText = AppResourceTexts.sprshowsearch;
			alBotBarSearchNotifications.Children.Add(imgBotBarSearch);

			// On non-iOS platforms 0.5 centres the search container exactly; iOS shifts it to
			// 0.52.
			double Width = Device.RuntimePlatform == Device.iOS ? 0.52 : 0.5;
			AbsoluteLayout.SetLayoutBounds(alBotBarSearchNotifications, new Rectangle(Width, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alBotBarSearchNotifications, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alBotBarSearchNotifications);
			#endregion

			#region nachrichtencenter button
			// The notification button needs a non-WPF platform, IfVersionId of at least 300 and no
			// kiosk; kiosks may get the language switch below in the same 0.75 slot instead.
			if (Device.RuntimePlatform != Device.WPF && Gem2GoHttpConnection.IfVersionId >= 300 && App.KioskGnr == 0)
			{
				alNotification = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
				alNotification.GestureRecognizers.Add(tgrCall);

				imgBotBarNotificationCenter = new IconImage(FontAwesome.FAEnvelope, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.NotificationCenter);
				// Starts with the inactive colour; SetBarButtons and SetBadge later change its
				// colour, font and glyph.
				imgBotBarNotificationCenter.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
				AbsoluteLayout.SetLayoutBounds(imgBotBarNotificationCenter, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBotBarNotificationCenter, AbsoluteLayoutFlags.PositionProportional);
				imgBotBarNotificationCenter.AltText = AppResourceTexts.sprshownachrichtencenter;
				alNotification.Children.Add(imgBotBarNotificationCenter);
				// Starts hidden, and SetBadge takes its badge-showing branch only while this icon
				// is visible.
				imgBotBarNotificationCenter.IsVisible = false;

				#region notification badge
				// The badge is a circle with the count label centred over it, pinned to the right
				// of the notification container and hidden until SetBadge finds counted items.
				alBadge = new AbsoluteLayout();

				nachrichtenbadge = new CircledImage();
				nachrichtenbadge.SetBinding(CircledImage.FillColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
				LayoutSettings.setLayoutImage(nachrichtenbadge, LayoutSettings.LayoutImage.BadgeIcon);
				AbsoluteLayout.SetLayoutBounds(nachrichtenbadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(nachrichtenbadge, AbsoluteLayoutFlags.PositionProportional);

				lblBadge = new BadgeLabel();
				lblBadge.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
				lblBadge.CustomFont = TextLabel.FontStyle.OpenSansBold;
				lblBadge.HorizontalTextAlignment = TextAlignment.Center;
				lblBadge.VerticalTextAlignment = TextAlignment.Center;
				// Font size scales with the container width against a 640 base: width / 640 × 21 ×
				// 0.875, so width 640 gives 18.375 and width 1280 gives 36.75.
				// LoadBarriereFreiheitsView repeats this formula.
				lblBadge.CustomFontSize = ((LayoutSettings.appContainerWidth / 640) * 21) * 0.875;
				// The label copies the circle's size requests, which setLayoutImage set just
				// above, so this must come after that call.
				lblBadge.HeightRequest = nachrichtenbadge.HeightRequest;
				lblBadge.WidthRequest = nachrichtenbadge.WidthRequest;
				lblBadge.ValueRaisedChanged += (s, e) =>
				{
				};
				AbsoluteLayout.SetLayoutBounds(lblBadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(lblBadge, AbsoluteLayoutFlags.PositionProportional);

				// X 1 pins the badge to the notification container's right edge, beside the
				// centred envelope.
				AbsoluteLayout.SetLayoutBounds(alBadge, new Rectangle(1, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(alBadge, AbsoluteLayoutFlags.PositionProportional);

				alBadge.Children.Add(nachrichtenbadge);
				alBadge.Children.Add(lblBadge);
				alBadge.IsVisible = false;
				alNotification.Children.Add(alBadge);
				#endregion

				// Width is 5% of the container height plus 1.7 badge widths; height 800 and badge
				// width 20 give 40 + 34 = 74, room for the icon and the badge side by side.
				AbsoluteLayout.SetLayoutBounds(alNotification, new Rectangle(0.75, 0, (LayoutSettings.appContainerHeight * 0.05) + (nachrichtenbadge.WidthRequest * 1.7), 1));
				AbsoluteLayout.SetLayoutFlags(alNotification, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

				alBottomBar.Children.Add(alNotification);
			}
			#endregion
			#region bottom bar kiosk modus
			else if (App.KioskGnr > 0)
			{
				// In kiosk mode only FensaRen and FensaRenShell get the language switch in the
				// 0.75 slot; other kiosks leave that slot empty in this layout.
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
				{
					alNotificationSprache = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
					alNotificationSprache.GestureRecognizers.Add(tgrCall);
					// The background is a fixed DarkOrange rather than a theme binding, so it
					// keeps that colour across theme changes.
					alNotificationSprache.BackgroundColor = Color.DarkOrange;

					imgBotBarSwitchLang = new TaggedImage()
					{
						Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("tbilangswitch.png", "tbilangswitch.png", "Assets/tbilangswitch.png")),
						Tag = IconImage.TapImageType.SwitchLanguage
					};
					LayoutSettings.setLayoutImage(imgBotBarSwitchLang, LayoutSettings.LayoutImage.TopBotBarImage);
					AbsoluteLayout.SetLayoutBounds(imgBotBarSwitchLang, new Rectangle(0.5, 0.5, -1, -1));
					AbsoluteLayout.SetLayoutFlags(imgBotBarSwitchLang, AbsoluteLayoutFlags.PositionProportional);
					imgBotBarSwitchLang.AltText = AppResourceTexts.sprlangchange;
					alNotificationSprache.Children.Add(imgBotBarSwitchLang);

					// The slot width equals the image's WidthRequest as set by setLayoutImage, so
					// the slot is exactly as wide as the image.
					AbsoluteLayout.SetLayoutBounds(alNotificationSprache, new Rectangle(0.75, 0, imgBotBarSwitchLang.WidthRequest, 1));
					AbsoluteLayout.SetLayoutFlags(alNotificationSprache, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

					alBottomBar.Children.Add(alNotificationSprache);   
				}
			}
			#endregion

			#region Menu Button rechts
			// Right padding mirrors the left spacing; X 1 puts the container at the bar's right
			// end.
			alImageContainerBotRight = new AbsoluteLayout() { Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0) };
			alImageContainerBotRight.GestureRecognizers.Add(tgrCall);

			// The menu icon is highlighted later by SetBarButtons while settings are active.
			imgMenu = new IconImage(FontAwesome.FABars, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.MenuButton);
			imgMenu.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgMenu, new Rectangle(1, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgMenu, AbsoluteLayoutFlags.PositionProportional);
			imgMenu.AltText = AppResourceTexts.sprshowmenu;
			alImageContainerBotRight.Children.Add(imgMenu);

			// Same width as the centre slots; with X 1 the container's right edge meets the bar's
			// right edge.
			AbsoluteLayout.SetLayoutBounds(alImageContainerBotRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alImageContainerBotRight, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alImageContainerBotRight);
			#endregion

			// The shadow takes the theme's ColorBlack at 30% opacity; on iOS the offset of -1
			// moves it upward above the bar, elsewhere it has no offset.
			var shshadow = new Shade { Opacity = 0.3, BlurRadius = 1f, Offset = new Point(0, Device.RuntimePlatform == Device.iOS ? -1 : 0) };
			shshadow.SetBinding(Shade.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

			// Callers receive this wrapper; the stored fields still point at the elements inside
			// it for later updates.
			var shadows = new Shadows { CornerRadius = 0, Shades = new List<Shade> { shshadow }, Content = alBottomBar };

			return shadows;
		}

		/// <summary>
		/// Builds the layout for every case except the Gem2Go app outside kiosk mode. It has no
		/// world caption, and it spaces the centre slots at 0.33 and 0.66 when no 0.75 slot will
		/// exist, else at 0.25 and 0.5.
		/// </summary>
		View buildBottomBar()
		{
			// As in the app layout, one recognizer serves every container and forwards to
			// OnTapBarClicked.
			TapGestureRecognizer tgrCall = new TapGestureRecognizer();
			tgrCall.Tapped += (s, e) => OnTapBarClicked(s, e);

			alBottomBar = new AbsoluteLayout();
			alBottomBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

			alImageContainerBot = new AbsoluteLayout { Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, 0, 0) };
			alImageContainerBot.GestureRecognizers.Add(tgrCall);

			#region Zurueck Button
			// Through GetView this builder runs only when this pair of conditions is false, so
			// BtnHasBorder stays false and the icons use the regular style.
			bool BtnHasBorder = false;
			if (App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Gem2Go)
			{
				BtnHasBorder = true;
			}
			if (App.KioskGnr > 0)
			{
				// Kiosk layouts show the back chevron in the left container;
				// SetBackButtonAccessibility later toggles its visibility and AltText.
				imgBack = new IconImage(FontAwesome.FAChevronLeft, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, type: IconImage.TapImageType.BackButton);
				imgBack.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(App.ApplicationRunAs == App.AppRunAs.Gem2Go ? "ColorAction" : "ColorNavBarInaktiv"));
				AbsoluteLayout.SetLayoutBounds(imgBack, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBack, AbsoluteLayoutFlags.PositionProportional);
				imgBack.AltText = AppResourceTexts.sprback;
				alImageContainerBot.Children.Add(imgBack);
			}
			else
			{
				#region logo
				// The logo tint uses the same "#000000" replacement as the app layout, with
				// Valvolio and FensaRen overriding the colour pair.
				imgLogo = new CachedImageFF(false, true) { Tag = IconImage.TapImageType.Icon };
				var tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("e00034").ToHex() : Color.White.ToHex() }};
				if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
				{
					tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark ? Color.FromHex("be9e55").ToHex() : Color.FromHex("7f6000").ToHex() }};
				}
				if (App.ApplicationRunAs == App.AppRunAs.FensaRen)
				{
					tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("646F02").ToHex() : Color.White.ToHex() }};
				}
				imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")),
					widthRequest: 0, heightRequest: 0, autodpi: true,
					replaceStringMap: tintColorBlack);
				if (IsBottomSheetAvailable)
				{
					imgLogo.AltText = AppResourceTexts.sprshowmenu;
				}
				else if (App.KioskGnr == 0 && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.CompanyGreen && App.ApplicationRunAs != App.AppRunAs.Company)
				{
					imgLogo.AltText = AppResourceTexts.sprshowfavorit;
				}
				else
				{
					imgLogo.AltText = AppResourceTexts.sprshowstartseite;
				}
				LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
				// Unlike the app layout, the logo sits directly in the left container,
				// left-aligned and vertically centred, without a caption.
				AbsoluteLayout.SetLayoutBounds(imgLogo, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgLogo, AbsoluteLayoutFlags.YProportional);
				imgLogo.IsVisible = true;
				alImageContainerBot.Children.Add(imgLogo);
				#endregion
			}

			// The left container uses the BotTopButtonContainer width, the same as every other
			// slot in this layout.
			AbsoluteLayout.SetLayoutBounds(alImageContainerBot, new Rectangle(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alImageContainerBot, AbsoluteLayoutFlags.HeightProportional);
			alBottomBar.Children.Add(alImageContainerBot);
			#endregion


			#region Karte Button
			alBotBarMapHome = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
			alBotBarMapHome.GestureRecognizers.Add(tgrCall);

			imgBotBarMap = new IconImage(FontAwesome.FAMap, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar, type: IconImage.TapImageType.MapButton);
			imgBotBarMap.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarMap, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarMap, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarMap.AltText = AppResourceTexts.sprshowmap;

			imgBotBarMapActive = new IconImage(FontAwesome.FAMap, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.MapButton);
			AbsoluteLayout.SetLayoutBounds(imgBotBarMapActive, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarMapActive, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarMapActive.AltText = AppResourceTexts.sprclosemap;

			// The three-slot value 0.33 applies when no 0.75 slot will exist: IfVersionId below
			// 300, WPF, or a kiosk other than FensaRen, FensaRenShell and Kommunalmesse. Otherwise
			// 0.25 leaves room for that slot; a Kommunalmesse kiosk, for example, gets 0.25
			// because its logo fills 0.75.
			AbsoluteLayout.SetLayoutBounds(alBotBarMapHome, new Rectangle(Gem2GoHttpConnection.IfVersionId < 300 || Device.RuntimePlatform == Device.WPF || (App.KioskGnr > 0 && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) ? 0.33 : 0.25, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alBotBarMapHome, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alBotBarMapHome);
			// start button
			imgBotBarHome = new IconImage(FontAwesome.FAHome, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.HomeButton);
			imgBotBarHome.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarHome, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarHome, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarHome.AltText = AppResourceTexts.sprshowstartseite;
			alBotBarMapHome.Children.Add(imgBotBarHome);
			imgBotBarHome.IsVisible = false;
			#endregion

			#region suche button
			alBotBarSearchNotifications = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center };
			alBotBarSearchNotifications.GestureRecognizers.Add(tgrCall);

			imgBotBarSearch = new IconImage(FontAwesome.FASearch, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.SearchButton);
			imgBotBarSearch.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgBotBarSearch, new Rectangle(0.5, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgBotBarSearch, AbsoluteLayoutFlags.PositionProportional);
			imgBotBarSearch.AltText = AppResourceTexts.sprshowsearch;
			alBotBarSearchNotifications.Children.Add(imgBotBarSearch);

			// Same condition as the home slot: 0.66 with three slots, 0.5 with four.
			AbsoluteLayout.SetLayoutBounds(alBotBarSearchNotifications, new Rectangle(Gem2GoHttpConnection.IfVersionId < 300 || Device.RuntimePlatform == Device.WPF || (App.KioskGnr > 0 && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.Kommunalmesse && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) ? 0.66 : 0.5, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alBotBarSearchNotifications, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alBotBarSearchNotifications);
			#endregion

			#region nachrichtencenter button
			// Same notification block as the app layout, including the assignments to the static
			// badge fields that SetBadge reads.
			if (Device.RuntimePlatform != Device.WPF && Gem2GoHttpConnection.IfVersionId >= 300 && App.KioskGnr == 0)
			{
				alNotification = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
				alNotification.GestureRecognizers.Add(tgrCall);

				imgBotBarNotificationCenter = new IconImage(FontAwesome.FAEnvelope, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.NotificationCenter);
				imgBotBarNotificationCenter.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
				AbsoluteLayout.SetLayoutBounds(imgBotBarNotificationCenter, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBotBarNotificationCenter, AbsoluteLayoutFlags.PositionProportional);
				imgBotBarNotificationCenter.AltText = AppResourceTexts.sprshownachrichtencenter;
				alNotification.Children.Add(imgBotBarNotificationCenter);
				imgBotBarNotificationCenter.IsVisible = false;

				#region notification badge
				alBadge = new AbsoluteLayout();

				nachrichtenbadge = new CircledImage();
				nachrichtenbadge.SetBinding(CircledImage.FillColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
				LayoutSettings.setLayoutImage(nachrichtenbadge, LayoutSettings.LayoutImage.BadgeIcon);
				AbsoluteLayout.SetLayoutBounds(nachrichtenbadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(nachrichtenbadge, AbsoluteLayoutFlags.PositionProportional);

				lblBadge = new BadgeLabel();
				lblBadge.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
				lblBadge.CustomFont = TextLabel.FontStyle.OpenSansBold;
				lblBadge.HorizontalTextAlignment = TextAlignment.Center;
				lblBadge.VerticalTextAlignment = TextAlignment.Center;
				lblBadge.CustomFontSize = ((LayoutSettings.appContainerWidth / 640) * 21) * 0.875;
				lblBadge.HeightRequest = nachrichtenbadge.HeightRequest;
				lblBadge.WidthRequest = nachrichtenbadge.WidthRequest;
				lblBadge.ValueRaisedChanged += (s, e) =>
				{
				};
				AbsoluteLayout.SetLayoutBounds(lblBadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(lblBadge, AbsoluteLayoutFlags.PositionProportional);

				AbsoluteLayout.SetLayoutBounds(alBadge, new Rectangle(1, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(alBadge, AbsoluteLayoutFlags.PositionProportional);

				alBadge.Children.Add(nachrichtenbadge);
				alBadge.Children.Add(lblBadge);
				alBadge.IsVisible = false;
				alNotification.Children.Add(alBadge);
				#endregion

				AbsoluteLayout.SetLayoutBounds(alNotification, new Rectangle(0.75, 0, (LayoutSettings.appContainerHeight * 0.05) + (nachrichtenbadge.WidthRequest * 1.7), 1));
				AbsoluteLayout.SetLayoutFlags(alNotification, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

				alBottomBar.Children.Add(alNotification);
			}
			#endregion
			#region bottom bar kiosk modus
			else if (App.KioskGnr > 0 && (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell))
			{
				// FensaRen and FensaRenShell kiosks get the language switch at 0.75, here without
				// the DarkOrange background the app layout sets.
				alNotificationSprache = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
				alNotificationSprache.GestureRecognizers.Add(tgrCall);

				imgBotBarSwitchLang = new TaggedImage()
				{
					Source = ImageSource.FromFile(DeviceExtensions.OnPlatform("tbilangswitch.png", "tbilangswitch.png", "Assets/tbilangswitch.png")),
					Tag = IconImage.TapImageType.SwitchLanguage
				};
				LayoutSettings.setLayoutImage(imgBotBarSwitchLang, LayoutSettings.LayoutImage.TopBotBarImage);
				AbsoluteLayout.SetLayoutBounds(imgBotBarSwitchLang, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBotBarSwitchLang, AbsoluteLayoutFlags.PositionProportional);
				imgBotBarSwitchLang.AltText = AppResourceTexts.sprlangchange;
				alNotificationSprache.Children.Add(imgBotBarSwitchLang);

				AbsoluteLayout.SetLayoutBounds(alNotificationSprache, new Rectangle(0.75, 0, imgBotBarSwitchLang.WidthRequest, 1));
				AbsoluteLayout.SetLayoutFlags(alNotificationSprache, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

				alBottomBar.Children.Add(alNotificationSprache);
			}
			else if (App.KioskGnr > 0 && App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
			{
				// Kommunalmesse kiosks show the logo in the 0.75 slot instead; assigning imgLogo
				// here means SetBarButtons later retints this logo.
				var alLogoContainer = new AbsoluteLayout() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
				alLogoContainer.GestureRecognizers.Add(tgrCall);

				imgLogo = new CachedImageFF(false, true) { Tag = IconImage.TapImageType.Icon };
				// Only the default colour pair is used, since the run mode here is Kommunalmesse
				// and the Valvolio and FensaRen overrides cannot apply.
				var tintColorBlack = new Dictionary<string, string>() {{ "#000000", ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("e00034").ToHex() : Color.White.ToHex() }};
				imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")),
					widthRequest: 0, heightRequest: 0, autodpi: true,
					replaceStringMap: tintColorBlack);
				imgLogo.AltText = AppResourceTexts.sprshowstartseite;
				LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
				AbsoluteLayout.SetLayoutBounds(imgLogo, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgLogo, AbsoluteLayoutFlags.YProportional);
				imgLogo.IsVisible = true;
				alLogoContainer.Children.Add(imgLogo);

				// The slot width is the logo's WidthRequest from setLayoutImage.
				AbsoluteLayout.SetLayoutBounds(alLogoContainer, new Rectangle(0.75, 0, imgLogo.WidthRequest, 1));
				AbsoluteLayout.SetLayoutFlags(alLogoContainer, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

				alBottomBar.Children.Add(alLogoContainer);
			}
			#endregion

			#region Menu Button rechts
			// The menu container is built the same way in both layouts.
			alImageContainerBotRight = new AbsoluteLayout() { Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0) };
			alImageContainerBotRight.GestureRecognizers.Add(tgrCall);

			imgMenu = new IconImage(FontAwesome.FABars, !BtnHasBorder ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar, type: IconImage.TapImageType.MenuButton);
			imgMenu.fIcon.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorNavBarInaktiv"));
			AbsoluteLayout.SetLayoutBounds(imgMenu, new Rectangle(1, 0.5, -1, -1));
			AbsoluteLayout.SetLayoutFlags(imgMenu, AbsoluteLayoutFlags.PositionProportional);
			imgMenu.AltText = AppResourceTexts.sprshowmenu;
			alImageContainerBotRight.Children.Add(imgMenu);

			AbsoluteLayout.SetLayoutBounds(alImageContainerBotRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
			AbsoluteLayout.SetLayoutFlags(alImageContainerBotRight, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);

			alBottomBar.Children.Add(alImageContainerBotRight);
			#endregion

			// Same shadow as the app layout, but with zero offset on every platform.
			var shshadow = new Shade { Opacity = 0.3, BlurRadius = 1f, Offset = new Point(0, 0) };
			shshadow.SetBinding(Shade.ColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));

			var shadows = new Shadows { CornerRadius = 0, Shades = new List<Shade> { shshadow }, Content = alBottomBar };

			return shadows;
		}

        public void SetBindingContext(object context) {
		}

        /// <summary>
        /// Reapplies sizes, fonts, paddings and positions after LayoutSettings values change, using
        /// the same values the builders used so a refreshed bar matches a fresh build. Each element
        /// is null-checked because which ones exist depends on the layout GetView built.
        /// </summary>
        public void LoadBarriereFreiheitsView() {
			// The icon size is read once from the bottom-bar icon layout and shared by home,
			// search, menu, notification and the kiosk back icon.
			var OptimalFontSizeIcon = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar);

			// Home and search are also re-centred inside their own bounds after the size change.
			if (imgBotBarHome != null)
			{
				imgBotBarHome.fIcon.CustomFontSize = OptimalFontSizeIcon.CustomFontSize;
				imgBotBarHome.fIcon.VerticalTextAlignment = TextAlignment.Center;
				imgBotBarHome.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			}

			if (imgBotBarSearch != null)
			{
				imgBotBarSearch.fIcon.CustomFontSize = OptimalFontSizeIcon.CustomFontSize;
				imgBotBarSearch.fIcon.VerticalTextAlignment = TextAlignment.Center;
				imgBotBarSearch.fIcon.HorizontalTextAlignment = TextAlignment.Center;
			}

			// The menu icon only needs the new size; its alignment stays as built.
			if (imgMenu != null)
			{
				imgMenu.fIcon.CustomFontSize = OptimalFontSizeIcon.CustomFontSize;
			}

			// The kiosk back button takes the bottom-bar icon size; otherwise the back-button
			// layout size applies.
			if (imgBack != null)
			{
				if (App.KioskGnr > 0)
				{
					imgBack.fIcon.CustomFontSize = OptimalFontSizeIcon.CustomFontSize;
				}
				else
				{
					imgBack.fIcon.CustomFontSize = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton).CustomFontSize;
				}
				imgBack.fIcon.VerticalTextAlignment = TextAlignment.Center;
				AbsoluteLayout.SetLayoutBounds(imgBack, new Rectangle(0, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBack, AbsoluteLayoutFlags.PositionProportional);
			}

            // The notification icon is resized and re-centred in its container.
            if(imgBotBarNotificationCenter != null) {
				imgBotBarNotificationCenter.fIcon.CustomFontSize = OptimalFontSizeIcon.CustomFontSize;
				imgBotBarNotificationCenter.fIcon.VerticalTextAlignment = TextAlignment.Center;
				AbsoluteLayout.SetLayoutBounds(imgBotBarNotificationCenter, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBotBarNotificationCenter, AbsoluteLayoutFlags.PositionProportional);
			}

			// The image is re-added only if it is not already a child, so repeated calls do not
			// add it twice.
			if (imgBotBarSwitchLang != null && alNotificationSprache != null)
			{
				LayoutSettings.setLayoutImage(imgBotBarSwitchLang, LayoutSettings.LayoutImage.TopBotBarImage);
				AbsoluteLayout.SetLayoutBounds(imgBotBarSwitchLang, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(imgBotBarSwitchLang, AbsoluteLayoutFlags.PositionProportional);
				imgBotBarSwitchLang.AltText = AppResourceTexts.sprlangchange;
				if (!alNotificationSprache.Children.Contains(imgBotBarSwitchLang))
					alNotificationSprache.Children.Add(imgBotBarSwitchLang);
				AbsoluteLayout.SetLayoutBounds(alNotificationSprache, new Rectangle(0.75, 0, imgBotBarSwitchLang.WidthRequest, 1));
				AbsoluteLayout.SetLayoutFlags(alNotificationSprache, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);
			}
            
			// The circle is resized first and its new size requests are then copied to the label,
			// matching the build order.
			if (nachrichtenbadge != null)
			{
				LayoutSettings.setLayoutImage(nachrichtenbadge, LayoutSettings.LayoutImage.BadgeIcon);
				AbsoluteLayout.SetLayoutBounds(nachrichtenbadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(nachrichtenbadge, AbsoluteLayoutFlags.PositionProportional);
				if (lblBadge != null)
				{
					lblBadge.CustomFontSize = ((LayoutSettings.appContainerWidth / 640) * 21) * 0.875;
					lblBadge.HeightRequest = nachrichtenbadge.HeightRequest;
					lblBadge.WidthRequest = nachrichtenbadge.WidthRequest;
				}
				AbsoluteLayout.SetLayoutBounds(lblBadge, new Rectangle(0.5, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(lblBadge, AbsoluteLayoutFlags.PositionProportional);

				AbsoluteLayout.SetLayoutBounds(alBadge, new Rectangle(1, 0.5, -1, -1));
				AbsoluteLayout.SetLayoutFlags(alBadge, AbsoluteLayoutFlags.PositionProportional);
			}

            // The width follows the layout that was built: BotButtonBonusWorldContainer for the
            // Gem2Go app layout, BotTopButtonContainer otherwise.
            if (alImageContainerBot != null) {
                alImageContainerBot.Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0, 0, 0);
                AbsoluteLayout.SetLayoutBounds(alImageContainerBot, new Rectangle(0, 0, LayoutSettings.getLayoutWidth(IsGem2GoMobileApp ? LayoutSettings.LayoutWidth.BotButtonBonusWorldContainer : LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
                AbsoluteLayout.SetLayoutFlags(alImageContainerBot, AbsoluteLayoutFlags.HeightProportional);
            }

            // The right container regains its padding and right-edge placement.
            if (alImageContainerBotRight != null) {
                alImageContainerBotRight.Padding = new Thickness(0, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0);
                AbsoluteLayout.SetLayoutBounds(alImageContainerBotRight, new Rectangle(1, 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
                AbsoluteLayout.SetLayoutFlags(alImageContainerBotRight, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);
            }

			// Recomputes the home slot X: 0.28 (0.3 on iOS) in the app layout, otherwise 0.33 or
			// 0.25 depending on the three-slot test.
			if (alBotBarMapHome != null)
			{
				AbsoluteLayout.SetLayoutBounds(alBotBarMapHome, new Rectangle(IsGem2GoMobileApp ? (Device.RuntimePlatform == Device.iOS ? 0.3 : 0.28) : (Gem2GoHttpConnection.IfVersionId < 300 || Device.RuntimePlatform == Device.WPF || (App.KioskGnr > 0 && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) ? 0.33 : 0.25), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
				AbsoluteLayout.SetLayoutFlags(alBotBarMapHome, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);
			}

			// Recomputes the search slot X: 0.5 (0.52 on iOS) in the app layout, otherwise 0.66 or
			// 0.5.
			if (alBotBarSearchNotifications != null)
			{
				AbsoluteLayout.SetLayoutBounds(alBotBarSearchNotifications, new Rectangle(IsGem2GoMobileApp ? (Device.RuntimePlatform == Device.iOS ? 0.52 : 0.5) : (Gem2GoHttpConnection.IfVersionId < 300 || Device.RuntimePlatform == Device.WPF || (App.KioskGnr > 0 && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell) ? 0.66 : 0.5), 0, LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.BotTopButtonContainer), 1));
				AbsoluteLayout.SetLayoutFlags(alBotBarSearchNotifications, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);
			}

            // The container height becomes the icon's font size before the width is recomputed
            // with the 5% height plus 1.7 badge widths formula; nachrichtenbadge is built in the
            // same block as alNotification.
            if (alNotification != null)
            {
				if (imgBotBarNotificationCenter != null) {
					alNotification.HeightRequest = imgBotBarNotificationCenter.fIcon.CustomFontSize;
				}
                AbsoluteLayout.SetLayoutBounds(alNotification, new Rectangle(0.75, 0, (LayoutSettings.appContainerHeight * 0.05) + (nachrichtenbadge.WidthRequest * 1.7), 1));
                AbsoluteLayout.SetLayoutFlags(alNotification, AbsoluteLayoutFlags.HeightProportional | AbsoluteLayoutFlags.XProportional);
            }
        }

        /// <summary>
        /// Hiding the back button also clears its AltText so a screen reader has nothing to
        /// announce; showing it restores the back text.
        /// </summary>
        public void SetBackButtonAccessibility(bool isVisible) {
			if (imgBack != null)
			{
				imgBack.IsVisible = isVisible;
				imgBack.AltText = imgBack.IsVisible ? AppResourceTexts.sprback : null;
			}
        }

        public void UpdateHeader(string HeaderText) {
        }

        /// <summary>
        /// Refreshes visibility only; styling is left to SetBarButtons.
        /// </summary>
        public void UpdateView(bool forceUpdate = false) {
            if (imgBotBarSwitchLang != null)
            {
                // The language switch is hidden whenever the kiosk runs in landscape.
                imgBotBarSwitchLang.IsVisible = !LayoutSettings.isKioskLandscape;
            }

			// Home is shown only when Tools.instanceConfig.Gnr is nonzero, and its accessibility
			// entry and name follow that visibility, so a hidden home button is not announced.
			if (imgBotBarHome != null)
			{
				imgBotBarHome.IsVisible = Tools.instanceConfig.Gnr != 0;
				AutomationProperties.SetIsInAccessibleTree(imgBotBarHome, imgBotBarHome.IsVisible);
				AutomationProperties.SetName(imgBotBarHome, imgBotBarHome.IsVisible ? imgBotBarHome.AltText : null);
			}
        }

        /// <summary>
        /// Restyles every built button for the current screen, then retints the logo, picks the bar
        /// background and refreshes the world caption. Active buttons take ColorAction and the
        /// solid font; inactive ones take the key in strDefaultIconActive and the solid font in the
        /// Gem2Go app, regular otherwise. Home and favourites count as active only while search is
        /// inactive. Buttons missing from the built layout are skipped.
        /// </summary>
        public void SetBarButtons(bool searchInaktiv, bool isSettingsAktiv, bool isNachrichtenCenterAktiv, bool isFavoritenViewAktiv, bool isGemeindeStartAktiv) {
			Color bWorldButtonColor = Tools.GetBonusWorldButtonColor();
			// This key colours the inactive state: ColorNavBarInaktiv, or ColorAction in the
			// Gem2Go app, where active and inactive buttons then share a colour.
			string strDefaultIconActive = "ColorNavBarInaktiv";
			if (App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Gem2Go)
			{
				strDefaultIconActive = "ColorAction";
			}

            if (imgBotBarSearch != null && imgBotBarSearch.fIcon != null) {
                // activeMap is the inverse of searchInaktiv; an active search shows FASearchPlus
                // in the solid font.
                var activeMap = !searchInaktiv;
				var Color = searchInaktiv ? ThemeColor.Instance.GetBinding<ThemeColor>(strDefaultIconActive) : ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction");
				imgBotBarSearch.fIcon.SetBinding(Label.TextColorProperty, Color);
				// The accessibility entry and name follow the icon's current visibility.
				AutomationProperties.SetIsInAccessibleTree(imgBotBarSearch, imgBotBarSearch.IsVisible);
				AutomationProperties.SetName(imgBotBarSearch, imgBotBarSearch.IsVisible ? imgBotBarSearch.AltText : null);

				if (activeMap)
				{
					imgBotBarSearch.fIcon.Text = FontAwesome.FASearchPlus;
					imgBotBarSearch.fIcon.CustomFont = TextLabel.FontStyle.FontAwesomeSolid;
				}
				else
				{
					imgBotBarSearch.fIcon.Text = FontAwesome.FASearch;
					imgBotBarSearch.fIcon.CustomFont = (IsGem2GoMobileApp) ? TextLabel.FontStyle.FontAwesomeSolid : TextLabel.FontStyle.FontAwesomeRegular;
				}
            }

            // The badge circle shares the notification icon's active or inactive colour.
            if (nachrichtenbadge != null) {
				var Color = isNachrichtenCenterAktiv ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction") : ThemeColor.Instance.GetBinding<ThemeColor>(strDefaultIconActive);
				nachrichtenbadge.SetBinding(CircledImage.FillColorProperty, Color);
            }

			// An active notification centre takes ColorAction and the solid font; inactive follows
			// the shared inactive rule.
			if (imgBotBarNotificationCenter != null)
			{
				var Color = isNachrichtenCenterAktiv ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction") : ThemeColor.Instance.GetBinding<ThemeColor>(strDefaultIconActive);
				imgBotBarNotificationCenter.fIcon.SetBinding(Label.TextColorProperty, Color);
				imgBotBarNotificationCenter.fIcon.CustomFont = (isNachrichtenCenterAktiv ? TextLabel.FontStyle.FontAwesomeSolid : (IsGem2GoMobileApp ? TextLabel.FontStyle.FontAwesomeSolid : TextLabel.FontStyle.FontAwesomeRegular));
			}
            
			if (imgBotBarHome != null)
			{
				// Home is highlighted only when the start page is active and search is not;
				// isGemeindeStartAktiv true with searchInaktiv false leaves it inactive.
				var activeGemeindestart = isGemeindeStartAktiv && searchInaktiv;
				var Color = activeGemeindestart ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction") : ThemeColor.Instance.GetBinding<ThemeColor>(strDefaultIconActive);
				imgBotBarHome.fIcon.SetBinding(Label.TextColorProperty, Color);
				imgBotBarHome.fIcon.CustomFont = (activeGemeindestart ? TextLabel.FontStyle.FontAwesomeSolid : (IsGem2GoMobileApp ? TextLabel.FontStyle.FontAwesomeSolid : TextLabel.FontStyle.FontAwesomeRegular));
			}

			// The menu highlight follows isSettingsAktiv alone, independent of the search state.
			if (imgMenu != null)
			{
				var SettingsAktive = isSettingsAktiv;
				var Color = SettingsAktive ? ThemeColor.Instance.GetBinding<ThemeColor>("ColorAction") : ThemeColor.Instance.GetBinding<ThemeColor>(strDefaultIconActive);
				imgMenu.fIcon.SetBinding(Label.TextColorProperty, Color);
				imgMenu.fIcon.CustomFont = (SettingsAktive ? TextLabel.FontStyle.FontAwesomeSolid : (IsGem2GoMobileApp ? TextLabel.FontStyle.FontAwesomeSolid : TextLabel.FontStyle.FontAwesomeRegular));
			}

            if (imgLogo != null) {
                // Favourites count as active only while search is inactive.
                var activeFavoriten = isFavoritenViewAktiv && searchInaktiv;
                // tintColor is the bonus-world button colour in every non-dark theme mode and
                // white in dark mode; it also colours the world caption.
                var tintColor =  (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark) ? bWorldButtonColor.ToHex() : Color.White.ToHex();
                var tintColorBlack = new Dictionary<string, string>() { { "#000000", tintColor } };
                // Valvolio and FensaRen tint the logo with their own colour pair while favourites
                // are active and with ColorNavBarInaktiv otherwise.
                if (App.ApplicationRunAs == App.AppRunAs.Valvolio)
                {
                    tintColorBlack = new Dictionary<string, string>() { { "#000000", activeFavoriten ? (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("7f6000").ToHex() : Color.FromHex("be9e55").ToHex()) : ThemeColor.Instance.ColorNavBarInaktiv.ToHex() } };
                }

                if (App.ApplicationRunAs == App.AppRunAs.FensaRen) 
                {
                    tintColorBlack = new Dictionary<string, string>() { { "#000000", activeFavoriten ? (ThemeColor.Instance.eThemeMode != ThemeColor.ThemeMode.Dark ? Color.FromHex("646F02").ToHex() : Color.White.ToHex()) : ThemeColor.Instance.ColorNavBarInaktiv.ToHex() } };
                }

                // The rendered width is compared with 5% of the container height, 40 for height
                // 800; on a mismatch the size is reapplied, and kiosk landscape then halves both
                // requests, 40 by 40 becoming 20 by 20.
                var popupHeight = LayoutSettings.appContainerHeight * 0.05;
				if (imgLogo.Width != popupHeight)
				{
					LayoutSettings.setLayoutImage(imgLogo, LayoutSettings.LayoutImage.TopBotBarImage);
					if (LayoutSettings.isKioskLandscape)
					{
						imgLogo.WidthRequest = imgLogo.WidthRequest / 2;
						imgLogo.HeightRequest = imgLogo.HeightRequest / 2;
					}
				}

				try
				{
					// In the Gem2Go app with favourites active, the logo loads without the replace
					// map and FFImageLoading transformations style it instead: light mode tints it
					// solid white over a fill of the bonus-world colour, dark mode fills it with
					// tintColor, and both round it with radius 100. Other theme modes keep the
					// current transformations. ReloadImage applies the new list.
					if (activeFavoriten && App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Gem2Go)
					{
						imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")));
						switch (ThemeColor.Instance.eThemeMode)
						{
							case ThemeColor.ThemeMode.Light:
								imgLogo.Transformations = new List<FFImageLoading.Work.ITransformation>() {
									new TintTransformation(Color.White.ToHex()) { EnableSolidColor = true },
									new ColorFillTransformation(bWorldButtonColor.ToHex()),
									new RoundedTransformation(100),
								};
								break;
							case ThemeColor.ThemeMode.Dark:
								imgLogo.Transformations = new List<FFImageLoading.Work.ITransformation>() {
									new ColorFillTransformation(tintColor),
									new RoundedTransformation(100),
								};
								break;
						}
						imgLogo.ReloadImage();
					}
					else
					{
						// Otherwise the tint goes back into the SVG through the replace map; in
						// the Gem2Go app any transformations left from the active state are
						// cleared and the image reloaded so the rounded style disappears.
						imgLogo.Source = new SvgImageSource(ImageSource.FromFile(DeviceExtensions.OnPlatform("tbiLogoSvg.svg", "tbiLogoSvg.svg", "Assets/tbiLogoSvg.svg")),
															widthRequest: 0, heightRequest: 0, autodpi: true,
															replaceStringMap: tintColorBlack);
						if ((App.KioskGnr == 0 && (App.ApplicationRunAs == App.AppRunAs.Gem2Go)) && imgLogo.Transformations != null && imgLogo.Transformations.Any())
						{
							imgLogo.Transformations.Clear();
							imgLogo.ReloadImage();
						}
					}

					// The caption colour follows tintColor in every run mode, including Valvolio
					// and FensaRen whose logo uses its own colours.
					if (_lblWorldLogo != null)
					{
						_lblWorldLogo.TextColor = Color.FromHex(tintColor);
					}
				}
				catch (Exception ex)
				{
				}
            }
            
            // A bonus world in dark mode uses the bonus-world main colour as background; every
            // other case rebinds ColorWhite.
            if(alBottomBar != null) {
                if (Tools.IsBonusWorld && ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark) {
                    alBottomBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBonusWeltMainColor"));
                } else {
                    alBottomBar.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
                }
            }

			if (_lblWorldLogo != null)
			{
				// Same font rule as at build time: 10 or 9 times getFontScaling.
				_lblWorldLogo.CustomFontSize = LayoutSettings.getFontScaling() * ((Tools.eWorlds == Tools.Worlds.Default || Tools.eWorlds == Tools.Worlds.Gemeindekarte) ? 10 : 9);
				string WorldText = "";
				// Bonus, Talberex and Gemeindekarte each have their own caption text; every other
				// world gets the Gemeinde text.
				switch (Tools.eWorlds)
				{
					case Tools.Worlds.Bonus: WorldText = AppResourceTexts.lblFavoriteBonusWorldText; break;
					case Tools.Worlds.Talberex: WorldText = AppResourceTexts.lblTalberexWorldText; break;
					case Tools.Worlds.Gemeindekarte: WorldText = AppResourceTexts.lblGemeindeKarteWorld; break;
					default: WorldText = AppResourceTexts.lblFavoriteGemeindeText; break;
				}
				// On iOS the AltText is updated only when the text actually changes; on other
				// platforms it keeps the value set at build time.
				if (_lblWorldLogo.Text != WorldText && Device.RuntimePlatform == Device.iOS) {
					_lblWorldLogo.AltText = WorldText;
				}

				_lblWorldLogo.Text = WorldText;
			}
		}

		/// <summary>
		/// Recomputes the notification badge from the shared Tools.notifications list, optionally
		/// merging new items first. Nothing happens on WPF. It works on the static fields, so it
		/// always targets the most recently built bar.
		/// </summary>
		public static void SetBadge(bool checkRaise = true, List<notificationItem> newnotifications = null)
		{
			if (Device.RuntimePlatform != Device.WPF)
			{
				// BeginInvokeOnMainThread queues the work because it touches views, so the badge
				// changes after SetBadge has returned.
				Device.BeginInvokeOnMainThread(() =>
				{
					// The badge branch needs the notification icon built and visible plus both
					// badge parts; otherwise the else branch only hides the badge. New items are
					// merged only inside this branch, so a call made while the icon is hidden does
					// not add them to Tools.notifications.
					if (imgBotBarNotificationCenter != null && imgBotBarNotificationCenter.IsVisible && alBadge != null && lblBadge != null)
					{
						try
						{
							// A null or empty list skips the merge. The first batch creates the
							// shared collection; later batches are appended one by one without
							// checking for items already present, so passing the same item twice
							// counts it twice.
							if (newnotifications != null && newnotifications.Any())
							{
								if (Tools.notifications == null)
								{
									Tools.notifications = new ObservableCollection<notificationItem>(newnotifications);
								}
								else
								{
									foreach (var n in newnotifications) { Tools.notifications.Add(n); }
								}
							}
							if (Tools.notifications != null)
							{
								// An item counts if it is unread and both onrAsInt and onrGnrAsInt
								// are set, meaning not int.MinValue, or if its DataRecordId is
								// positive regardless of read state. One unread item with both set
								// plus one read item with DataRecordId 5 gives 2.
								var notificationCount = Tools.notifications.Count(c => (c.onrAsInt != int.MinValue && c.onrGnrAsInt != int.MinValue && !c.Gelesen) || c.DataRecordId > 0);
								if (notificationCount > 0)
								{
									var valueRaise = notificationCount;
									// RaiseValue runs only when checkRaise is true and the count
									// grew from a shown nonzero value, for example from 2 to 5; a
									// first count from 0, an equal count or a drop does not
									// trigger it.
									if (checkRaise && (lblBadge.Value > 0 && lblBadge.Value < valueRaise))
									{
										lblBadge.RaiseValue();
									}

									if (imgBotBarNotificationCenter != null && imgBotBarNotificationCenter.fIcon != null)
									{
										imgBotBarNotificationCenter.fIcon.Text = FontAwesome.FAEnvelopeOpenText;
									}
									// Value keeps the exact count for the next comparison, while
									// Text caps at "9+": 5 shows "5" and 12 shows "9+".
									lblBadge.Value = valueRaise;
									lblBadge.Text = valueRaise > 9 ? "9+" : valueRaise.ToString();
									alBadge.IsVisible = true;
									alBadge.ForceLayout();

									// Returning here skips the reset below, which runs when the
									// list is null or the count is zero.
									return;
								}
							}

							// With no counted items the icon shows FAEnvelope and the badge is
							// hidden.
							if (imgBotBarNotificationCenter != null && imgBotBarNotificationCenter.fIcon != null)
							{
								imgBotBarNotificationCenter.fIcon.Text = FontAwesome.FAEnvelope;
							}
							alBadge.IsVisible = false;
						}
						catch (Exception ex)
						{
						}
					}
					else
					{
						// Even when the badge cannot be updated, an existing badge is hidden and
						// the envelope glyph reset.
						if (alBadge != null)
						{
							if (imgBotBarNotificationCenter != null && imgBotBarNotificationCenter.fIcon != null)
							{
								imgBotBarNotificationCenter.fIcon.Text = FontAwesome.FAEnvelope;
							}
							alBadge.IsVisible = false;
						}
					}
				});
			}
		}

        /// <summary>
        /// Forwards to SwitchContent when it has subscribers; with none the call does nothing.
        /// </summary>
        protected void OnSwitchContent(object sender, EventArgs e) {
            if (SwitchContent != null)
                SwitchContent(sender, e);
        }
        /// <summary>
        /// Every bar container's tap lands here, and the sender is passed on unchanged; with no
        /// subscribers the tap is ignored.
        /// </summary>
        protected void OnTapBarClicked(object sender, EventArgs e) {
            if (TapBarClicked != null)
                TapBarClicked(sender, e);
        }
	}
}
