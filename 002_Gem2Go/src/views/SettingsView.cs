/*
 * Builds the settings list as a single-selection collection view and passes a chosen entry to
 * whoever listens on SwitchContent. The constructor adds SettingsListItem entries in display
 * order. Which entries appear depends on the kiosk flag, the App.ApplicationRunAs variant,
 * Tools.instanceConfig, Tools.IsBonusWorld, App.RateApp and the passed connection. Each entry's ea
 * holds an event-args object that says where a selection should lead; the view itself never
 * navigates. Rows come from two data templates, one for even and one for odd positions, that bind
 * icon, title and accessible name to the item.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Collection view whose items are SettingsListItem entries. All list content is fixed in the
    /// constructor, so later changes to the run variant or the instance configuration only show in
    /// a newly built instance.
    /// </summary>
    public class SettingsView : TorreviaColletionView
    {
        #region Events

        /// <summary>
        /// Signature of SwitchContent. The sender is the chosen SettingsListItem and e is its ea
        /// value, which is either a LoadContentEventArgs or a MasterDetailView.ActionLoadEventArgs,
        /// so handlers must check the runtime type.
        /// </summary>
        public delegate void SwitchContentDelegate(object sender, EventArgs e);

        /// <summary>
        /// Raised through OnSwitchContent. With no subscriber, a selection is still cleared but
        /// nothing else happens.
        /// </summary>
        public event SwitchContentDelegate? SwitchContent;

        #endregion

        private readonly ObservableCollection<SettingsListItem>? _settingsItems;

        /// <summary>
        /// When isKiosk is true, the push, QR scanner, bonus register, rating, intro and web-link
        /// entries are left out. instanceHttpConnection may be null; its only effect is that the
        /// bonus register scanner entry is dropped.
        /// </summary>
        public SettingsView(bool isKiosk, gem2go.data.Gem2GoHttpConnection instanceHttpConnection)
        {
            // Entries are appended in the order they are listed, so the order of the blocks below
            // is the display order.
            ObservableCollection<SettingsListItem> settingsItems = new ObservableCollection<SettingsListItem>();

            // Language management entry. FensaRen and FensaRenShell get the flagDeIt image and
            // TVBRalsaZa gets the flagDeUk image in the next block. Both target SprachenVerwalten,
            // and at most one of the two blocks can match.
            if (App.ApplicationRunAs is App.AppRunAs.FensaRen or App.AppRunAs.FensaRenShell)
            {
                // Each Image value lists three platform variants of the same file; only the third
                // variant carries the Assets/ folder prefix.
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblSprachenVerw,
                        Image = DeviceExtensions.OnPlatform<string>("flagDeIt.png", "flagDeIt.png", "Assets/flagDeIt.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.SprachenVerwalten
                        }
                    }
                );
            }

            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
            {
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblSprachenVerw,
                        Image = DeviceExtensions.OnPlatform<string>("flagDeUk.png", "flagDeUk.png", "Assets/flagDeUk.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.SprachenVerwalten
                        }
                    }
                );
            }

            // Every entry in this block is skipped in kiosk mode.
            if (isKiosk == false)
            {
                // Push settings need either an instance config with HasApp or one of the two
                // SOLNOREN variants. A null instance config still lets those variants through.
                if ((Tools.instanceConfig != null && Tools.instanceConfig.HasApp) || App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
                {
                    settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = AppResourceTexts.lblPushVerwalten,
                            FontAweSomeImage = FontAwesome.FABell,
                            Image = DeviceExtensions.OnPlatform<string>("settingErinnerung.png", "settingErinnerung.png", "Assets/settingErinnerung.png"),
                            ea = new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                SourceItemData = new gem2go.data.sql.menuItem(),
                                TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.PushVerwalten
                            }
                        }
                        );
                }
                // Outside kiosk mode the QR scanner entry is always added. With Tools.IsBonusWorld
                // true it opens GenericView with BonusScanner. Otherwise it targets QRActionSheet
                // and leaves TargetFunktion at Unknown.
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblQrScanner,
                        FontAweSomeImage = FontAwesome.FAQrcode,
                        Image = DeviceExtensions.OnPlatform<string>("settingQr.png", "settingQr.png", "Assets/settingQr.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = Tools.IsBonusWorld ? LoadContentEventArgs.SwitchTarget.GenericView : LoadContentEventArgs.SwitchTarget.QRActionSheet,
                            SourceItemData = new gem2go.data.sql.menuItem(),
                            TargetFunktion = Tools.IsBonusWorld ? gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.BonusScanner : gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Unknown
                        }
                    }
                    );
                // The register scanner needs a connection whose IsValidToEditBonussystem is true.
                // A null connection or a false value leaves this entry out.
                if (instanceHttpConnection != null && instanceHttpConnection.IsValidToEditBonussystem == true)
                {
                    settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblBonusweltRegistrierkassaQRScanner,
                        FontAweSomeImage = FontAwesome.FACashRegister,
                        Image = DeviceExtensions.OnPlatform<string>("settingQr.png", "settingQr.png", "Assets/settingQr.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            SourceItemData = new gem2go.data.sql.menuItem(),
                            TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.BonusRegistrierkasseScanner
                        }
                    }
                    );
                }
            }

            // For Valvolio, the login entry appears only when the instance's Gnr equals
            // App.IndependentGnr. TVBRalsaZa always gets it.
            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa || (App.ApplicationRunAs == App.AppRunAs.Valvolio && Tools.instanceConfig != null && Tools.instanceConfig.Gnr == App.IndependentGnr))
            {
                // Targets the Login function with an empty menuItem as source, unlike the
                // LoginActivation entry further down, which shares this title.
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.frmLogin,
                        FontAweSomeImage = FontAwesome.FAUser,
                        Image = DeviceExtensions.OnPlatform<string>("settingAppSettings.png", "settingAppSettings.png", "Assets/settingAppSettings.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            SourceItemData = new gem2go.data.sql.menuItem(),
                            TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Login
                        }
                    }
                    );
            }

            // The app settings entry is added for every variant, in kiosk mode as well.
            settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblAppEinstellung,
                        FontAweSomeImage = FontAwesome.FASliders,
                        Image = DeviceExtensions.OnPlatform<string>("settingAppSettings.png", "settingAppSettings.png", "Assets/settingAppSettings.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            SourceItemData = new gem2go.data.sql.menuItem(),
                            TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.UserAppSettings
                        }
                    }
                );

            // The offline mode entry is limited to TVBRalsaZa with a positive Gnr. It sets no
            // Image, so only its icon glyph is available to the row template.
            if (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa && Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0)
            {
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblSettingsOfflineMode,
                        FontAweSomeImage = FontAwesome.FAWifiSlash,
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            SourceItemData = new gem2go.data.sql.menuItem(),
                            TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.OfflineModeSettings
                        }
                    }
                );
            }

            // A positive Gnr also gates the image credits, privacy and accessibility statement
            // entries below. A null config, or a Gnr of zero or less, drops all of them together
            // with the LoginActivation entry.
            if (Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0)
            {
                // Unlike the entries that pass an empty menuItem, this one fills KachelFunktion
                // and Text in the source item, so the args and the source item both name the same
                // function.
                settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = AppResourceTexts.lblBildnachweis,
                            FontAweSomeImage = FontAwesome.FACopyright,
                            Image = DeviceExtensions.OnPlatform<string>("settingCopyright.png", "settingCopyright.png", "Assets/settingCopyright.png"),
                            ea = new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Bildnachweis,
                                SourceItemData = new gem2go.data.sql.menuItem()
                                {
                                    KachelFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Bildnachweis,
                                    Text = AppResourceTexts.lblBildnachweis
                                }
                            }
                        }
                    );

                // instanceConfig is known to be non-null inside this block. When HasRole is true,
                // a second entry titled with frmLogin can appear alongside the one added for
                // TVBRalsaZa or Valvolio, but this one targets LoginActivation.
                if (Tools.instanceConfig.HasRole)
                {
                    settingsItems.Add(
                            new SettingsListItem()
                            {
                                Title = AppResourceTexts.frmLogin,
                                FontAweSomeImage = FontAwesome.FAUser,
                                Image = DeviceExtensions.OnPlatform<string>("actionKontakt.png", "actionKontakt.png", "Assets/actionKontakt.png"),
                                ea = new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                    TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.LoginActivation,
                                    SourceItemData = new gem2go.data.sql.menuItem()
                                    {
                                        KachelFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.LoginActivation,
                                        Text = AppResourceTexts.frmLogin
                                    }
                                }
                            }
                        );
                }
            }

            // The rating entry appears only outside kiosk mode and only when App.RateApp is set.
            // It targets RatingOverlay and carries no source item.
            if (isKiosk == false && App.RateApp != null)
            {
                settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = AppResourceTexts.lblBewerten,
                            FontAweSomeImage = FontAwesome.FAStar,
                            Image = DeviceExtensions.OnPlatform<string>("settingFavoriten.png", "settingFavoriten.png", "Assets/settingFavoriten.png"),
                            ea = new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.RatingOverlay
                            }
                        }
                    );
            }

            #region About

            // About is added unconditionally and targets Gem2GoImpressum with an empty menuItem.
            settingsItems.Add(
                new SettingsListItem()
                {
                    Title = AppResourceTexts.lblAbout,
                    FontAweSomeImage = FontAwesome.FAInfo,
                    Image = DeviceExtensions.OnPlatform<string>("settingAbout.png", "settingAbout.png", "Assets/settingAbout.png"),
                    ea = new LoadContentEventArgs()
                    {
                        Target = LoadContentEventArgs.SwitchTarget.Gem2GoImpressum,
                        SourceItemData = new gem2go.data.sql.menuItem()
                    }
                }
            );

            #endregion

            #region Datenschutz

            if (Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0)
            {
                // Like the image credits entry, it repeats its function and title in the source
                // item's KachelFunktion and Text.
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblDatenschutz,
                        FontAweSomeImage = FontAwesome.FAUserSecret,
                        Image = DeviceExtensions.OnPlatform<string>("settingCopyright.png", "settingCopyright.png", "Assets/settingCopyright.png"),
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Datenschutz,
                            SourceItemData = new gem2go.data.sql.menuItem()
                            {
                                KachelFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.Datenschutz,
                                Text = AppResourceTexts.lblDatenschutz
                            }
                        }
                    }
                );
            }

            #endregion

            #region Barrierefrei

            if (Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0)
            {
                // The accessibility statement targets BarriereFreiheitsDokument directly rather
                // than GenericView, and sets no Image.
                settingsItems.Add(
                    new SettingsListItem()
                    {
                        Title = AppResourceTexts.lblBarrierefreiheitserklärung,
                        FontAweSomeImage = FontAwesome.FAUniversalAccess,
                        ea = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.BarriereFreiheitsDokument,
                            SourceItemData = new gem2go.data.sql.menuItem()
                        }
                    }
                );
            }

            #endregion

            // Outer gate for the intro, FAQ and web-link entries; TVBRalsaZa gets none of them.
            if (App.ApplicationRunAs == App.AppRunAs.Gem2Go || App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.Shell || App.ApplicationRunAs == App.AppRunAs.Valvolio || App.ApplicationRunAs == App.AppRunAs.FensaRenShell)
            {
                #region Intro

                // After the outer gate and these exclusions, only Gem2Go remains, and only outside
                // kiosk mode. The title is a literal string, not a resource text.
                if (isKiosk == false && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell)
                {
                    settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = "iTorreVia/Intro",
                            FontAweSomeImage = FontAwesome.FAQuestion,
                            Image = DeviceExtensions.OnPlatform<string>("settingIntro.png", "settingIntro.png", "Assets/settingIntro.png"),
                            ea = new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.Intro
                            }
                        }
                    );
                }
                #endregion

                #region FAQ

                // Within this block, FAQ appears for Gem2Go, Shell and Valvolio, in kiosk mode as
                // well.
                if (App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell)
                {
                    settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = AppResourceTexts.lblFaq,
                            FontAweSomeImage = FontAwesome.FALightbulbO,
                            Image = DeviceExtensions.OnPlatform<string>("settingFaq.png", "settingFaq.png", "Assets/settingFaq.png"),
                            ea = new LoadContentEventArgs()
                            {
                                Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                TargetFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.FAQ,
                                SourceItemData = new gem2go.data.sql.menuItem()
                                {
                                    KachelFunktion = gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.FAQ,
                                    Text = AppResourceTexts.lblFaq
                                }
                            }
                        }
                        );
                }

                #endregion


                #region Facebook
                // Same condition as the intro entry, so only Gem2Go outside kiosk mode gets it.
                // Its ea is a MasterDetailView.ActionLoadEventArgs of type Web with a fixed
                // address, and CustomFont switches the glyph to the brands font.
                if (isKiosk == false && App.ApplicationRunAs != App.AppRunAs.Shell && App.ApplicationRunAs != App.AppRunAs.Valvolio && App.ApplicationRunAs != App.AppRunAs.FensaRen && App.ApplicationRunAs != App.AppRunAs.FensaRenShell)
                {
                    settingsItems.Add(
                        new SettingsListItem()
                        {
                            Title = "Facebook",
                            FontAweSomeImage = FontAwesome.FAFacebookSquare,
                            CustomFont = TextLabel.FontStyle.FontAwesomeBrands,
                            Image = DeviceExtensions.OnPlatform<string>("settingFacebook.png", "settingFacebook.png", "Assets/settingFacebook.png"),
                            ea = new MasterDetailView.ActionLoadEventArgs()
                            {
                                TypeOfAction = MasterDetailView.ActionType.Web,
                                ActionValue = "https://www.facebook.com/communityapp"
                            }
                        }
                        );
                }
                #endregion
            }

            // The view is wired up only after the list is complete: single selection, alternating
            // row templates and a theme background.
            ItemsSource = settingsItems;
            SelectionMode = SelectionMode.Single;
            AlternateColorDataTemplateSelector alternateColorDataTemplate = new AlternateColorDataTemplateSelector();

            // Both templates come from the same builder and differ only in which background color
            // the row binds to.
            alternateColorDataTemplate.EvenTemplate = getSettingsListItemTemplate(even: true);
            alternateColorDataTemplate.OddTemplate = getSettingsListItemTemplate(even: false);
            ItemTemplate = alternateColorDataTemplate;

            // Bound through the shared ThemeColor instance, so the background follows later theme
            // changes instead of being set once.
            SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorWhite)));

            // Subscribed last, after ItemsSource and the templates are in place.
            SelectionChanged += settingsItemTapped;
        }

        #region Events Handling
        /// <summary>
        /// Diese Funktion wird über das EventHandling aufgrufen wenn eine der SettingItems ausgewählt wird.  
        /// </summary>
        /// <param name="sender">gewähltes SettingsListItem</param>
        /// <param name="e">EventArgs des gewählten Items</param>
        protected void OnSwitchContent(object sender, EventArgs e)
        {
            // With no subscriber the call does nothing.
            if (SwitchContent != null)
            {
                SwitchContent(sender, e);

            }
        }

        /// <summary>
        /// Takes the selected item from the sending CollectionView, forwards it with its ea, then
        /// resets SelectedItem. The reset lets the same row be chosen again. The SelectionChanged
        /// raised by the reset finds a null item and does nothing. An item whose ea is null is not
        /// forwarded and stays selected.
        /// </summary>
        private void settingsItemTapped(object? sender, SelectionChangedEventArgs se)
        {
            if (sender is CollectionView settingsList)
            {
                // This is a direct cast, so a selected object that is not a SettingsListItem would
                // throw here.
                SettingsListItem? item = (SettingsListItem?)settingsList.SelectedItem;

                if (item != null)
                {
                    if (item.ea != null)
                    {
                        OnSwitchContent(item, item.ea);
                        settingsList.SelectedItem = null;
                    }
                }
            }
        }
        #endregion

        #region DateTemplates
        /// <summary>
        /// Builds one row template; even picks which theme background color the row binds to. Each
        /// row is a grid with an icon area, the title and a trailing chevron column, and its
        /// accessible name comes from the title.
        /// </summary>
        private DataTemplate getSettingsListItemTemplate(bool even)
        {
            return new DataTemplate(() =>
            {
                #region Item Grid

                // Starts with two columns: a fixed-width icon column and a title column with the
                // default star width. The chevron column is appended further down.
                Grid itemRow = new Grid()
                {
                    ColumnDefinitions =
                    {
                      new ColumnDefinition
                      {
                          Width = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImageWithSpaceing),
                      },
                      new ColumnDefinition
                      {

                      }
                    },
                    Padding = new Thickness(
                        0,
                        0,
                        LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                        0),
                    RowDefinitions =
                    {
                        new RowDefinition()
                        {
                            // A single row whose height comes from the shared list item layout
                            // setting.
                            Height = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem),
                        }
                    }
                };

                itemRow.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(even ? nameof(ThemeColor.ColorBackgroundEven) : nameof(ThemeColor.ColorBackgroundOdd)));

                // The Text binding to Title is attached at the end, after the accessibility
                // handler is in place.
                TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem, null, false);

                AbsoluteLayout al = new AbsoluteLayout();
                // These variants hold both a bitmap and a glyph in the icon cell and show one of
                // them through visibility properties bound by name on the item. Other variants
                // show only the glyph and never bind Image.
                if (App.ApplicationRunAs == App.AppRunAs.FensaRen || App.ApplicationRunAs == App.AppRunAs.FensaRenShell || App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa)
                {

                    TaggedImage img = new TaggedImage();
                    LayoutSettings.setLayoutImage(img, LayoutSettings.LayoutImage.ListImage);
                    img.SetBinding(Image.SourceProperty, nameof(SettingsListItem.Image));
                    img.SetBinding(IsVisibleProperty, "NotFontAweSomeImageVisible");
                    // A proportional position of 0.5,0.5 centers the element in the cell, and -1
                    // for width and height lets it size itself.
                    AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.PositionProportional);
                    // Icons are kept out of the accessibility tree; the row is announced by its
                    // title instead.
                    AutomationProperties.SetIsInAccessibleTree(img, false);

                    al.Children.Add(img);


                    FontAwesomeIconTextLabel iconFontLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettings);
                    iconFontLabel.SetBinding(TextLabel.CustomFontProperty, nameof(SettingsListItem.CustomFont));
                    iconFontLabel.SetBinding(Label.TextProperty, nameof(SettingsListItem.FontAweSomeImage));
                    iconFontLabel.SetBinding(IsVisibleProperty, "FontAweSomeImageVisible");
                    AbsoluteLayout.SetLayoutBounds(iconFontLabel, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(iconFontLabel, AbsoluteLayoutFlags.PositionProportional);
                    AutomationProperties.SetIsInAccessibleTree(iconFontLabel, false);

                    al.Children.Add(iconFontLabel);
                }
                else
                {
                    // Same glyph label as in the branch above but with no visibility binding, so
                    // it is always shown.
                    FontAwesomeIconTextLabel iconFontLabel = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightSettings);
                    iconFontLabel.SetBinding(TextLabel.CustomFontProperty, nameof(SettingsListItem.CustomFont));
                    iconFontLabel.SetBinding(Label.TextProperty, nameof(SettingsListItem.FontAweSomeImage));
                    AbsoluteLayout.SetLayoutBounds(iconFontLabel, new Rectangle(0.5, 0.5, -1, -1));
                    AbsoluteLayout.SetLayoutFlags(iconFontLabel, AbsoluteLayoutFlags.PositionProportional);
                    AutomationProperties.SetIsInAccessibleTree(iconFontLabel, false);

                    al.Children.Add(iconFontLabel);
                }

                itemRow.Children.Add(al, 0, 0);

                lblTitle.VerticalOptions = LayoutOptions.CenterAndExpand;

                // workaround
                DeviceExtensions.OnPlatform(
                    null,
                    null,
                    () => {
                        lblTitle.CustomFont = TextLabel.FontStyle.Default;
                    },
                    null
                    );

                itemRow.Children.Add(lblTitle, 1, 0);
                // Appended after the title is placed, which makes three columns; Auto sizes this
                // column to the chevron.
                itemRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                FontAwesomeIconTextLabel iconArrow = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularListIconLarge);

                iconArrow.Text = FontAwesome.FAChevronRight;
                iconArrow.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.ColorListArrow)));
                iconArrow.VerticalOptions = LayoutOptions.Center;
                iconArrow.HorizontalOptions = LayoutOptions.Center;
                iconArrow.Padding = new Thickness(5, 0, 0, 0);
                // ColumnDefinitions.Count - 1 is 2 here: the two initial columns plus the Auto
                // column just added.
                itemRow.Children.Add(iconArrow, itemRow.ColumnDefinitions.Count - 1, 0);

                #endregion

                // Subscribed before the Title binding, so every text the label receives, including
                // the first bound title, turns the grid into an accessible element named after it.
                lblTitle.PropertyChanged += (sender, ev) =>
                {
                    if (ev.PropertyName == Label.TextProperty.PropertyName)
                    {
                        AutomationProperties.SetIsInAccessibleTree(itemRow, true);
                        AutomationProperties.SetName(itemRow, lblTitle.Text);
                    }
                };
                // Title and chevron are removed from the tree so that screen readers read the row
                // once, by the name set above.
                AutomationProperties.SetIsInAccessibleTree(lblTitle, false);
                AutomationProperties.SetIsInAccessibleTree(iconArrow, false);

                // Resolves against the SettingsListItem set as BindingContext when the template is
                // applied to a row.
                lblTitle.SetBinding(Label.TextProperty, nameof(SettingsListItem.Title));

                return itemRow;
            });
        }
        #endregion

        #region Resizing
        /// <summary>
        /// Runs on each size allocation. Any reassignment of ItemsSource happens before the base
        /// class lays the view out for the new width and height.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            if (_settingsItems != null)
            {
                // workaround so that itemcount change triggers a re-rendering
                ItemsSource = null;
                ItemsSource = _settingsItems;
            }
            base.OnSizeAllocated(width, height);
        }
        #endregion
    }
}
