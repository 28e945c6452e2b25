/*
 * Builds the app settings page as a stack of rows: font size and design pickers, an optional
 * bluecode switch, version, cache, device id, debug log switch and an Android battery button. All
 * rows are built inside one main-thread callback in loadDetailData. Most choices are written to
 * the settings database under number 0, and font and design changes are passed outward through the
 * Refresh and OnReloadMenu events. The cache, device and debug rows start hidden. They appear
 * after repeated taps on the version row, behind a password prompt in kiosk mode.
 */
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;
using Syncfusion.XForms.BusyIndicator;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.Buttons;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail view for app settings (appSettingsDetail).
    /// Shows font size, design mode, bluecode toggle, cache, version, device, debug logs and battery optimization.
    /// </summary>
    public class appsettingsDetailView : MasterDetailView
    {
        /// <summary>
        /// Comes from the constructor and is switched on before Refresh is raised, so it shows
        /// while the Refresh handler runs.
        /// </summary>
        private readonly busyIndicatorView _busyLoader;
        /// <summary>
        /// The font size row is kept as a field so the design handler can rebind its background and
        /// the kiosk unlock can make it visible.
        /// </summary>
        private Grid? _gFilter;
        /// <summary>
        /// Kept so OnSizeAllocated can resize the label. It is null until the main-thread callback
        /// in loadDetailData has run.
        /// </summary>
        private FilterCombo? _comboFontSize;
        /// <summary>
        /// Kept for the same label resizing as the font combo, and null before loadDetailData
        /// builds it.
        /// </summary>
        private FilterCombo? _comboThemeFilter;
        /// <summary>
        /// The last width handled by OnSizeAllocated. Zero means no width has been handled yet.
        /// </summary>
        private double _curWidth = 0;

        /// <summary>
        /// Delegate for refresh event when font size changes.
        /// </summary>
        public delegate void RefreshDelegate(object sender, EventArgs e);

        /// <summary>
        /// Delegate for reload menu event when theme changes.
        /// </summary>
        public delegate void ReloadMenu(object sender, EventArgs e);

        /// <summary>
        /// Delegate for bluecode toggle event.
        /// </summary>
        public delegate void EnableBlueCode(object sender, PushSwitchSwitchedEventArgs e);

        /// <summary>
        /// Event fired when user requests data refresh (font size change).
        /// </summary>
        public event RefreshDelegate? Refresh;

        /// <summary>
        /// Event fired when menu should be reloaded (theme change).
        /// </summary>
        public event ReloadMenu? OnReloadMenu;

        /// <summary>
        /// Event fired when bluecode setting is toggled.
        /// </summary>
        public event EnableBlueCode? OnEnableBlueCode;

        /// <summary>
        /// Only stores the busy indicator; all controls are created later in loadDetailData.
        /// </summary>
        public appsettingsDetailView(busyIndicatorView busyLoader)
        {
            this._busyLoader = busyLoader;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Skips zero widths and repeated calls with an unchanged width, such as height-only
            // changes, so label widths are recomputed only when the width differs.
            if (width > 0 && width != _curWidth)
            {
                _curWidth = width;
                if (_comboFontSize != null)
                {
                    // The label gets a third of the current container width from LayoutSettings,
                    // not of the width argument, e.g. 360 gives 120.
                    _comboFontSize.lbl.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor / 3;
                }
                if (_comboThemeFilter != null)
                {
                    _comboThemeFilter.lbl.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor / 3;
                }
            }
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // Everything below runs as one queued main-thread callback, so all controls are
            // created and added on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                //StartElements
                LoadStartElements(null, AppResourceTexts.lblAppEinstellung, null, false, false, false, true);

                //Schriftgröße
                int fontSizeCurrent = 0;
                bool foundFontSize = false;
                // The stored global font factor, with 1.0 when no value is saved.
                double fontSizeFaktor = SqlDatabase.getSetting<double>(0, userSetting.SettingType.AppFontSizeFaktor, 1.0);
                List<ListBoxHelper.ListBoxEntry> fontSizeList = new List<ListBoxHelper.ListBoxEntry>();
                // The loop below numbers these entries in the order it enumerates them, and that
                // order also becomes the combo order.
                Dictionary<string, double> fontSizeValues = new Dictionary<string, double>();
                fontSizeValues.Add(AppResourceTexts.lblFontSmall, 0.875);
                fontSizeValues.Add(AppResourceTexts.lblFontNormal, 1.000);
                fontSizeValues.Add(AppResourceTexts.lblFontBig, 1.125);
                fontSizeValues.Add(AppResourceTexts.lblFontBigger, 1.25);
                // Counts entries until the first match. For a stored 1.125, Small and Normal do
                // not match (count 2), Big matches and counting stops, so index 2 is selected.
                // Every entry is still added to the list.
                foreach (KeyValuePair<string, double> item in fontSizeValues)
                {
                    if (!foundFontSize && item.Value != fontSizeFaktor)
                    {
                        fontSizeCurrent++;
                    }
                    else
                    {
                        foundFontSize = true;
                    }
                    fontSizeList.Add(new ListBoxHelper.ListBoxEntry { Value = item.Value, Text = item.Key });
                }
                // If no entry matched, e.g. a stored 1.1, the count ran up to 4. Resetting it to 0
                // selects the first entry, Small.
                if (!foundFontSize)
                {
                    fontSizeCurrent = 0;
                }
                _gFilter = new Grid
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition(),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };
                _gFilter.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                // Hidden in kiosk mode (KioskGnr nonzero) until the password unlock below shows
                // it.
                _gFilter.IsVisible = App.KioskGnr == 0;
                _comboFontSize = new FilterCombo(AppResourceTexts.lblFontSize, false, false, null, null, true);
                _comboFontSize.ComboBoxSource = fontSizeList;
                _comboFontSize.SelectedIndex = fontSizeCurrent;
                _comboFontSize.lbl.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor / 3;
                _gFilter.Children.Add(_comboFontSize.lbl, 0, 0);
                _gFilter.Children.Add(_comboFontSize, 1, 0);
                addContainer(ContainerType.Content, _gFilter);
                // Saves the chosen factor globally and applies it to
                // LayoutSettings.fontSkaleFaktor. It then shows the busy indicator and queues
                // Refresh on the main thread, so Refresh runs after this handler returns.
                _comboFontSize.SelectionChanged += (s, ev) =>
                {
                    // Value holds the double that was stored in the ListBoxEntry when the list was
                    // built.
                    fontSizeFaktor = (double)_comboFontSize.SelectedItem.Value;
                    SqlDatabase.setSetting<double>(0, userSetting.SettingType.AppFontSizeFaktor, fontSizeFaktor);
                    LayoutSettings.fontSkaleFaktor = fontSizeFaktor;

                    //Aktualisieren
                    if (App.KioskGnr > 0)
                    {
                        _busyLoader.setLoading(true);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Refresh.Invoke(null, null);
                        });
                    }
                    else
                    {
                        _busyLoader.setLoading(true);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            Refresh.Invoke(null, null);
                        });
                    }
                };

                //DesignMode Filter
                Dictionary<string, int> themeMode = new Dictionary<string, int>();
                // These ints are what gets stored as DesignMode. The index search below works like
                // the font one: a stored 2 selects index 2.
                themeMode.Add(AppResourceTexts.lblDesignModeAutomatic, 0);
                themeMode.Add(AppResourceTexts.lblDesignModeHell, 1);
                themeMode.Add(AppResourceTexts.lblDesignModeDunkel, 2);
                int ThemeCurrent = 0;
                bool foundTheme = false;
                // The stored design mode, with 0 when nothing is saved.
                int curThemeMode = SqlDatabase.getSetting<int>(0, userSetting.SettingType.DesignMode, 0);
                List<ListBoxHelper.ListBoxEntry> themeList = new List<ListBoxHelper.ListBoxEntry>();
                foreach (KeyValuePair<string, int> item in themeMode)
                {
                    if (!foundTheme && item.Value != curThemeMode)
                    {
                        ThemeCurrent++;
                    }
                    else
                    {
                        foundTheme = true;
                    }
                    themeList.Add(new ListBoxHelper.ListBoxEntry { Value = item.Value, Text = item.Key });
                }
                // An unknown stored value, e.g. 5, counts to 3 and is reset to 0, which selects
                // Automatic.
                if (!foundTheme)
                {
                    ThemeCurrent = 0;
                }
                Grid gridDarkMode = new Grid
                {
                    Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition(),
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };
                gridDarkMode.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                // Hidden in kiosk mode until the password unlock shows it.
                gridDarkMode.IsVisible = App.KioskGnr == 0;
                _comboThemeFilter = new FilterCombo(AppResourceTexts.lblDesign, false, false, null, null, true);
                _comboThemeFilter.ComboBoxSource = themeList;
                _comboThemeFilter.SelectedIndex = ThemeCurrent;
                _comboThemeFilter.lbl.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor / 3;
                gridDarkMode.Children.Add(_comboThemeFilter.lbl, 0, 0);
                gridDarkMode.Children.Add(_comboThemeFilter, 1, 0);
                addContainer(ContainerType.Content, gridDarkMode);
                _comboThemeFilter.SelectionChanged += (s, ev) =>
                {
                    // The selected entry's Value is the int from themeMode.
                    curThemeMode = (int)_comboThemeFilter.SelectedItem.Value;
                    // Re-applies the background binding on the font size row.
                    this._gFilter?.SetBinding(Grid.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>(nameof(ThemeColor.Instance.ColorBackgroundEven)));
                    // The raw selection is saved, so Automatic stays stored as 0 even when Dark is
                    // applied below.
                    SqlDatabase.setSetting<int>(0, userSetting.SettingType.DesignMode, curThemeMode);
                    ThemeColor.ThemeMode newThemeMode = (ThemeColor.ThemeMode)curThemeMode;
                    // Automatic follows the system setting. If the cast gives Default and
                    // App.IsDarkMode() is true, Dark is applied instead.
                    if (newThemeMode == ThemeColor.ThemeMode.Default && App.IsDarkMode())
                    {
                        newThemeMode = ThemeColor.ThemeMode.Dark;
                    }
                    ThemeColor.Instance.ChangeMode(newThemeMode);
                    // After the mode change, subscribers reload the menu, and then the root layout
                    // is forced to lay out again.
                    OnReloadMenu.Invoke(null, null);
                    this.alRootLayout.ForceLayout();
                };

                //Blaucode Anzeige
                if (App.KioskGnr == 0 && App.ApplicationRunAs == App.AppRunAs.Gem2Go && Tools.instanceConfig != null && Tools.instanceConfig.Gnr > 0 && Tools.instanceConfig.DisableBluecode)
                {
                    Grid gridBlueCode = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                        },
                    };
                    TextLabel lblBlueCode = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    lblBlueCode.VerticalOptions = LayoutOptions.Center;
                    lblBlueCode.Text = AppResourceTexts.lblShowBluecode;
                    gridBlueCode.Children.Add(lblBlueCode, 0, 0);
                    PushSwitch cbBlueCode = new PushSwitch(AppResourceTexts.lblShowBluecode);
                    cbBlueCode.VerticalOptions = LayoutOptions.Start;
                    cbBlueCode.HorizontalOptions = LayoutOptions.End;
                    // This setting is stored under connection.Gnr rather than 0, so it is kept per
                    // number. It defaults to off.
                    cbBlueCode.IsSwitchOn = SqlDatabase.getSetting<bool>(connection.Gnr, userSetting.SettingType.ShowBluecode, false) == true ? itemBase.SwitchStatus.ON : itemBase.SwitchStatus.OFF;
                    cbBlueCode.OnSwitchStatusChanged += (s, e) =>
                    {
                        // Saves the new state, then passes the switch arguments on through
                        // OnEnableBlueCode.
                        SqlDatabase.setSetting<bool>(connection.Gnr, userSetting.SettingType.ShowBluecode, e.NewState);
                        OnEnableBlueCode.Invoke(null, e);
                    };
                    gridBlueCode.Children.Add(cbBlueCode, 1, 0);
                    addContainer(ContainerType.Content, gridBlueCode);
                }

                //Caching
                Grid gridCache = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };
                // Hidden until the tap unlock on the version row.
                gridCache.IsVisible = false;
                TextLabel lblCache = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lblCache.VerticalOptions = LayoutOptions.Center;
                lblCache.Text = AppResourceTexts.lblCacheAktivieren;
                gridCache.Children.Add(lblCache, 0, 0);
                PushSwitch swEnableCache = new PushSwitch(AppResourceTexts.lblCacheAktivieren);
                swEnableCache.VerticalOptions = LayoutOptions.Start;
                swEnableCache.HorizontalOptions = LayoutOptions.End;
                // Caching counts as on when no value is saved.
                swEnableCache.IsSwitchOn = SqlDatabase.getSetting<bool>(0, userSetting.SettingType.UseCache, true) == true ? itemBase.SwitchStatus.ON : itemBase.SwitchStatus.OFF;
                swEnableCache.OnSwitchStatusChanged += (s, e) =>
                {
                    SqlDatabase.setSetting<bool>(0, userSetting.SettingType.UseCache, e.NewState);
                    // Applies the change at once to HttpRequest.EnableCaching as well as saving
                    // it.
                    HttpRequest.EnableCaching = e.NewState;
                    swEnableCache.ForceLayout();
                };
                gridCache.Children.Add(swEnableCache, 1, 0);

                //Versionsanzeige
                Grid gridVersion = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };
                TextLabel lblVersion = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lblVersion.Text = AppResourceTexts.lblVersion;
                TextLabel lblVersionValue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lblVersionValue.HorizontalTextAlignment = TextAlignment.End;
                // Puts a dot between the characters of IfVersion, e.g. "123" becomes "1.2.3".
                lblVersionValue.Text = string.Join(".", Gem2GoHttpConnection.IfVersion.ToCharArray());
                gridVersion.Children.Add(lblVersion, 0, 0);
                gridVersion.Children.Add(lblVersionValue, 1, 0);
                addContainer(ContainerType.Content, gridVersion);

                // Added after the version row, so the cache row appears below it.
                addContainer(ContainerType.Content, gridCache);

                //DeviceId
                Grid? detailDevice = null;
                // The device row exists only when the unique id is non-empty. Otherwise
                // detailDevice stays null, which also keeps the tap unlock from ever firing.
                if (!String.IsNullOrEmpty(Gem2GoHttpConnection.AppUniqueDeviceId))
                {
                    detailDevice = new Grid
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                        RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                        },
                    };
                    // Hidden until the tap unlock.
                    detailDevice.IsVisible = false;
                    TextLabel lblDevice = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    lblDevice.Text = AppResourceTexts.lblDevice;
                    TextLabel lblDeviceValue = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    lblDeviceValue.Text = Gem2GoHttpConnection.AppUniqueDeviceId;
                    lblDeviceValue.HorizontalTextAlignment = TextAlignment.End;
                    detailDevice.Children.Add(lblDevice, 0, 0);
                    detailDevice.Children.Add(lblDeviceValue, 1, 0);
                    addContainer(ContainerType.Content, detailDevice);
                }

                //Debug Logs
                Grid debugLogs = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                    },
                };
                // Hidden until the tap unlock.
                debugLogs.IsVisible = false;

                //Debug Logs
                TextLabel lblDebugLog = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                lblDebugLog.Text = AppResourceTexts.lblDebugLogs;
                lblDebugLog.VerticalOptions = LayoutOptions.Center;
                debugLogs.Children.Add(lblDebugLog, 0, 0);
                PushSwitch switchDebugLog = new PushSwitch(AppResourceTexts.lblDebugLogs);
                switchDebugLog.VerticalOptions = LayoutOptions.Start;
                switchDebugLog.HorizontalOptions = LayoutOptions.End;
                // Shows the app-wide logging flag, not a database setting.
                switchDebugLog.IsSwitchOn = App.IsAppCenterLoggingEnabled == true ? itemBase.SwitchStatus.ON : itemBase.SwitchStatus.OFF;
                switchDebugLog.OnSwitchStatusChanged += (s, e) =>
                {
                    // Inverts the app-wide flag and logs its new state; e.NewState is not read.
                    App.IsAppCenterLoggingEnabled = !App.IsAppCenterLoggingEnabled;
                    Logger.Log?.Invoke("AppCenter Logging: " + (App.IsAppCenterLoggingEnabled ? "ON" : "OFF"));
                };
                debugLogs.Children.Add(switchDebugLog, 1, 0);
                addContainer(ContainerType.Content, debugLogs);

                //Battery Optimization
                if (App.KioskGnr == 0 && Device.RuntimePlatform == Device.Android && App.SDKVersion() >= 23)
                {
                    TextLabel lblBattery = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText, null);
                    // The app title is inserted into the placeholder of the localized text.
                    lblBattery.Text = string.Format(AppResourceTexts.lblBatteryOptimization, AppResourceTexts.appTitle);
                    addContainer(ContainerType.Content, lblBattery);
                    Button btnBattery = LayoutSettings.getLayoutButton();
                    btnBattery.Text = AppResourceTexts.btnBatterieOptimierung;
                    btnBattery.Clicked += async (object sender, System.EventArgs e) =>
                    {
                        App.RedirectToBatteryOptimization();
                    };
                    addContainer(ContainerType.Content, btnBattery);
                }

                //Show Detail with secret password
                int clicked = 0;
                TapGestureRecognizer tgrSecret = new TapGestureRecognizer();
                tgrSecret.Tapped += (object sender, EventArgs ev) =>
                {
                    // Taps 1 to 4 take the else branch and raise clicked from 0 to 4. The fifth
                    // tap sees 4 > 3 and unlocks. The device row must exist and still be hidden;
                    // once it is shown, later taps only increment the counter.
                    if (detailDevice != null && debugLogs != null && !detailDevice.IsVisible == true && clicked > 3)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // Kiosk mode asks for a password first. Otherwise the hidden rows are
                            // shown directly.
                            if (App.KioskGnr > 0)
                            {
                                //Passwort erfassen
                                App.GetPasswordDialog(AppResourceTexts.dlgTitleNote, "Geben Sie das Passwort ein", DeviceExtensions.OnPlatform<App.MessageBoxButtons>(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (s, e) =>
                                {
                                    if (e.ButtonClicked == App.MessageBoxButtons.Ok || e.ButtonClicked == App.MessageBoxButtons.Yes)
                                    {
                                        // The entered text is compared with a fixed string. Any
                                        // other text shows an error dialog and leaves the rows
                                        // hidden.
                                        if (e.Text == "KIOSK_PASSWORD_PLACEHOLDER")
                                        {
                                            //Freischalten
                                            gridCache.IsVisible = true;
                                            detailDevice.IsVisible = true;
                                            debugLogs.IsVisible = true;
                                            // In kiosk mode this also shows the font and design
                                            // rows, which were hidden when built.
                                            if (App.KioskGnr > 0)
                                            {
                                                this._gFilter.IsVisible = true;
                                                gridDarkMode.IsVisible = true;
                                            }
                                        }
                                        else
                                        {
                                            //Fehler
                                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, "Das eingegebene Passwort ist ungültig!", App.MessageBoxButtons.Ok, null);
                                        }
                                    }
                                });
                            }
                            else
                            {
                                //Freischalten
                                gridCache.IsVisible = true;
                                detailDevice.IsVisible = true;
                                debugLogs.IsVisible = true;
                            }
                        });

                    }
                    else
                    {
                        clicked++;
                    }
                };
                // The tap counter is attached to the version row only.
                gridVersion.GestureRecognizers.Add(tgrSecret);
            });
        }
    }
}
