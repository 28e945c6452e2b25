// Stand-in for Android.Content, .PM, .Res and Android.Database: contexts, intents and the phone's content providers
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string TelephonyService = "phone";
        public const string LocationService = "location";
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string BluetoothService = "bluetooth";

        static readonly Dictionary<string, object> services = new Dictionary<string, object>
        {
            { NotificationService, new NotificationManager() },
            { TelephonyService, new Android.Telephony.TelephonyManager() },
            { LocationService, new Android.Locations.LocationManager() },
            { InputMethodService, new Android.Views.InputMethods.InputMethodManager() },
            { ConnectivityService, new Android.Net.ConnectivityManager() },
            { BluetoothService, new Android.Bluetooth.BluetoothManager() }
        };

        internal static string Package;

        public virtual object GetSystemService(string name) => services.TryGetValue(name, out var service) ? service : null;
        public virtual Context ApplicationContext => Application.Context;
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Resources Resources => Resources.System;
        public virtual AssetManager Assets => AssetManager.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual string PackageName => Package;

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            // Only builds the path under the user's personal folder and does not create it, unlike
            // Android, which creates the app's external files directory when it is asked for.
            var dir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Android", "data", PackageName ?? "app", "files");
            return new Java.IO.File(type == null ? dir : System.IO.Path.Combine(dir, type));
        }

        public virtual void StartActivity(Intent intent) => ActivityStarter.Start(intent, -1, null);
    }

    public abstract class ContextWrapper : Context
    {
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        MultipleTask = 0x08000000,
        NewDocument = 0x00080000,
        LaunchedFromHistory = 0x00100000
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            // The context is ignored and the target is kept as a Type, whereas Android builds a
            // component from the context's package and the class name.
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type)
        {
            Action = action;
            Data = uri;
            Component = type;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ActivityFlags Flags { get; set; }
        public Type Component { get; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, Android.Net.Uri value) => Put(name, value);
        public Intent PutExtra(string name, Intent value) => Put(name, value);

        Intent Put(string name, object value)
        {
            extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public string GetStringExtra(string name) => extras.TryGetValue(name, out var v) ? v as string : null;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        /// <summary>
        /// The package manager argument is ignored here, while Android asks it which installed
        /// activity matches the intent.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => ActivityStarter.Resolve(this);

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.PutExtra(ExtraIntent, target);
            chooser.PutExtra(ExtraTitle, title);
            return chooser;
        }
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value;
        public void Put(string key, long value) => Values[key] = value;
    }

    public class ContentProviderResult : Java.Lang.Object
    {
        public ContentProviderResult(Android.Net.Uri uri)
        {
            Uri = uri;
        }

        public Android.Net.Uri Uri { get; }
    }

    public class ContentProviderOperation : Java.Lang.Object
    {
        readonly Android.Net.Uri uri;
        readonly Dictionary<string, object> values;
        readonly Dictionary<string, int> backReferences;

        ContentProviderOperation(Builder builder)
        {
            uri = builder.Uri;
            values = new Dictionary<string, object>(builder.Values);
            backReferences = new Dictionary<string, int>(builder.BackReferences);
        }

        public static Builder NewInsert(Android.Net.Uri uri) => new Builder(uri);

        internal ContentProviderResult Apply(ContentResolver resolver, ContentProviderResult[] results)
        {
            var cv = new ContentValues();
            foreach (var v in values)
                cv.Values[v.Key] = v.Value;
            foreach (var r in backReferences)
                cv.Values[r.Key] = long.Parse(results[r.Value].Uri.LastPathSegment);
            return new ContentProviderResult(resolver.Insert(uri, cv));
        }

        public class Builder
        {
            internal readonly Android.Net.Uri Uri;
            internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
            internal readonly Dictionary<string, int> BackReferences = new Dictionary<string, int>();

            internal Builder(Android.Net.Uri uri)
            {
                Uri = uri;
            }

            public Builder WithValue(string key, object value)
            {
                Values[key] = value;
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                BackReferences[key] = previousResult;
                return this;
            }

            public ContentProviderOperation Build() => new ContentProviderOperation(this);
        }
    }

    // The phone's content providers (media, calendar, contacts): one table per content path, rows keyed by _id
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        // the phone has one visible calendar of its own
        readonly Dictionary<string, List<Dictionary<string, object>>> tables = new Dictionary<string, List<Dictionary<string, object>>>
        {
            ["com.android.calendar/calendars"] = new List<Dictionary<string, object>> { new Dictionary<string, object> { ["_id"] = 1L, ["calendar_displayName"] = "Kalender", ["visible"] = 1 } }
        };
        long nextId = 2;

        static (string table, string id) Target(Android.Net.Uri uri)
        {
            var path = uri.Authority + uri.Path.TrimEnd('/');
            var last = uri.LastPathSegment;
            if (last != null && last.All(char.IsDigit))
                return (path.Substring(0, path.Length - last.Length - 1), last);
            return (path, null);
        }

        List<Dictionary<string, object>> Table(string name)
        {
            if (!tables.TryGetValue(name, out var rows))
                tables[name] = rows = new List<Dictionary<string, object>>();
            return rows;
        }

        static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        // a calendar entry as the phone's calendar shows it: title and start (all-day entries keep the local date in UTC milliseconds)
        static string Entry(Dictionary<string, object> row)
        {
            var start = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(row.GetValueOrDefault("dtstart") ?? 0L));
            return Text(row.GetValueOrDefault("title")) + ", " + (Text(row.GetValueOrDefault("allDay")) == "1" ? start.UtcDateTime.ToString("dd.MM.yyyy") : start.LocalDateTime.ToString("dd.MM.yyyy HH:mm"));
        }

        /// <summary>
        /// Unlike a real provider, which runs the selection as SQL, this understands only
        /// column=value clauses joined by AND, with each "?" taking the next selection argument,
        /// and it compares values as invariant text, so "visible=1" with no arguments matches the
        /// seeded calendar row.
        /// </summary>
        static Func<Dictionary<string, object>, bool> Filter(string id, string selection, string[] selectionArgs)
        {
            var clauses = new List<(string column, string value)>();
            if (id != null)
                clauses.Add(("_id", id));
            var arg = 0;
            if (!string.IsNullOrEmpty(selection))
            {
                foreach (var clause in selection.Split(new[] { " AND ", " and " }, StringSplitOptions.None))
                {
                    var parts = clause.Split('=', 2);
                    var value = parts[1].Trim();
                    if (value == "?")
                        value = selectionArgs[arg++];
                    else
                        value = value.Trim('\'', '"');
                    clauses.Add((parts[0].Trim(), value));
                }
            }
            return row => clauses.All(c => row.TryGetValue(c.column, out var v) && Text(v) == c.value);
        }

        /// <summary>
        /// sortOrder is ignored and rows come back in insertion order; a null projection yields
        /// every column found in any matching row, with null where a row lacks that column.
        /// </summary>
        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var (table, id) = Target(uri);
            lock (tables)
            {
                var rows = Table(table).Where(Filter(id, selection, selectionArgs)).ToList();
                var columns = projection ?? rows.SelectMany(r => r.Keys).Distinct().ToArray();
                return new Cursor(columns, rows.Select(r => columns.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList());
            }
        }

        public Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            var (table, _) = Target(uri);
            var row = new Dictionary<string, object>();
            lock (tables)
            {
                // One counter numbers rows across all tables, starting at 2 after the seeded
                // calendar, so the first insert into any table gets id 2, whereas each Android
                // provider table numbers its own rows.
                row["_id"] = nextId++;
                foreach (var v in values.Values)
                    row[v.Key] = v.Value;
                Table(table).Add(row);
            }
            if (table == "com.android.calendar/events")
                PhoneRecorder.Record("calendar saved: " + Entry(row));
            return Android.Net.Uri.Parse("content://" + table + "/" + Text(row["_id"]));
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var (table, id) = Target(uri);
            List<Dictionary<string, object>> rows;
            lock (tables)
            {
                rows = Table(table).Where(Filter(id, where, selectionArgs)).ToList();
                foreach (var row in rows)
                    foreach (var v in values.Values)
                        row[v.Key] = v.Value;
            }
            if (table == "com.android.calendar/events")
                foreach (var row in rows)
                    PhoneRecorder.Record("calendar saved: " + Entry(row));
            return rows.Count;
        }

        public ContentProviderResult[] ApplyBatch(string authority, IList<ContentProviderOperation> operations)
        {
            // Operations run in order on this in-memory store, and each can read earlier results
            // through back references; the authority only decides whether new contact names are
            // recorded, whereas Android sends the whole batch to that authority's provider.
            var results = new ContentProviderResult[operations.Count];
            for (var i = 0; i < operations.Count; i++)
                results[i] = operations[i].Apply(this, results);
            if (authority == Android.Provider.ContactsContract.Authority)
            {
                foreach (var r in results)
                {
                    var (table, id) = Target(r.Uri);
                    Dictionary<string, object> row;
                    lock (tables)
                        row = Table(table).FirstOrDefault(x => Text(x["_id"]) == id);
                    if (row != null && Text(row.GetValueOrDefault("mimetype")) == "vnd.android.cursor.item/name")
                        PhoneRecorder.Record("contact saved: " + string.Join(" ", new[] { "data4", "data2", "data3", "data6" }.Select(k => Text(row.GetValueOrDefault(k))).Where(s => !string.IsNullOrEmpty(s))));
                }
            }
            return results;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        int GetColumnIndex(string columnName);
        int GetColumnIndexOrThrow(string columnName);
    }

    class Cursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object[]> rows;
        int position = -1;

        public Cursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public int Count => rows.Count;
        public bool MoveToFirst() => (position = 0) < rows.Count;
        public bool MoveToNext() => ++position < rows.Count;
        /// <summary>
        /// A null column gives an empty string here, while an Android cursor returns null.
        /// </summary>
        public string GetString(int columnIndex) => Convert.ToString(rows[position][columnIndex], CultureInfo.InvariantCulture);
        public long GetLong(int columnIndex) => Convert.ToInt64(rows[position][columnIndex] ?? 0L, CultureInfo.InvariantCulture);
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);

        public int GetColumnIndexOrThrow(string columnName)
        {
            var index = GetColumnIndex(columnName);
            if (index < 0)
                throw new ArgumentException("column '" + columnName + "' does not exist");
            return index;
        }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        SensorPortrait = 7,
        FullUser = 13
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
    }
}

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2
    }

    [Flags]
    public enum UiMode
    {
        TypeNormal = 0x01,
        NightNo = 0x10,
        NightYes = 0x20,
        NightMask = 0x30
    }

    public class Configuration : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed portrait, day-mode values with a 640 dp screen height; on Android they
        /// come from the device and change with rotation and theme.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public UiMode UiMode { get; set; } = UiMode.TypeNormal | UiMode.NightNo;
        public int ScreenHeightDp { get; set; } = 640;
    }

    public class Resources : Java.Lang.Object
    {
        public static readonly Resources System = new Resources();

        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();
    }
}
