/*
 * Shows a map of pins and an optional route. Floating buttons switch the map style, open a legend,
 * centre on the user or open a camera view, and in search mode a full-screen overlay adds a search
 * field and category switches. Content comes in through LoadDetailData. It stores the content in
 * the shared data field, hands pins and route to the map renderer on the UI thread, works out a
 * centre and a radius, and moves the map after a short timer. In search mode LoadDetailData first
 * asks, or recalls, whether to search around the GPS position; askGpsMessageDlgResult then loads
 * nearby server results and calls LoadDetailData again with askUmkreis false, so the question is
 * not repeated. A polling task T refreshes a single "my position" pin every five seconds while
 * RunTask is true, and OnBackButtonPressed clears that flag when the page is left.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gem2Go.Api.TalberexMobileApi;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using RedCorners.Forms;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Page container whose whole visual tree is built in the constructor. Overlays and the polling
    /// task are created lazily or started later by taps and by LoadDetailData.
    /// </summary>
    public class mapView : ViewContainer
    {
        List<menuItem> menu = null;
        busyIndicatorView busyLoader = null;
       
        /// <summary>
        /// When true, the page gets a search bar button, a position action and the search overlay.
        /// LoadDetailData then asks about a GPS-centred search before it moves the map.
        /// </summary>
        bool useForSearch = false;
        /// <summary>
        /// Countdown in ticks of the 100 ms timer started by toggleSearch, and a search fires when
        /// it reaches 0. Typing sets it to 8, about 0.8 s, and a filter change sets it to 1, the
        /// next tick. It is set to int.MaxValue while a request runs, so no second search starts
        /// meanwhile.
        /// </summary>
        int textChangedTimeout = 0;
        /// <summary>
        /// The background search started by the toggleSearch timer; only the latest one is kept
        /// here.
        /// </summary>
        Task taskSearch;
        /// <summary>
        /// Pins and route currently shown. Every LoadDetailData call replaces it, and the position
        /// code edits it in place by adding or moving the PinMyLocation pin.
        /// </summary>
        mapViewData data = null;
        /// <summary>
        /// Rows of the search overlay's filter list, headed by the "alle" entry with FilterId
        /// Int32.MinValue. Each switch's Tag holds a FilterValue, which is how the switch handler
        /// finds its entry again.
        /// </summary>
        List<SucheFilterSetting> lFilters = null;
        /// <summary>
        /// Vertical stack of the map-type toggle and the style and legend buttons it reveals.
        /// </summary>
        TorreviaStacklayout slMapTypes = null;
        ActionImage actionKartenTyp = null;
        ActionImage actionStreetTyp = null;
        ActionImage actionSatteliteTyp = null;
        ActionImage actionBaseMapTyp = null;
        ActionImage actionLegend = null;
        ActionImage actionImage = null;
        /// <summary>
        /// Set by LoadDetailData when any pin carries a PinIconDesc. Only then may the map-type
        /// toggle reveal the legend button.
        /// </summary>
        bool showLegend = false;
        /// <summary>
        /// The platform map renderer, either the Huawei or the Torrevia variant. It receives pins,
        /// routes, style and region moves.
        /// </summary>
        MapViewRender map = null;
        ActivityIndicator loading = null;
        EntryRender entrySearch = null;
        /// <summary>
        /// Lets a filter change start a search even when the search text is shorter than three
        /// characters.
        /// </summary>
        bool searchBecauseFilterChange = false;
        /// <summary>
        /// Set from isSchnitzeljagdStart: when this page loads in Schnitzeljagd mode, a start
        /// notice is shown first.
        /// </summary>
        bool SchnitzeljagdStart = false;
        /// <summary>
        /// Set from isSchnitzeljagdMap. In this mode LoadDetailData starts GPS polling as soon as a
        /// location is available.
        /// </summary>
        bool Schnitzeljagd = false;
        /// <summary>
        /// Static, so it outlives this instance. LoadDetailData stores the first pin here, and the
        /// next mapView that is constructed opens on a 250 m radius around it instead of the
        /// renderer's default view.
        /// </summary>
        static public mapViewDataPin startPosition { get; set; }
        /// <summary>
        /// Loop flag of the GPS polling task T. It is set before T.Start, and cleared by
        /// OnBackButtonPressed or when the renderer reports that it is disposed.
        /// </summary>
        bool RunTask = false;
        /// <summary>
        /// Search-mode position button. Taps alternate between centring on the GPS fix and centring
        /// on the loaded data.
        /// </summary>
        ActionImage actionPosition = null;
        /// <summary>
        /// Pin tap handler kept from the last LoadDetailData call, so the GPS-radius reload can
        /// pass it on again.
        /// </summary>
        MapViewRender.PinClickCallback pinClick = null;
        /// <summary>
        /// The GPS polling task, created unstarted by buildGpsOverlay. A Task can be started only
        /// once, so every starter checks RunTask first.
        /// </summary>
        Task T = null;
        TorreviaAbsolutelayout alSearchOverlay = null;
        BoxView bvDark = null;
        /// <summary>
        /// True when actionImage is the camera (eye) action rather than the position action. It
        /// decides where actionPosition goes and whether actionImage stays visible.
        /// </summary>
        bool hasWikiAction = false;
        TorreviaAbsolutelayout alLegendOverlay = null;
        /// <summary>
        /// Server connection used for the "suchekarte" requests and for the Gnr passed when results
        /// are converted.
        /// </summary>
        Gem2GoHttpConnection connection = null;
        /// <summary>
        /// Wraps the GPS status bar (alGPS) and the map. Shifting this one layer moves both when an
        /// overlay takes over the screen.
        /// </summary>
        TorreviaStacklayout slMapGps = new TorreviaStacklayout();
        AbsoluteLayout alGPS = new AbsoluteLayout();

        /// <summary>
        /// Builds the full layer stack: map with GPS bar, action buttons, map-type menu, legend
        /// overlay and, in search mode, the search overlay. The saved map style is applied here. No
        /// data is shown until LoadDetailData is called.
        /// </summary>
        public mapView(Gem2GoHttpConnection connection, busyIndicatorView busyLoader, List<menuItem> menu,
            bool useForSearch, bool hasWikitude, bool hasBaseMap, bool isSchnitzeljagdMap = false,
            bool isSchnitzeljagdStart = false)
        {
            // The hasWikitude argument is replaced here: it becomes true for every run mode except
            // Kommunalmesse.
            hasWikitude = !(App.ApplicationRunAs == App.AppRunAs.Kommunalmesse);
            actionImage = null;
            this.menu = menu;
            this.busyLoader = busyLoader;
            this.connection = connection;
            this.useForSearch = useForSearch;
            this.SchnitzeljagdStart = isSchnitzeljagdStart;
            this.Schnitzeljagd = isSchnitzeljagdMap;
            // The search bar button is offered only when the page is used for search; toggleSearch
            // later switches it to its active form.
            this.OnBarButtons(MainPage.BarButtons.None | MainPage.BarButtons.Back |
                              (this.useForSearch ? MainPage.BarButtons.ButtonSearch : MainPage.BarButtons.None), false);
            
            TapGestureRecognizer tap;
            // Offline mode is treated as route mode. The renderer gets 16.9 (with a start
            // position) or 16 (without) instead of 19, the map-type menu is hidden and the base
            // map is preferred.
            var isRouteMode = HttpRequest.EnableOfflineMode;
            // The Huawei renderer is used when Huawei Mobile Services are available, otherwise the
            // Torrevia renderer. Both are built with the same arguments, and only the non-Huawei
            // case offers the satellite button.
            if (Gem2GoHttpConnection.IsHuaweiMobileServicesAvailable)
            {
                // A startPosition left by an earlier LoadDetailData opens the renderer on a 250 m
                // radius around that pin.
                this.map = (startPosition != null
                ? new HuaweiMapViewRender(hasBaseMap, isRouteMode?16.9f: 19f,
                    Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                        new Xamarin.Forms.Maps.Position(startPosition.Latitude, startPosition.Longitude),
                        new Xamarin.Forms.Maps.Distance(250)))
                : new HuaweiMapViewRender(hasBaseMap, isRouteMode ? 16f : 19f));
            }
            else
            {
                this.map = (startPosition != null
                ? new TorreviaMapViewRender(hasBaseMap, isRouteMode?16.9f: 19f,
                    Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                        new Xamarin.Forms.Maps.Position(startPosition.Latitude, startPosition.Longitude),
                        new Xamarin.Forms.Maps.Distance(250)))
                : new TorreviaMapViewRender(hasBaseMap, isRouteMode? 16f:19f));
            }
            this.map.VerticalOptions = LayoutOptions.FillAndExpand;
            this.map.HorizontalOptions = LayoutOptions.FillAndExpand;

            // slMapGps fills the whole content area. alGPS is added before the map so the GPS bar
            // sits above the map in the vertical stack.
            AbsoluteLayout.SetLayoutBounds(slMapGps, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(slMapGps, AbsoluteLayoutFlags.SizeProportional);
            TorreviaAbsolutelayout alContent = new TorreviaAbsolutelayout();
            slMapGps.Children.Add(alGPS);

            AbsoluteLayout.SetLayoutBounds(map, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(map, AbsoluteLayoutFlags.SizeProportional);
            slMapGps.Children.Add(this.map);
            alContent.Children.Add(slMapGps);
            this.hasWikiAction = false;
            tap = new TapGestureRecognizer();
            // Action buttons exist only for KioskGnr <= 0. The camera action appears for TalroNo
            // or TVBRalsaZa, or when hasWikitude holds on Android or iOS; otherwise the position
            // action appears, but only for KioskGnr exactly 0, so a negative kiosk number gets no
            // action button.
            if (App.KioskGnr <= 0)
            {
                if ((App.ApplicationRunAs == App.AppRunAs.TalroNo) ||
                    (App.ApplicationRunAs == App.AppRunAs.TVBRalsaZa) ||
                    (hasWikitude && (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android ||
                                     Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)))
                {
                    this.hasWikiAction = true;
                    this.actionImage = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAEye,
                        LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                    this.actionImage.AltText = AppResourceTexts.sprshowwikitude;
                    // The camera view needs loaded pins; with no pins the tap only shows the
                    // lblNoEntries error.
                    tap.Tapped += (s, e) =>
                    {
                        if (this.data != null && this.data.Pins != null && this.data.Pins.Any())
                        {
                        // On iOS the camera permission is checked off the UI thread. Any status
                        // other than Granted or Unknown counts as already refused and only shows
                        // an error. Unknown triggers a permission request on the main thread, and
                        // the view switches only if that request is granted.
                        if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                        {
                            Task.Factory.StartNew(async () =>
                            {
                                    var statusCamera = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.Camera>();
                                
                                    if (statusCamera != PermissionStatus.Granted)
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            if (statusCamera != PermissionStatus.Unknown)
                                            {
                                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError,
                                                    AppResourceTexts.permissionKamera + " " +
                                                    AppResourceTexts.permissionInfo,
                                                        App.MessageBoxButtons.Ok);
                                            }
                                            else if ((await Xamarin.Essentials.Permissions.RequestAsync<Permissions.Camera>()) ==
                                                    PermissionStatus.Granted)
                                            {
                                                this.OnSwitchContent(this,
                                                    new LoadContentEventArgs()
                                                    {
                                                        Target = LoadContentEventArgs.SwitchTarget.WikitudeView,
                                                        MapData = this.data
                                                    });
                                            }
                                            else
                                            {
                                                App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError,
                                                    AppResourceTexts.permissionKamera + " " +
                                                    AppResourceTexts.permissionInfo,
                                                        App.MessageBoxButtons.Ok);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            this.OnSwitchContent(this,
                                                new LoadContentEventArgs()
                                                {
                                                    Target = LoadContentEventArgs.SwitchTarget.WikitudeView,
                                                    MapData = this.data
                                                });
                                        });
                                    }
                            });
                        }
                        else
                        {
                            // Other platforms use App.CheckPermission for camera and location. The
                            // callback switches views once the user allows, and a true return
                            // value switches at once.
                            if (App.CheckPermission(new App.AppPermission[]
                            {
                                App.AppPermission.Camera, App.AppPermission.Location
                            }, true, (bool allowed) =>
                            {
                                if (allowed)
                                {
                                    this.OnSwitchContent(this, new LoadContentEventArgs()
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.WikitudeView,
                                        MapData = this.data
                                    });
                                }
                            }))
                            {
                                this.OnSwitchContent(this, new LoadContentEventArgs()
                                {
                                    Target = LoadContentEventArgs.SwitchTarget.WikitudeView, MapData = this.data
                                });
                            }
                        }
                        }
                        else
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.lblNoEntries,
                                App.MessageBoxButtons.Ok);
                        }
                    };
                }
                else if (App.KioskGnr == 0)
                {
                    this.actionImage = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton,
                        FontAwesome.FALocation, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                    this.actionImage.AltText = AppResourceTexts.sprshowmyposition;
                    // Kiosk 0 without the camera action: the button recentres the map on the
                    // current GPS fix.
                    tap.Tapped += (s, e) => { this.GetMyPosition(); };
                }
            }

            // The button is placed at the HotButton width and height as a proportional position;
            // the -1 width and height let it size itself.
            if (this.actionImage != null)
            {
                this.actionImage.GestureRecognizers.Add(tap);

                AbsoluteLayout.SetLayoutBounds(this.actionImage,
                    new Rectangle(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.HotButton),
                        LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.HotButton), -1, -1));
                AbsoluteLayout.SetLayoutFlags(this.actionImage, AbsoluteLayoutFlags.PositionProportional);
            }

            // Search-mode position button for non-kiosk use, added as its own layer next to any
            // camera action.
            if (this.useForSearch && App.KioskGnr == 0)
            {
                this.actionPosition = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FALocation,
                    LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
                this.actionPosition.AltText = AppResourceTexts.sprshowmyposition;
                TapGestureRecognizer tap2 = new TapGestureRecognizer();
                tap2.Tapped += (s, e) =>
                {
                    // Reads the stored MapsAskForGpsPosition answer. Ok means the map is centred
                    // on the user, so the tap sends Cancel to go back to the data centre; any
                    // other value sends Ok to centre on GPS. askGpsMessageDlgResult stores the new
                    // answer, so consecutive taps alternate.
                    App.MessageBoxButtons btns = App.MessageBoxButtons.Ok;

                    if ((App.MessageBoxButtons) Enum.Parse(typeof(App.MessageBoxButtons),
                            SqlDatabase.getSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                                App.MessageBoxButtons.None.ToString())) == App.MessageBoxButtons.Ok)
                    {
                        btns = App.MessageBoxButtons.Cancel;
                    }

                    this.askGpsMessageDlgResult(null, new App.MessageBoxResult()
                    {
                        ButtonClicked = btns
                    });
                };
                this.actionPosition.GestureRecognizers.Add(tap2);
                // With the camera action present, the position button moves to the left edge (x
                // 0.05) and the camera keeps the HotButton slot. Otherwise the position-branch
                // actionImage is hidden and actionPosition takes that slot, so only one position
                // button shows.
                if (this.hasWikiAction)
                {
                    AbsoluteLayout.SetLayoutBounds(this.actionPosition,
                        new Rectangle(0.05, LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.HotButton), -1,
                            -1));
                }
                else
                {
                    if (this.actionImage != null)
                    {
                        this.actionImage.IsVisible = false;
                    }

                    AbsoluteLayout.SetLayoutBounds(this.actionPosition,
                        new Rectangle(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.HotButton),
                            LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.HotButton), -1, -1));
                }
                AbsoluteLayout.SetLayoutFlags(this.actionPosition, AbsoluteLayoutFlags.PositionProportional);
                alContent.Children.Add(this.actionPosition);
            }

            this.actionKartenTyp = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAMapAlt,
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            this.actionKartenTyp.AltText = AppResourceTexts.sprshowmaptypes;
            // Vertical stack at 5% of the width and 7% of the container height. The toggle button
            // comes first; street, satellite, base map and legend follow, hidden until the toggle
            // is tapped. askGpsMessageDlgResult moves the stack up when it removes the GPS bar.
            this.slMapTypes = new TorreviaStacklayout()
            {
                Spacing = (6 * LayoutSettings.reduzeFaktor),
                Orientation = StackOrientation.Vertical,
            };
            AbsoluteLayout.SetLayoutBounds(this.slMapTypes,
                new Rectangle(0.05, LayoutSettings.appContainerHeight * 0.07, -1, -1));
            AbsoluteLayout.SetLayoutFlags(this.slMapTypes, AbsoluteLayoutFlags.XProportional);

            this.slMapTypes.Children.Add(this.actionKartenTyp);

            this.actionStreetTyp = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAMapMarkerAlt,
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            this.actionStreetTyp.AltText = AppResourceTexts.sprmapstandard;
            this.actionStreetTyp.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.actionStreetTyp.IsVisible = false;
            TapGestureRecognizer tap3 = new TapGestureRecognizer();
            tap3.Tapped += (s, e) =>
            {
                // Acts only when the map is not already a plain street map. It saves the choice
                // under MapStyleType, which the constructor restores next time, and switches the
                // base map off so the chosen style is what shows.
                if (this.map.MapType != Xamarin.Forms.Maps.MapType.Street || this.map.ShowBaseMap)
                {
                    SqlDatabase.setSetting(0, userSetting.SettingType.MapStyleType, Xamarin.Forms.Maps.MapType.Street.ToString());
                    this.map.MapType = Xamarin.Forms.Maps.MapType.Street;
                    this.map.ShowBaseMap = false;
                }
            };
            this.actionStreetTyp.GestureRecognizers.Add(tap3);
            this.slMapTypes.Children.Add(this.actionStreetTyp);

            this.actionSatteliteTyp = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAAfrika,
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            this.actionSatteliteTyp.AltText = AppResourceTexts.sprmapsatellit;
            this.actionSatteliteTyp.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.actionSatteliteTyp.IsVisible = false;
            TapGestureRecognizer tap4 = new TapGestureRecognizer();
            tap4.Tapped += (s, e) =>
            {
                // Same pattern as the street button: it acts only on a real change, saves the
                // choice and switches the base map off.
                if (this.map.MapType != Xamarin.Forms.Maps.MapType.Satellite || this.map.ShowBaseMap)
                {
                    SqlDatabase.setSetting(0, userSetting.SettingType.MapStyleType,
                        Xamarin.Forms.Maps.MapType.Satellite.ToString());
                    this.map.MapType = Xamarin.Forms.Maps.MapType.Satellite;
                    this.map.ShowBaseMap = false;
                }
            };
            this.actionSatteliteTyp.GestureRecognizers.Add(tap4);

            // The satellite button is not added to the stack when the Huawei renderer is in use.
            if (!Gem2GoHttpConnection.IsHuaweiMobileServicesAvailable)
            {
                this.slMapTypes.Children.Add(this.actionSatteliteTyp);
            }

            this.actionBaseMapTyp = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FARoad,
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            this.actionBaseMapTyp.AltText = AppResourceTexts.sprmapbase;
            this.actionBaseMapTyp.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.actionBaseMapTyp.IsVisible = false;
            TapGestureRecognizer tap5 = new TapGestureRecognizer();
            tap5.Tapped += (s, e) =>
            {
                // The base map choice is saved as the literal "Basemap", which the constructor
                // checks for before parsing a MapType name.
                if (!this.map.ShowBaseMap)
                {
                    SqlDatabase.setSetting(0, userSetting.SettingType.MapStyleType, "Basemap");
                    this.map.ShowBaseMap = true;
                }
            };
            this.actionBaseMapTyp.GestureRecognizers.Add(tap5);
            this.slMapTypes.Children.Add(this.actionBaseMapTyp);

            this.actionLegend = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAQuestion,
                LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightBigAction);
            this.actionLegend.AltText = AppResourceTexts.lblShowLegend;
            TapGestureRecognizer tap6 = new TapGestureRecognizer();
            tap6.Tapped += (s, e) =>
            {
                // The legend button flips the overlay on the UI thread. When it is shown empty,
                // which happens the first time and after every LoadDetailData clears it, it is
                // built from the renderer's current pinData. EnableDisableAccessibility(false)
                // skips the reset step and parks the other layers off screen.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.alLegendOverlay.IsVisible = !this.alLegendOverlay.IsVisible;

                    if (this.alLegendOverlay.IsVisible)
                    {
                        this.EnableDisableAccessibility(false);

                        if (this.alLegendOverlay.Children.Count == 0)
                        {
                            this.buildLegendOverlay();
                        }
                    }
                });
            };
            this.actionLegend.GestureRecognizers.Add(tap6);
            this.actionLegend.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.actionLegend.IsVisible = false;
            this.slMapTypes.Children.Add(this.actionLegend);


            TapGestureRecognizer tap7 = new TapGestureRecognizer();
            // The toggle flips street and satellite together, and the base map button only when
            // the renderer HasBaseMap. The legend button shows only if showLegend is set and it
            // was hidden, so closing the menu always hides it. The toggle's AltText follows the
            // street button's new state.
            tap7.Tapped += (s, e) =>
            {
                this.actionStreetTyp.IsVisible = !this.actionStreetTyp.IsVisible;
                this.actionSatteliteTyp.IsVisible = !this.actionSatteliteTyp.IsVisible;

                if (this.map.HasBaseMap)
                {
                    this.actionBaseMapTyp.IsVisible = !this.actionBaseMapTyp.IsVisible;
                }

                this.actionLegend.IsVisible = this.showLegend && !this.actionLegend.IsVisible;
                this.actionKartenTyp.AltText = !this.actionStreetTyp.IsVisible
                    ? AppResourceTexts.sprshowmaptypes
                    : AppResourceTexts.sprclosemaptypes;
            };
            this.actionKartenTyp.GestureRecognizers.Add(tap7);

            // The saved style defaults to the Street name when nothing is stored yet.
            var setting = SqlDatabase.getSetting(0, userSetting.SettingType.MapStyleType,
                Xamarin.Forms.Maps.MapType.Street.ToString());

            // "Basemap" is not a MapType name. It must be handled here, before the Enum.Parse
            // below would throw on it. Route (offline) mode and the TalroNo kiosk always prefer the
            // base map when one exists.
            if (setting == "Basemap" || isRouteMode || ((App.KioskGnr > 0) && App.ApplicationRunAs == App.AppRunAs.TalroNo))
            {
                // Without a base map the route-mode or "Basemap" case falls back to the street
                // style.
                if (hasBaseMap)
                {
                    this.map.ShowBaseMap = true;
                }
                else
                {
                    this.map.MapType = Xamarin.Forms.Maps.MapType.Street;
                }
            }
            else
            {
                // Any other saved value must be a MapType name, because Enum.Parse throws on
                // anything else.
                this.map.MapType = (Xamarin.Forms.Maps.MapType) Enum.Parse(typeof(Xamarin.Forms.Maps.MapType), setting);
            }

            // Route mode hides the whole map-type menu, leaving the base map chosen above in
            // place.
            this.slMapTypes.IsVisible = !isRouteMode;
            
            alContent.Children.Add(this.slMapTypes);

            // Added after the map-type stack, so the action button is drawn above it.
            if (this.actionImage != null)
            {
                alContent.Children.Add(this.actionImage);
            }

            // Added after every button so it covers them when visible. It starts hidden and empty.
            this.alLegendOverlay = new TorreviaAbsolutelayout() {IsVisible = false};
            AbsoluteLayout.SetLayoutBounds(this.alLegendOverlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.alLegendOverlay, AbsoluteLayoutFlags.SizeProportional);
            alContent.Children.Add(this.alLegendOverlay);

            // Created only in search mode, as the topmost layer; toggleSearch fills it on first
            // use.
            if (this.useForSearch)
            {
                this.alSearchOverlay = new TorreviaAbsolutelayout() {IsVisible = false};
                AbsoluteLayout.SetLayoutBounds(this.alSearchOverlay, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(this.alSearchOverlay, AbsoluteLayoutFlags.SizeProportional);
                alContent.Children.Add(this.alSearchOverlay);
            }

            // The GPS bar is built only for KioskGnr 0 and is hidden in kiosks.
            if (App.KioskGnr == 0)
            {
                this.buildGpsOverlay();
            }
            else
            {
                this.alGPS.IsVisible = false;
            }


            // The GotItAR flag is stored before the popup is added, so the augmented reality intro
            // appears only the first time the camera action is offered.
            if (this.hasWikiAction && !SqlDatabase.getSetting<bool>(0, userSetting.SettingType.GotItAR, false))
            {
                SqlDatabase.setSetting<bool>(0, userSetting.SettingType.GotItAR, true);
                alContent.Children.Add(this.CreatePopupPanel(AppResourceTexts.dlgTitleNote,
                    AppResourceTexts.lblAugmentedReality, AppResourceTexts.lblAugmentedRealityText,
                    ViewContainer.PopUpType.AugmentedReality));
            }
            
            // Children of alContent are drawn in the order they were added: map with GPS bar,
            // position button, map-type stack, action image, legend overlay, search overlay, then
            // the optional popup.
            base.Content = alContent;
        }

        /// <summary>
        /// Turns the busy indicator on and reads the location on a background task. The result is
        /// applied on the UI thread: the PinMyLocation pin is moved or created, then LoadDetailData
        /// runs with askUmkreis false so the map recentres without asking. The null pinClick leaves
        /// the renderer's current handler in place, because LoadDetailData assigns only non-null
        /// callbacks.
        /// </summary>
        private void GetMyPosition()
        {
            this.busyLoader.setLoading(true);
            try
            {
                new Task(() =>
                {
                    try
                    {
                        App.GpsLocation loc = null;
                        
                            // Without location permission loc stays null and nothing further
                            // happens. With permission but no fix, an error dialog is queued
                            // instead.
                            if (App.CheckPermission(new App.AppPermission[] {App.AppPermission.Location}))
                            {
                                loc = App.GetGpsLocation(false);
                                if (loc == null)
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError,
                                            AppResourceTexts.dlgGpsError, App.MessageBoxButtons.Ok);
                                    });
                                }
                            }


                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (loc != null)
                            {
                                // Only the first PinMyLocation pin is moved; a missing one is
                                // appended, creating data if needed.
                                var myPosition = this.data != null
                                    ? this.data.Pins.Where(x => x.TypeOfPin == mapViewDataPin.PinType.PinMyLocation)
                                        .FirstOrDefault()
                                    : null;

                                if (myPosition != null)
                                {
                                    myPosition.Latitude = loc.lat;
                                    myPosition.Longitude = loc.lng;
                                }
                                else
                                {
                                    myPosition = new mapViewDataPin()
                                    {
                                        Latitude = loc.lat,
                                        Longitude = loc.lng,
                                        PinTitle = AppResourceTexts.lblMyPosition,
                                        TypeOfPin = mapViewDataPin.PinType.PinMyLocation
                                    };
                                    if (this.data == null)
                                    {
                                        this.data = new mapViewData();
                                    }

                                    this.data.Pins.Add(myPosition);
                                }

                                this.LoadDetailData(data, null, false);
                            }
                        });
                    }
                    catch (Exception exp)
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError, AppResourceTexts.dlgGpsError,
                            App.MessageBoxButtons.Ok);
                        Logger.Log(exp.ToString());
                    }
                    finally
                    {
                        // This runs once the UI work is queued, not once it finishes, so the busy
                        // indicator can clear before the map moves.
                        this.busyLoader.setLoading(false);
                    }
                }).Start();
            }
            catch (Exception exp)
            {
                // Catches failures in creating or starting the task itself; errors inside the task
                // go to the inner handler.
                Logger.Log(exp.ToString());
                this.busyLoader.setLoading(false);
            }
        }

        /// <summary>
        /// Shows new content and centres the map on it. Pins and route points are averaged into a
        /// centre, the spread from that centre sets the zoom radius, and the renderer receives
        /// copies on the UI thread. The mode then decides between asking about a GPS search (search
        /// mode with askUmkreis), starting GPS polling (Schnitzeljagd) and moving the map. Finally
        /// the legend button is synced and the legend overlay cleared.
        /// </summary>
        public void LoadDetailData(mapViewData data, MapViewRender.PinClickCallback pinClick, bool askUmkreis = true)
        {
            this.showLegend = false;
            this.data = data;
            this.pinClick = pinClick;
            double lngCnt = 0;
            double latCnt = 0;
            double dist = 0;

            // With null data the counters stay 0 and dist stays 0. Unless search mode asks first,
            // the map then moves to latitude 0, longitude 0 with a 250 m radius.
            if (data != null)
            {
                // lngMin starts at double.MinValue and is raised to every larger longitude, so
                // after the loop it holds the greatest longitude and lngMax the smallest. The
                // latitude pair works the same way.
                double lngMax = double.MaxValue;
                double lngMin = double.MinValue;
                double latMax = double.MaxValue;
                double latMin = double.MinValue;
                // A null callback keeps whatever PinClick the renderer already has.
                if (pinClick != null)
                {
                    this.map.PinClick = pinClick;
                }

                IEnumerable<mapViewDataPin> pins = null;

                if (data.Pins != null)
                {
                    // pins starts null, so this takes data.Pins as it is; the Concat form matters
                    // only when the route is appended below.
                    pins = pins != null ? pins.Concat(data.Pins) : data.Pins;

                    // A separate list is handed to the renderer on the UI thread. While copying,
                    // any pin with a PinIconDesc switches showLegend on.
                    List<mapViewDataPin> pinData = new List<mapViewDataPin>();
                    foreach (var pin in data.Pins)
                    {
                        pinData.Add(pin);

                        if (!String.IsNullOrEmpty(pin.PinIconDesc))
                        {
                            this.showLegend = true;
                        }
                    }

                    Device.BeginInvokeOnMainThread(() => { this.map.pinData = pinData; });
                }

                if (data.Route != null)
                {
                    pins = pins != null ? pins.Concat(data.Route) : data.Route;
                    // The route is drawn as a single polyline: routesData always holds exactly one
                    // list of points.
                    List<List<mapViewDataPin>> routesData = new List<List<mapViewDataPin>>();
                    routesData.Add(new List<mapViewDataPin>());
                    foreach (var pin in data.Route)
                    {
                        routesData[0].Add(pin);
                    }


                    Device.BeginInvokeOnMainThread(() => { this.map.routesData = routesData; });
                }


                // Route points count towards the centre and the bounds just like pins, so a long
                // route widens the zoom.
                foreach (mapViewDataPin pin in pins)
                {
                    lngCnt += pin.Longitude;
                    latCnt += pin.Latitude;

                    if (pin.Longitude > lngMin)
                    {
                        lngMin = pin.Longitude;
                    }

                    if (pin.Longitude < lngMax)
                    {
                        lngMax = pin.Longitude;
                    }

                    if (pin.Latitude > latMin)
                    {
                        latMin = pin.Latitude;
                    }

                    if (pin.Latitude < latMax)
                    {
                        latMax = pin.Latitude;
                    }
                }

                // The centre is the plain mean of all points. With zero points 0/0 yields NaN,
                // which the check before moving the map uses to skip the move.
                lngCnt /= pins.Count();
                latCnt /= pins.Count();

                // Example: points (48.0, 16.0) and (48.2, 16.4) give the centre (48.1, 16.2) and
                // the corners (48.0, 16.0) and (48.2, 16.4); dist is the larger of the two
                // centre-to-corner distances. A single point gives dist 0.
                dist = pins.Count() == 1 ? 0 : Math.Max(gpsTools.Distance2Postition(latCnt, lngCnt, latMax, lngMax),
                    gpsTools.Distance2Postition(latCnt, lngCnt, latMin, lngMin));
                
                // Remembered in the static startPosition so the next mapView opens near this
                // content.
                if (data.Pins != null && data.Pins.Count > 0)
                {
                    startPosition = data.Pins[0];
                }
            }

            var doMoveMap = true;
            // Search mode with askUmkreis does not move the map. The computed centre goes to
            // askGpsMessage, whose follow-up reloads with askUmkreis false and moves the map then.
            if (this.useForSearch && askUmkreis)
            {
                doMoveMap = false;
                Device.BeginInvokeOnMainThread(() => { this.askGpsMessage(latCnt, lngCnt); });
            }
            else if (this.Schnitzeljagd)
            {
                if (this.SchnitzeljagdStart)
                {
                    // The WPF platform gets its own wording of the start notice; both are queued
                    // on the UI thread.
                    if (Device.RuntimePlatform == "WPF")
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.pushAchtung,
                                AppResourceTexts.pushSchnitzeljagdStartWinP,
                                App.MessageBoxButtons.Ok);
                        });
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.pushAchtung,
                                AppResourceTexts.pushSchnitzeljagdStart, App.MessageBoxButtons.Ok);
                        });
                    }
                }

                // Polling starts only with location permission and a current fix. Without a fix
                // the generic popup message is shown instead.
                if (App.CheckPermission(new App.AppPermission[] {App.AppPermission.Location}))
                {
                    if (App.GetGpsLocation(false) != null)
                    {
                        // The RunTask guard keeps T.Start from being called twice, since a started
                        // Task cannot be restarted.
                        if (!this.RunTask && this.T != null)
                        {
                            this.RunTask = true;
                            this.T.Start();
                        }
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() => { App.SendPopupMessage(); });
                    }
                }
            }

            // NaN centres from empty content skip the move. OnContentLoaded is raised only on this
            // path, after the move timer has been scheduled.
            if (doMoveMap && !double.IsNaN(latCnt) && !double.IsNaN(lngCnt))
            {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A one-shot timer half a second later performs the move, returning false
                        // so it does not repeat.
                        Device.StartTimer(new TimeSpan(TimeSpan.TicksPerSecond / 2), () =>
                        {
                            if (HttpRequest.EnableOfflineMode)
                            {
                                // Offline spans are given in degrees as 360 / 2^zoom. iOS uses a
                                // fixed 15, about 0.011 degrees; elsewhere the renderer's
                                // MaxZoomLevel is used, for example 18 gives about 0.00137
                                // degrees.
                                double currentDistance = 360d / Math.Pow(2, Device.RuntimePlatform == Device.iOS ? 15 : (
                                    this.map.MaxZoomLevel));
                                this.map.MoveToRegion(new Xamarin.Forms.Maps.MapSpan(new Xamarin.Forms.Maps.Position(latCnt, lngCnt), currentDistance,
                                    currentDistance));
                            }
                            else
                            {
                                // Online the radius is dist * 1200 + 250 metres, so a single pin
                                // (dist 0) gets 250 m.
                                this.map.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                                new Xamarin.Forms.Maps.Position(latCnt, lngCnt),
                                new Xamarin.Forms.Maps.Distance(dist * 1200 + 250)));
                            }
                            return false;
                        });
                    
                        this.OnContentLoaded();
                    });

            }

            // The legend button is visible only while the map-type menu is open, shown by the
            // street button, and only when the new content has legend entries.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (this.showLegend)
                {
                    this.actionLegend.IsVisible = this.actionStreetTyp.IsVisible;
                }
                else
                {
                    this.actionLegend.IsVisible = false;
                }

                this.alLegendOverlay.IsVisible = false;
                // Clearing forces the legend overlay to be rebuilt from the new pins the next time
                // it opens.
                this.alLegendOverlay.Children.Clear();
            });
        }


        /// <summary>
        /// Acts on the answer to "search around my position" on a background task. Ok tries to read
        /// a GPS fix and stores Ok or Cancel accordingly; any other answer is stored and removes
        /// the GPS bar. Without a fix the stored data centre is used instead. Server results closer
        /// than 15 to the chosen point are then loaded nearest first and shown through
        /// LoadDetailData.
        /// </summary>
        void askGpsMessageDlgResult(Object s, App.MessageBoxResult mbr)
        {
            this.busyLoader.setLoading(true);
            new Task(() =>
            {
                try
                {
                    App.GpsLocation myPos = null;

                    bool useDefault = false;
                    // Ok path: the outcome also sets the position button's icon and text for the
                    // next tap.
                    if (mbr.ButtonClicked == App.MessageBoxButtons.Ok)
                    {
                        try
                        {
                            if (App.CheckPermission(new App.AppPermission[] {App.AppPermission.Location}))
                            {
                                myPos = App.GetGpsLocation(false);

                                // No fix although permission exists: Cancel is stored, so the next
                                // tap or load tries GPS again, the button shows the location icon
                                // and the popup message explains.
                                if (myPos == null)
                                {
                                    SqlDatabase.setSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                                        App.MessageBoxButtons.Cancel.ToString());

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (this.actionPosition != null)
                                        {
                                            this.actionPosition.FAText = FontAwesome.FALocation;
                                            this.actionPosition.AltText = AppResourceTexts.sprshowmyposition;
                                        }

                                        App.SendPopupMessage();
                                    });
                                }
                                else
                                {
                                    // Fix found: Ok is stored and the button switches to the home
                                    // icon, offering to centre on the configured MobileName, or a
                                    // generic text when none is set.
                                    SqlDatabase.setSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                                        App.MessageBoxButtons.Ok.ToString());

                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (this.actionPosition != null)
                                        {
                                            this.actionPosition.FAText = FontAwesome.FAHome;

                                            if (Tools.instanceConfig != null &&
                                                !String.IsNullOrEmpty(Tools.instanceConfig.MobileName))
                                            {
                                                this.actionPosition.AltText = String.Format(
                                                    AppResourceTexts.sprcentermapto, Tools.instanceConfig.MobileName);
                                            }
                                            else
                                            {
                                                this.actionPosition.AltText = AppResourceTexts.sprcentermap;
                                            }
                                        }
                                    });
                                }
                            }
                            else
                            {
                                // Without permission the stored answer is still Ok and the button
                                // also shows the home icon, but myPos stays null, so the data
                                // centre is used below.
                                SqlDatabase.setSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                                    App.MessageBoxButtons.Ok.ToString());

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (this.actionPosition != null)
                                    {
                                        this.actionPosition.FAText = FontAwesome.FAHome;

                                        if (Tools.instanceConfig != null &&
                                            !String.IsNullOrEmpty(Tools.instanceConfig.MobileName))
                                        {
                                            this.actionPosition.AltText = String.Format(
                                                AppResourceTexts.sprcentermapto, Tools.instanceConfig.MobileName);
                                        }
                                        else
                                        {
                                            this.actionPosition.AltText = AppResourceTexts.sprcentermap;
                                        }
                                    }
                                });
                            }
                        }
                        catch (Exception exp)
                        {
                            Logger.Log(exp.ToString());
                        }
                    }
                    else
                    {
                        // Cancel or any other answer is stored as given. The GPS bar is removed
                        // from the layout and the map-type stack moves up to 10 * reduzeFaktor to
                        // fill its place.
                        SqlDatabase.setSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                            mbr.ButtonClicked.ToString());

                        Device.BeginInvokeOnMainThread(() =>
                        {
                            AbsoluteLayout.SetLayoutBounds(this.slMapTypes,
                                new Rectangle(0.05, 10 * LayoutSettings.reduzeFaktor, -1, -1));
                            this.slMapGps.Children.Remove(this.alGPS);


                            if (this.actionPosition != null)
                            {
                                this.actionPosition.FAText = FontAwesome.FALocation;
                                this.actionPosition.AltText = AppResourceTexts.sprshowmyposition;
                            }
                        });
                    }

                    // Fallback to the centre saved by askGpsMessage; useDefault keeps a "my
                    // position" pin from being placed there.
                    if (myPos == null && !double.IsNaN(this.askGpsMessageDlgLatCnt) && !double.IsNaN(this.askGpsMessageDlgLngCnt))
                    {
                        useDefault = true;
                        myPos = new App.GpsLocation()
                        {
                            lat = this.askGpsMessageDlgLatCnt,
                            lng = this.askGpsMessageDlgLngCnt
                        };
                    }

                    if (myPos != null)
                    {
                        List<jsonSuche> suche = null;

                        // The request carries no parameters, and .Result blocks this background
                        // task until the list arrives.
                        suche = this.connection.getDataList<jsonSuche>("suchekarte", null).Result;


                        if (suche != null)
                        {
                            mapViewData data = new mapViewData();
                            data.Pins = new List<mapViewDataPin>();

                            if (!useDefault)
                            {
                                var myPin = new mapViewDataPin();
                                myPin.TypeOfPin = mapViewDataPin.PinType.PinMyLocation;
                                myPin.PinTitle = AppResourceTexts.lblMyPosition;
                                myPin.Latitude = myPos.lat;
                                myPin.Longitude = myPos.lng;
                                data.Pins.Add(myPin);
                            }

                            // Only items closer than 15 in Distance2Postition units are kept,
                            // nearest first. For example, items at 3 and 20 from myPos leave only
                            // the one at 3.
                            foreach (jsonSuche dataItem in suche.Where(x =>
                                    gpsTools.Distance2Postition(myPos.lat, myPos.lng, x.lat, x.lng) < 15)
                                .OrderBy(x => gpsTools.Distance2Postition(myPos.lat, myPos.lng, x.lat, x.lng)))
                            {
                                // Each JSON item becomes a pin through sucheItem, the same
                                // conversion the text search uses.
                                sucheItem i = new sucheItem();
                                i.loadFromJson(this.connection.Gnr, true, dataItem);

                                var pin = new mapViewDataPin();
                                pin.PinTitle = i.Bez;
                                pin.Latitude = i.Latitude;
                                pin.Longitude = i.Longitude;
                                pin.PinDescription = i.Text;
                                pin.PinFoto = i.Foto;
                                pin.PinIcon = i.MapIcon;
                                pin.PinIconDesc = i.MapIconDesc;
                                pin.ClickInfo = i.Title;
                                pin.ClickActionData = new LoadContentByUrlEventArgs() {Url = i.Link};

                                data.Pins.Add(pin);
                            }

                            // askUmkreis false moves the map directly and keeps LoadDetailData
                            // from calling askGpsMessage again, which would loop; the stored
                            // pinClick is passed on.
                            this.LoadDetailData(data, this.pinClick, false);
                        }
                    }
                }
                catch (Exception exp)
                {
                    Logger.Log(exp.ToString());
                }
                finally
                {
                    this.busyLoader.setLoading(false);
                }
            }).Start();
        }

        /// <summary>
        /// Centre of the last LoadDetailData call, used as the search point when no GPS fix is
        /// used. Both start at 0, so use before any load falls back to latitude 0, longitude 0.
        /// </summary>
        double askGpsMessageDlgLatCnt = 0;
        double askGpsMessageDlgLngCnt = 0;

        /// <summary>
        /// Saves the fallback centre, then decides where the answer comes from. A non-kiosk device
        /// shows the Cancel/Ok dialog only while nothing is stored (None) and saves the reply;
        /// otherwise the stored answer is replayed. Kiosks always proceed as Cancel, which never
        /// uses GPS.
        /// </summary>
        void askGpsMessage(double latCnt, double lngCnt)
        {
            askGpsMessageDlgLatCnt = latCnt;
            askGpsMessageDlgLngCnt = lngCnt;

            if ((App.KioskGnr == 0))
            {
                App.MessageBoxButtons btns = (App.MessageBoxButtons) Enum.Parse(typeof(App.MessageBoxButtons),
                    SqlDatabase.getSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                        App.MessageBoxButtons.None.ToString()));

                if (btns == App.MessageBoxButtons.None)
                {
                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitleGps, AppResourceTexts.dlgTextShowUmkreis,
                        App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok,
                        (s, mbr) =>
                        {
                            SqlDatabase.setSetting(0, userSetting.SettingType.MapsAskForGpsPosition,
                                mbr.ButtonClicked.ToString());
                            this.askGpsMessageDlgResult(s, mbr);
                        });
                }
                else
                {
                    askGpsMessageDlgResult(null,
                        new App.MessageBoxResult()
                        {
                            ButtonClicked = btns
                        });
                }

            }
            else
            {
                askGpsMessageDlgResult(this,
                    new App.MessageBoxResult()
                    {
                        ButtonClicked = App.MessageBoxButtons.Cancel
                    });
            }
        }

        /// <summary>
        /// Fills the GPS bar with a title and a signal label and creates the unstarted polling task
        /// T. It also makes the bar tappable to start polling and centre on the user. Only the
        /// constructor calls it, and only for KioskGnr 0.
        /// </summary>
        private void buildGpsOverlay()
        {
            this.alGPS.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));
            var lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblTitle.Text = AppResourceTexts.lblMyPosition;
            lblTitle.AltText = lblTitle.Text;
            lblTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
           var lblGpsSignal = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblGpsSignal.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            lblGpsSignal.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lblGpsSignal.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblTitle.HorizontalOptions = LayoutOptions.CenterAndExpand;
            lblTitle.VerticalOptions = LayoutOptions.CenterAndExpand;
            lblGpsSignal.Text = AppResourceTexts.lblGps;
            lblGpsSignal.AltText = lblGpsSignal.Text;
            var gridContent = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            AbsoluteLayout.SetLayoutBounds(gridContent, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(gridContent, AbsoluteLayoutFlags.SizeProportional);
            this.alGPS.Children.Add(gridContent);
            gridContent.Children.Add(lblTitle, 0, 0);
            gridContent.Children.Add(lblGpsSignal, 1, 0);

            // Each round reads a location, colours the signal label by accuracy and moves or adds
            // the PinMyLocation pin on the UI thread, then waits five seconds. The loop ends when
            // RunTask is cleared or the renderer is disposed.
            this.T = new Task(async() =>
            {
                if (App.CheckPermission(new App.AppPermission[] {App.AppPermission.Location}, true))
                {
                    var isShowingMessage = false;
                    while (this.RunTask)
                    {
                        // The first read passes true; when that yields nothing, a second read with
                        // false is tried on the UI thread.
                        App.GpsLocation pos = App.GetGpsLocation(true);
                        if (pos != null)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                // Accuracy sets colour and spoken text: None and unknown values
                                // use the theme text colour, Poor red, Average orange (FFA500) and
                                // Good green.
                                switch (pos.accuracy)
                                {
                                    case App.GpsAccurracy.None:
                                        lblGpsSignal.SetBinding(Label.TextColorProperty,
                                            ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                        lblGpsSignal.AltText = AppResourceTexts.sprnogps;
                                        break;
                                    case App.GpsAccurracy.Poor:
                                        lblGpsSignal.TextColor = Color.Red;
                                        lblGpsSignal.AltText = AppResourceTexts.sprweekgps;
                                        break;
                                    case App.GpsAccurracy.Average:
                                        lblGpsSignal.TextColor = Color.FromHex("FFA500");
                                        lblGpsSignal.AltText = AppResourceTexts.sprmediumgps;
                                        break;
                                    case App.GpsAccurracy.Good:
                                        lblGpsSignal.TextColor = Color.Green;
                                        lblGpsSignal.AltText = AppResourceTexts.sprgoodgps;
                                        break;
                                    default:
                                        lblGpsSignal.SetBinding(Label.TextColorProperty,
                                            ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                        lblGpsSignal.AltText = AppResourceTexts.sprnogps;
                                        break;
                                }

                                var myPosition = this.data != null
                                    ? this.data.Pins
                                        .FirstOrDefault(x => x.TypeOfPin == mapViewDataPin.PinType.PinMyLocation)
                                    : null;

                                if (myPosition != null)
                                {
                                    myPosition.Latitude = pos.lat;
                                    myPosition.Longitude = pos.lng;
                                    // Reassigning pinData makes the renderer take up the moved
                                    // pin. A newly added pin is pushed only on the next round,
                                    // when this branch finds it.
                                    this.map.pinData = this.data.Pins;
                                }
                                else
                                {
                                    myPosition = new mapViewDataPin()
                                    {
                                        Latitude = pos.lat,
                                        Longitude = pos.lng,
                                        PinTitle = AppResourceTexts.lblMyPosition,
                                        TypeOfPin = mapViewDataPin.PinType.PinMyLocation
                                    };
                                    if (this.data == null)
                                    {
                                        this.data = new mapViewData();
                                    }

                                    this.data.Pins.Add(myPosition);
                                }
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lblGpsSignal.SetBinding(Label.TextColorProperty,
                                    ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
                                lblGpsSignal.AltText = AppResourceTexts.sprnogps;


                                pos = App.GetGpsLocation(false);

                                if (pos != null)
                                {
                                    var myPosition = this.data != null
                                        ? this.data.Pins
                                            .Where(x => x.TypeOfPin == mapViewDataPin.PinType.PinMyLocation)
                                            .FirstOrDefault()
                                        : null;

                                    if (myPosition != null)
                                    {
                                        myPosition.Latitude = pos.lat;
                                        myPosition.Longitude = pos.lng;
                                        this.map.pinData = this.data.Pins;
                                    }
                                    else
                                    {
                                        myPosition = new mapViewDataPin()
                                        {
                                            Latitude = pos.lat,
                                            Longitude = pos.lng,
                                            PinTitle = AppResourceTexts.lblMyPosition,
                                            TypeOfPin = mapViewDataPin.PinType.PinMyLocation
                                        };
                                        if (this.data == null)
                                        {
                                            this.data = new mapViewData();
                                        }

                                        this.data.Pins.Add(myPosition);
                                    }
                                }
                                else if (!isShowingMessage)
                                {
                                    isShowingMessage = true;
                                    App.SendPopupMessage();
                                }
                            });
                        }

                        await Task.Delay(TimeSpan.FromSeconds(5));

                        // A disposed renderer ends the loop after the current round.
                        if (this.map != null && this.map.IsDisposed)
                        {
                            this.RunTask = false;
                        }
                    }
                }
                else
                {
                    // Without location permission the task only shows the popup and ends at once.
                    Device.BeginInvokeOnMainThread(() => { App.SendPopupMessage(); });
                }
            });

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // Tapping the bar starts polling if it is not running, then centres on the current
            // PinMyLocation pin when one exists.
            tap.Tapped += (s, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.CheckPermission(new App.AppPermission[] {App.AppPermission.Location}))
                    {
                        if (!this.RunTask)
                        {
                            this.RunTask = true;
                            try
                            {
                                // Start throws if T has already been started once; the catch then
                                // clears RunTask so the flag matches.
                                this.T.Start();
                            }
                            catch (Exception exp)
                            {
                                this.RunTask = false;
                            }
                        }

                        this.moveToMyPosition();
                    }
                    else
                    {
                        App.SendPopupMessage();
                    }
                });
            };
            this.alGPS.GestureRecognizers.Add(tap);
        }

        /// <summary>
        /// True for the menu functions whose tiles become filter switches in the search overlay.
        /// Every other function is skipped.
        /// </summary>
        private bool useKachelAsPinFilter(Gem2GoHttpConnection.Gem2GoFunktion funk, Boolean forUmkreisSuche = false)
        {
            if (funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuKalender ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuTerminFilter ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuSamvInformation ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuStadtplan ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuOtherMapLayer ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuImageLayer || 
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuVeranstaltungsHinweis ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuVeranstaltungsPanel ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuVeranstaltungsartenFilter ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuMusicRoom ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuQR ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuNfc ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.MenuRadioStream ||
                funk == Gem2GoHttpConnection.Gem2GoFunktion.WidgetPins)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Centres on the first PinMyLocation pin: an offline span from the zoom level, or a 1000 m
        /// radius online. A null data field or a missing or NaN pin leaves the map unchanged; the
        /// exception from null data is only logged.
        /// </summary>
        private void moveToMyPosition()
        {
            try
            {
                var myPosition = this.data.Pins
                    .Where(x => x.TypeOfPin == mapViewDataPin.PinType.PinMyLocation)
                    .FirstOrDefault();

                if (myPosition != null && !double.IsNaN(myPosition.Latitude) && !double.IsNaN(myPosition.Longitude))
                {
                    if (HttpRequest.EnableOfflineMode)
                    {
                        double currentDistance = 360d / Math.Pow(2, Device.RuntimePlatform == Device.iOS ? 15 : (
                            this.map.MaxZoomLevel));
                        this.map.MoveToRegion(new Xamarin.Forms.Maps.MapSpan(new Xamarin.Forms.Maps.Position(myPosition.Latitude, myPosition.Longitude), currentDistance,
                            currentDistance));
                    }
                    else
                    {
                        this.map.MoveToRegion(Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(
                            new Xamarin.Forms.Maps.Position(myPosition.Latitude, myPosition.Longitude),
                            new Xamarin.Forms.Maps.Distance(1000)));
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.Log("Could not move to my Position: " + exp.Message);
            }
        }

        /// <summary>
        /// Builds the search overlay once, from toggleSearch. It has a 90% opaque themed backdrop,
        /// then a grid of search bar, loading indicator, scrollable filter switches and back bar.
        /// Switch changes update lFilters and arm the search timer through textChangedTimeout.
        /// </summary>
        private void buildSearchOverlay()
        {
            this.bvDark = new BoxView() {Opacity = 0.9};
            this.bvDark.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            AbsoluteLayout.SetLayoutBounds(this.bvDark, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(this.bvDark, AbsoluteLayoutFlags.SizeProportional);
            this.alSearchOverlay.Children.Add(this.bvDark);

            // Row order: search bar and loader size to content, the filter scroll takes the
            // remaining height, and the back bar sizes to content.
            var gridContent = new Grid()
            {
                RowDefinitions = {new RowDefinition() {Height = GridLength.Auto}, new RowDefinition() {Height = GridLength.Auto}, new RowDefinition(), new RowDefinition() {Height = GridLength.Auto}},
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // The grid spans the full width; -1 lets its height follow its content.
            AbsoluteLayout.SetLayoutBounds(gridContent, new Rectangle(0, 0, 1, -1));
            AbsoluteLayout.SetLayoutFlags(gridContent, AbsoluteLayoutFlags.WidthProportional);

            gridContent.Children.Add(this.getSearchBar(), 0, 0);

            // The indicator is hidden until the search timer starts a request. Its size and layout
            // flags differ per platform through DeviceExtensions.OnPlatform.
            this.loading = new ActivityIndicator() {IsVisible = false, IsRunning = false};
            AbsoluteLayout.SetLayoutBounds(this.loading, new Rectangle(0.5, 0.5, DeviceExtensions.OnPlatform(30, 30, 1), DeviceExtensions.OnPlatform(30, 30, 1)));
            DeviceExtensions.OnPlatform(
                (Action) null,
                (Action) null,
                () =>
                {
                    AbsoluteLayout.SetLayoutFlags(this.loading, AbsoluteLayoutFlags.All);
                },
                () =>
                {
                    AbsoluteLayout.SetLayoutFlags(this.loading, AbsoluteLayoutFlags.PositionProportional);
                });
            gridContent.Children.Add(this.loading, 0, 1);

            this.lFilters = new List<SucheFilterSetting>();
            // Menu tiles qualify when useKachelAsPinFilter accepts their function and either the
            // app runs as Gem2Go or the tile has a positive KachelId. At most 25 tiles are taken.
            var filter = this.menu.Where(w =>
                    this.useKachelAsPinFilter(w.KachelFunktion) &&
                    (App.ApplicationRunAs == App.AppRunAs.Gem2Go || w.KachelId > 0)).Take(25)
                .ToList();

            if (filter != null && filter.Any())
            {
                // "Alle auswählen" entry with FilterId Int32.MinValue and value "alle". The search
                // request leaves it out of the kachelids list.
                this.lFilters.Add(new SucheFilterSetting()
                {
                    FilterName = AppResourceTexts.lblAlleAuswaehlen, FilterId = Int32.MinValue, FilterAktiv = false,
                    FilterValue = "alle"
                });
                foreach (var itm in filter)
                {
                    // Event tiles expand into three entries sharing the tile's FilterId, with
                    // values like "5-0", "5-1" and "5-2" for today, two days and weekend. The
                    // switch handler treats these as one choice group.
                    if (itm.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.MenuVeranstaltungsartenFilter ||
                        itm.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.MenuVeranstaltungsPanel)
                    {
                        this.lFilters.Add(new SucheFilterSetting()
                        {
                            FilterName = itm.Text + " (" + AppResourceTexts.lblHeute + ")",
                            FilterAktiv = false, FilterId = itm.KachelId, FilterValue = itm.KachelId + "-" + 0,
                            isVAFilter = true
                        });
                        this.lFilters.Add(new SucheFilterSetting()
                        {
                            FilterName = itm.Text + " (" + AppResourceTexts.lbl2Tage + ")",
                            FilterAktiv = false, FilterId = itm.KachelId, FilterValue = itm.KachelId + "-" + 1,
                            isVAFilter = true
                        });
                        this.lFilters.Add(new SucheFilterSetting()
                        {
                            FilterName = itm.Text + " (" + AppResourceTexts.lblWochenende + ")",
                            FilterAktiv = false, FilterId = itm.KachelId, FilterValue = itm.KachelId + "-" + 2,
                            isVAFilter = true
                        });
                    }
                    else
                    {
                        this.lFilters.Add(new SucheFilterSetting()
                        {
                            FilterName = itm.Text, FilterAktiv = false, FilterId = itm.KachelId,
                            FilterValue = itm.KachelId.ToString()
                        });
                    }
                }
            }

            ScrollView scroll = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical, IsClippedToBounds = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridContent.Children.Add(scroll, 0, 2);
            gridContent.Children.Add(this.getBackBar(), 0, 3);

            Grid gridFilterRows = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = GridLength.Star},
                    new ColumnDefinition() {Width = (int) LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons)}
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0,
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
            };

            // x counts rows so a 1-unit separator row follows every filter except the last; n
            // filters give 2n - 1 grid rows.
            var x = 1;
            var cnt = this.lFilters.Count;
            foreach (var setting in this.lFilters)
            {
                gridFilterRows.RowDefinitions.Add(new RowDefinition()
                {
                    Height = (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem)
                });
                var sl = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                var lblItem = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                lblItem.Text = setting.FilterName;
                sl.Children.Add(lblItem);
                gridFilterRows.Children.Add(sl, 0, gridFilterRows.RowDefinitions.Count - 1);

                PushSwitch swGeo = new PushSwitch(setting.FilterName + " Suchfilter");

                swGeo.Tag = setting.FilterValue;
                swGeo.IsSwitchOn = setting.FilterAktiv ? itemBase.SwitchStatus.On : itemBase.SwitchStatus.Off;
                // The switch is matched back to its entry through its Tag, which holds the
                // FilterValue.
                swGeo.OnSwitchStatusChanged += (s, e) =>
                {
                    SucheFilterSetting sfs = this.lFilters.Where(f => f.FilterValue == (String) ((PushSwitch) s).Tag)
                        .FirstOrDefault();
                    sfs.FilterAktiv = e.NewState;

                    // Only the "alle" switch and event switches affect other entries. Toggling
                    // "alle" touches every other entry; toggling an event switch touches only the
                    // other event entries.
                    if (sfs.isVAFilter || sfs.FilterId == Int32.MinValue)
                    {
                        var suchFilterSetting = this.lFilters
                            .Where(w => (w.isVAFilter || sfs.FilterId == Int32.MinValue) &&
                                        !w.FilterValue.Equals((String) ((PushSwitch) s).Tag))
                            .ToList<SucheFilterSetting>();

                        IEnumerable<View> all = gridFilterRows.Children.Where(v => v.GetType() == typeof(PushSwitch));

                        if (suchFilterSetting != null && (all != null && all.Any()))
                        {
                            var once = false;
                            foreach (var filterSetting in suchFilterSetting)
                            {
                                // With "alle" on, every plain filter and the first event entry are
                                // switched on and later event entries off; "alle" off clears them
                                // all. An event switch clears the other event entries, so only one
                                // range stays active. Example: [alle, A, V-0, V-1, V-2] with alle
                                // on gives A and V-0 on, V-1 and V-2 off.
                                filterSetting.FilterAktiv = (sfs.FilterId == Int32.MinValue && (!filterSetting.isVAFilter || (filterSetting.isVAFilter && !once))) ? sfs.FilterAktiv : false;

                                if (!once && sfs.FilterAktiv)
                                {
                                    once = filterSetting.isVAFilter;
                                }
                            }

                            var pushSwitchs = all.Select(sel => (PushSwitch) sel).ToList();

                            // The visible switches are then synced to the changed entries, again
                            // matched by Tag.
                            if (pushSwitchs != null && pushSwitchs.Any(a =>
                                    suchFilterSetting.Any(sel => sel.FilterValue.Equals(a.Tag.ToString()))))
                            {
                                foreach (PushSwitch pushSwitch in pushSwitchs.Where(a => suchFilterSetting.Any(sel =>
                                    sel.FilterValue.Equals(a.Tag.ToString()))))
                                {
                                    pushSwitch.IsSwitchOn = suchFilterSetting.Where(f => f.FilterValue.Equals(pushSwitch.Tag.ToString())).FirstOrDefault().FilterAktiv
                                        ? itemBase.SwitchStatus.On
                                        : itemBase.SwitchStatus.Off;
                                }
                            }
                        }
                    }

                    // A filter change always searches on the next timer tick, even with fewer than
                    // three characters typed.
                    this.searchBecauseFilterChange = true;
                    this.textChangedTimeout = 1;
                };

                gridFilterRows.Children.Add(swGeo, 1, gridFilterRows.RowDefinitions.Count - 1);

                if (x < cnt)
                {
                    gridFilterRows.RowDefinitions.Add(new RowDefinition() {Height = 1});
                    var ln = new BoxView() {HeightRequest = 1, VerticalOptions = LayoutOptions.Center};
                    ln.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                    gridFilterRows.Children.Add(ln, 0, gridFilterRows.RowDefinitions.Count - 1);
                    Grid.SetColumnSpan(ln, 2);
                }

                x++;
            }

            scroll.Content = gridFilterRows;

            this.alSearchOverlay.Children.Add(gridContent);
        }

        /// <summary>
        /// Builds the legend overlay from the renderer's current pinData: a 90% opaque backdrop, a
        /// scrollable list of icon descriptions with their icons, and a back bar. It is rebuilt
        /// whenever the overlay opens empty.
        /// </summary>
        private void buildLegendOverlay()
        {
            var box = new BoxView() {Opacity = 0.9};
            box.SetBinding(BoxView.BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            AbsoluteLayout.SetLayoutBounds(box, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(box, AbsoluteLayoutFlags.SizeProportional);
            this.alLegendOverlay.Children.Add(box);

            var gridContent = new Grid()
            {
                RowDefinitions = {new RowDefinition(), new RowDefinition() {Height = GridLength.Auto}},
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(gridContent, new Rectangle(0, 0, 1, -1));
            AbsoluteLayout.SetLayoutFlags(gridContent, AbsoluteLayoutFlags.WidthProportional);

            var scroll1 = new ScrollView
            {
                Orientation = ScrollOrientation.Vertical, IsClippedToBounds = false,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridContent.Children.Add(scroll1, 0, 0);

            gridContent.Children.Add(this.getBackBar(), 0, 1);


            Grid gridFilterRows = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition() {Width = GridLength.Star},
                    new ColumnDefinition() {Width = (int) LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons)}
                },
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), 0,
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), 0)
            };

            List<mapViewDataPin> pinData = this.map.pinData;
            if (pinData != null)
            {
                // Pins are grouped by the icon and description pair, pins without a description
                // dropped and the rest sorted by description. Two icons sharing one description
                // give two rows.
                var legendEntries = pinData.GroupBy(x => new {x.PinIcon, x.PinIconDesc})
                    .Where(w => !String.IsNullOrEmpty(w.Key.PinIconDesc)).OrderBy((o) => o.Key.PinIconDesc);

                if (legendEntries != null)
                {
                    var x = 1;
                    var legendCount = legendEntries.Count();
                    foreach (var legend in legendEntries)
                    {
                        // Legend rows are two thirds of a normal list item high, with a 1-unit
                        // separator between entries.
                        gridFilterRows.RowDefinitions.Add(new RowDefinition()
                        {
                            Height = (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListItem) / 1.5
                        });
                        var sl = new StackLayout()
                        {
                            VerticalOptions = LayoutOptions.CenterAndExpand
                        };
                        var lblItem = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListItem);
                        lblItem.Text = legend.Key.PinIconDesc;
                        sl.Children.Add(lblItem);
                        gridFilterRows.Children.Add(sl, 0, gridFilterRows.RowDefinitions.Count - 1);

                        CachedImageFF icon = new CachedImageFF();
                        icon.UrlSource = legend.Key.PinIcon;
                        icon.AltText = legend.Key.PinIconDesc;
                        gridFilterRows.Children.Add(icon, 1, gridFilterRows.RowDefinitions.Count - 1);

                        if (x < legendCount)
                        {
                            gridFilterRows.RowDefinitions.Add(new RowDefinition() {Height = 1});
                            var ln = new BoxView() {HeightRequest = 1, VerticalOptions = LayoutOptions.Center};
                            ln.SetBinding(BoxView.BackgroundColorProperty,
                                ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
                            gridFilterRows.Children.Add(ln, 0, gridFilterRows.RowDefinitions.Count - 1);
                            Grid.SetColumnSpan(ln, 2);
                        }

                        x++;
                    }
                }
            }

            scroll1.Content = gridFilterRows;
            this.alLegendOverlay.Children.Add(gridContent);
        }


        /// <summary>
        /// Bottom bar with a line and a half-width "back to map" button. Its click goes through
        /// OnBackButtonPressed, which closes whichever overlay is open.
        /// </summary>
        private StackLayout getBackBar()
        {
            var backBar = new StackLayout()
            {
                Padding = new Thickness(0,
                    5 * LayoutSettings.reduzeFaktor, 0, 5 * LayoutSettings.reduzeFaktor),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var tmp = new StackLayout()
            {
                Spacing = 0,
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            TerminFilter.FilterButton bBack = new TerminFilter.FilterButton(
                AppResourceTexts.lblZurueckZurKarte, 0, false, Int32.MinValue)
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                WidthRequest = LayoutSettings.appContainerWidth / 2
            };
            
            // On reduced layouts the button takes the fixed SearchStack height.
            if (LayoutSettings.reduzeFaktor < 1)
            {
                bBack.HeightRequest = tmp.HeightRequest;
            }

            bBack.Clicked += (s, e) => { OnBackButtonPressed(); };

            tmp.Children.Add(bBack);

            backBar.Children.Add(LayoutSettings.getLayoutLine());
            backBar.Children.Add(tmp);

            return backBar;
        }

        /// <summary>
        /// Bordered, shadowed search field with a clear icon. Its TextChanged arms the search
        /// timer, and clearing also puts the focus back in the field.
        /// </summary>
        protected StackLayout getSearchBar()
        {
            Grid gridContent = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions = {new ColumnDefinition() {Width = GridLength.Star}},
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft),
                    5 * LayoutSettings.reduzeFaktor,
                    LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight),
                    5 * LayoutSettings.reduzeFaktor)
            };

            var fs = new Frame2();

            fs.SetBinding(Frame2.ShadowColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            // iOS gets a shadow radius of 1, other platforms 10.
            if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
            {
                fs.ShadowRadius = 1;
            }
            else
            {
                fs.ShadowRadius = 10;
            }

            fs.HasShadow = true;
            fs.Padding = new Thickness(5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor,
                5 * LayoutSettings.reduzeFaktor, 5 * LayoutSettings.reduzeFaktor);
            fs.CornerRadius = 0;
            fs.SetBinding(Frame2.BorderColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            fs.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorWhite"));

            var sl = new StackLayout()
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            this.entrySearch = new EntryRender();
            this.entrySearch.ShowBorder = false;
            this.entrySearch.SetBinding(Entry.TextColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBlack"));
            this.entrySearch.TextChanged += EntrySearch_TextChanged;
            this.entrySearch.Placeholder = AppResourceTexts.searchInList;
            this.entrySearch.VerticalOptions = LayoutOptions.CenterAndExpand;
            this.entrySearch.HorizontalOptions = LayoutOptions.FillAndExpand;
            sl.Children.Add(this.entrySearch);
            
            var lblDelete = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightListIconLarge);
            lblDelete.Text = FontAwesome.FATimes;
            lblDelete.SetBinding(Label.TextColorProperty,
                ThemeColor.Instance.GetBinding<ThemeColor>("ColorDetailText"));
            lblDelete.WidthRequest = LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListWidthIcons);
            lblDelete.VerticalTextAlignment = TextAlignment.Center;
            lblDelete.HorizontalTextAlignment = TextAlignment.Center;
            lblDelete.AltText = AppResourceTexts.sprcleartextfield;
            sl.Children.Add(lblDelete);
            
            if (LayoutSettings.reduzeFaktor < 1)
            {
                // On reduced layouts the entry width is the current container width minus four
                // paddings of 5 * reduzeFaktor minus twice the clear icon's font size.
                this.entrySearch.WidthRequest = LayoutSettings.appContainerWidthCurrentWithFaktor -
                                                (4*(5 * LayoutSettings.reduzeFaktor)) - lblDelete.CustomFontSize*2;
            }

            fs.Content = sl;
            gridContent.Children.Add(fs, 0, 0);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            // Clearing empties the text, which does not arm a search (under three characters), and
            // refocuses the field on the UI thread.
            tap.Tapped += (s, e) =>
            {
                this.entrySearch.Text = "";
                Device.BeginInvokeOnMainThread(() => { this.entrySearch.Focus(); });
            };
            lblDelete.GestureRecognizers.Add(tap);

            StackLayout sl2 = new StackLayout() {Spacing = 0};
            sl2.SetBinding(BackgroundColorProperty, ThemeColor.Instance.GetBinding<ThemeColor>("ColorBackgroundEven"));
            sl2.Children.Add(gridContent);
            gridContent.MinimumHeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.SearchStack);

            return sl2;
        }

        /// <summary>
        /// Only trimmed text of at least three characters arms the search, 8 ticks ahead. Shorter
        /// text leaves the countdown as it was.
        /// </summary>
        private void EntrySearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue.Trim().Length >= 3 )
            {
                this.textChangedTimeout = 8;
            }
        }

        /// <summary>
        /// Returns true when the back press was used to close an overlay. Otherwise it stops the
        /// GPS polling loop and returns false so the page can be left.
        /// </summary>
        public override bool OnBackButtonPressed()
        {
            if (this.alSearchOverlay != null && this.alSearchOverlay.IsVisible)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (this.entrySearch != null)
                    {
                        entrySearch.Unfocus();
                    }

                    this.alSearchOverlay.ForceLayout();
                });

                // toggleSearch hides the overlay and returns false, so true is reported as
                // handled.
                return !this.toggleSearch();
            }
            else if (this.alLegendOverlay != null && this.alLegendOverlay.IsVisible)
            {
                // Closing the legend brings the map layers back into place, then hides, empties
                // and parks the overlay off screen.
                Device.BeginInvokeOnMainThread(() =>
                {
                    this.slMapGps.TranslationX = 0;
                    this.slMapTypes.TranslationX = 0;
                    if (this.actionPosition != null)
                    {
                        this.actionPosition.TranslationX = 0;
                    }

                    if (this.actionImage != null)
                    {
                        this.actionImage.TranslationX = 0;
                    }

                    // In search mode without the camera action, the position action must stay
                    // hidden, matching the constructor setup.
                    if (!this.hasWikiAction && this.actionImage != null && this.actionPosition != null)
                    {
                        this.actionImage.IsVisible = false;
                    }

                    this.alLegendOverlay.IsVisible = false;
                    this.alLegendOverlay.Children.Clear();
                    this.alLegendOverlay.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                });
                return true;
            }

            // Leaving the page ends the polling loop after its current round.
            this.RunTask = false;

            return false;
        }

        /// <summary>
        /// Shows or hides the search overlay and returns its new visibility, or false when there is
        /// no overlay outside search mode. Opening builds it on first use and starts a 100 ms timer
        /// that counts textChangedTimeout down and runs the search at 0. The timer stops when the
        /// overlay is hidden or the view is detached.
        /// </summary>
        public bool toggleSearch()
        {
            if (this.alSearchOverlay == null)
            {
                return false;
            }

            this.alSearchOverlay.IsVisible = !this.alSearchOverlay.IsVisible;
            this.alLegendOverlay.IsVisible = false;
            // Moves the inactive layers off screen for the new state, without the reset step.
            this.EnableDisableAccessibility(false);
            this.OnBarButtons(MainPage.BarButtons.None | MainPage.BarButtons.Back |
                              (this.alSearchOverlay.IsVisible ? MainPage.BarButtons.ButtonSearchActive : MainPage.BarButtons.ButtonSearch),
                false);

            if (this.alSearchOverlay.IsVisible)
            {
                if (this.alSearchOverlay.Children.Count == 0)
                {
                    this.buildSearchOverlay();
                }
                
                // A new timer starts on every opening; the previous one has already stopped
                // because it returns false once the overlay is hidden.
                Device.StartTimer(new TimeSpan(TimeSpan.TicksPerSecond / 10), () =>
                {
                    // The view has been removed from its parent page, so the timer stops.
                    if (this.Parent == null || this.Parent.Parent == null)
                    {
                        return false;
                    }

                    if (this.textChangedTimeout < 10)
                    {
                        Logger.Log(String.Format("Timeout: {0}", this.textChangedTimeout));
                    }

                    if (this.textChangedTimeout > 0)
                    {
                        this.textChangedTimeout--;
                        var search = (this.entrySearch.Text ?? "").Trim();
                        if (this.textChangedTimeout == 0)
                        {
                            if (search.Length >= 3 || this.searchBecauseFilterChange)
                            {
                                // int.MaxValue blocks further countdowns while the request runs.
                                // Only a new keystroke or a stale result sets it back to 8.
                                this.textChangedTimeout = int.MaxValue;
                                this.loading.IsVisible = true;
                                this.loading.IsRunning = true;

                                this.taskSearch = new Task(() =>
                                {
                                    try
                                    {
                                        List<jsonSuche> list = null;

                                        var hasFilter = true;
                                        // Example: search "bad" with entries "5" and "7-0" active
                                        // sends search=bad and kachelids=5,7-0. The "alle" entry
                                        // is never included.
                                        list = this.connection.getDataList<jsonSuche>("suchekarte",
                                                new KeyValuePair<string, string>("search",
                                                    Uri.EscapeDataString(search)),
                                                new KeyValuePair<string, string>("kachelids",
                                                    String.Join(",",
                                                        this.lFilters.Where(x =>
                                                                x.FilterId != Int32.MinValue &&
                                                                (x.FilterAktiv || !hasFilter))
                                                            .Select(x => x.FilterValue))))
                                            .Result;

                                        // The text changed while the request ran, so the result is
                                        // dropped and a new search is armed 8 ticks ahead.
                                        if (this.entrySearch.Text != null &&
                                            search != this.entrySearch.Text.Trim())
                                        {
                                            textChangedTimeout = 8;
                                            return;
                                        }

                                        if (list != null)
                                        {
                                            mapViewData data = new mapViewData();
                                            data.Pins = new List<mapViewDataPin>();

                                            foreach (jsonSuche dataItem in list)
                                            {
                                                sucheItem i = new sucheItem();
                                                i.loadFromJson(this.connection.Gnr, true, dataItem);

                                                var pin = new mapViewDataPin();
                                                pin.PinTitle = i.Bez;
                                                pin.Latitude = i.Latitude;
                                                pin.Longitude = i.Longitude;
                                                pin.PinDescription = i.Text;
                                                pin.PinFoto = i.Foto;
                                                pin.PinIcon = i.MapIcon;
                                                pin.PinIconDesc = i.MapIconDesc;
                                                pin.ClickInfo = i.Title;
                                                pin.ClickActionData = new LoadContentByUrlEventArgs()
                                                    {Url = i.Link};

                                                data.Pins.Add(pin);
                                            }

                                            // askUmkreis false shows the results directly and
                                            // centres the map on them.
                                            this.LoadDetailData(data, null, false);
                                        }
                                    }
                                    catch (Exception exp)
                                    {
                                        Logger.Log(exp.ToString());
                                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleError,
                                            AppResourceTexts.dlgErrCouldNotLoadData, App.MessageBoxButtons.Ok);
                                    }
                                    finally
                                    {
                                        // The indicator is hidden on the UI thread whether the
                                        // request succeeded or failed.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            this.loading.IsVisible = false;
                                            this.loading.IsRunning = false;
                                        });
                                    }
                                });

                                this.taskSearch.Start();
                            }
                        }
                    }

                    return this.alSearchOverlay.IsVisible;
                });
            }

            return this.alSearchOverlay.IsVisible;
        }

        /// <summary>
        /// Parks the map layer off screen by the container's out-of-bounds width; nothing here
        /// brings it back other than EnableDisableAccessibility.
        /// </summary>
        public void DisableMap()
        {
            this.slMapGps.TranslationX = -LayoutSettings.appContainerOutOfBounds;
        }

        /// <summary>
        /// Moves each layer on or off screen so that only the active one (legend, search overlay or
        /// map with its buttons) stays at TranslationX 0. The rest are shifted by
        /// appContainerOutOfBounds. With reset, every layer is first set to -1, and the
        /// state-specific values below then overwrite those shifts.
        /// </summary>
        public void EnableDisableAccessibility(Boolean reset = true)
        {
            if (reset)
            {
                this.alLegendOverlay.TranslationX = -1;
                if (this.alSearchOverlay != null)
                {
                    this.alSearchOverlay.TranslationX = -1;
                }

                this.slMapGps.TranslationX = -1;
                this.slMapTypes.TranslationX = -1;
                if (this.actionPosition != null)
                {
                    this.actionPosition.TranslationX = -1;
                }

                if (this.actionImage != null)
                {
                    this.actionImage.TranslationX = -1;
                }
            }

            // The legend has priority: if both overlays are visible, the legend stays in place and
            // the search overlay is parked.
            if (this.alLegendOverlay.IsVisible)
            {
                this.alLegendOverlay.TranslationX = 0;
                if (this.alSearchOverlay != null)
                {
                    this.alSearchOverlay.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }

                this.slMapGps.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                this.slMapTypes.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                if (this.actionPosition != null)
                {
                    this.actionPosition.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }

                if (this.actionImage != null)
                {
                    this.actionImage.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }
            }
            else if (this.alSearchOverlay != null && this.alSearchOverlay.IsVisible)
            {
                this.alLegendOverlay.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                this.slMapGps.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                this.slMapTypes.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                if (this.actionPosition != null)
                {
                    this.actionPosition.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }

                if (this.actionImage != null)
                {
                    this.actionImage.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }

                this.alSearchOverlay.TranslationX = 0;
            }
            else
            {
                this.alLegendOverlay.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                if (this.alSearchOverlay != null)
                {
                    this.alSearchOverlay.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                }

                this.slMapGps.TranslationX = 0;
                this.slMapTypes.TranslationX = 0;
                if (this.actionPosition != null)
                {
                    this.actionPosition.TranslationX = 0;
                }

                if (this.actionImage != null)
                {
                    this.actionImage.TranslationX = 0;
                }
            }
        }
    }
}
