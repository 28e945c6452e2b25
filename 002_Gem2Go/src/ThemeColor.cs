/*
 * Holds one shared set of named colours for the app's views and switches the whole set between a
 * light and a dark variant. Views bind to the colour properties of the single Instance, either
 * through GetBinding or through the BindExtensions helpers, which build Bindings whose Source is
 * that Instance. ChangeMode writes new values through the property setters. Five of those setters
 * also copy the value into Application.Current.Resources under the property's own name, but only
 * when the first merged resource dictionary declares that key. Four getters choose their colour by
 * Tools.eWorlds, so what a view shows depends on both the mode and the current world.
 */
using gem2go.data;
using Syncfusion.XForms.Shimmer;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Gem2Go
{
    public partial class ThemeColor : BindableBase
    {
        /// <summary>
        /// ChangeMode only ever stores Dark or Light. Default is what the field holds until the
        /// first ChangeMode call, because the constructor never assigns it.
        /// </summary>
        public enum ThemeMode
        {
            Default,
            Light,
            Dark
        }

        /// <summary>
        /// ChangeMode sets this before any colour is written. The field is public and writable, but
        /// assigning it directly changes no colour.
        /// </summary>
        public ThemeMode eThemeMode;

        private Color _colorWhite;
        private Color _colorBlack;
        private Color _colorBackgroundEven;
        private Color _colorBackgroundOdd;
        private Color _colorSubTitle;
        /// <summary>
        /// _white and _black take the same layout colours as _colorWhite and _colorBlack. Unlike
        /// ColorWhite and ColorBlack, ChangeMode never assigns White or Black, so they keep these
        /// values in both modes.
        /// </summary>
        private Color _white;
        private Color _black;
        private Color _colorListArrow;
        private Color _colorNavBarInaktiv;
        private Color _colorAction;
        private Color _colorHighlightFilterAction;
        private Color _colorHighlightFilterInaktiv;
        private Color _colorDeactivated;
        private Color _colorDetailText;
        private Color _colorDetailTextHeader;
        private Color _colorMainMenuHeader;
        private Color _colorTextAction;
        private Color _colorActionBar;
        private Color _colorActionBarText;
        private Color _colorDetailBackgroundTitle;
        private Color _colorRed;
        private Color _colorGreen;
        /// <summary>
        /// The Bonus and Talberex action and action bar fields are what ColorAction, ColorActionBar
        /// and ColorActionBarText return while Tools.eWorlds names that world, in place of the
        /// default-world fields.
        /// </summary>
        private Color _colorBonusWeltMainColor;
        private Color _colorBonusWeltMainActionColor;
        private Color _colorBonusWeltMainDetailTextColor;
        private Color _colorBonusWeltActionBarColor;
        private Color _colorBonusWeltActionBarTextColor;
        private Color _colorBonusWeltCouponEinloesbar;
        private Color _colorBonusWeltCouponInaktiv;
        private Color _colorBonusWeltCouponAktiv;
        private Color _colorBonusWeltCouponEingeloest;
        private Color _colorBonusActionGreen;
        private Color _colorBonusActionRed;
        private Color _colorHeaderTitle;
        private Color _colorBackgroundOddBonus;
        private Color _colorTalberexWeltMainActionColor;
        private Color _colorTalberexWeltMainDetailTextColor;
        private Color _colorTalberexWeltActionBarColor;
        private Color _colorTalberexWeltActionBarTextColor;
        /// <summary>
        /// The map search filter colours are copies of the row greys taken at assignment time, not
        /// links. A later change to ColorBackgroundOdd does not move them, which is why ChangeMode
        /// copies them again after each background change.
        /// </summary>
        private Color _mapSearchFilterHighlightBackgroundColor;
        private Color _mapSearchFilterBackgroundColor;

        /// <summary>
        /// The constructor is private, so this is the only instance, and every binding built in
        /// this file uses it as its source.
        /// </summary>
        public static ThemeColor Instance { get; } = new ThemeColor();

        /// <summary>
        /// Fills every field directly, without the setters, so SetProperty is not called and
        /// nothing is written into the application resources. The values mostly match the Light
        /// branch of ChangeMode. The exceptions are _colorAction and _colorActionBar: they come
        /// from the layout setting here, while ChangeMode uses Tools.LightAction. eThemeMode is
        /// left at Default.
        /// </summary>
        private ThemeColor()
        {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
            _colorWhite = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
            _colorBlack = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorBlack);

            _colorBackgroundEven = Color.FromHex("f6f6f6"); // bei der hellen Variante sind background Even und Odd eigentlich immer gleich -> f6f6f6 und ededed
            _colorBackgroundOdd = Color.FromHex("ededed");
            _mapSearchFilterHighlightBackgroundColor = _colorBackgroundOdd;
            _mapSearchFilterBackgroundColor = _colorBackgroundEven;

            _colorSubTitle = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorSubTitle);

            _white = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
            _black = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorBlack);

            _colorListArrow = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorListArrow);
            _colorNavBarInaktiv = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorNavBarInaktiv);

            _colorAction = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            // The highlight filter colours start as copies of the action colour and the inactive
            // nav bar colour. They are stored separately so that dark mode can give them their own
            // values.
            _colorHighlightFilterAction = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            _colorHighlightFilterInaktiv = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorNavBarInaktiv);

            // _colorDeactivated starts equal to the detail text colour. Dark mode gives the two
            // different literals.
            _colorDeactivated = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailText);

            _colorDetailText = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailText);
            _colorDetailTextHeader = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailTextHeader);
            _colorMainMenuHeader = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorMainMenuHeader);

            _colorTextAction = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
            _colorActionBar = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            _colorActionBarText = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

            _colorDetailBackgroundTitle = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailBackgroundTitle);

            // These literals do not come from LayoutSettings. ChangeMode never assigns ColorRed or
            // ColorGreen, so they stay the same in both modes.
            _colorRed = Color.FromHex("e00033");
            _colorGreen = Color.FromHex("32873C");

            // Most Bonus colours share one literal, the same string that BonusweltColor returns.
            // The active and redeemed coupon colours and the action bar text differ.
            _colorBonusWeltMainColor = Color.FromHex("4d0099");
            _colorBonusWeltMainActionColor = Color.FromHex("4d0099");
            _colorBonusWeltMainDetailTextColor = Color.FromHex("4d0099");
            _colorBonusWeltActionBarColor = Color.FromHex("4d0099");
            _colorBonusWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

            _colorBonusWeltCouponEinloesbar = Color.FromHex("4d0099");
            _colorBonusWeltCouponInaktiv = Color.FromHex("4d0099");
            _colorBonusWeltCouponAktiv = Color.FromHex("32873C");
            _colorBonusWeltCouponEingeloest = Color.FromHex("666666");

            _colorBonusActionGreen = Color.FromHex("32873C");
            _colorBonusActionRed = Color.FromHex("e00033");

            _colorHeaderTitle = Color.FromHex("757575");

            _colorBackgroundOddBonus = Color.FromHex("FFFFFF");

            // All Talberex colours come from the layout's TalberexWeltColor except the action bar
            // text, which uses the layout white.
            _colorTalberexWeltMainActionColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);
            _colorTalberexWeltMainDetailTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);
            _colorTalberexWeltActionBarColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);
            _colorTalberexWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
#pragma warning restore CS0618 // Typ oder Element ist veraltet
        }

        /// <summary>
        /// Fixed colours of the three worlds. Each getter builds a new Color on every read and has
        /// no setter, so ChangeMode cannot change them and they do not follow the mode.
        /// GemInfoColor uses the same literal as _colorRed.
        /// </summary>
        public Color GemInfoColor
        {
            get
            {
                return Color.FromHex("e00033");
            }
        }

        public Color BonusweltColor
        {
            get
            {
                return Color.FromHex("4d0099");
            }
        }

        public Color VereinsColor
        {
            get
            {
                return Color.FromHex("007aa3");
            }
        }

        /// <summary>
        /// Unlike the three literal getters, this one asks LayoutSettings on every read, so it
        /// reflects whatever that returns at the time.
        /// </summary>
        public Color TalberexWeltColor
        {
            get
            {
                return LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);
            }
        }

        /// <summary>
        /// SetProperty stores the value, and then UpdateXamlThemePalette mirrors it into the
        /// application resources. Because the call is made from this setter, [CallerMemberName]
        /// supplies "ColorWhite" as the key. In dark mode ChangeMode assigns the layout black here
        /// and the layout white to ColorBlack.
        /// </summary>
        public Color ColorWhite
        {
            get { return _colorWhite; }
            set
            {
                SetProperty(ref _colorWhite, value);
                UpdateXamlThemePalette(_colorWhite);
            }
        }

        public Color ColorBlack
        {
            get { return _colorBlack; }
            set
            {
                SetProperty(ref _colorBlack, value);
                UpdateXamlThemePalette(_colorBlack);
            }
        }

        /// <summary>
        /// Writes the colour into Application.Current.Resources, keyed by the name of the calling
        /// property. For example, the ColorDetailText setter arrives with propertyName
        /// "ColorDetailText". If the first merged dictionary has that key,
        /// Resources["ColorDetailText"] becomes the new colour; otherwise nothing is written.
        /// Passing propertyName explicitly would replace the caller's name as the key.
        /// </summary>
        private void UpdateXamlThemePalette(Color color, [CallerMemberName] string propertyName = "")
        {
            // Without a running Application there are no resources to update, for example when a
            // setter runs before the app exists.
            if (Application.Current == null)
                return;

            // Only keys that the XAML palette already declares are written, so no new resource
            // names are introduced.
            if (NotInThemePalette(propertyName))
                return;

            // The indexer adds or replaces the entry in the application's own dictionary, not in
            // the merged palette that was checked.
            Application.Current.Resources[propertyName] = color;
        }

        /// <summary>
        /// Returns true only when there is no merged dictionary or the first one lacks the key.
        /// Every other outcome returns false and so lets the write go ahead: no Application, the
        /// key present, or an exception while reading the dictionaries. Only the first merged
        /// dictionary is checked, so keys declared only in later ones count as absent.
        /// </summary>
        private bool NotInThemePalette(string colorProperty)
        {
            if (Application.Current == null)
                return false;

            try
            {
                // FirstOrDefault yields null when there are no merged dictionaries. That skips the
                // key test and falls through to true, which blocks the write.
                ResourceDictionary palette = Application.Current.Resources.MergedDictionaries.FirstOrDefault();
                if (palette != null)
                {
                    if (palette.ContainsKey(colorProperty))
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both row greys are mirrored into the application resources the same way as ColorWhite.
        /// The map search filter colours do not follow them on their own.
        /// </summary>
        public Color ColorBackgroundEven
        {
            get { return _colorBackgroundEven; }
            set
            {
                SetProperty(ref _colorBackgroundEven, value);
                UpdateXamlThemePalette(_colorBackgroundEven);
            }
        }
        public Color ColorBackgroundOdd
        {
            get
            {
                return _colorBackgroundOdd;
            }
            set
            {
                SetProperty(ref _colorBackgroundOdd, value);
                UpdateXamlThemePalette(_colorBackgroundOdd);
            }
        }
        /// <summary>
        /// Background of a selected list row and of an unselected one; they follow the row greys of the mode.
        /// </summary>
        public Color MapSearchFilterHighlightBackgroundColor
        {
            get { return _mapSearchFilterHighlightBackgroundColor; }
            set { SetProperty(ref _mapSearchFilterHighlightBackgroundColor, value); }
        }
        public Color MapSearchFilterBackgroundColor
        {
            get { return _mapSearchFilterBackgroundColor; }
            set { SetProperty(ref _mapSearchFilterBackgroundColor, value); }
        }
        public Color ColorSubTitle
        {
            get { return _colorSubTitle; }
            set { SetProperty(ref _colorSubTitle, value); }
        }
        /// <summary>
        /// White and Black have no palette mirroring and are not assigned by ChangeMode, unlike
        /// ColorWhite and ColorBlack.
        /// </summary>
        public Color White
        {
            get { return _white; }
            set { SetProperty(ref _white, value); }
        }
        public Color Black
        {
            get { return _black; }
            set { SetProperty(ref _black, value); }
        }
        public Color ColorListArrow
        {
            get { return _colorListArrow; }
            set { SetProperty(ref _colorListArrow, value); }
        }
        public Color ColorNavBarInaktiv
        {
            get { return _colorNavBarInaktiv; }
            set { SetProperty(ref _colorNavBarInaktiv, value); }
        }
        /// <summary>
        /// The getter returns the world's own action colour while Tools.eWorlds is Bonus or
        /// Talberex, but the setter always writes _colorAction. So after ColorAction = x in the
        /// Bonus world, reading ColorAction still returns _colorBonusWeltMainActionColor, and x
        /// appears only once the world is back to the default. The world is checked on every read.
        /// </summary>
        public Color ColorAction
        {
            get
            {
                switch (Tools.eWorlds)
                {
                    case Tools.Worlds.Bonus:
                        return _colorBonusWeltMainActionColor;
                    case Tools.Worlds.Talberex:
                        return _colorTalberexWeltMainActionColor;
                    default:
                        return _colorAction;
                }
            }
            set { SetProperty(ref _colorAction, value); }
        }
        /// <summary>
        /// Kept apart from ColorAction. Dark mode gives it its own literal, and light mode restores
        /// the layout action colour rather than Tools.LightAction.
        /// </summary>
        public Color ColorHighlightFilterAction
        {
            get { return _colorHighlightFilterAction; }
            set { SetProperty(ref _colorHighlightFilterAction, value); }
        }
        public Color ColorHighlightFilterInaktiv
        {
            get { return _colorHighlightFilterInaktiv; }
            set { SetProperty(ref _colorHighlightFilterInaktiv, value); }
        }
        /// <summary>
        /// Dark mode gives this its own literal. Light mode restores the layout detail text colour,
        /// the same source as ColorDetailText.
        /// </summary>
        public Color ColorDeactivated
        {
            get { return _colorDeactivated; }
            set { SetProperty(ref _colorDeactivated, value); }
        }
        /// <summary>
        /// Mirrored into the application resources under the key "ColorDetailText", like
        /// ColorWhite.
        /// </summary>
        public Color ColorDetailText
        {
            get { return _colorDetailText; }
            set
            {
                SetProperty(ref _colorDetailText, value);
                UpdateXamlThemePalette(_colorDetailText);
            }
        }
        public Color ColorDetailTextHeader
        {
            get { return _colorDetailTextHeader; }
            set { SetProperty(ref _colorDetailTextHeader, value); }
        }
        public Color ColorMainMenuHeader
        {
            get { return _colorMainMenuHeader; }
            set { SetProperty(ref _colorMainMenuHeader, value); }
        }
        public Color ColorTextAction
        {
            get { return _colorTextAction; }
            set { SetProperty(ref _colorTextAction, value); }
        }
        /// <summary>
        /// Uses the same world switch as ColorAction, and the setter only writes the default-world
        /// field. In the Bonus or Talberex world, the displayed bar colour changes only through
        /// that world's own field.
        /// </summary>
        public Color ColorActionBar
        {
            get
            {
                switch (Tools.eWorlds)
                {
                    case Tools.Worlds.Bonus:
                        return _colorBonusWeltActionBarColor;
                    case Tools.Worlds.Talberex:
                        return _colorTalberexWeltActionBarColor;
                    default:
                        return _colorActionBar;
                }
            }
            set
            {
                SetProperty(ref _colorActionBar, value);
            }
        }
        /// <summary>
        /// Uses the same world switch. Its setter writes only _colorActionBarText, which is shown
        /// in the default world.
        /// </summary>
        public Color ColorActionBarText
        {
            get
            {
                switch (Tools.eWorlds)
                {
                    case Tools.Worlds.Bonus:
                        return _colorBonusWeltActionBarTextColor;
                    case Tools.Worlds.Talberex:
                        return _colorTalberexWeltActionBarTextColor;
                    default:
                        return _colorActionBarText;
                }
            }
            set { SetProperty(ref _colorActionBarText, value); }
        }
        public Color ColorDetailBackgroundTitle
        {
            get { return _colorDetailBackgroundTitle; }
            set { SetProperty(ref _colorDetailBackgroundTitle, value); }
        }
        public Color ColorRed
        {
            get { return _colorRed; }
            set { SetProperty(ref _colorRed, value); }
        }
        public Color ColorGreen
        {
            get { return _colorGreen; }
            set { SetProperty(ref _colorGreen, value); }
        }
        public Color ColorBonusWeltMainColor
        {
            get { return _colorBonusWeltMainColor; }
            set { SetProperty(ref _colorBonusWeltMainColor, value); }
        }
        public Color ColorBonusWeltMainActionColor
        {
            get { return _colorBonusWeltMainActionColor; }
            set { SetProperty(ref _colorBonusWeltMainActionColor, value); }
        }
        public Color ColorBonusWeltMainDetailTextColor
        {
            get { return _colorBonusWeltMainDetailTextColor; }
            set { SetProperty(ref _colorBonusWeltMainDetailTextColor, value); }
        }
        public Color ColorBonusWeltActionBarColor
        {
            get { return _colorBonusWeltActionBarColor; }
            set { SetProperty(ref _colorBonusWeltActionBarColor, value); }
        }
        public Color ColorBonusWeltActionBarTextColor
        {
            get { return _colorBonusWeltActionBarTextColor; }
            set { SetProperty(ref _colorBonusWeltActionBarTextColor, value); }
        }
        public Color ColorBonusWeltCouponEinloesbar
        {
            get { return _colorBonusWeltCouponEinloesbar; }
            set { SetProperty(ref _colorBonusWeltCouponEinloesbar, value); }
        }
        public Color ColorBonusWeltCouponInaktiv
        {
            get { return _colorBonusWeltCouponInaktiv; }
            set { SetProperty(ref _colorBonusWeltCouponInaktiv, value); }
        }
        public Color ColorBonusWeltCouponAktiv
        {
            get { return _colorBonusWeltCouponAktiv; }
            set { SetProperty(ref _colorBonusWeltCouponAktiv, value); }
        }
        public Color ColorBonusWeltCouponEingeloest
        {
            get { return _colorBonusWeltCouponEingeloest; }
            set { SetProperty(ref _colorBonusWeltCouponEingeloest, value); }
        }
        public Color ColorBonusActionGreen
        {
            get { return _colorBonusActionGreen; }
            set { SetProperty(ref _colorBonusActionGreen, value); }
        }
        public Color ColorBonusActionRed
        {
            get { return _colorBonusActionRed; }
            set { SetProperty(ref _colorBonusActionRed, value); }
        }
        public Color ColorHeaderTitle
        {
            get { return _colorHeaderTitle; }
            set { SetProperty(ref _colorHeaderTitle, value); }
        }
        public Color ColorBackgroundOddBonus
        {
            get { return _colorBackgroundOddBonus; }
            set { SetProperty(ref _colorBackgroundOddBonus, value); }
        }
        /// <summary>
        /// Read-only and computed on every read from the fixed world colours. It follows
        /// Tools.eWorlds but never the theme mode, and ChangeMode cannot alter it.
        /// </summary>
        public Color ColorWeltMainColor
        {
            get
            {
                switch (Tools.eWorlds)
                {
                    case Tools.Worlds.Bonus:
                        return BonusweltColor;

                    case Tools.Worlds.Talberex:
                        return TalberexWeltColor;

                    default:
                        return GemInfoColor;
                }
            }
        }
        public Color ColorTalberexWeltMainActionColor
        {
            get { return _colorTalberexWeltMainActionColor; }
            set { SetProperty(ref _colorTalberexWeltMainActionColor, value); }
        }
        public Color ColorTalberexWeltMainDetailTextColor
        {
            get { return _colorTalberexWeltMainDetailTextColor; }
            set { SetProperty(ref _colorTalberexWeltMainDetailTextColor, value); }
        }
        public Color ColorTalberexWeltActionBarColor
        {
            get { return _colorTalberexWeltActionBarColor; }
            set { SetProperty(ref _colorTalberexWeltActionBarColor, value); }
        }
        public Color ColorTalberexWeltActionBarTextColor
        {
            get { return _colorTalberexWeltActionBarTextColor; }
            set { SetProperty(ref _colorTalberexWeltActionBarTextColor, value); }
        }

        /// <summary>
        /// Produces the same binding as the generic overload with T = ThemeColor.
        /// </summary>
        public Binding GetBinding(string item)
        {
            return GetBinding<ThemeColor>(item);
        }

        /// <summary>
        /// T only restricts the call. The Binding always has Path = item and Source = Instance, so
        /// it ignores the target's BindingContext. The path is not checked against the property
        /// names here.
        /// </summary>
        public Binding GetBinding<T>(string item) where T : ThemeColor
        {
            return new Binding { Path = item, Source = Instance };
        }

        /// <summary>
        /// Switches every themed colour to the dark or the light set. Any mode other than Dark,
        /// including Default, takes the light branch and stores Light. With
        /// changeOnlyGemeindeColors true, only two default-world colours change: ColorAction and
        /// ColorActionBarText in dark mode, ColorAction and ColorActionBar in light mode. All
        /// others keep their current values. The status bar callback runs last, after every colour
        /// is set, unless changeStatusBarTheme is false.
        /// </summary>
        public void ChangeMode(ThemeMode themeMode, Boolean changeStatusBarTheme = true, Boolean changeOnlyGemeindeColors = false)
        {
            if (themeMode == ThemeMode.Dark)
            {
                // Setting the mode first means code that reads eThemeMode while the setters below
                // run already sees Dark.
                eThemeMode = ThemeMode.Dark;

                ColorAction = Tools.DarkAction;
                // Reads back through the world-dependent ColorAction getter. In the default world
                // this copies Tools.DarkAction. In the Bonus or Talberex world it copies that
                // world's action colour as it stood before the assignments below.
                ColorActionBarText = ColorAction;

                if (changeOnlyGemeindeColors == false)
                {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
                    ColorBonusWeltMainActionColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
                    ColorTalberexWeltMainActionColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    ColorBonusWeltActionBarColor = Color.FromHex("262626");
                    ColorTalberexWeltActionBarColor = Color.FromHex("262626");

                    ColorBonusWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
                    ColorTalberexWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    // The two swap: ColorBlack receives the layout white and ColorWhite the layout
                    // black, and each setter writes its value into the application resources.
                    ColorBlack = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
                    ColorWhite = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorBlack);

                    ColorBackgroundOddBonus = Color.FromHex("000000");

                    // The backgrounds must be set before the next two lines, which copy them
                    // through the getters. Reversing the order would copy the previous mode's
                    // greys.
                    ColorBackgroundEven = Xamarin.Forms.Color.FromHex("202020");
                    ColorBackgroundOdd = Xamarin.Forms.Color.FromHex("2a2a2a");
                    MapSearchFilterHighlightBackgroundColor = ColorBackgroundOdd;
                    MapSearchFilterBackgroundColor = ColorBackgroundEven;
                    ColorSubTitle = Xamarin.Forms.Color.FromHex("FFFFFF");
                    ColorDetailText = Xamarin.Forms.Color.FromHex("FFFFFF");
                    ColorDetailTextHeader = Xamarin.Forms.Color.FromHex("FFFFFF");

                    ColorListArrow = Xamarin.Forms.Color.FromHex("FFFFFF");

                    ColorDeactivated = Color.FromHex("919191");

                    ColorMainMenuHeader = Xamarin.Forms.Color.FromHex("FFFFFF");

                    ColorTextAction = Xamarin.Forms.Color.FromHex("757575");

                    // This writes only _colorActionBar. In the Bonus and Talberex worlds the bar
                    // shows the world fields assigned above instead.
                    ColorActionBar = Color.FromHex("262626");

                    ColorHighlightFilterAction = Color.FromHex("FF0046");
                    ColorHighlightFilterInaktiv = Color.FromHex("FFFFFF");

                    // The coupon colours get the same literals in both modes and in the
                    // constructor, so a mode switch resets them to those values rather than
                    // changing them.
                    ColorBonusWeltCouponAktiv = Xamarin.Forms.Color.FromHex("32873C");
                    ColorBonusWeltCouponEinloesbar = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorBonusWeltCouponInaktiv = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorBonusWeltCouponEingeloest = Xamarin.Forms.Color.FromHex("666666");

                    ColorBonusWeltMainDetailTextColor = Xamarin.Forms.Color.FromHex("FFFFFF");
                    ColorTalberexWeltMainDetailTextColor = Xamarin.Forms.Color.FromHex("FFFFFF");

                    ColorHeaderTitle = Xamarin.Forms.Color.FromHex("FFFFFF");
#pragma warning restore CS0618 // Typ oder Element ist veraltet
                }
            }
            else
            {
                // Reached for both Light and Default.
                eThemeMode = ThemeMode.Light;

                ColorAction = Tools.LightAction;
                // Light mode sets the action bar from Tools.LightAction even when
                // changeOnlyGemeindeColors is true. ColorActionBarText is reset further down, and
                // only on the full path.
                ColorActionBar = Tools.LightAction;

                if (changeOnlyGemeindeColors == false)
                {
#pragma warning disable CS0618 // Typ oder Element ist veraltet
                    ColorBonusWeltMainActionColor = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorTalberexWeltMainActionColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);

                    ColorBonusWeltActionBarColor = Color.FromHex("4d0099");
                    ColorTalberexWeltActionBarColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);

                    ColorBonusWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);
                    ColorTalberexWeltActionBarTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    ColorBlack = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorBlack);
                    ColorWhite = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    ColorBackgroundOddBonus = Color.FromHex("FFFFFF");

                    ColorBackgroundEven = Color.FromHex("f6f6f6");
                    ColorBackgroundOdd = Color.FromHex("ededed");
                    // Same ordering rule as in dark mode: copy only after both row greys are
                    // assigned.
                    MapSearchFilterHighlightBackgroundColor = ColorBackgroundOdd;
                    MapSearchFilterBackgroundColor = ColorBackgroundEven;
                    ColorSubTitle = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorSubTitle);
                    ColorDetailText = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailText);
                    ColorDetailTextHeader = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailTextHeader);

                    ColorListArrow = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorListArrow);

                    ColorDeactivated = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorDetailText);

                    ColorTextAction = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    // Here the text is set straight to the layout white instead of being copied
                    // from ColorAction as in dark mode.
                    ColorActionBarText = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorWhite);

                    ColorMainMenuHeader = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorMainMenuHeader);

                    ColorHighlightFilterAction = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
                    ColorHighlightFilterInaktiv = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorNavBarInaktiv);

                    ColorBonusWeltCouponAktiv = Xamarin.Forms.Color.FromHex("32873C");
                    ColorBonusWeltCouponEinloesbar = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorBonusWeltCouponInaktiv = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorBonusWeltCouponEingeloest = Xamarin.Forms.Color.FromHex("666666");

                    ColorBonusWeltMainDetailTextColor = Xamarin.Forms.Color.FromHex("4d0099");
                    ColorTalberexWeltMainDetailTextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TalberexWeltColor);

                    ColorHeaderTitle = Xamarin.Forms.Color.FromHex("757575");
#pragma warning restore CS0618 // Typ oder Element ist veraltet
                }
            }

            if (changeStatusBarTheme)
            {
                // When ChangeStatusBarTheme is unset, the null-conditional call does nothing.
                App.ChangeStatusBarTheme?.Invoke();
            }
        }
    }

    /// <summary>
    /// Chained bindings for views built in code: to a property of the item in the BindingContext, or to a colour of
    /// ThemeColor.Instance.
    /// </summary>
    public static class BindExtensions
    {
        /// <summary>
        /// The Binding has no Source, so it resolves against the view's own BindingContext.
        /// property is the short name of a bindable property, found by reflection on the view's
        /// runtime type. For example, bind(label, "Text", "Title") finds the static field
        /// TextProperty and binds it to Title of the context item. Returns the same view so calls
        /// can be chained.
        /// </summary>
        public static TView bind<TView>(this TView view, string property, string path, IValueConverter converter = null) where TView : BindableObject
        {
            view.SetBinding(findProperty(view, property), new Binding(path, converter: converter));
            return view;
        }

        /// <summary>
        /// TSource only restricts the call. The source is always ThemeColor.Instance, so path must
        /// name one of its colour properties, such as "ColorAction".
        /// </summary>
        public static TView bind<TView, TSource>(this TView view, BindableProperty property, string path) where TView : BindableObject where TSource : ThemeColor
        {
            view.SetBinding(property, ThemeColor.Instance.GetBinding<TSource>(path));
            return view;
        }

        /// <summary>
        /// For example, bindBackground&lt;Frame, ThemeColor&gt;("ColorBackgroundEven") binds the
        /// frame's BackgroundColor to Instance.ColorBackgroundEven.
        /// </summary>
        public static TView bindBackground<TView, TSource>(this TView view, string path) where TView : VisualElement where TSource : ThemeColor
        {
            return view.bind<TView, TSource>(VisualElement.BackgroundColorProperty, path);
        }

        /// <summary>
        /// Binds the shimmer's base colour to a ThemeColor property, the same way bindBackground
        /// does.
        /// </summary>
        public static TView bindColor<TView, TSource>(this TView view, string path) where TView : SfShimmer where TSource : ThemeColor
        {
            return view.bind<TView, TSource>(SfShimmer.ColorProperty, path);
        }

        /// <summary>
        /// Binds the shimmer's wave colour to a ThemeColor property, the same way bindBackground
        /// does.
        /// </summary>
        public static TView bindWaveColor<TView, TSource>(this TView view, string path) where TView : SfShimmer where TSource : ThemeColor
        {
            return view.bind<TView, TSource>(SfShimmer.WaveColorProperty, path);
        }

        /// <summary>
        /// The BindableProperty is the static field "{name}Property", or the field of that name itself (e.g.
        /// CachedImageFF.CacheUrlSource).
        /// </summary>
        private static BindableProperty findProperty(BindableObject view, string name)
        {
            // FlattenHierarchy lets GetField see public static fields declared on base classes.
            // For example, BackgroundColorProperty, declared on VisualElement, is found from any
            // derived view type.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            // The "{name}Property" form is tried first. If both lookups fail, field is null.
            FieldInfo field = view.GetType().GetField(name + "Property", flags) ?? view.GetType().GetField(name, flags);
            // GetValue(null) reads the static field. A missing field, or a field that holds
            // something other than a BindableProperty, gives null, and that null is what bind
            // passes to SetBinding.
            return field?.GetValue(null) as BindableProperty;
        }
    }
}
