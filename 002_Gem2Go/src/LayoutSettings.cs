/*
 * Holds the app's layout metrics as shared static state and turns enum-named layout roles into
 * concrete sizes, colors, fonts and styled Xamarin.Forms views. The host sets appContainerWidth
 * and appContainerHeight first, since those setters also reset the raw and current values, and may
 * then set the current size after a rotation, plus reduzeFaktor and fontSkaleFaktor. Most heights,
 * widths and image sizes are fractions of the "reduced" container size, meaning the base size
 * times reduzeFaktor. Label fonts are a base point size times getFontScaling and fontSkaleFaktor,
 * while icon glyph sizes come straight from the container size. Colors come either from
 * per-edition hex tables in getLayoutColor or from bindings to ThemeColor.Instance properties.
 * Every getter reads the statics at call time, and the results are assigned to views as plain
 * numbers, so views built before a change keep their old sizes until they are styled again.
 */
using System;
using Xamarin.Forms;
namespace Gem2Go
{
    /// <summary>
    /// All members are static, so every caller shares one set of container dimensions and factors.
    /// Changing any of them affects every size computed afterwards, on any screen, but not sizes
    /// already assigned to existing views.
    /// </summary>
    public class LayoutSettings {

        /// <summary>
        /// Keys for getLayoutColor. Only the first two members carry explicit values (0 and 1), and
        /// the rest continue implicitly from 2, so inserting a member renumbers every member after
        /// it.
        /// </summary>
        public enum LayoutColor{
            BackgroundTitle1 = 0,
            BackgroundTitle2 = 1,
            BackgroundMenuTop,
            TextColor1,
            TextColor2,
            ImageBorderColor,
            
            TerminFilterAktivTextColor,
            
            ListBackgroundOdd,
            ListBackgroundEven,

            ColorBlack,
            ColorWhite,
            ColorAction,
            ColorSubTitle,
            ColorDetailBackgroundTitle,
            ColorListArrow,
            ColorDetailTextHeader,
            ColorDetailText,
            ColorMainMenuHeader,
            ColorNavBarInaktiv,
            TalberexWeltColor,
            /// <summary>
            /// ThemeStatusDark and TopHeader have no case in any getLayoutColor table, so both come
            /// back as the default white.
            /// </summary>
            ThemeStatusDark,
            TopHeader
        }
        /// <summary>
        /// Keys for getLayoutHeight, where every member has a case. Most cases return a fraction of
        /// the reduced container height; a few return fixed numbers or values derived from the
        /// width or from the font scaling.
        /// </summary>
        public enum LayoutHeight{
            ActionRow,
            TopBottomBar,
            TopBottomBarByOrientation,
            ListImage,
            ListItem,
            ListSpacingTop,
            ImageThird,
            ImageHighLight,
            TitleHighLight,
            DetailImage,
            DetailHeader,
            DropDownItem,
            SearchStack,
            MenuGroupTop,
            MenuGroupBot,
            MenuImage,
            DetailSpacingTop,
            DetailSpacingBot,
            ListSearchBarHeight,
            /// <summary>
            /// For this member getLayoutHeight returns the bare fraction 0.97, not a size scaled
            /// from the container.
            /// </summary>
            HotButton,
            BottomSheetBar,
            ActionSheetBar,
            /// <summary>
            /// Both content image heights resolve to the ListImage height in getLayoutHeight, so
            /// they always equal it.
            /// </summary>
            ContentImageDatumHeight,
            ContentImageBonusContentHeight
        }
        /// <summary>
        /// Keys for both setLayoutImage overloads. The Image overload handles every member. The
        /// CachedImageFF overload has no case for the two MapEditIconPopUp members, so for those it
        /// leaves the image as it was.
        /// </summary>
        public enum LayoutImage
        {
            ListImage,
            ListIcon,
            SubListImage,
            TopBotBarImage,
            ActionGridButton,
            HighLight,
            ActionHotButton,
            ActionHotButtonTransparent,
            MenuItem,
            ExtLogo,
            MapIconsStatic,
            MoreImage,
            BadgeIcon,
            ProImageList,
            ListImageWithCorners,
            MapEditIconPopUpWidth,
            MapEditIconPopUpNormal,
            
        }
        /// <summary>
        /// Keys for getLayoutWidth, where every member has a case. ContentImageDatumFontSize yields
        /// a font size and HotButton the bare fraction 0.95. ListImage is computed from the height,
        /// so it matches LayoutHeight.ListImage.
        /// </summary>
        public enum LayoutWidth{
            ContentSpacingLeft,
            ContentSpacingRight,
            BotTopButtonContainer,
            ActionCol,
            ListImage,
            SubListImage,
            ListIcon,
            ListSwitch,
            ExtLogo,
            ActionGridIconCol,
            ListWidthIcons,
            MenuImage,
            HotButton,
            ListImageWithSpaceing,
            ListImagePlaceholder,
            BotButtonBonusWorldContainer,
            ContentImageDatumWith,
            ContentImageDatumFontSize,
            ContentImageBonusContentWith
        }

        /// <summary>
        /// Styles for getLayoutLabel. Each member has a case there that sets a base font size (12
        /// unless the case changes it), a font face, and sometimes alignment, wrapping and a theme
        /// color binding.
        /// </summary>
        public enum LabelLayout
        {           
            LabelDetailHeaderTitle,            
            LabelDetailHeaderSubTitle,
            LabelDetailAction,           
            LabelDetailTextErklärung,
            LabelDetailHeaderBlock,
            LabelDetailViewText,
            LabelDetailViewTextBold,
            LabelFavoriteView,
            LabelGemeindeStart,
            LabelTopNews,
            LabelInstanceHeader,
            LabelListHeader,
            LabelListItem,   
            LabelListSubItem,
            LabelListSubItemItalic,
            LabelFormInputLabel,
            LabelDropDownItem,
            LabelMenuGroup,
            LabelMenuItem,
            LabelFotoOverlay,
            LabelListDateItem,            
            LabelGemeindeStartEntdecken,
            LabelGemeindeStartTopUsed,
            LabelDetailViewTable,
            LabelDetailViewTableBold,
            LabelNotificationBadge,
            LabelNotificationTitle,
            LabelNotificationSubTitle,
            LabelNotificationDate,
            LabelNotificationText,
            LabelFontAwesomeRegularSubList,
            LabelFontAwesomeSolidSubList,
            LabelFontAwesomeSolidActionStar,
            LabelRatingHeader,
            LabelRatingText,
            LabelRatingSolidStar,
            LabelListRankingItem,
            LabelKioskGemeindeName,
            LabelQrCodeScanner,
            LabelFilterActionLarger,
            LabelMainMenuGroup,
            LabelMainMenuItem,
            LabelMainMenuText,
            LabelActionSubmit,
            LabelGemeindeStartWetter,
            LabelHighlightHeaderTitle,
            LabelHighlightHeaderSubTitle,
            LabelDetailViewTextBoldLinkerPopup,
            LabelStatusBar,
            LabelListItemWorlds,
            LabelListCoins,
            LabelListItemTopRight,
            LabelListItemContentDatum,
            
            LabelDetailHeaderTitleBonus,
            LabelDetailHeaderSubTitleBonus,            
            LabelDetailHeaderBlockFrameBonus,
            LabelDetailHeaderBlockBonus,
            LabelGemeindeBonusweltLogo,

            LabelActionInfoSheetMeldung,
            LabelBonusworldHeaderDetails,
            LabelActionInfoSheetMeldungRegular,
            LabelActionInfoSheetMeldungBig,
            LabelActionInfoSheetMeldungSmall,
            LabelListHeaderTitleBonus,
            LabelKioskVeranstaltungHeader,
            LabelKioskScreensaverVeranstaltungHeader,
            LabelViewHeadline,
            LabelViewText,
            LabelViewLabel
        }

        /// <summary>
        /// Styles for getFontAwesomeIconsLabel. Light, Regular or Solid in a name selects the
        /// matching FontAwesome face, except for RegularMenuArrow, which uses the solid face. Sizes
        /// come straight from container dimensions or fixed numbers, not from getFontScaling.
        /// </summary>
        public enum IconTextLabelLayout
        {
            IconTextLabelFontAwesomeLightBottomBar,
            IconTextLabelFontAwesomeRegularBottomBar,
            IconTextLabelFontAwesomeSolidBottomBar,
            IconTextLabelFontAwesomeLightSettings,
            IconTextLabelFontAwesomeLightSettingIcon,
            IconTextLabelFontAwesomeLightSettingIconAktiv,
            IconTextLabelFontAwesomeRegularBackButton,
            IconTextLabelFontAwesomeSolidAction,
            IconTextLabelFontAwesomeRegularAction,
            IconTextLabelFontAwesomeLightAction,
            IconTextLabelFontAwesomeRegularBigAction,
            IconTextLabelFontAwesomeSolidBigAction,
            IconTextLabelFontAwesomeLightBigAction,
            IconTextLabelFontAwesomeRegularListIcon,
            IconTextLabelFontAwesomeSolidListIcon,
            IconTextLabelFontAwesomeLightListIcon,
            IconTextLabelFontAwesomeRegularListIconLarge,
            IconTextLabelFontAwesomeSolidListIconLarge,
            IconTextLabelFontAwesomeLightListIconLarge,
            IconTextLabelFontAwesomeLightActionClose,
            IconTextLabelFontAwesomeSolidActionClose,
            IconTextLabelFontAwesomeRegularActionRight,
            IconTextLabelFontAwesomeRegularActionGridIcon,
            IconTextLabelFontAwesomeSolidActionGridIcon,
            IconTextLabelFontAwesomeLightActionGridIcon,
            IconTextLabelFontAwesomeRegularMapIconStatic,
            IconTextLabelFontAwesomeSolidMapIconStatic,
            IconTextLabelFontAwesomeLightMapIconStatic,
            IconTextLabelFontAwesomeRegularMapEditIconPopUpWidth,
            IconTextLabelFontAwesomeRegularMapEditIconPopUpNormal,
            IconTextLabelFontAwesomeLightBigIcon,
            IconTextLabelFontAwesomeRegularMenuArrow,
            IconTextLabelFontAwesomeRegularLoginIcon,
            IconTextLabelFontAwesomeLightActionInfoSheetMeldungIcon,
            IconTextLabelFontAwesomeSolidNFCIcon
        }

        /// <summary>
        /// Base width as last set through appContainerWidth, before reduzeFaktor. It starts at 1,
        /// so anything sized before the host sets a real width gets a very small but non-zero
        /// value.
        /// </summary>
        private static double _appContainerWidth = 1;
        /// <summary>
        /// Copy of the base width read by appContainerWidthWithoutFaktor and by
        /// getFontScaling(true). Only the appContainerWidth setter writes it.
        /// </summary>
        private static double _appContainerWidthWithoutFaktor = 1;
        /// <summary>
        /// Width for the present orientation. 0 means not set, and the current-width getters then
        /// fall back to _appContainerWidth. The appContainerWidth setter overwrites this field, so
        /// a distinct current width must be set after the base width.
        /// </summary>
        private static double _appContainerWidthCurrent = 0;        
        /// <summary>
        /// Height counterparts of the three width fields, with the same starting values, the same
        /// 0-means-unset fallback and the same write order.
        /// </summary>
        private static double _appContainerHeight = 1;
        private static double _appContainerHeightWithoutFaktor = 1;
        private static double _appContainerHeightCurrent = 0;
        /// <summary>
        /// Shrink factor applied by the container getters: 1 leaves sizes as set, and 0.8 makes
        /// them 80 %. It also drives the margin, translation and percentage values below.
        /// </summary>
        private static double _reduzeFaktor = 1;
        private static double _appDisplayDensity = 1;
        /// <summary>
        /// Extra multiplier for label fonts in getLayoutLabel, for getWebRendererFontsize and for
        /// LayoutWidth.ContentImageDatumFontSize. Icon labels from getFontAwesomeIconsLabel don't
        /// use it.
        /// </summary>
        private static double _fontSkaleFaktor = 1;

        /// <summary>
        /// Reading returns the base width times reduzeFaktor, so 1000 set at a factor of 0.8 reads
        /// as 800. Writing stores the raw value in all three width fields, which also discards any
        /// current width set earlier.
        /// </summary>
        public static double appContainerWidth{
            get
            {
                return _appContainerWidth * reduzeFaktor;
            }
            set
            {               
                _appContainerWidthWithoutFaktor = _appContainerWidthCurrent = _appContainerWidth = value;
            }
        }
        
        /// <summary>
        /// The last width passed to appContainerWidth, unaffected by reduzeFaktor and by later
        /// appContainerWidthCurrent writes.
        /// </summary>
        public static double appContainerWidthWithoutFaktor
        {
            get
            {
                return _appContainerWidthWithoutFaktor;
            }
        }

        /// <summary>
        /// Width for the present orientation, not reduced. A stored value of 0 or less, including
        /// the initial 0, reads back as the base width. The setter changes only this field, so
        /// orientation checks, menuFaktor, margins and translations follow it, while the
        /// percentage-based sizes keep using the base width.
        /// </summary>
        public static double appContainerWidthCurrent
        {
            get
            {
                return _appContainerWidthCurrent > 0? _appContainerWidthCurrent : _appContainerWidth;
                            
            }
            set
            {                                
                _appContainerWidthCurrent =  value;
            }
        }

        /// <summary>
        /// Current width, with the same fallback, times reduzeFaktor: a current width of 1200 at a
        /// factor of 0.75 gives 900.
        /// </summary>
        public static double appContainerWidthCurrentWithFaktor{
            get{
                return (_appContainerWidthCurrent > 0? _appContainerWidthCurrent : _appContainerWidth) * reduzeFaktor;
            }
        }


        /// <summary>
        /// Same scheme as appContainerWidth: the value is reduced on read, and a write resets the
        /// raw and current heights too. Nearly every height, and many image and icon sizes below,
        /// are fractions of this reduced value.
        /// </summary>
        public static double appContainerHeight{
            get
            {
                return _appContainerHeight * reduzeFaktor;
            }
            set
            {                
                _appContainerHeightWithoutFaktor = _appContainerHeightCurrent = _appContainerHeight = value;
            }
        }
        
        /// <summary>
        /// Last height passed to appContainerHeight, without reduzeFaktor. Nothing else writes it.
        /// </summary>
        public static double appContainerHeightWithoutFaktor
        {
            get
            {
                return _appContainerHeightWithoutFaktor;
            }
        }

        /// <summary>
        /// Height for the present orientation, falling back to the base height when the stored
        /// value is 0 or less. Setting it leaves the base height alone.
        /// </summary>
        public static double appContainerHeightCurrent
        {
            get
            {
                return _appContainerHeightCurrent > 0 ? _appContainerHeightCurrent : _appContainerHeight;
            }
            set
            {
                _appContainerHeightCurrent = value;
            }

        }

        /// <summary>
        /// Current height, with the same fallback, times reduzeFaktor: 2000 at 0.8 gives 1600.
        /// </summary>
        public static double appContainerHeightCurrentWithFaktor{
            get{
                return (_appContainerHeightCurrent > 0 ? _appContainerHeightCurrent : _appContainerHeight) * reduzeFaktor;
            }
        }

        /// <summary>
        /// Twice the larger current side, not reduced: 1080 by 1920 gives 3840. Whenever both
        /// current sides are positive, this exceeds each of them.
        /// </summary>
        public static double appContainerOutOfBounds {
            get{
                return 2 * (appContainerHeightCurrent > appContainerWidthCurrent ? appContainerHeightCurrent : appContainerWidthCurrent);
            }
        }

        /// <summary>
        /// The reduced container width in percent of the full width (reduzeFaktor 0.8 gives 80).
        /// </summary>
        public static double appContainerWidthProcentual { get { return reduzeFaktor * 100; } }

        /// <summary>
        /// Half the width a reduced container leaves free, as a side margin.
        /// </summary>
        public static double appContainerMarginLeftRight { get { return (appContainerWidthCurrent - appContainerWidthCurrentWithFaktor) / 2; } }

        /// <summary>
        /// Read from the theme on every access rather than bound, so a caller holds whatever color
        /// was current when it asked.
        /// </summary>
        public static Color appContainerColor { get { return ThemeColor.Instance.ColorBackgroundEven; } }

        /// <summary>
        /// There is no range check. A factor of 0 collapses every reduced size to 0. Above 1, the
        /// reduced sizes grow and appContainerMarginLeftRight and the two translations turn
        /// negative.
        /// </summary>
        public static double reduzeFaktor{
            get{
                return _reduzeFaktor;
            }
            set {
                _reduzeFaktor = value;
            }
        }

        /// <summary>
        /// Horizontal offset equal to the width the reduction removes, based on the unreduced
        /// current width: 1000 at 0.8 gives 200, which is twice appContainerMarginLeftRight.
        /// </summary>
        public static double MainTranslationX
        {
            get
            {
                return ((1 - _reduzeFaktor) * appContainerWidthCurrent);                
            }
        }

        /// <summary>
        /// Vertical counterpart, using the current height: 2000 at a factor of 0.8 gives 400.
        /// </summary>
        public static double MainTranslationY
        {
            get
            {                                     
                return ((1 - _reduzeFaktor) * appContainerHeightCurrent);                                
            }
        }
        /// <summary>
        /// True only when App.KioskGnr is above 0 and the current width is strictly greater than
        /// the current height. It shrinks menuFaktor and halves
        /// LayoutHeight.TopBottomBarByOrientation.
        /// </summary>
        public static bool isKioskLandscape{
            get{
                return (App.KioskGnr > 0 && appContainerHeightCurrent < appContainerWidthCurrent);
            }
        }

        /// <summary>
        /// Strictly wider than tall, so a square container counts as portrait. Before any size is
        /// set, both current values fall back to 1, so this is false.
        /// </summary>
        public static bool isLandscape{
            get{
                return (appContainerHeightCurrent < appContainerWidthCurrent);
            }
        }

        public static double appDisplayDensity{
            get{
                return _appDisplayDensity;
            }
            set {
                _appDisplayDensity = value;               
            }
        }

        /// <summary>
        /// Plain storage. A new value takes effect the next time a label or font size is computed,
        /// not on labels already built.
        /// </summary>
        public static double fontSkaleFaktor{
            get{
                return _fontSkaleFaktor;
            }
            set {
                _fontSkaleFaktor = value;               
            }
        }

        /// <summary>
        /// Share of the reduced current width: 30 % in kiosk landscape, 66 % otherwise. At a width
        /// of 1000 and factor 1, that is 300 or 660.
        /// </summary>
        public static double menuFaktor
        {
            get
            {                              
                return isKioskLandscape ? appContainerWidthCurrentWithFaktor * 0.3 : appContainerWidthCurrentWithFaktor * 0.66;
            }
        }

        #region Images

        /// <summary>
        /// Sets the requested size, and for most modes the aspect, of a plain or circled image.
        /// Sizes are read from the reduced container size at call time and assigned as numbers, so
        /// they don't follow later rotation or factor changes; calling again resizes the image.
        /// Modes that set no Aspect keep whatever the image had, and only the CircledImage checks
        /// touch border or fill colors.
        /// </summary>
        public static void setLayoutImage(Xamarin.Forms.Image img, LayoutImage mode){                            
            switch(mode){
                case LayoutImage.ExtLogo:
                    // A quarter of the reduced width, capped at 300, with half that height: width
                    // 800 gives 200 by 100, and width 1600 hits the cap at 300 by 150.
                    img.WidthRequest = Math.Min(300, appContainerWidth * 0.25);
                    img.HeightRequest = img.WidthRequest / 2;
                    img.Aspect = Aspect.AspectFit;
                    break;
                case LayoutImage.SubListImage:
                    // A fixed 70 by 70, regardless of screen size or reduzeFaktor.
                    img.WidthRequest = 70;
                    img.HeightRequest = 70;
                    // Only a CircledImage has a border color. For a plain Image the type test
                    // fails and the cast is skipped.
                    if(img is CircledImage)
                    {
                        ((CircledImage)img).BorderColor = Color.Black;
                    }                    
                    img.Aspect = Aspect.AspectFill;
                    break;
                case LayoutImage.ListImage:                    
                    // 11 % of the reduced height, cut to a whole number by the int cast: height
                    // 1920 gives 211.2, so 211. LayoutHeight.ListImage and LayoutWidth.ListImage
                    // use the same formula, so rows, columns and images agree.
                    img.WidthRequest = (int)(appContainerHeight * 0.11);
                    img.HeightRequest = (int)(appContainerHeight * 0.11);
                    if(img is CircledImage){
                        ((CircledImage)img).BorderColor = Color.Black;
                    }                    
                    img.Aspect = Aspect.AspectFill;

                    break;
                case LayoutImage.ListImageWithCorners:
                    // 6 % of the reduced height here, while the CachedImageFF overload uses 10 %
                    // for the same mode; height 1920 gives 115.
                    img.WidthRequest = (int)(appContainerHeight * 0.06);
                    img.HeightRequest = (int)(appContainerHeight * 0.06);
                    if (img is CircledImage)
                    {
                        ((CircledImage)img).BorderColor = Color.Black;
                    }
                    img.Aspect = Aspect.AspectFill;

                    break;
                case LayoutImage.TopBotBarImage:
                    // Square, at 5 % of the reduced height.
                    img.WidthRequest = appContainerHeight * 0.05;
                    img.HeightRequest = img.WidthRequest;
                    break;
                case LayoutImage.ListIcon:                    
                    // The chained assignment gives width and height the same 2.9 % of the reduced
                    // height. The list icon glyphs in getFontAwesomeIconsLabel use the same 2.9 %
                    // as their font size.
                    img.WidthRequest = img.HeightRequest = appContainerHeight * 0.029;
                    break;
                case LayoutImage.MenuItem:
                    // A fifth of the reduced width, capped at 160 and truncated: width 600 gives
                    // 120, and width 1080 gives 216, capped to 160. LayoutHeight.MenuImage caps at
                    // 200 instead.
                    int len = (int)Math.Min(appContainerWidth / 5, 160);                    
                    img.WidthRequest = len;
                    img.HeightRequest = len;
                    
                    break;
                case LayoutImage.ActionGridButton:
                    img.Aspect = Aspect.AspectFit;                    
                    // Square at 4.1 % of the reduced height, fitted without cropping.
                    img.WidthRequest = img.HeightRequest = appContainerHeight * 0.041;
                    break;
                
                case LayoutImage.HighLight:
                    img.Aspect = Aspect.AspectFill;
                    // Full reduced width and 22 % of the reduced height, cropped to fill. This is
                    // the same height as LayoutHeight.ImageHighLight.
                    img.HeightRequest = appContainerHeight * 0.22;
                    img.WidthRequest = appContainerWidth; 
                    break;
                
                case LayoutImage.ActionHotButton:
                    img.Aspect = Aspect.AspectFit;
                    // Square, sized at 13.6 % of the width: width 1080 gives 146.88. A circled
                    // image is also filled with the theme's action bar color, read once here
                    // rather than bound.
                    img.HeightRequest = appContainerWidth * 0.136;
                    img.WidthRequest = img.HeightRequest; 
                    if(img is CircledImage){
                        ((CircledImage)img).FillColor = ThemeColor.Instance.ColorActionBar;
                    }
                    break;

                case LayoutImage.ActionHotButtonTransparent:
                    img.Aspect = Aspect.AspectFit;
                    // Same size as ActionHotButton; only the circle fill differs, being
                    // transparent.
                    img.HeightRequest = appContainerWidth * 0.136;
                    img.WidthRequest = img.HeightRequest;
                    if (img is CircledImage)
                    {
                        ((CircledImage)img).FillColor = Color.Transparent;
                    }
                    break;

                case LayoutImage.MapIconsStatic:
                    img.Aspect = Aspect.AspectFit;
                    // Square at 9 % of the reduced width, with the action bar fill on a circled
                    // image.
                    img.HeightRequest = appContainerWidth * 0.09;
                    img.WidthRequest = img.HeightRequest;
                    if (img is CircledImage)
                    {
                        ((CircledImage)img).FillColor = ThemeColor.Instance.ColorActionBar;
                    }
                    break;
                case LayoutImage.MapEditIconPopUpWidth:
                case LayoutImage.MapEditIconPopUpNormal:
                    // The circle of the map edit popup: 15 % of the width for the wide popup, 25 % otherwise.
                    img.Aspect = Aspect.AspectFit;
                    img.HeightRequest = appContainerWidth * (mode == LayoutImage.MapEditIconPopUpWidth ? 0.15 : 0.25);
                    img.WidthRequest = img.HeightRequest;
                    if (img is CircledImage)
                    {
                        ((CircledImage)img).FillColor = ThemeColor.Instance.ColorActionBar;
                    }
                    break;
                case LayoutImage.MoreImage:                    
                    // Width is 7.5 % of the reduced height and height is two thirds of that:
                    // height 1920 gives 144 by 96.
                    img.WidthRequest = appContainerHeight * 0.075;
                    img.HeightRequest = img.WidthRequest / 1.5;
                    break;

                case LayoutImage.BadgeIcon:
                    // Square at 3 % of the reduced height.
                    img.WidthRequest = appContainerHeight * 0.03;
                    img.HeightRequest = img.WidthRequest;
                    break;
                case LayoutImage.ProImageList:
                    // Both sides come from the width, 8 % by 6 %, a 4:3 box: width 1000 gives 80
                    // by 60.
                    img.WidthRequest = appContainerWidth * 0.08;
                    img.HeightRequest = appContainerWidth  * 0.06;
                    img.Aspect = Aspect.AspectFill;
                    break;

            }
        }

        /// <summary>
        /// Same sizes as the Image overload for the modes both handle, except ListImageWithCorners
        /// at 10 % rather than 6 % of the height. It sets no border or fill colors, and a
        /// MapEditIconPopUp mode matches no case, so nothing changes.
        /// </summary>
        public static void setLayoutImage(CachedImageFF img, LayoutImage mode)
        {
            switch(mode){
                case LayoutImage.ExtLogo:
                    img.WidthRequest = Math.Min(300, appContainerWidth * 0.25);
                    img.HeightRequest = img.WidthRequest / 2;
                    img.Aspect = Aspect.AspectFit;
                    break;
                case LayoutImage.SubListImage:
                    img.WidthRequest = 70;
                    img.HeightRequest = 70;
                    img.Aspect = Aspect.AspectFill;
                    break;
                case LayoutImage.ListImage:
                    img.WidthRequest = (int)(appContainerHeight * 0.11);
                    img.HeightRequest = (int)(appContainerHeight * 0.11);
                    img.Aspect = Aspect.AspectFill;
                    break;
                case LayoutImage.ListImageWithCorners:
                    // 10 % of the reduced height, truncated: height 1920 gives 192.
                    img.WidthRequest = (int)(appContainerHeight * 0.1);
                    img.HeightRequest = (int)(appContainerHeight * 0.1);
                    img.Aspect = Aspect.AspectFill;
                    break;
                case LayoutImage.TopBotBarImage:
                    img.WidthRequest = appContainerHeight * 0.05;
                    img.HeightRequest = img.WidthRequest;
                    break;
                case LayoutImage.ListIcon:                    
                    img.WidthRequest = img.HeightRequest = appContainerHeight * 0.029;
                    break;
                case LayoutImage.MenuItem:
                    // Same fifth-of-width rule and cap of 160 as the Image overload.
                    int len = (int)Math.Min(appContainerWidth / 5, 160);
                    img.WidthRequest = len;
                    img.HeightRequest = len;
                break;
                case LayoutImage.ActionGridButton:
                    img.Aspect = Aspect.AspectFit;
                    img.WidthRequest = img.HeightRequest = appContainerHeight * 0.041;
                    break;
                case LayoutImage.HighLight:
                    img.Aspect = Aspect.AspectFill;
                    img.HeightRequest = appContainerHeight * 0.22;
                    img.WidthRequest = appContainerWidth;
                    break;
                case LayoutImage.ActionHotButton:
                    img.Aspect = Aspect.AspectFit;
                    // With no circle fill to set, the plain and transparent hot button modes size
                    // this image identically.
                    img.HeightRequest = appContainerWidth * 0.136;
                    img.WidthRequest = img.HeightRequest;
                    break;
                case LayoutImage.ActionHotButtonTransparent:
                    img.Aspect = Aspect.AspectFit;
                    img.HeightRequest = appContainerWidth * 0.136;
                    img.WidthRequest = img.HeightRequest;
                    break;

                case LayoutImage.MapIconsStatic:
                    img.Aspect = Aspect.AspectFit;
                    img.HeightRequest = appContainerWidth * 0.09;
                    img.WidthRequest = img.HeightRequest;
                    break;
                case LayoutImage.MoreImage:
                    img.WidthRequest = appContainerHeight * 0.075;
                    img.HeightRequest = img.WidthRequest / 1.5;
                    break;
                case LayoutImage.BadgeIcon:
                    img.WidthRequest = appContainerHeight * 0.03;
                    img.HeightRequest = img.WidthRequest;
                    break;
                case LayoutImage.ProImageList:
                    img.WidthRequest = appContainerWidth * 0.08;
                    img.HeightRequest = appContainerWidth * 0.06;
                    img.Aspect = Aspect.AspectFill;
                    break;
            }
        }

        #endregion

        #region Colors

        /// <summary>
        /// Returns a fixed color for the running edition, chosen first by App.ApplicationRunAs and
        /// then by mode. Across the branches only ImageBorderColor and ColorAction differ; every
        /// other key returns the same hex value in each branch. Any key without a case, such as
        /// ThemeStatusDark or TopHeader, comes back white. Unlike the ThemeColor bindings used
        /// elsewhere, the result is a plain Color value that callers keep until they ask again.
        /// </summary>
        public static Color getLayoutColor(LayoutColor mode)
        {
            // Three AppRunAs values share this first table.
            if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || App.ApplicationRunAs == App.AppRunAs.CompanyGreen)
            {
                switch (mode)
                {
                    case LayoutColor.TextColor1:
                        return Color.FromHex("000000");

                    case LayoutColor.TextColor2:
                        return Color.FromHex("000000");

                    case LayoutColor.BackgroundTitle1:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.BackgroundTitle2:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.BackgroundMenuTop:
                        return Color.FromHex("F6F6F6");

                    // The border and action colors are the only entries whose values change from
                    // one branch to the next.
                    case LayoutColor.ImageBorderColor:
                        return Color.FromHex("9C8C00");                    
                    
                    case LayoutColor.TerminFilterAktivTextColor:
                        return Color.FromHex("FFFFFF");                    
                    
                    case LayoutColor.ListBackgroundEven:
                        return Color.FromHex("f6f6f6");

                    case LayoutColor.ListBackgroundOdd:
                        return Color.FromHex("ededed");
                                        
                    case LayoutColor.ColorWhite:
                        return Color.FromHex("ffffff");

                    case LayoutColor.ColorBlack:
                        return Color.FromHex("000000");

                    case LayoutColor.ColorAction:
                        return Color.FromHex("646F02");
                    
                    case LayoutColor.ColorSubTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailBackgroundTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorListArrow:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorDetailTextHeader:
                        return Color.FromHex("6B6B6B");
                    
                    case LayoutColor.ColorDetailText:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorMainMenuHeader:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorNavBarInaktiv:
                        return Color.FromHex("757575");

                    case LayoutColor.TalberexWeltColor:
                        return Color.FromHex("0076D1");

                    // Reached by ThemeStatusDark, TopHeader, and any key added later without a
                    // case.
                    default:
                        return Color.White;
                }
            }
            else if(App.ApplicationRunAs == App.AppRunAs.Valvolio)
            {
                // Here the border and the action color are the same value.
                switch (mode)
                {
                    case LayoutColor.TextColor1:
                        return Color.FromHex("000000");

                    case LayoutColor.TextColor2:
                        return Color.FromHex("000000");

                    case LayoutColor.BackgroundTitle1:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.BackgroundTitle2:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.BackgroundMenuTop:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.ImageBorderColor:
                        return Color.FromHex("7f6000");                    
                    
                    case LayoutColor.TerminFilterAktivTextColor:
                        return Color.FromHex("FFFFFF");                    
                    
                    case LayoutColor.ListBackgroundEven:
                        return Color.FromHex("f6f6f6");

                    case LayoutColor.ListBackgroundOdd:
                        return Color.FromHex("ededed");
                                        
                    case LayoutColor.ColorWhite:
                        return Color.FromHex("ffffff");

                    case LayoutColor.ColorBlack:
                        return Color.FromHex("000000");

                    case LayoutColor.ColorAction:
                        return Color.FromHex("7f6000");
                    
                    case LayoutColor.ColorSubTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailBackgroundTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorListArrow:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorDetailTextHeader:
                        return Color.FromHex("6B6B6B");
                    
                    case LayoutColor.ColorDetailText:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorMainMenuHeader:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorNavBarInaktiv:
                        return Color.FromHex("757575");

                    case LayoutColor.TalberexWeltColor:
                        return Color.FromHex("0076D1");

                    default:
                        return Color.White;
                }
            }
            else if(App.ApplicationRunAs == App.AppRunAs.IxraLio)
            {
                // In this table the action color matches the final branch, but the border color
                // does not.
                switch (mode)
                {
                    case LayoutColor.TextColor1:
                        return Color.FromHex("000000");

                    case LayoutColor.TextColor2:
                        return Color.FromHex("000000");

                    case LayoutColor.BackgroundTitle1:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.BackgroundTitle2:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.BackgroundMenuTop:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.ImageBorderColor:
                        return Color.FromHex("009BD5");                    
                    
                    case LayoutColor.TerminFilterAktivTextColor:
                        return Color.FromHex("FFFFFF");                    
                    
                    case LayoutColor.ListBackgroundEven:
                        return Color.FromHex("f6f6f6");

                    case LayoutColor.ListBackgroundOdd:
                        return Color.FromHex("ededed");
                                        
                    case LayoutColor.ColorWhite:
                        return Color.FromHex("ffffff");

                    case LayoutColor.ColorBlack:
                        return Color.FromHex("000000");

                    case LayoutColor.ColorAction:
                        return Color.FromHex("b81233");
                    
                    case LayoutColor.ColorSubTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailBackgroundTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorListArrow:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorDetailTextHeader:
                        return Color.FromHex("6B6B6B");
                    
                    case LayoutColor.ColorDetailText:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorMainMenuHeader:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorNavBarInaktiv:
                        return Color.FromHex("757575");

                    case LayoutColor.TalberexWeltColor:
                        return Color.FromHex("0076D1");

                    default:
                        return Color.White;
                }
            }
            else if (App.ApplicationRunAs == App.AppRunAs.Kommunalmesse)
            {
                // Every key in this branch returns the same value as in the final else branch.
                switch (mode)
                {
                    case LayoutColor.TextColor1:
                        return Color.FromHex("000000");

                    case LayoutColor.TextColor2:
                        return Color.FromHex("000000");

                    case LayoutColor.BackgroundTitle1:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.BackgroundTitle2:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.BackgroundMenuTop:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.ImageBorderColor:
                        return Color.FromHex("b71133");

                    case LayoutColor.TerminFilterAktivTextColor:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.ListBackgroundEven:
                        return Color.FromHex("f6f6f6");

                    case LayoutColor.ListBackgroundOdd:
                        return Color.FromHex("ededed");

                    case LayoutColor.ColorWhite:
                        return Color.FromHex("ffffff");

                    case LayoutColor.ColorBlack:
                        return Color.FromHex("000000");

                    case LayoutColor.ColorAction:
                        return Color.FromHex("b81233");

                    case LayoutColor.ColorSubTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailBackgroundTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorListArrow:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorDetailTextHeader:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailText:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorMainMenuHeader:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorNavBarInaktiv:
                        return Color.FromHex("757575");

                    case LayoutColor.TalberexWeltColor:
                        return Color.FromHex("0076D1");

                    default:
                        return Color.White;
                }
            }
            else
            {
                // Every AppRunAs value not tested above uses this table.
                switch (mode)
                {                        
                    case LayoutColor.TextColor1:
                        return Color.FromHex("000000");

                    case LayoutColor.TextColor2:
                        return Color.FromHex("000000");                    

                    case LayoutColor.BackgroundTitle1:
                        return Color.FromHex("FFFFFF");

                    case LayoutColor.BackgroundTitle2:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.BackgroundMenuTop:
                        return Color.FromHex("F6F6F6");

                    case LayoutColor.ImageBorderColor:
                        return Color.FromHex("b71133");
                    
                    case LayoutColor.TerminFilterAktivTextColor:
                        return Color.FromHex("FFFFFF");
                    
                    case LayoutColor.ListBackgroundEven:
                        return Color.FromHex("f6f6f6");

                    case LayoutColor.ListBackgroundOdd:
                        return Color.FromHex("ededed");
                                        
                    case LayoutColor.ColorWhite:
                        return Color.FromHex("ffffff");

                    case LayoutColor.ColorBlack:
                        return Color.FromHex("000000");

                    case LayoutColor.ColorAction:
                        return Color.FromHex("b81233");
                    
                    case LayoutColor.ColorSubTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorDetailBackgroundTitle:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorListArrow:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorDetailTextHeader:
                        return Color.FromHex("6B6B6B");
                    
                    case LayoutColor.ColorDetailText:
                        return Color.FromHex("6B6B6B");

                    case LayoutColor.ColorMainMenuHeader:
                        return Color.FromHex("6b6b6b");

                    case LayoutColor.ColorNavBarInaktiv:
                        return Color.FromHex("757575");

                    case LayoutColor.TalberexWeltColor:
                        return Color.FromHex("0076D1");

                    default:
                        return Color.White;
                }
            }
        }
        #endregion

        #region Button
        /// <summary>
        /// A plain button with a fixed gray background and white text. These are literal colors,
        /// not theme bindings.
        /// </summary>
        public static Button getLayoutButton()
        {
            Button button = new Button
            {

                BackgroundColor = Color.Gray,
                TextColor = Color.White,

            };
            return button;
        }

        public enum ButtonLayout { ButtonFormAusfuehren, ButtonFormChancel }

        /// <summary>
        /// A form button in the action bar colours (TorreviaButton has no other style); the id
        /// becomes its AutomationId and, as a resource name, its text.
        /// </summary>
        public static TorreviaButton getLayoutButton(ButtonLayout mode, string automationId = null)
        {
            // With the default null id, both the constructor and AutomationId receive null.
            return new TorreviaButton(automationId) { AutomationId = automationId };
        }

        public enum FormInputLayout { InputLoginUsername, InputLoginPassword }

        /// <summary>
        /// The user name field takes an e-mail keyboard, the password field hides its input. The id
        /// becomes its AutomationId.
        /// </summary>
        public static TorreviaMaterialTextField getLayoutFormInput(FormInputLayout mode, string automationId = null)
        {
            // The enum has two values, so anything that is not the password mode takes the user
            // name branch.
            TorreviaMaterialTextField input = mode == FormInputLayout.InputLoginPassword
                ? new TorreviaMaterialTextField(AppResourceTexts.frmPassword, isPassword: true)
                : new TorreviaMaterialTextField(AppResourceTexts.frmUserName, keyboardType: Keyboard.Email);
            // A null id sets AutomationId to null.
            input.AutomationId = automationId;
            return input;
        }

        /// <summary>
        /// Passes its arguments unchanged to the InputWrapper constructor; isRequired defaults to
        /// false.
        /// </summary>
        public static InputWrapper getLayoutInputWrapper(InputWrapper.WrapperTypes type, View formEntry, bool isRequired = false)
        {
            return new InputWrapper(type, formEntry, isRequired);
        }

        public enum LayoutItem { ViewDefaultWhiteBlock, ViewTeilnahmebedingung }

        /// <summary>
        /// A padded block for detail content: white, or for the participation terms the odd
        /// background.
        /// </summary>
        public static StackLayout getLayoutItem(LayoutItem mode)
        {
            // Spacing shrinks with reduzeFaktor: 5 at factor 1, and 4 at 0.8.
            StackLayout item = new StackLayout { Spacing = 5 * reduzeFaktor };
            // Padding reuses the content and detail spacing sizes: a reduced width of 1000 and
            // height of 2000 give 50 on the left and right and 33.4 at the top and bottom.
            item.Padding = new Thickness(getLayoutWidth(LayoutWidth.ContentSpacingLeft), getLayoutHeight(LayoutHeight.DetailSpacingTop),
                                         getLayoutWidth(LayoutWidth.ContentSpacingRight), getLayoutHeight(LayoutHeight.DetailSpacingBot));
            // The background is bound by property name on ThemeColor.Instance rather than copied
            // as a value, as getLayoutColor would return it.
            item.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(mode == LayoutItem.ViewTeilnahmebedingung
                                                                                                                ? nameof(ThemeColor.ColorBackgroundOdd) : nameof(ThemeColor.ColorWhite)));
            return item;
        }

        #endregion

        #region Labels        
        /// <summary>
        /// A label of the given mode showing text (any value, by its string form), as HTML when
        /// htmltext is set.
        /// </summary>
        public static TextLabel getLayoutLabel(LabelLayout mode, object text, bool htmltext = false)
        {
            // Calls the styling overload with no label, so a fresh TextLabel is styled first and
            // the text is set afterwards. For LabelFontAwesomeSolidActionStar, this replaces the
            // star glyph that the mode writes.
            TextLabel lbl = getLayoutLabel(mode);
            lbl.TextType = htmltext ? TextType.Html : TextType.Text;
            // A null text leaves Text null instead of throwing. Any other object shows its
            // ToString result, so 42 shows as "42".
            lbl.Text = text?.ToString();
            return lbl;
        }

        /// <summary>
        /// Styles a new label, or restyles the one passed in, for the given mode. Text color is
        /// bound to ColorDetailText first, so each case only overrides it where needed; font size
        /// and face are always written at the end. Properties a case doesn't touch, such as
        /// alignment or line breaks, keep what a reused label already had. IgnoreFaktor measures
        /// the font scaling against the width without reduzeFaktor.
        /// </summary>
        public static TextLabel getLayoutLabel(LabelLayout mode, TextLabel lbl = null, bool IgnoreFaktor = false)
        {
            // Base point size before scaling. A mode whose case doesn't set a size keeps 12.
            double fontsize = 12;
            
            TextLabel.FontStyle fs = TextLabel.FontStyle.OpenSansRegular;

            if (lbl == null)
            {
                lbl = new TextLabel();
            }
            // Applied to every label before the switch. A later SetBinding on the same property
            // inside a case replaces this binding.
            lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailText)));

            switch (mode)
            {
                case LabelLayout.LabelFontAwesomeRegularSubList:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;
                    fontsize = 18;
                    break;
                case LabelLayout.LabelFontAwesomeSolidSubList:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    fontsize = 18;
                    break;
                
                                
                case LabelLayout.LabelFontAwesomeSolidActionStar:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    fontsize = 25;
                    // Writes the star glyph itself. The text overload of getLayoutLabel overwrites
                    // it afterwards.
                    lbl.Text = FontAwesome.FAStar;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;


                case LabelLayout.LabelNotificationBadge:
                    // Bound to the ThemeColor property named White, not to a fixed color.
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));                    
                    fontsize = 21;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalTextAlignment = TextAlignment.Center;
                    
                    break;

                case LabelLayout.LabelQrCodeScanner:
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));         
                    fontsize = 24;                    
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalTextAlignment = TextAlignment.Center;

                    break;

                case LabelLayout.LabelNotificationTitle:
                // Title and date share one style: bold, in the action color, centered, and cut off
                // at the end when too long for one line.
                case LabelLayout.LabelNotificationDate:                    
                    fontsize = 21;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.VerticalOptions = LayoutOptions.Center;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.LineBreakMode = LineBreakMode.TailTruncation;
                    break;

                case LabelLayout.LabelNotificationSubTitle:                    
                    fontsize = 21;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.TailTruncation;
                    lbl.VerticalOptions = LayoutOptions.Center;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                case LabelLayout.LabelNotificationText:                    
                    fontsize = 18;
                    // Shows at most three lines, truncating the last one at its end.
                    lbl.Lines = 3;
                    lbl.LineBreakMode = LineBreakMode.TailTruncation;
                    lbl.VerticalOptions = LayoutOptions.Center;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                case LabelLayout.LabelDetailTextErklärung:                    
                    fontsize = 21;
                    break;
                    
                case LabelLayout.LabelDetailAction:                    
                    fontsize = 24;                    
                    break;

                case LabelLayout.LabelFilterActionLarger:
                    // Only the IxraLio edition gets the larger size here. Every other edition
                    // gets 24.
                    if (App.ApplicationRunAs == App.AppRunAs.IxraLio)
                    {
                        fontsize = 30;
                    }
                    else
                    {
                        fontsize = 24;
                    }                    
                    break;

                case LabelLayout.LabelDropDownItem:                    
                    fontsize = 30;                    
                    break;
                    
                // Both plain view text modes are 24 and centered. The bold variant below differs
                // only in its face.
                case LabelLayout.LabelViewText:
                case LabelLayout.LabelDetailViewText:
                    fontsize = 24;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                case LabelLayout.LabelDetailViewTextBold:
                    fontsize = 24;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                case LabelLayout.LabelDetailViewTextBoldLinkerPopup:
                    fontsize = 19;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                // The view headline and the detail header block share one style: bold at 26,
                // wrapped and centered, bound to the header text color.
                case LabelLayout.LabelViewHeadline:
                case LabelLayout.LabelDetailHeaderBlock:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailTextHeader)));
                    fontsize = 26;
                    break;
                                
                // Table cells get a white background binding and fill their row's width. The bold
                // variant differs only in its face.
                case LabelLayout.LabelDetailViewTableBold:
                    lbl.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                    lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    fontsize = 21;
                    break;

                case LabelLayout.LabelDetailViewTable:
                    lbl.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));
                    lbl.HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;                    
                    fontsize = 21;
                    break;

                case LabelLayout.LabelFotoOverlay:
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    fontsize = 21;
                    break;

                // The header title and subtitle are white text. The title wraps at 30, and the
                // subtitle stays on one line at 19. The highlight pair below repeats this with a
                // title of 26.
                case LabelLayout.LabelDetailHeaderTitle:                    
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 30;
                    lbl.SetBinding(Label.TextColorProperty,ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    break;

                case LabelLayout.LabelDetailHeaderSubTitle:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fontsize = 19;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    break;

                case LabelLayout.LabelHighlightHeaderTitle:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 26;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    break;

                case LabelLayout.LabelHighlightHeaderSubTitle:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fontsize = 19;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    break;

                case LabelLayout.LabelKioskVeranstaltungHeader:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalTextAlignment = TextAlignment.Center;
                    fontsize = 18;
                    break;
                    
                case LabelLayout.LabelKioskScreensaverVeranstaltungHeader:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalTextAlignment = TextAlignment.Center;
                    // Sets bold attributes as well as the bold face.
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 20;
                    break;

                case LabelLayout.LabelFavoriteView:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    // 48 at a scaling of 1. At a reduced width of 320, getFontScaling gives 0.5,
                    // so this becomes 24.
                    fontsize = 48;
                    break;

                case LabelLayout.LabelGemeindeStart:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));               
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 48;
                    break;

                case LabelLayout.LabelGemeindeStartWetter:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));               
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 35;
                    break;

                case LabelLayout.LabelKioskGemeindeName:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));               
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 48;
                    break;

                case LabelLayout.LabelGemeindeStartEntdecken:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 28;
                    break;

                case LabelLayout.LabelGemeindeStartTopUsed:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 26;
                    break;

                case LabelLayout.LabelActionSubmit:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 28;
                    break;

                case LabelLayout.LabelRatingHeader:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    // A fixed black set directly, unlike the theme bindings used by the other
                    // cases.
                    lbl.TextColor = Color.Black;
                    fontsize = 28;
                    break;

                case LabelLayout.LabelRatingText:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalOptions = LayoutOptions.CenterAndExpand;                    
                    lbl.HorizontalTextAlignment = TextAlignment.Center;                    
                    fontsize = 24;
                    break;

                // The rating star uses the solid icon face at 40, larger than the action star's
                // 25.
                case LabelLayout.LabelRatingSolidStar:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    fontsize = 40;
                    break;
                    
                
                case LabelLayout.LabelTopNews:                   
                    fs = TextLabel.FontStyle.OpenSansBold;
                    fontsize = 24;
                    break;

                case LabelLayout.LabelInstanceHeader:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorHeaderTitle)));
                    fontsize = 34;
                    break;

                case LabelLayout.LabelListHeader:
                    // The CamptonLight face is used only by this list header and the two menu
                    // label styles.
                    fs = TextLabel.FontStyle.CamptonLight;
                    lbl.VerticalOptions = LayoutOptions.CenterAndExpand;
                    fontsize = 34;
                    break;

                case LabelLayout.LabelListItem:
                    fs = TextLabel.FontStyle.OpenSansBold;                    
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    fontsize = 24;
                    break;

                // Aligned right and to the top, in the subtitle color at 18, keeping the default
                // regular face.
                case LabelLayout.LabelListItemTopRight:
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    lbl.HorizontalOptions = LayoutOptions.End;
                    lbl.HorizontalTextAlignment = TextAlignment.End;
                    lbl.VerticalOptions = LayoutOptions.Start;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorSubTitle)));
                    fontsize = 18;
                    break;

                // Centered both ways on one line, bold at 16.
                case LabelLayout.LabelListItemContentDatum:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.VerticalTextAlignment = TextAlignment.Center;
                    fontsize = 16;
                    break;

                case LabelLayout.LabelListItemWorlds:
                    fs = TextLabel.FontStyle.OpenSansBold;                    
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 24;
                    break;

                case LabelLayout.LabelListSubItem:
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorSubTitle)));
                    fontsize = 18;
                    break;

                // The only style that uses the italic face.
                case LabelLayout.LabelListSubItemItalic:
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fs = TextLabel.FontStyle.OpenSansItalic;
                    fontsize = 18;
                    break;

                case LabelLayout.LabelMenuGroup:
                    fs = TextLabel.FontStyle.CamptonLight;
                    fontsize = 21;
                    break;

                case LabelLayout.LabelMenuItem:
                    fs = TextLabel.FontStyle.CamptonLight;
                    fontsize = 21;
                    lbl.HorizontalOptions = LayoutOptions.Center;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    break;

                // Form labels and view labels differ from the defaults only in size: 21, regular
                // face.
                case LabelLayout.LabelViewLabel:
                case LabelLayout.LabelFormInputLabel:
                    fontsize = 21;
                    break;

                case LabelLayout.LabelListDateItem:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fontsize = 30;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                // The largest list size, 40, kept on a single line.
                case LabelLayout.LabelListRankingItem:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fontsize = 40;
                    break;
                    
                case LabelLayout.LabelMainMenuGroup:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 28;
                    break;

                case LabelLayout.LabelMainMenuItem:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 28;
                    break;

                case LabelLayout.LabelMainMenuText:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    fontsize = 30;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                case LabelLayout.LabelStatusBar:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 22;
                    break;

                case LabelLayout.LabelListCoins:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    fontsize = 22;
                    break;

                #region BonusWorld
                // The bonus header pair is left-aligned and keeps the ColorDetailText binding set
                // at the top, unlike the white, centered detail header pair.
                case LabelLayout.LabelDetailHeaderTitleBonus:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Start;
                    fontsize = 30;
                    break;

                case LabelLayout.LabelDetailHeaderSubTitleBonus:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.HorizontalTextAlignment = TextAlignment.Start;
                    lbl.LineBreakMode = LineBreakMode.NoWrap;
                    fontsize = 24;
                    break;
                                    
                case LabelLayout.LabelDetailHeaderBlockFrameBonus:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailTextHeader)));
                    fontsize = 20;
                    break;

                case LabelLayout.LabelDetailHeaderBlockBonus:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;
                    lbl.HorizontalTextAlignment = TextAlignment.Center;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorDetailTextHeader)));
                    fontsize = 26;
                    break;

                // Keeps the base 12 and the regular face, adding only bold attributes and start
                // alignment.
                case LabelLayout.LabelGemeindeBonusweltLogo:
                    fontsize = 12;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.HorizontalTextAlignment = TextAlignment.Start;
                    break;

                // The four info sheet styles are all bound to White. Three are bold, at 24, 26 and
                // 16, and the regular one is 22.
                case LabelLayout.LabelActionInfoSheetMeldung:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    fontsize = 24;
                    break;

                case LabelLayout.LabelActionInfoSheetMeldungBig:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    fontsize = 26;
                    break;

                case LabelLayout.LabelActionInfoSheetMeldungSmall:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.FontAttributes = FontAttributes.Bold;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    fontsize = 16;
                    break;

                case LabelLayout.LabelActionInfoSheetMeldungRegular:
                    fs = TextLabel.FontStyle.OpenSansRegular;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    fontsize = 22;
                    break;

                // Regular face at 18 with bold attributes; the text color stays ColorDetailText.
                case LabelLayout.LabelBonusworldHeaderDetails:
                    fontsize = 18;
                    lbl.FontAttributes = FontAttributes.Bold;
                    break;

                
                case LabelLayout.LabelListHeaderTitleBonus:
                    fs = TextLabel.FontStyle.OpenSansBold;
                    lbl.LineBreakMode = LineBreakMode.WordWrap;                   
                    fontsize = 34;
                    break;
                    
                
                #endregion
            }            

            // Final size is the getFontScaling result times the base size times fontSkaleFaktor.
            // For example, a reduced width of 480 gives a scaling of 0.75, so LabelListItem's 24
            // becomes 18, and with fontSkaleFaktor 1.2 it becomes 21.6.
            lbl.CustomFontSize = (getFontScaling(IgnoreFaktor) * fontsize) * _fontSkaleFaktor;
            // Every mode ends with a face: the one its case chose, or OpenSansRegular.
            lbl.CustomFont = fs;

            return lbl;
        }

        /// <summary>
        /// Returns a multiplier no larger than 1: the width divided by 640, capped at 1, except on
        /// an iOS tablet wider than 640, which gets a fixed 0.8. For example, 480 gives 0.75, 1280
        /// on Android gives 1, and 1024 on an iOS tablet gives 0.8.
        /// </summary>
        public static double getFontScaling(bool IgnoreFaktor = false){
            // IgnoreFaktor selects the width before reduzeFaktor, so a reduced screen can still
            // get full-size fonts: a raw width of 800 at a factor of 0.75 gives 1 instead of 600 /
            // 640 = 0.9375.
            double corrWidth = IgnoreFaktor == true? appContainerWidthWithoutFaktor : appContainerWidth;            
         
            double facktor = corrWidth / 640;
            // The tablet test uses the chosen width, so an iOS tablet with a reduced width of 600
            // skips it and gets 0.9375.
            if (Device.Idiom == TargetIdiom.Tablet && Device.RuntimePlatform == "iOS" && corrWidth > 640)
            {
                return 0.8;
            }            
            // The cap means screens wider than 640 never enlarge fonts beyond their base sizes.
            return facktor > 1 ? 1 : facktor;
        }

        /// <summary>
        /// A base of 24, scaled like a label against the reduced width and by fontSkaleFaktor: a
        /// reduced width of 480 gives 18.
        /// </summary>
        public static double getWebRendererFontsize {
            get{
                return 24 * getFontScaling(false) * _fontSkaleFaktor;
            }
        }

        #endregion        

        #region Heights

        /// <summary>
        /// Maps each mode to a fraction of the reduced height, or to a fixed or derived value. It
        /// reads the current base height and reduzeFaktor on every call. A value outside the
        /// handled members throws.
        /// </summary>
        public static double getLayoutHeight(LayoutHeight mode){
            switch(mode){
                case LayoutHeight.DetailImage:
                    // 28 % of the reduced height: 1920 gives 537.6.
                    return appContainerHeight * 0.28;
                case LayoutHeight.ActionRow:
                    return appContainerHeight * 0.113;
                case LayoutHeight.DetailHeader:
                    return appContainerHeight * 0.052;
                case LayoutHeight.DetailSpacingTop:
                    // Top and bottom detail spacing are both 1.67 %: a height of 1920 gives about
                    // 32.06.
                    return appContainerHeight * 0.0167;
                case LayoutHeight.DetailSpacingBot:
                    return appContainerHeight * 0.0167;
                case LayoutHeight.ListItem:
                    // Truncated in the same way as the list image, so a list row and its image
                    // share the same whole-number height.
                    return (int)(appContainerHeight * 0.11);
                case LayoutHeight.MenuGroupTop:                    
                    return appContainerHeight * 0.037;
                case LayoutHeight.MenuGroupBot:
                    return appContainerHeight * 0.037;
                case LayoutHeight.ListSpacingTop:
                    return appContainerHeight * 0.026;
                case LayoutHeight.SearchStack:
                    // DeviceExtensions.OnPlatform chooses among the three values by platform. Two
                    // choices are 7.9 % of the reduced height, and the third is a fixed 90.
                    return DeviceExtensions.OnPlatform<double>( appContainerHeight * 0.079, appContainerHeight * 0.079, 90);
                case LayoutHeight.TopBottomBar:
                    return appContainerHeight * 0.078;
                case LayoutHeight.TopBottomBarByOrientation:                    
                    // Halved only in kiosk landscape: a reduced height of 1080 gives 84.24
                    // normally and 42.12 there.
                    return isKioskLandscape ? (appContainerHeight * 0.078) / 2 : appContainerHeight * 0.078;
                case LayoutHeight.ImageHighLight:
                    return appContainerHeight * 0.22;
                case LayoutHeight.TitleHighLight:
                    return appContainerHeight * 0.062;
                case LayoutHeight.ImageThird:
                    // The width cancels out: width / (3.250793650793651 × width / height) equals
                    // height / 3.250793650793651, so a reduced height of 1920 gives about 590.6.
                    // The guard prevents division by a zero width or height; if either is 0 or
                    // less, the result is a fixed 200.
                    if(appContainerWidth > 0 && appContainerHeight > 0)
                    {
                        var aspectRatio = appContainerHeight > 0 ? 3.250793650793651 * appContainerWidth / appContainerHeight : 1.82;
                        return appContainerWidth / aspectRatio;
                    }
                    else
                    {
                        return 200;
                    }                    

                case LayoutHeight.MenuImage:                    
                    // A fifth of the reduced width, capped at 200 and not truncated: 1080 gives
                    // 200, and 600 gives 120. LayoutWidth.MenuImage returns the same value.
                    return Math.Min(appContainerWidth / 5, 200);

                case LayoutHeight.ListImage:                    
                    return (int)(appContainerHeight * 0.11);

                case LayoutHeight.ListSearchBarHeight:
                    // A fixed 90, independent of screen size and of reduzeFaktor.
                    return 90;

                case LayoutHeight.DropDownItem:                    
                    // Scales with the label fonts: a reduced width of 480 gives 37.5, and 640 or
                    // wider gives 50, or 40 on an iOS tablet above 640.
                    return 50 * getFontScaling(false);
                
                case LayoutHeight.HotButton:                                        
                    // A bare fraction, not a size derived from the container.
                    return 0.97;

                case LayoutHeight.BottomSheetBar:
                    // The bottom and action sheet bars are both 15 %: a height of 1920 gives 288.
                    return appContainerHeight * 0.15;

                case LayoutHeight.ActionSheetBar:
                    return appContainerHeight * 0.15;

                case LayoutHeight.ContentImageDatumHeight:
                case LayoutHeight.ContentImageBonusContentHeight:
                    // Content image heights follow the list image height through a recursive call
                    // with ListImage.
                    return getLayoutHeight(LayoutHeight.ListImage);

                default:
                    // Reached only by a value with no case, such as a member added later or an
                    // integer cast to the enum.
                    throw new Exception("--not implemented--");                                   
                    
            }
        }

        #endregion        

        #region Widths

        /// <summary>
        /// Works like getLayoutHeight, but for horizontal sizes. Most are fractions of the reduced
        /// width; some are derived from the height so they match height-based image sizes, and some
        /// are fixed. Unhandled values throw.
        /// </summary>
        public static double getLayoutWidth(LayoutWidth mode){
            switch(mode){
                case LayoutWidth.ContentSpacingLeft:                    
                    // Content margins are 5 % on each side: a reduced width of 1000 leaves 900
                    // between them.
                    return appContainerWidth * 0.05;
                case LayoutWidth.ContentSpacingRight:
                    return appContainerWidth * 0.05;                
                case LayoutWidth.ActionCol:
                    return appContainerWidth * 0.30;
                    
                case LayoutWidth.ListImage:
                    // Computed from the height, not the width, with the same truncation as
                    // LayoutHeight.ListImage, so list images come out square.
                    return (int)(appContainerHeight * 0.11);

                case LayoutWidth.ListImageWithSpaceing:
                    // 13.5 % of the reduced height, wider than the 11 % list image: a height of
                    // 1920 gives 259.2 against a 211 image, leaving 48.2 around it.
                    return appContainerHeight * 0.135;
                    
                case LayoutWidth.ListImagePlaceholder:
                    // Based on the width, unlike ListImage: a reduced width of 1000 gives 172.
                    return appContainerWidth * 0.172;

                case LayoutWidth.ListIcon:
                    // Fixed sizes, not scaled by the screen or by reduzeFaktor: list icon 50,
                    // sub-list image 85, switch 60, action grid icon column 40.
                    return 50;
                case LayoutWidth.SubListImage:
                    return 85;

                case LayoutWidth.ListSwitch:
                    return 60;
                case LayoutWidth.ExtLogo:
                    // 35 % of the reduced width, capped at 400. This is wider than the 25 % / 300
                    // logo image from setLayoutImage ExtLogo.
                    return Math.Min(appContainerWidth * 0.35, 400);
                case LayoutWidth.ListWidthIcons:
                    // Based on the height: 6 % of the reduced height.
                    return appContainerHeight * 0.06;
                case LayoutWidth.MenuImage:
                    // Delegates to the height rule, so the menu image is square.
                    return getLayoutHeight(LayoutHeight.MenuImage);
                    
                case LayoutWidth.ActionGridIconCol:
                    return 40;

                case LayoutWidth.BotTopButtonContainer:
                    // 14 % of the reduced width per button container. The bonus world container
                    // below takes 26 %.
                    return appContainerWidth * 0.14;

                case LayoutWidth.BotButtonBonusWorldContainer:
                    return appContainerWidth * 0.26;

                case LayoutWidth.ContentImageDatumWith:
                case LayoutWidth.ContentImageBonusContentWith:
                    // Both content image widths equal the list image width, matching the heights
                    // from getLayoutHeight.
                    return getLayoutWidth(LayoutWidth.ListImage);

                case LayoutWidth.ContentImageDatumFontSize:
                    // A font size, scaled as the labels are (LabelListDateItem's 30).
                    return 30 * getFontScaling(false) * _fontSkaleFaktor;

                case LayoutWidth.HotButton:
                    // A bare fraction, like LayoutHeight.HotButton's 0.97.
                    return 0.95;

                default:
                    throw new Exception("--not implemented--");                                   
                    
            } 
        }

        #endregion
        
        /// <summary>
        /// A separator 1 unit high, centered vertically in its slot and bound to the theme's
        /// ColorBlack. Its width is left to the parent layout.
        /// </summary>
        public static BoxView getLayoutLine(){
            BoxView line = new BoxView();
                        
            line.HeightRequest = 1;
            line.VerticalOptions = LayoutOptions.Center;
            
            line.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBlack)));                
            return line;
        }

        /// <summary>
        /// BackGroundColor is a ThemeColor property name used as the binding path, not a color
        /// value, so pass nameof(ThemeColor.X). Null binds ColorWhite.
        /// </summary>
        public static StackLayout getLayoutSpacer(string BackGroundColor = null){

            StackLayout spacer = new StackLayout();
            // Requests a height of 15; FillAndExpand in both directions lets the parent give it
            // more room.
            spacer.HeightRequest = 15; 
            spacer.VerticalOptions = LayoutOptions.FillAndExpand; 
            spacer.HorizontalOptions = LayoutOptions.FillAndExpand;
            spacer.SetBinding(VisualElement.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(BackGroundColor == null? nameof(ThemeColor.ColorWhite) : BackGroundColor));
            return spacer;
        }


        #region FontAwesomeIcons
        /// <summary>
        /// Shorthand for the solid list icon style with the given glyph. A null text sets Text to
        /// null.
        /// </summary>
        public static FontAwesomeIconTextLabel getFontAwesomeIconLabel(string text = null)
        {
            FontAwesomeIconTextLabel lbl = getFontAwesomeIconsLabel(IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon);
            lbl.Text = text;
            return lbl;
        }

        /// <summary>
        /// Styles a new icon label, or the one passed in. Text color is bound to ColorBlack first,
        /// and most cases replace it; the face defaults to OpenSansRegular until a case picks a
        /// FontAwesome face. Sizes are assigned directly from the reduced container size or fixed
        /// numbers, without getFontScaling or fontSkaleFaktor. A reused label keeps any property
        /// its case doesn't set.
        /// </summary>
        public static FontAwesomeIconTextLabel getFontAwesomeIconsLabel(IconTextLabelLayout mode, FontAwesomeIconTextLabel lbl = null)
        {
            var fs = TextLabel.FontStyle.OpenSansRegular;

            if (lbl == null)
            {
                lbl = new FontAwesomeIconTextLabel();
            }
            lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorBlack)));

            switch (mode)
            {
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightBottomBar:
                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidBottomBar:
                    // Nested choice: the Regular member gets the regular face, the Light member
                    // the light face, and the remaining Solid member the solid face. The other
                    // three-way groups below pick their face the same way.
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularBottomBar ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightBottomBar ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // 5 % of the reduced height: 1920 gives 96.
                    lbl.CustomFontSize = appContainerHeight * 0.05;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightBigIcon:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    // 12.5 % of the reduced width: 1000 gives 125.
                    lbl.CustomFontSize = appContainerWidth * 0.125;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightSettings:
                    fs = TextLabel.FontStyle.FontAwesomeLight;                    
                    lbl.CustomFontSize = appContainerWidth * 0.11;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;                

                case IconTextLabelLayout.IconTextLabelFontAwesomeLightSettingIcon:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    // Setting icons are 5 % of the reduced width. The active one differs only by
                    // its action color binding; the plain one stays ColorBlack.
                    lbl.CustomFontSize = appContainerWidth * 0.05;
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeLightSettingIconAktiv:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    lbl.CustomFontSize = appContainerWidth * 0.05;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                // Login and back button icons are 5 % of the reduced width and stay ColorBlack.
                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularLoginIcon:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;
                    lbl.CustomFontSize = appContainerWidth * 0.05;
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularBackButton:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;
                    lbl.CustomFontSize = appContainerWidth * 0.05;                    
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidAction:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    // The three action sizes are 2.3 % of the reduced height. The solid one uses
                    // the action bar text color; the regular and light ones use the action color.
                    lbl.CustomFontSize = appContainerHeight * 0.023;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularAction:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;
                    lbl.CustomFontSize = appContainerHeight * 0.023;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeLightAction:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    lbl.CustomFontSize = appContainerHeight * 0.023;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularBigAction:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidBigAction:
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction:
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularBigAction ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // Big actions are 5 % of the reduced height, in the action bar text color.
                    lbl.CustomFontSize = appContainerHeight * 0.05;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIcon:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIcon:
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon:
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIcon ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightListIcon ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // 2.9 % of the reduced height, matching setLayoutImage ListIcon: 1920 gives
                    // 55.68.
                    lbl.CustomFontSize = appContainerHeight * 0.029;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;
                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionGridIcon:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidActionGridIcon:
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightActionGridIcon:
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionGridIcon ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightActionGridIcon ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // 2.6 % of the reduced height: 1920 gives 49.92.
                    lbl.CustomFontSize = appContainerHeight * 0.026;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;
                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidListIconLarge:
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge:
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // 4.5 % of the reduced height: 1920 gives 86.4.
                    lbl.CustomFontSize = appContainerHeight * 0.045;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    // Both close icons use a fixed 44, unscaled, in the action bar text color.
                    lbl.CustomFontSize = 44;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidActionClose:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    lbl.CustomFontSize = 44;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionRight:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;                    
                    // Ten units smaller than the detail header height: a reduced height of 1920
                    // gives 99.84 − 10 = 89.84.
                    lbl.CustomFontSize = getLayoutHeight(LayoutHeight.DetailHeader) - 10;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapIconStatic:
                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidMapIconStatic:
                case IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic:
                    fs = mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapIconStatic ? TextLabel.FontStyle.FontAwesomeRegular : mode == IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic ? TextLabel.FontStyle.FontAwesomeLight : TextLabel.FontStyle.FontAwesomeSolid;
                    // 3 % of the reduced height, in the action bar text color.
                    lbl.CustomFontSize = appContainerHeight * 0.03;                    
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapEditIconPopUpWidth:
                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapEditIconPopUpNormal:
                    fs = TextLabel.FontStyle.FontAwesomeRegular;
                    // 60 % of the popup circle (see LayoutImage.MapEditIconPopUpWidth / Normal).
                    lbl.CustomFontSize = appContainerWidth * (mode == IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapEditIconPopUpWidth ? 0.15 : 0.25) * 0.6;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorActionBarText)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeRegularMenuArrow:
                    // Uses the solid face at a fixed 30, in the action color.
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    lbl.CustomFontSize = 30;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorAction)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeLightActionInfoSheetMeldungIcon:
                    fs = TextLabel.FontStyle.FontAwesomeLight;
                    // A fixed 24, bound to the theme property White.
                    lbl.CustomFontSize = 24;
                    lbl.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.White)));
                    break;

                case IconTextLabelLayout.IconTextLabelFontAwesomeSolidNFCIcon:
                    fs = TextLabel.FontStyle.FontAwesomeSolid;
                    // 15 % of the reduced height, left in ColorBlack: 1920 gives 288.
                    lbl.CustomFontSize = appContainerHeight * 0.15;                    
                    break;
            }

            // Written after the switch for every mode. A mode without a case would keep
            // OpenSansRegular and whatever size the label already had.
            lbl.CustomFont = fs;
            return lbl;
        }


        #endregion
    }
}
