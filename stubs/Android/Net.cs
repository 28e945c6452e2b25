// Stand-in for Android.Net, Android.Telephony, Android.Locations and Android.Provider of the phone
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
            var colon = text.IndexOf(':');
            Scheme = colon > 0 ? text.Substring(0, colon) : null;
            SchemeSpecificPart = colon > 0 ? text.Substring(colon + 1) : text;
            // Unlike Android, whose getPath and getLastPathSegment decode the path, this keeps it
            // raw, so "%20" stays as typed; query and fragment are dropped, never parsed.
            if (SchemeSpecificPart.StartsWith("//"))
            {
                var rest = SchemeSpecificPart.Substring(2);
                var end = rest.IndexOfAny(new[] { '/', '?', '#' });
                Authority = end < 0 ? rest : rest.Substring(0, end);
                var path = end < 0 ? "" : rest.Substring(end);
                var query = path.IndexOfAny(new[] { '?', '#' });
                Path = query < 0 ? path : path.Substring(0, query);
            }
            var segments = (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            LastPathSegment = segments.Length > 0 ? segments[segments.Length - 1] : null;
        }

        public string Scheme { get; }
        public string SchemeSpecificPart { get; }
        public string Authority { get; }
        public string Path { get; }
        public string LastPathSegment { get; }

        // The local file behind a content uri that FileProvider handed out
        internal string File { get; private set; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        internal static Uri ForFile(string uriString, string file) => new Uri(uriString) { File = file };

        public override string ToString() => text;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// The state is fixed to a connected Wi-Fi network, where Android reports the real link.
        /// </summary>
        public bool IsConnected => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        /// <summary>
        /// This is never null here; Android returns null when no network is up.
        /// </summary>
        public NetworkInfo ActiveNetworkInfo { get; } = new NetworkInfo();
    }
}

namespace Android.Telephony
{
    public enum NetworkType
    {
        Unknown = 0,
        Gprs = 1,
        Edge = 2,
        Umts = 3,
        Cdma = 4,
        Evdo0 = 5,
        EvdoA = 6,
        OneXrtt = 7,
        Hsdpa = 8,
        Hsupa = 9,
        Hspa = 10,
        Iden = 11,
        EvdoB = 12,
        Lte = 13,
        Ehrpd = 14,
        Hspap = 15
    }

    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// The radio type is fixed to LTE, unlike Android, which reports the current network.
        /// </summary>
        public NetworkType NetworkType => NetworkType.Lte;

        public static TelephonyManager FromContext(Context context) => (TelephonyManager)context.GetSystemService(Context.TelephonyService);
    }
}

namespace Android.Locations
{
    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2
    }

    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Accuracy { get; set; }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);
        void OnProviderDisabled(string provider);
        void OnProviderEnabled(string provider);
        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";
        public const string PassiveProvider = "passive";

        readonly Dictionary<string, Location> lastKnown = new Dictionary<string, Location>();
        readonly List<(string provider, ILocationListener listener)> listeners = new List<(string, ILocationListener)>();

        /// <summary>
        /// Only gps and passive report enabled; network reads as disabled.
        /// </summary>
        public bool IsProviderEnabled(string provider) => provider == GpsProvider || provider == PassiveProvider;

        public Location GetLastKnownLocation(string provider)
        {
            lock (lastKnown)
                return lastKnown.TryGetValue(provider, out var location) ? location : null;
        }

        /// <summary>
        /// minTime and minDistance are ignored, so every fix from SetTestProviderLocation reaches
        /// the listener, unlike Android, which throttles by them.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
            lock (listeners)
                listeners.Add((provider, listener));
        }

        /// <summary>
        /// This overload does nothing, so no fix ever reaches the intent, unlike Android, which
        /// delivers updates through it.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTime, float minDistance, PendingIntent intent)
        {
        }

        public void RemoveUpdates(ILocationListener listener)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.listener == listener);
        }

        public void RemoveUpdates(PendingIntent intent)
        {
        }

        // A fix from the phone's position source: it becomes the last known location and goes to the listeners
        public void SetTestProviderLocation(string provider, Location location)
        {
            lock (lastKnown)
            {
                lastKnown[provider] = location;
                lastKnown[PassiveProvider] = location;
            }
            List<ILocationListener> targets;
            lock (listeners)
                targets = listeners.FindAll(l => l.provider == provider || l.provider == PassiveProvider).ConvertAll(l => l.listener);
            foreach (var listener in targets)
                Xamarin.Forms.Platform.Android.UiThread.Post(() => listener.OnLocationChanged(location));
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The phone's id is made at its first start and kept with its files, as Android keeps it across restarts
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), ".android_id");
                if (!System.IO.File.Exists(file))
                    System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return System.IO.File.ReadAllText(file);
            }
        }

        public static class Global
        {
            public const string AnimatorDurationScale = "animator_duration_scale";

            /// <summary>
            /// This always returns def, where Android reads the stored setting.
            /// </summary>
            public static float GetFloat(ContentResolver cr, string name, float def) => def;
        }
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");
                public static Android.Net.Uri InternalContentUri { get; } = Android.Net.Uri.Parse("content://media/internal/images/media");

                public static Android.Database.ICursor Query(ContentResolver cr, Android.Net.Uri uri, string[] projection) => cr.Query(uri, projection, null, null, null);
            }

            public static class ImageColumns
            {
                public const string Id = "_id";
                public const string Data = "_data";
                public const string DisplayName = "_display_name";
            }
        }
    }

    public static class ContactsContract
    {
        public const string Authority = "com.android.contacts";

        public static class Data
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/data");
        }

        public static class RawContacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/raw_contacts");
        }
    }

    public static class CalendarContract
    {
        public static class Calendars
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/calendars");
        }

        public static class Events
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.calendar/events");
        }
    }
}
