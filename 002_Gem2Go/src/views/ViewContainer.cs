/*
 * Abstract base for the app's content views. A hosting page subscribes to its events, and derived
 * views raise them through the protected On* helpers to switch content, go back, report loading,
 * set bar buttons or toggle the map button. The bar-button mask in supportedButtons is the only
 * state those helpers share, and every SetBarButtons event carries the whole mask. The class also
 * builds reusable UI: a darkened image overlay, a static map preview with map-type buttons, and
 * two popup overlays that remove themselves on close. A "Renderer" property change is turned into
 * appear and disappear calls that are forwarded to an IContentViewModel binding context.
 */
using Gem2Go.Contracts.ViewModels.Base;
using gem2go.data;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;
namespace Gem2Go.views
{
    /// <summary>
    /// Derived views call the protected helpers to raise events; nothing here raises the last three
    /// events declared below.
    /// </summary>
    public abstract class ViewContainer : ContentView
    {
        /// <summary>
        /// Bitmask of MainPage.BarButtons flags last sent through SetBarButtons. OnBarButtons
        /// overwrites or extends it, and OnBarButtonsRemove narrows it before sending.
        /// </summary>
        private MainPage.BarButtons supportedButtons;

        /// <summary>
        /// Null until SetPageTitle is called. getPageTitle returns it unless a derived view
        /// overrides that method.
        /// </summary>
        private string _pageTitle;

        public delegate void ContentLoadedDelegate(object sender, EventArgs e);

        public delegate void SwitchContentDelegate(object sender, EventArgs e);

        public delegate void GoBackDelegate(object sender, EventArgs e);

        /// <summary>
        /// OnBarButtons always passes IconImage.TapImageType.None for the third argument.
        /// </summary>
        public delegate void BarButtonDelegate(object sender, BarButtonEventArgs e, IconImage.TapImageType tapImageType);

        public delegate void ShowMapDelegate(object sender, ShowMapEventArgs e);

        public enum PopUpType { Error, Warning, AugmentedReality }

        public class BarButtonEventArgs : EventArgs
        {
            /// <summary>
            /// OnBarButtons always sends false here, even when called with addButtons true. Merging
            /// happens in supportedButtons before the event is raised, so barButtons already holds
            /// the full set.
            /// </summary>
            public bool addButton;
            public MainPage.BarButtons barButtons;
        }

        public class ShowMapEventArgs : EventArgs
        {
            public bool showMap;
        }

        public class ContentLoadedEventArgs : EventArgs
        {
            public bool loadSuccess;
            public Gem2GoHttpConnection connection;
            public object data;
        }

        /// <summary>
        /// Each of these first five events is raised by its own helper (OnContentLoaded,
        /// OnSwitchContent, OnGoBack, OnBarButtons, OnShowMap). Each helper null-checks first, so
        /// raising with no subscriber does nothing.
        /// </summary>
        public event ContentLoadedDelegate ContentLoaded;
        public event SwitchContentDelegate SwitchContent;
        public event GoBackDelegate GoBack;
        public event BarButtonDelegate SetBarButtons;
        public event ShowMapDelegate ShowMapButton;
        public event EventHandler OnGemeindeStartActivityLoad;
        public event EventHandler OnGemeindeStartPrepareBusy;
        public event EventHandler OnDynamicMenuOpenClose;

        /// <summary>Gnr of the municipality whose start this container shows; -1 for none.</summary>
        public int activeGnr { get; set; } = -1;
        public double mainPageWidth { get; set; }
        public double mainPageHeight { get; set; }

        /// <summary>A start view takes taps only while the municipality offers the app.</summary>
        public void enableOrDisableMenu()
        {
            // If no instance config is loaded, the view stays enabled. Otherwise it is enabled
            // only when that config's HasApp is true.
            IsEnabled = Tools.instanceConfig == null || Tools.instanceConfig.HasApp;
        }


        /// <summary>
        /// Passes sender through unchanged, while OnGoBack and OnContentLoaded always send this.
        /// The static GetMap relies on that by calling it on its Caller argument.
        /// </summary>
        protected void OnSwitchContent(object sender, EventArgs e)
        {
            if (SwitchContent != null)
                SwitchContent(sender, e);
        }

        protected void OnGoBack(EventArgs e)
        {
            if (GoBack != null)
                GoBack(this, e);
        }

        /// <summary>
        /// args defaults to null, so subscribers can receive a null EventArgs.
        /// </summary>
        protected void OnContentLoaded(EventArgs args = null)
        {
            if (ContentLoaded != null)
                ContentLoaded(this, args);
        }

        /// <summary>
        /// Resends the stored mask as a full replacement. With addButtons false, OnBarButtons
        /// computes 0 | supportedButtons.
        /// </summary>
        public void RestoreBarButtons()
        {
            OnBarButtons(supportedButtons, false);
        }

        /// <summary>
        /// The OR makes sure the XOR clears the removed flags instead of toggling them on. Example:
        /// mask A, remove B gives A|B, then (A|B)^B = A. Without the OR, A^B would add B.
        /// OnBarButtons then stores A, so the removed flags also drop out of supportedButtons, and
        /// RestoreBarButtons will not bring them back.
        /// </summary>
        protected void OnBarButtonsRemove(MainPage.BarButtons barButtons)
        {
            supportedButtons |= barButtons;
            OnBarButtons(supportedButtons ^ barButtons, false);
        }

        /// <summary>
        /// Example: with stored mask A, OnBarButtons(B, true) stores and sends A|B, while
        /// OnBarButtons(B) stores and sends only B.
        /// </summary>
        protected void OnBarButtons(MainPage.BarButtons barButtons, bool addButtons = false)
        {
            supportedButtons = (addButtons ? supportedButtons : 0) | barButtons;
            if (SetBarButtons != null)
                SetBarButtons(this, new BarButtonEventArgs { addButton = false, barButtons = supportedButtons }, IconImage.TapImageType.None);
        }

        protected void OnShowMap(bool showMap)
        {
            if (ShowMapButton != null)
                ShowMapButton(this, new ShowMapEventArgs { showMap = showMap });
        }


        /// <summary>
        /// The base view returns false. Derived views override this to give their own answer when
        /// the back button is pressed.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }


        /// <summary>
        /// The base view has no map data to offer for a map click.
        /// </summary>
        public virtual mapViewData getOnMapClickData()
        {
            return null;
        }

        public virtual string getTrackingTitle()
        {
            return null;
        }

        /// <summary>
        /// Virtual, so an override may return a title that ignores SetPageTitle.
        /// </summary>
        public virtual string getPageTitle()
        {
            return _pageTitle;
        }

        public void SetPageTitle(string title)
        {
            _pageTitle = title;
        }

        /// <summary>
        /// Stacks the layers in the order they are added, and that order is the z-order. First img
        /// at full size, then optional img2, then a black BoxView that darkens both images, and
        /// finally the optional label on top of the shade.
        /// </summary>
        protected AbsoluteLayout getDarkedImage(CachedImageFF img, double opacity = double.MinValue, TextLabel lblText = null, CachedImageFF img2 = null)
        {
            var absLayout = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutBounds(img, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(img, AbsoluteLayoutFlags.SizeProportional);

            absLayout.Children.Add(img);

            if (img2 != null)
            {
                // img2 is shifted left and up by the current container width. Its translation is
                // not reset anywhere in this method.
                img2.TranslationX = -LayoutSettings.appContainerWidthCurrent;
                img2.TranslationY = -LayoutSettings.appContainerWidthCurrent;
                AbsoluteLayout.SetLayoutBounds(img2, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(img2, AbsoluteLayoutFlags.SizeProportional);
                absLayout.Children.Add(img2);
            }

            var boxView = new BoxView();
            boxView.Color = Color.Black;
            // double.MinValue works as a "not given" sentinel. The default call gives 0.5, passing
            // 0.3 gives 0.3, and passing 0 makes the shade fully transparent.
            boxView.Opacity = opacity == double.MinValue ? 0.5 : opacity;
            AbsoluteLayout.SetLayoutBounds(boxView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(boxView, AbsoluteLayoutFlags.SizeProportional);
            absLayout.Children.Add(boxView);

            if (lblText != null)
            {
                // The label's text colour is forced to white so it shows against the black shade.
                // The 5-unit horizontal padding keeps the text off the edges.
                lblText.TextColor = Color.White;
                var stack = new StackLayout();
                stack.Padding = new Thickness(5, 0, 5, 0);
                stack.Children.Add(lblText);
                // Only the position is proportional, so (0.5, 0.5) centres the auto-sized stack in
                // the layout.
                AbsoluteLayout.SetLayoutBounds(stack, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
                AbsoluteLayout.SetLayoutFlags(stack, AbsoluteLayoutFlags.PositionProportional);

                absLayout.Children.Add(stack);
            }

            return absLayout;
        }

        /// <summary>
        /// Returns an empty layout when no config exists for connection.Gnr. connection and Caller
        /// must be non-null, and mapPin must be non-null because its coordinates are read before
        /// any null check. Without mapData the preview shows one pin. With mapData it draws mapPin
        /// plus mapData.Route and re-centres once the map is ready.
        /// </summary>
        public static AbsoluteLayout GetMap(mapViewDataPin mapPin, Gem2GoHttpConnection connection, ViewContainer Caller, mapViewData mapData = null)
        {
            var currGemData = SqlDatabase.gemeindeKonfigGet(connection.Gnr);
            if (currGemData == null)
                return new AbsoluteLayout();

            // This value, taken from the config for connection.Gnr, later decides whether the
            // base-map button is toggled and whether a base map can be the initial layer.
            var hasBaseMap = currGemData.HasBaseMap;

            var absLayout = new AbsoluteLayout();

            var stackPopup = new StackLayout();
            AbsoluteLayout.SetLayoutBounds(stackPopup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(stackPopup, AbsoluteLayoutFlags.SizeProportional);

            var offlineMode = HttpRequest.EnableOfflineMode;

            MapSpan mapSpan = null;
            // Offline spans are built in degrees from a zoom level. Online spans use a metric
            // radius around the pin.
            if (offlineMode)
            {
                // The span is one tile's width in degrees. On non-iOS it is 360/2^16 =
                // 0.0054931640625°, and on iOS it is 360/2^15 = 0.010986328125°.
                double vWorldSize = 360 / Math.Pow(2, Device.RuntimePlatform == "iOS" ? 15 : 16);
                mapSpan = new MapSpan(new Position(mapPin.Latitude, mapPin.Longitude), vWorldSize, vWorldSize);
            }
            else
            {
                // Online, the view centres on the pin with a 500 m radius.
                mapSpan = MapSpan.FromCenterAndRadius(new Position(mapPin.Latitude, mapPin.Longitude), new Distance(500));
            }
            MapViewRender r = null;
            // Chooses the renderer from IsHuaweiMobileServicesAvailable. The first constructor
            // argument is the instance config's HasBaseMap, or false when there is no config. Zoom
            // is 16 offline and 19 online.
            if (Gem2GoHttpConnection.IsHuaweiMobileServicesAvailable)
            {
                r = new HuaweiMapViewRender(Tools.instanceConfig != null ? Tools.instanceConfig.HasBaseMap : false, offlineMode ? 16f : 19f, mapSpan);
            }
            else
            {
                r = new TorreviaMapViewRender(Tools.instanceConfig != null ? Tools.instanceConfig.HasBaseMap : false, offlineMode ? 16f : 19f, mapSpan);
            }
            // Overwrites HasBaseMap with the value from the config looked up for connection.Gnr.
            // That value can differ from the instance config passed to the constructor.
            r.HasBaseMap = hasBaseMap;

            r.ShowAsStaticMap = true;
            // Height is half the container width from 400 up, for example 600 gives 300. Below 400
            // it is fixed at 200, so the two branches meet at 200.
            if (LayoutSettings.appContainerWidth >= 400)
                r.HeightRequest = LayoutSettings.appContainerWidth / 2;
            else
                r.HeightRequest = 200;

            var pin = new Pin()
            {
                Position = new Position(mapPin.Latitude, mapPin.Longitude)
            };

            // The pin label is set only when a non-empty title exists.
            if(!String.IsNullOrEmpty(mapPin.PinTitle))
            {
                pin.Label = mapPin.PinTitle;
            }

            // pinData holds only mapPin, and routesData holds one list copied from mapData.Route.
            // pins combines both and is used only to compute the centre and extent. mapData.Pins
            // itself is not read here.
            if (mapData != null)
            {
                var pinData = new List<mapViewDataPin>();
                var routesData = new List<List<mapViewDataPin>>();

                List<mapViewDataPin> pins = null;
                if (mapPin != null)
                {
                    if (pins == null)
                        pins = new List<mapViewDataPin>();

                    pins.Add(mapPin);
                    pinData.Add(mapPin);
                }

                if (mapData.Route != null)
                {
                    if (pins == null)
                        pins = new List<mapViewDataPin>();

                    pins.AddRange(mapData.Route);
                    routesData.Add(new List<mapViewDataPin>());
                    foreach (var routePin in mapData.Route)
                        routesData[0].Add(routePin);
                }

                // The centre is the arithmetic mean of all pin coordinates. Despite the names,
                // north ends up holding the smallest latitude and south the largest. dist only
                // uses them as opposite corners, paired with west and east.
                double lngCnt = 0;
                double latCnt = 0;
                double dist = 0;

                double west = double.MaxValue;
                double east = double.MinValue;
                double north = double.MaxValue;
                double south = double.MinValue;
                foreach (var fPin in pins)
                {
                    lngCnt += fPin.Longitude;
                    latCnt += fPin.Latitude;

                    if (fPin.Longitude > east)
                        east = fPin.Longitude;
                    if (fPin.Longitude < west)
                        west = fPin.Longitude;
                    if (fPin.Latitude > south)
                        south = fPin.Latitude;
                    if (fPin.Latitude < north)
                        north = fPin.Latitude;
                }

                // pins has at least mapPin in it, so Count() is never zero at this point.
                lngCnt /= pins.Count();
                latCnt /= pins.Count();
                // A single pin gives dist 0. Otherwise dist is the larger distance from the centre
                // to the (north, west) and (south, east) corners of the bounding box.
                dist = pins.Count() == 1 ? 0 : Math.Max(gpsTools.Distance2Postition(latCnt, lngCnt, north, west), gpsTools.Distance2Postition(latCnt, lngCnt, south, east));

                // Pins, routes and the re-centring are applied only after the map reports ready,
                // on the main thread.
                r.OnMapReady += delegate
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        r.pinData = pinData;
                        r.routesData = routesData;

                        // This reads EnableOfflineMode again at ready time instead of the
                        // offlineMode captured above, so the mode in effect when the map becomes
                        // ready decides the span.
                        if (HttpRequest.EnableOfflineMode)
                        {
                            // Offline, iOS uses zoom 15 and other platforms use the renderer's
                            // MaxZoomLevel. The span is 360/2^zoom degrees.
                            var zoomLevel = Device.RuntimePlatform == "iOS" ? 15 : r.MaxZoomLevel;
                            double vWorldSize = 360 / Math.Pow(2, zoomLevel);
                            r.MoveToRegion(new MapSpan(new Position(latCnt, lngCnt), vWorldSize, vWorldSize));
                        }
                        else
                            r.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(latCnt, lngCnt), new Distance(dist * 1200 + 250)));

                    });
                };
            }
            else
            {
                // Without mapData, only the single labelled pin is placed. The OnMapReady handler
                // is not attached in this case.
                r.Pins.Add(pin);
            }

            // A click opens the full map view through the Caller's SwitchContent. It passes
            // mapData unchanged when given, otherwise a new mapViewData holding only mapPin.
            r.MapClick += delegate (object s, EventArgs e) {
                var pinsTemp = new List<mapViewDataPin>();
                pinsTemp.Add(mapPin);
                var dataMap = new mapViewData();
                if (mapData != null)
                {
                    dataMap = mapData;
                }
                else
                {
                    dataMap.Pins = pinsTemp;
                }

                Caller.OnSwitchContent(Caller, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.MapView, MapData = dataMap });
            };

            var actionValues = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // Only X is proportional, so the buttons sit at 5% of the width and 10 units from the
            // top, at their natural size.
            AbsoluteLayout.SetLayoutBounds(actionValues, new Rectangle(0.05, 10, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(actionValues, AbsoluteLayoutFlags.XProportional);

            // This button only toggles the visibility of the map-type buttons below it. It does
            // not change the map itself.
            var actionKartenTyp = new ActionImage(LayoutSettings.LayoutImage.MapIconsStatic, FontAwesome.FAMapAlt, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic) { AltText = AppResourceTexts.sprshowmaptypes };
            actionValues.Children.Add(actionKartenTyp);

            var actionStreetTyp = new ActionImage(LayoutSettings.LayoutImage.MapIconsStatic, FontAwesome.FAMapMarkerAlt, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic) { AltText = AppResourceTexts.sprmapstandard, VerticalOptions = LayoutOptions.CenterAndExpand, IsVisible = false };

            var tapStreetType = new TapGestureRecognizer();
            tapStreetType.Tapped += delegate (object s, EventArgs e)
            {
                // Acts unless the map already shows a plain street map, meaning street type with
                // the base map off. The choice is saved as the Map setting for id 0, and the base
                // map is switched off.
                if ((r.MapType != MapType.Street || r.ShowBaseMap))
                {
                    SqlDatabase.setSetting(0, userSetting.SettingType.Map, MapType.Street.ToString());
                    r.ShowBaseMap = false;
                    r.MapType = MapType.Street;
                }
            };
            actionStreetTyp.GestureRecognizers.Add(tapStreetType);
            actionValues.Children.Add(actionStreetTyp);

            var actionSatteliteTyp = new ActionImage(LayoutSettings.LayoutImage.MapIconsStatic, FontAwesome.FAAfrika, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic) { AltText = AppResourceTexts.sprmapsatellit, VerticalOptions = LayoutOptions.CenterAndExpand, IsVisible = false };

            var tapSattelitType = new TapGestureRecognizer();
            tapSattelitType.Tapped += delegate (object s, EventArgs e)
            {
                // Same rule as the street button, but for satellite.
                if ((r.MapType != MapType.Satellite || r.ShowBaseMap))
                {
                    SqlDatabase.setSetting(0, userSetting.SettingType.Map, MapType.Satellite.ToString());
                    r.ShowBaseMap = false;
                    r.MapType = MapType.Satellite;
                }
            };
            actionSatteliteTyp.GestureRecognizers.Add(tapSattelitType);
            // The satellite button is put in the tree only when Huawei services are unavailable.
            // showButtonsTap still toggles its IsVisible either way.
            if (!(Gem2GoHttpConnection.IsHuaweiMobileServicesAvailable))
                actionValues.Children.Add(actionSatteliteTyp);

            var actionBaseMapTyp = new ActionImage(LayoutSettings.LayoutImage.MapIconsStatic, FontAwesome.FARoad, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightMapIconStatic) { AltText = AppResourceTexts.sprmapbase, VerticalOptions = LayoutOptions.CenterAndExpand, IsVisible = false };

            var tapBaseMap = new TapGestureRecognizer();
            tapBaseMap.Tapped += delegate (object s, EventArgs e)
            {
                if (!(r.ShowBaseMap))
                {
                    // The literal "Basemap" is stored in the same Map setting as the MapType
                    // names. The startup check below compares against this exact string.
                    SqlDatabase.setSetting(0, userSetting.SettingType.Map, "Basemap");
                    r.ShowBaseMap = true;
                }
            };
            actionBaseMapTyp.GestureRecognizers.Add(tapBaseMap);
            actionValues.Children.Add(actionBaseMapTyp);

            var showButtonsTap = new TapGestureRecognizer();
            // The toggles are independent flips, so buttons stay in step only if they start equal,
            // and all start hidden. The base-map button flips only when the renderer has a base
            // map. The map-types button's AltText follows the street button's visibility.
            showButtonsTap.Tapped += delegate (object s, EventArgs e)
            {
                actionStreetTyp.IsVisible = !actionStreetTyp.IsVisible;
                actionSatteliteTyp.IsVisible = !actionSatteliteTyp.IsVisible;

                if(r.HasBaseMap)
                    actionBaseMapTyp.IsVisible = !actionBaseMapTyp.IsVisible;
                
                actionKartenTyp.AltText = !actionStreetTyp.IsVisible ? AppResourceTexts.sprshowmaptypes : AppResourceTexts.sprclosemaptypes;
            };
            actionKartenTyp.GestureRecognizers.Add(showButtonsTap);

            // The default is Street. The base-map path is taken for a stored "Basemap", in offline
            // mode, or in kiosk mode with a positive KioskGnr. It falls back to Street when this
            // Gnr's config has no base map.
            var mapType = SqlDatabase.getSetting<string>(0, userSetting.SettingType.Map, MapType.Street.ToString());
            if (mapType == "Basemap" || offlineMode || ((App.KioskGnr > 0) && (App.ApplicationRunAs == App.AppRunAs.KioskMode)))
            {
                if(hasBaseMap)
                    r.ShowBaseMap = true;
                else
                    r.MapType = MapType.Street;
            }
            else
            {
                // The stored value must be a MapType member name, because Enum.Parse throws for
                // any other string.
                r.MapType = (MapType)Enum.Parse(typeof(MapType), mapType);
            }
            // The map-type buttons are hidden in offline mode.
            actionValues.IsVisible = !offlineMode;

            // On WPF, a transparent BoxView over the map catches taps. It always sends only
            // mapPin, even when mapData was given. The map is added directly to absLayout with
            // fully proportional bounds, and the method returns early.
            if (Device.RuntimePlatform == "WPF")
            {
                var worldClickView = new BoxView();
                worldClickView.BackgroundColor = Color.Transparent;
                var worldTapped = new TapGestureRecognizer();
                worldTapped.Tapped += delegate (object s, EventArgs e)
                {
                    var pinsTemp = new List<mapViewDataPin>();
                    pinsTemp.Add(mapPin);
                    var dataMap = new mapViewData();
                    dataMap.Pins = pinsTemp;
                    Caller.OnSwitchContent(Caller, new LoadContentEventArgs { Target = LoadContentEventArgs.SwitchTarget.MapView, MapData = dataMap });
                };
                worldClickView.GestureRecognizers.Add(worldTapped);

                AbsoluteLayout.SetLayoutBounds(r, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(r, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutBounds(worldClickView, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(worldClickView, AbsoluteLayoutFlags.All);

                absLayout.Children.Add(r);
                absLayout.Children.Add(worldClickView);
                absLayout.Children.Add(actionValues);

                return absLayout;
            }

            // On other platforms the map sits inside stackPopup, which fills the layout.
            AbsoluteLayout.SetLayoutBounds(r, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(r, AbsoluteLayoutFlags.SizeProportional);
            stackPopup.Children.Add(r);

            absLayout.Children.Add(stackPopup);
            absLayout.Children.Add(actionValues);

            return absLayout;
        }

        /// <summary>
        /// Builds a full-screen overlay with a half-opaque black layer and a centred card. The card
        /// holds a header with the title and a close button, and a scrolling body with a
        /// type-specific icon, the Bez text in bold and the body text. The caller must add the
        /// returned overlay to a parent for it to show.
        /// </summary>
        public AbsoluteLayout CreatePopupPanel(string HeaderText, string Bez, string Text, PopUpType Type)
        {
            var st = new TorreviaStacklayout();
            var overlayPopUp = new TorreviaAbsolutelayout();
            AbsoluteLayout.SetLayoutBounds(overlayPopUp, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUp, AbsoluteLayoutFlags.All);

            var closeBtnClickGesture = new TapGestureRecognizer();
            var closeBtn = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
            closeBtn.Text = FontAwesome.FATimes;
            closeBtn.AltText = AppResourceTexts.sprclosewindow;
            closeBtn.CustomFontSize = LayoutSettings.appContainerHeight * 0.041;
            closeBtnClickGesture.Tapped += delegate (object s, EventArgs e)
            {
                if (st != null)
                {
                    st.Padding = new Thickness(0, 0, 0, 0);
                    st.BackgroundColor = Color.Transparent;
                }
                // Closing is posted back to the main thread. It hides the overlay, marks st for
                // accessibility removal and moves it left by appContainerOutOfBounds. It is
                // removed from its parent only when the parent's exact type is AbsoluteLayout, so
                // a subclass parent keeps it in the tree, hidden.
                Task.Run(() => { Device.BeginInvokeOnMainThread(() => { overlayPopUp.IsVisible = false; st.RemoveAccessibility = true; overlayPopUp.TranslationX = -LayoutSettings.appContainerOutOfBounds; if (overlayPopUp.Parent != null && overlayPopUp.Parent.GetType() == typeof(AbsoluteLayout)) { ((AbsoluteLayout)overlayPopUp.Parent).Children.Remove(overlayPopUp); } }); });
            };

            var grayView = new AbsoluteLayout();
            grayView.BackgroundColor = Color.Black;
            AbsoluteLayout.SetLayoutBounds(grayView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(grayView, AbsoluteLayoutFlags.All);
            // At opacity 0.5, the black layer dims whatever lies under the overlay.
            grayView.Opacity = 0.5;

            var sl1 = new StackLayout();
            sl1.VerticalOptions = LayoutOptions.Center;
            sl1.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
            // Only the position is proportional. The card is centred, its width is an absolute 90%
            // of the container width, and its height follows its content.
            AbsoluteLayout.SetLayoutBounds(sl1, new Rectangle(0.5, 0.5, LayoutSettings.appContainerWidth * 0.9, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(sl1, AbsoluteLayoutFlags.PositionProportional);
            var grid1 = new Grid()
            {
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
            };
            grid1.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorActionBar)));

            TextLabel lblJobTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblJobTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorActionBarText)));
            lblJobTitle.VerticalOptions = LayoutOptions.Center;
            lblJobTitle.HorizontalOptions = LayoutOptions.Start;
            lblJobTitle.Text = HeaderText;
            grid1.Children.Add(lblJobTitle, 0, 0);

            closeBtn.GestureRecognizers.Add(closeBtnClickGesture);
            closeBtn.AltText = AppResourceTexts.sprclosewindow;
            AbsoluteLayout.SetLayoutBounds(closeBtn, new Rectangle(1, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(closeBtn, AbsoluteLayoutFlags.PositionProportional);
            closeBtn.VerticalOptions = LayoutOptions.Center;
            closeBtn.HorizontalOptions = LayoutOptions.End;
            grid1.Children.Add(closeBtn, 1, 0);

            var sl2 = new StackLayout()
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = LayoutSettings.appContainerWidth * 0.9
            };

            var StackIcon = new StackLayout() { Spacing = 0 };
            // AR popups get a 15% icon column next to a 75% text column. Other popups get 25% and
            // 65%. Both pairs add up to the 90% card width.
            StackIcon.WidthRequest = LayoutSettings.appContainerWidth * ((Type == PopUpType.AugmentedReality) ? 0.15 : 0.25);
            StackIcon.VerticalOptions = LayoutOptions.Center;
            StackIcon.HorizontalOptions = LayoutOptions.Center;

            var icon = new ActionImage((Type == PopUpType.AugmentedReality) ? LayoutSettings.LayoutImage.MapEditIconPopUpWidth : LayoutSettings.LayoutImage.MapEditIconPopUpNormal, FontAwesome.FAEye, (Type == PopUpType.AugmentedReality) ? LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapEditIconPopUpWidth : LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularMapEditIconPopUpNormal);
            // The icon font is 60% of the circle. For example, a 400-wide container with a non-AR
            // type gives a circle of 100 and a font size of 60.
            icon.CircleSize = LayoutSettings.appContainerWidth * ((Type == PopUpType.AugmentedReality) ? 0.15 : 0.25);
            icon.CustomFontSize = icon.CircleSize * 0.6;
            // Error and any other value show the same icon as the default.
            switch (Type)
            {
                case PopUpType.Error:
                    icon.FAText = FontAwesome.FAAward;
                    break;
                case PopUpType.Warning:
                    icon.FAText = FontAwesome.FAExclamationTriangle;
                    break;
                case PopUpType.AugmentedReality:
                    icon.FAText = FontAwesome.FAEye;
                    break;
                default:
                    icon.FAText = FontAwesome.FAAward;
                    break;
            }
            icon.VerticalOptions = LayoutOptions.Center;
            icon.HorizontalOptions = LayoutOptions.Center;
            // The accessibility text is the localized prefix followed by the Bez text.
            icon.AltText = AppResourceTexts.spriconfor + " " + Bez;
            StackIcon.Children.Add(icon);
            sl2.Children.Add(StackIcon);

            TextLabel lblBez = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblBez.Text = Bez;
            lblBez.HorizontalOptions = LayoutOptions.Center;

            TextLabel lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblText.Text = Text;
            lblText.HorizontalOptions = LayoutOptions.Center;

            var StackLbls = new StackLayout();
            StackLbls.WidthRequest = LayoutSettings.appContainerWidth * ((Type == PopUpType.AugmentedReality) ? 0.75 : 0.65);
            StackLbls.VerticalOptions = LayoutOptions.Center;
            StackLbls.Orientation = StackOrientation.Vertical;
            StackLbls.HorizontalOptions = LayoutOptions.End;

            StackLbls.Children.Add(lblBez);
            StackLbls.Children.Add(lblText);
            sl2.Children.Add(StackLbls);

            overlayPopUp.Children.Add(grayView);
            sl1.Children.Add(grid1);

            var PopupScroll = new ScrollView();
            PopupScroll.Content = sl2;
            sl1.Children.Add(PopupScroll);

            overlayPopUp.Children.Add(sl1);

            return overlayPopUp;
        }

        /// <summary>
        /// action.ActionValue must be exactly a List&lt;string&gt; with three entries, otherwise an
        /// empty layout is returned. Entry 0 is the bold text, entry 1 is the image source, and
        /// entry 2 is the web target opened by the button and the image.
        /// </summary>
        public AbsoluteLayout CreateProviderPopupPanel(string HeaderText, MasterDetailView.ActionLoadEventArgs action)
        {
            if (action == null || action.ActionValue == null || action.ActionValue.GetType() != typeof(List<string>) || ((List<string>)action.ActionValue).Count != 3)
                return new AbsoluteLayout();

            var st = new TorreviaStacklayout();
            var overlayPopUp = new TorreviaAbsolutelayout();
            AbsoluteLayout.SetLayoutBounds(overlayPopUp, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(overlayPopUp, AbsoluteLayoutFlags.All);

            var closeBtnClickGesture = new TapGestureRecognizer();
            var closeBtn = LayoutSettings.getFontAwesomeIconsLabel(LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeLightActionClose);
            closeBtn.Text = FontAwesome.FATimes;
            closeBtn.AltText = AppResourceTexts.sprclosewindow;
            closeBtn.CustomFontSize = LayoutSettings.appContainerHeight * 0.041;
            closeBtnClickGesture.Tapped += delegate (object s, EventArgs e)
            {
                if (st != null)
                {
                    st.Padding = new Thickness(0, 0, 0, 0);
                    st.BackgroundColor = Color.Transparent;
                }
                Task.Run(() => { Device.BeginInvokeOnMainThread(() => { overlayPopUp.IsVisible = false; st.RemoveAccessibility = true; overlayPopUp.TranslationX = -LayoutSettings.appContainerOutOfBounds; if (overlayPopUp.Parent != null && overlayPopUp.Parent.GetType() == typeof(AbsoluteLayout)) { ((AbsoluteLayout)overlayPopUp.Parent).Children.Remove(overlayPopUp); } }); });
            };

            var grayView = new AbsoluteLayout();
            grayView.BackgroundColor = Color.Black;
            AbsoluteLayout.SetLayoutBounds(grayView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(grayView, AbsoluteLayoutFlags.All);
            grayView.Opacity = 0.5;

            var sl1 = new StackLayout();
            sl1.VerticalOptions = LayoutOptions.Center;
            sl1.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorWhite)));
            AbsoluteLayout.SetLayoutBounds(sl1, new Rectangle(0.5, 0.5, LayoutSettings.appContainerWidth * 0.9, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(sl1, AbsoluteLayoutFlags.PositionProportional);
            var grid1 = new Grid()
            {
                HeightRequest = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader),
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Star } },
            };
            grid1.SetBinding(StackLayout.BackgroundColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorActionBar)));

            TextLabel lblJobTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailHeaderTitle);
            lblJobTitle.SetBinding(Label.TextColorProperty, ThemeColor.Instance.GetBinding(nameof(ThemeColor.ColorActionBarText)));
            lblJobTitle.VerticalOptions = LayoutOptions.Center;
            lblJobTitle.HorizontalOptions = LayoutOptions.Start;
            lblJobTitle.Text = HeaderText;
            grid1.Children.Add(lblJobTitle, 0, 0);

            closeBtn.GestureRecognizers.Add(closeBtnClickGesture);
            closeBtn.AltText = AppResourceTexts.sprclosewindow;
            AbsoluteLayout.SetLayoutBounds(closeBtn, new Rectangle(1, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(closeBtn, AbsoluteLayoutFlags.PositionProportional);
            closeBtn.VerticalOptions = LayoutOptions.Center;
            closeBtn.HorizontalOptions = LayoutOptions.End;
            grid1.Children.Add(closeBtn, 1, 0);

            var sl2 = new StackLayout()
            {
                Padding = new Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                Orientation = StackOrientation.Horizontal,
                WidthRequest = LayoutSettings.appContainerWidth * 0.9
            };

            TextLabel lblText = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblText.Text = ((List<string>)action.ActionValue)[0];
            lblText.HorizontalOptions = LayoutOptions.Center;

            var imageConv = new ImageSourceValueConverter();

            var StackImg = new CachedImageFF();
            LayoutSettings.setLayoutImage(StackImg, LayoutSettings.LayoutImage.ExtLogo);

            // A null image entry leaves whatever ExtLogo layout the image got from setLayoutImage.
            if (((List<string>)action.ActionValue)[1] != null)
            {
                // Any string containing "http" anywhere counts as a URL and is loaded resized to
                // the image's requested size, truncated to int. Anything else is treated as a file
                // name.
                if (((List<string>)action.ActionValue)[1].Contains("http"))
                    StackImg.UrlSource = imageConv.getResizedImageUrl(((List<string>)action.ActionValue)[1], (int)StackImg.WidthRequest, (int)StackImg.HeightRequest);
                else
                    StackImg.Source = ImageSource.FromFile(((List<string>)action.ActionValue)[1]);
            }

            StackImg.HorizontalOptions = LayoutOptions.Center;
            var StackTextAndIcon = new StackLayout();
            // The column width is sl2's width minus its left and right padding, so the column
            // fills sl2's inner width.
            StackTextAndIcon.WidthRequest = sl2.WidthRequest - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft) - LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight);
            StackTextAndIcon.VerticalOptions = LayoutOptions.Center;
            StackTextAndIcon.Orientation = StackOrientation.Vertical;
            StackTextAndIcon.HorizontalOptions = LayoutOptions.Center;

            ActionImage btn = null;
            // The forward button exists only outside kiosk mode (KioskGnr 0) and only when a
            // target is given. The same gesture is attached to the image, so tapping the logo also
            // opens the target.
            if (App.KioskGnr == 0 && ((List<string>)action.ActionValue)[2] != null)
            {
                btn = new ActionImage(LayoutSettings.LayoutImage.ActionHotButton, FontAwesome.FAAngleRight, LayoutSettings.IconTextLabelLayout.IconTextLabelFontAwesomeRegularActionRight);
                btn.CircleSize = LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailHeader);
                btn.AltText = AppResourceTexts.sprbtnmehr;
                btn.HorizontalOptions = LayoutOptions.End;

                var btnClickGesture = new TapGestureRecognizer();
                btnClickGesture.Tapped += delegate (object s, EventArgs e)
                {
                    // This closes the popup the same way as the close button, but directly on the
                    // main thread. It then raises SwitchContent with a Web action for entry 2.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        overlayPopUp.IsVisible = false;
                        st.RemoveAccessibility = true;
                        overlayPopUp.TranslationX = -LayoutSettings.appContainerOutOfBounds;
                        if (overlayPopUp.Parent != null && overlayPopUp.Parent.GetType() == typeof(AbsoluteLayout))
                        {
                            ((AbsoluteLayout)overlayPopUp.Parent).Children.Remove(overlayPopUp);
                        }

                        OnSwitchContent(this, new MasterDetailView.ActionLoadEventArgs { TypeOfAction = MasterDetailView.ActionType.Web, ActionValue = ((List<string>)action.ActionValue)[2] });
                    });
                };

                btn.GestureRecognizers.Add(btnClickGesture);
                StackImg.GestureRecognizers.Add(btnClickGesture);
            }

            StackTextAndIcon.Children.Add(lblText);
            StackTextAndIcon.Children.Add(StackImg);
            if (btn != null)
                StackTextAndIcon.Children.Add(btn);

            sl2.Children.Add(StackTextAndIcon);

            overlayPopUp.Children.Add(grayView);
            sl1.Children.Add(grid1);

            var PopupScroll = new ScrollView();
            PopupScroll.Content = sl2;
            sl1.Children.Add(PopupScroll);

            overlayPopUp.Children.Add(sl1);

            return overlayPopUp;
        }

        /// <summary>
        /// If allowed, asks for location permission and passes a callback that re-enters this
        /// method with the grant result. A re-entry with false skips everything. ev is called only
        /// when a GPS fix exists, the shared list of entries is non-empty and the filter matches
        /// one. Otherwise the caller gets no callback at all.
        /// </summary>
        public void GetNearestGemeindeForFilter(IEnumerable<int> gmdFilter, EventHandler<int> ev, bool allowed = true)
        {
            var hasLocationPremission = allowed ? App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }, false, (bool granted) => { GetNearestGemeindeForFilter(gmdFilter, ev, granted); }) : false;
            if (hasLocationPremission)
            {
                var gpsLocation = App.GetGpsLocation(false);
                if (gpsLocation != null)
                {
                    var gmdData = new GemeindeData(App.IndependentGnr);

                    var gemeinden = FavoritenView.gemeinden;
                    if (gemeinden != null && gemeinden.Any())
                    {
                        // Pairs every entry with every filter value and keeps pairs whose Gnr
                        // equals a positive filter value. These are ordered by distance from the
                        // GPS fix, and the nearest Gnr is taken. Example: filter {0, 5, 7}; 0 is
                        // dropped, and whichever of Gnr 5 or 7 is closer goes to ev.
                        var newlst = gemeinden.SelectMany(lst => gmdFilter, (lst, gm) => new { lst = lst, gm = gm }).Where(a => a.lst.Gnr == a.gm && a.gm > 0)
                            .OrderBy(a => gpsTools.Distance2Postition(gpsLocation.lat, gpsLocation.lng, a.lst.Latitude, a.lst.Longitude)).Select(a => new List<int> { a.lst.Gnr }).Take(1).FirstOrDefault();
                        if (newlst != null && newlst.Any())
                        {
                            ev(this, newlst.FirstOrDefault());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Item must be non-null, and each filter entry's Value must be a boxed int or the cast
        /// throws. A matching entry replaces GemeindeName with its Text. With no match the old name
        /// stays. additionalText is appended after ", " when a name exists, so name "A" plus "B"
        /// gives "A, B". Calling twice appends twice.
        /// </summary>
        public void SetGemeindename(List<ListBoxHelper.ListBoxEntry> gmdFilter, itemBase Item, string additionalText = null)
        {
            if(gmdFilter != null && Item.onrGnrAsInt > 0 && gmdFilter.Any(a => ((int)a.Value).Equals(Item.onrGnrAsInt)))
            {
                Item.GemeindeName = gmdFilter.FirstOrDefault(a => ((int)a.Value).Equals(Item.onrGnrAsInt)).Text;
            }

            if(!String.IsNullOrEmpty(additionalText))
            {
                Item.GemeindeName += (!String.IsNullOrEmpty(Item.GemeindeName) ? ", " : "") + additionalText;
            }
        }

        #region Lifecycle methods
        /// <param name="propertyName">Property name.</param>
        protected override async void OnPropertyChanged(string propertyName = null)
        {
            // The base call comes first so bindings and listeners see the change before the appear
            // and disappear handling runs.
            base.OnPropertyChanged(propertyName);

            // The first "Renderer" change while visible counts as appearing. A later "Renderer"
            // change after that counts as disappearing. If the view is hidden at the first change,
            // no appear is reported. The flag is set before each await, so a change during the
            // await cannot report twice.
            if ((propertyName == RendererPropertyName) && this.IsVisible && !this._didAppear)
            {
                this._didAppear = true;
                try
                {
                    // Exceptions from the handlers are swallowed here, because an exception
                    // escaping an async void method would not reach any caller.
                    await this.OnViewAppeared();
                }
                catch (Exception)
                {
                }
            }
            else if ((propertyName == RendererPropertyName) && this._didAppear)
            {
                this._didAppear = false;
                try
                {
                    await this.OnViewDisappeared();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Called when [view appeared asynchronous].
        /// </summary>
        public virtual async Task OnViewAppeared()
        {
            // Forwards only when the binding context implements IContentViewModel and does nothing
            // otherwise. Overrides must call the base method to keep that forwarding.
            if (!(this.BindingContext is IContentViewModel viewModel))
            {
                return;
            }
            await viewModel.OnViewAppeared();
        }

        /// <summary>
        /// Called when [view disappeared asynchronous].
        /// </summary>
        public virtual async Task OnViewDisappeared()
        {
            // Mirrors OnViewAppeared: forwards only to an IContentViewModel binding context.
            if (!(this.BindingContext is IContentViewModel viewModel))
            {
                return;
            }
            await viewModel.OnViewDisappeared();
        }
        #endregion

        /// <summary>
        /// True between a reported appear and the next reported disappear. OnPropertyChanged alone
        /// switches it.
        /// </summary>
        private bool _didAppear;
        /// <summary>
        /// Property name compared against in OnPropertyChanged to detect a renderer being attached
        /// or replaced.
        /// </summary>
        private const string RendererPropertyName = "Renderer";
    }
}
