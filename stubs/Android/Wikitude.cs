// Stand-in for the Wikitude SDK (Com.Wikitude.Architect) and the app's AR world: the phone's AR camera shows the points
// of interest the app assigns (assignPins) as markers a person can pick; a picked marker is sent to the app's listeners
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Com.Wikitude.Architect
{
    public interface IArchitectJavaScriptInterfaceListener
    {
        void OnJSONObjectReceived(Org.Json.JSONObject jsonObject);
    }

    public class ArchitectStartupConfiguration : Java.Lang.Object
    {
        public string LicenseKey { get; set; }
    }

    public class ArchitectView : Android.Views.View
    {
        // Geo-based AR: the camera with the phone's position and compass
        public const int FeatureGeo = 1;

        readonly List<IArchitectJavaScriptInterfaceListener> listeners = new List<IArchitectJavaScriptInterfaceListener>();
        readonly List<string> markers = new List<string>();

        public ArchitectView(Context context) : base(context)
        {
        }

        public static int GetSupportedFeaturesForDevice(Context context) => FeatureGeo;

        // The titles of the markers the camera shows, in the order the app assigned them
        public IReadOnlyList<string> Markers => markers;
        public bool IsResumed { get; private set; }

        public void OnCreate(ArchitectStartupConfiguration config)
        {
        }

        public void OnPostCreate()
        {
        }

        public void OnResume() => IsResumed = true;
        public void OnPause() => IsResumed = false;

        public void OnDestroy()
        {
            IsResumed = false;
            markers.Clear();
        }

        public void Load(string url)
        {
        }

        // The AR world's one function the app calls: assignPins(pins), the pins as a JSON array; each becomes a marker
        public void CallJavascript(string js)
        {
            const string assign = "assignPins(";
            if (!js.StartsWith(assign))
                return;
            var pins = Newtonsoft.Json.Linq.JArray.Parse(js.Substring(assign.Length, js.LastIndexOf(')') - assign.Length));
            markers.Clear();
            markers.AddRange(pins.Select(p => (string)p["PinTitle"] ?? ""));
        }

        public void SetLocation(double lat, double lon, float accuracy)
        {
        }

        // A person taps a marker: the world sends "markerselected" with the marker's number
        public void SelectMarker(int index)
        {
            var message = new Org.Json.JSONObject("{\"name\":\"markerselected\",\"id\":\"" + index + "\"}");
            foreach (var listener in listeners.ToList())
                listener.OnJSONObjectReceived(message);
        }

        public void AddArchitectJavaScriptInterfaceListener(IArchitectJavaScriptInterfaceListener listener) => listeners.Add(listener);
        public void RemoveArchitectJavaScriptInterfaceListener(IArchitectJavaScriptInterfaceListener listener) => listeners.Remove(listener);
    }
}
