/*
 * Xamarin.Forms renderer for WikitudeRender that hosts a Wikitude ArchitectView, hands it the
 * element's pins as JSON and feeds it device locations. OnElementChanged builds and starts the
 * view when the device reports the required feature. It then starts location updates, or offers to
 * open the location settings when no provider is on. Marker taps come back from JavaScript as JSON
 * and are matched by index to the element's pins. Visibility changes and Dispose pause, resume or
 * tear down the view and the location listener together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Android.Content;
using Android.Locations;
using Android.Runtime;
using Android.Views;

using Com.Wikitude.Architect;

using Gem2Go;
using Gem2Go.Shared;
using Android.OS;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WikitudeRender), typeof(WikitudeRenderer))]
namespace Gem2Go.Shared
{
    /// <summary>
    /// The renderer is its own location listener and its own JavaScript-interface listener, so both
    /// registrations are undone in Dispose.
    /// </summary>
    class WikitudeRenderer : ViewRenderer, ILocationListener,  IArchitectJavaScriptInterfaceListener
    {
        private ArchitectView architectView;
        private LocationManager locMgr;
        const string WIKITUDE_SDK_KEY = "YOUR_WIKITUDE_LICENSE_KEY";
        /// <summary>
        /// Relative path of the AR page that Load opens.
        /// </summary>
        const string WIKITUDE_WORLD = "wikitude/index.html";


        public WikitudeRenderer(Context context) : base(context)
        {
        }


        /// <summary>
        /// Only "markerselected" messages are handled. A missing key throws JSONException, which is
        /// caught and ignored. A non-numeric id parses to 0 and selects the first pin.
        /// </summary>
        public void OnJSONObjectReceived(Org.Json.JSONObject jsonObject)
        {
            try
            {
                if (jsonObject.GetString("name") == "markerselected")
                {
                    int id = 0;
                    int.TryParse(jsonObject.GetString("id"), out id);

                    List<mapViewDataPin> pins = ((WikitudeRender)Element).pins;
                    // The id is an index into the pins list, so id 2 needs at least 3 pins. Pins
                    // without ClickActionData are ignored.
                    if (pins != null && pins.Count >= (id + 1))
                    {
                        if (pins[id].ClickActionData != null)
                        {
                            mapViewDataPin pin = pins[id];

                            if (pin != null)
                            {
                                ((WikitudeRender)Element).PinClick(this, pin.ClickActionData);
                            }
                        }
                    }
                }
            }
            catch (Org.Json.JSONException e)
            {

            }
        }

        /// <summary>
        /// A null location, such as a missing last-known fix, is ignored, as is any update that
        /// arrives before the view exists.
        /// </summary>
        public void OnLocationChanged(Location location)
        {
            if (this.architectView != null && location != null)
            {
                this.architectView.SetLocation(location.Latitude, location.Longitude, location.Accuracy);
            }
        }

        public void OnProviderDisabled(string provider)
        {
            
        }

        /// <summary>
        /// Turning a provider back on restarts updates with whichever provider is now available.
        /// </summary>
        public void OnProviderEnabled(string provider)
        {
            this.InitLocationProvider();
        }

        public void OnStatusChanged(string provider, [GeneratedEnum] Availability status, Bundle extras)
        {
            
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// Location updates and the JavaScript listener are removed before the view is paused and
        /// destroyed, so no callbacks reach a destroyed view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.locMgr != null)
            {
                this.locMgr.RemoveUpdates(this);
            }
            if (this.architectView != null)
            {
                this.architectView.RemoveArchitectJavaScriptInterfaceListener(this);
                this.architectView.OnPause();
                this.architectView.OnDestroy();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Visible resumes the view and restarts location; Invisible pauses both. Gone changes
        /// nothing here.
        /// </summary>
        protected override void OnVisibilityChanged(global::Android.Views.View view, [GeneratedEnum] ViewStates visibility)
        {
            base.OnVisibilityChanged(view, visibility);
            if(visibility == ViewStates.Visible)
            {
                if(architectView != null)
                {
                    architectView.OnResume();
                }
                this.InitLocationProvider();
            }
            else if(visibility == ViewStates.Invisible)
            {
                if (this.locMgr != null)
                {
                    this.locMgr.RemoveUpdates(this);
                }
                if (architectView != null)
                {
                    architectView.OnPause();
                }
            }
        }


        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var config = new ArchitectStartupConfiguration();
                config.LicenseKey = WIKITUDE_SDK_KEY;

                // Bit 1 of the SDK's supported-feature mask must be set. Otherwise no view is
                // created and the renderer shows nothing.
                int flag = 1;
                if((ArchitectView.GetSupportedFeaturesForDevice(global::Android.App.Application.Context) & flag) == flag)
                {
                    try
                    {
                        architectView = new ArchitectView(this.Context);

                        architectView.AddArchitectJavaScriptInterfaceListener(this);

                        // The view is attached, then taken through the SDK lifecycle in order:
                        // OnCreate, OnPostCreate, Load and OnResume. The pins are pushed by a
                        // JavaScript call between OnCreate and OnPostCreate.
                        SetNativeControl(architectView);
                        architectView.OnCreate(config);
                        architectView.CallJavascript("assignPins(" + ((WikitudeRender)Element).JsonPins + ");");

                        architectView.OnPostCreate();

                        architectView.Load(WIKITUDE_WORLD);

                        architectView.OnResume();

                        // This is tried only when no location manager exists yet. If no provider
                        // is enabled, a Yes/No dialog appears, and Yes opens the system
                        // location-source settings.
                        if (locMgr == null && !this.InitLocationProvider())
                        {
                            App.GetMessageBoxDialog(AppResourceTexts.dlgTitleGps, AppResourceTexts.dlgErrEnableGps, App.MessageBoxButtons.YesNo, (obj, mbr) =>
                            {
                                if (mbr.ButtonClicked == App.MessageBoxButtons.Yes)
                                {
                                    Intent viewIntent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
                                    Context.StartActivity(viewIntent);
                                }
                                return;
                            });
                        }
                    }
                    catch(Exception ex)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Returns whether GPS or network location is enabled. Earlier registrations are removed
        /// first, so repeated calls do not stack listeners. GPS is chosen when it is on or when
        /// both are off; network is used only when GPS is off and network is on. Updates arrive
        /// every 2000 ms or every 1 m of movement. Any exception returns false.
        /// </summary>
        private bool InitLocationProvider()
        {
            try
            {
                bool gpsIsEnabled = false, networkIsEnabled = false;
                if (this.locMgr == null)
                {
                    this.locMgr = this.Context.GetSystemService(Context.LocationService) as LocationManager;
                }
                if (this.locMgr != null)
                {
                    this.locMgr.RemoveUpdates(this);
                    //checking if GPS is anabled by user
                    gpsIsEnabled = this.locMgr.IsProviderEnabled(LocationManager.GpsProvider);
                    networkIsEnabled = this.locMgr.IsProviderEnabled(LocationManager.NetworkProvider);

                    if (gpsIsEnabled || !networkIsEnabled)
                    {
                        //request location service using "GPS_PROVIDER"
                        this.locMgr.RequestLocationUpdates(LocationManager.GpsProvider, 2000L, 1f, this);
                        if (gpsIsEnabled)
                        {
                            // When GPS is on, a last-known fix is pushed at once, using the GPS
                            // fix first and the network fix second, so the view has a position
                            // before the first update.
                            Location loc = this.locMgr.GetLastKnownLocation(LocationManager.GpsProvider);
                            if (loc == null) { loc = this.locMgr.GetLastKnownLocation(LocationManager.NetworkProvider); }
                            this.OnLocationChanged(loc);
                        }
                    }
                    else if (networkIsEnabled)
                    {
                        this.locMgr.RequestLocationUpdates(LocationManager.NetworkProvider, 2000L, 1f, this);
                    }
                }
                return (gpsIsEnabled || networkIsEnabled);
            }
            catch (Exception e)
            {

            }
            return false;
        }

    }
}
