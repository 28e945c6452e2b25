// Stand-in for Android.App: activities, services, notifications, dialogs and the phone's record of what Android did
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public static class PhoneRecorder
    {
        public static event Action<string> Recorded;

        public static void Record(string line) => Recorded?.Invoke(line);
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
        LightStatusBar = 0x2000,
        LightNavigationBar = 0x10
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool HardwareAccelerated { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool ResizeableActivity { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string DataScheme { get; set; }
        public string[] Categories { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Service : ContextWrapper
    {
    }

    public class Window : Java.Lang.Object
    {
        public Android.Views.View DecorView { get; } = new Android.Views.View(Application.Context);
        public Android.Graphics.Color StatusBarColor { get; private set; }
        public Android.Graphics.Color NavigationBarColor { get; private set; }

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color;
    }

    public class Activity : ContextWrapper
    {
        internal static Activity Foreground;
        (int requestCode, Intent intent)? pendingRequest;

        public Activity()
        {
            Package ??= GetType().Assembly.GetName().Name.ToLowerInvariant();
        }

        // Set by the phone before PerformCreate, as Android hands an activity its launch intent
        public Intent Intent { get; set; } = new Intent(Intent.ActionMain);
        public bool IsFinishing { get; private set; }
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        /// <summary>
        /// Always null in this stub; Android returns the view that has focus.
        /// </summary>
        public Android.Views.View CurrentFocus => null;
        public Window Window { get; } = new Window();

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnBackPressed() => Finish();

        /// <summary>
        /// Only marks the activity as finishing in this stub; Android goes on to pause, stop and
        /// destroy it.
        /// </summary>
        public void Finish() => IsFinishing = true;

        public void RunOnUiThread(Action action)
        {
            if (Xamarin.Forms.Platform.Android.UiThread.IsUiThread)
                action();
            else
                Xamarin.Forms.Platform.Android.UiThread.Post(action);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            pendingRequest = (requestCode, intent);
            ActivityStarter.Start(intent, requestCode, this);
        }

        // The steps of Android's activity thread, called by the phone on its UI thread
        public void PerformCreate(Bundle savedInstanceState)
        {
            Foreground = this;
            OnCreate(savedInstanceState);
        }

        public void PerformStart() => OnStart();
        public void PerformResume() => OnResume();
        public void PerformPause() => OnPause();
        public void PerformStop() => OnStop();
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformConfigurationChanged(Configuration newConfig) => OnConfigurationChanged(newConfig);

        public void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            pendingRequest = null;
            OnActivityResult(requestCode, resultCode, data);
        }

        // The camera or gallery app answering the pending photo request with a picture file; false when none is pending
        public bool AnswerPhotoRequest(string file)
        {
            if (pendingRequest == null)
                return false;
            var (code, intent) = pendingRequest.Value;
            if (intent.Action == Android.Provider.MediaStore.ActionImageCapture)
            {
                var output = (Android.Net.Uri)intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput);
                Directory.CreateDirectory(Path.GetDirectoryName(output.File));
                File.Copy(file, output.File, true);
                PerformActivityResult(code, Result.Ok, null);
                return true;
            }
            var values = new ContentValues();
            values.Put(Android.Provider.MediaStore.Images.ImageColumns.Data, Path.GetFullPath(file));
            values.Put(Android.Provider.MediaStore.Images.ImageColumns.DisplayName, Path.GetFileName(file));
            var data = new Intent { Data = ContentResolver.Insert(Android.Provider.MediaStore.Images.Media.ExternalContentUri, values) };
            PerformActivityResult(code, Result.Ok, data);
            return true;
        }
    }

    // What the phone does with an intent: its own activity takes links of its schemes, other apps are recorded
    static class ActivityStarter
    {
        static bool Handles(Activity activity, Intent intent)
        {
            if (activity == null)
                return false;
            if (intent.Component != null)
                return intent.Component.IsInstanceOfType(activity);
            return intent.Action == Intent.ActionView && intent.Data != null && activity.GetType().GetCustomAttributes(typeof(IntentFilterAttribute), true)
                .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action) && f.DataScheme == intent.Data.Scheme);
        }

        static string Describe(Intent intent)
        {
            var data = intent.Data?.ToString();
            switch (intent.Action)
            {
                case Intent.ActionChooser:
                    var target = (Intent)intent.GetParcelableExtra(Intent.ExtraIntent);
                    return target.Action == Intent.ActionSend ? "share: " + target.GetStringExtra(Intent.ExtraText) : Describe(target);
                case Intent.ActionView:
                    return intent.Data == null ? null : (intent.Data.Scheme == "http" || intent.Data.Scheme == "https" ? "browser: " : "view: ") + data;
                case Intent.ActionDial:
                    return "dialer: " + intent.Data?.SchemeSpecificPart;
                case Intent.ActionSendto:
                    return intent.Data?.Scheme == "mailto" ? "mail: " + intent.Data.SchemeSpecificPart : "send: " + data;
                case Intent.ActionGetContent:
                    return "photo requested: gallery";
                case Android.Provider.MediaStore.ActionImageCapture:
                    return "photo requested: camera";
                default:
                    return intent.Action != null && intent.Action.StartsWith("android.settings.") ? "settings: " + intent.Action : null;
            }
        }

        internal static ComponentName Resolve(Intent intent) =>
            Handles(Activity.Foreground, intent) ? new ComponentName(Activity.Foreground.GetType().FullName) : Describe(intent) != null ? new ComponentName(intent.Action) : null;

        internal static void Start(Intent intent, int requestCode, Activity caller)
        {
            var activity = Activity.Foreground;
            if (Handles(activity, intent))
            {
                Xamarin.Forms.Platform.Android.UiThread.Post(() => activity.PerformNewIntent(intent));
                return;
            }
            var line = Describe(intent);
            if (line == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent.Action);
            PhoneRecorder.Record(line);
        }
    }

    public enum NotificationImportance
    {
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5
    }

    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2,
        Lights = 4,
        All = -1
    }

    public enum NotificationPriority
    {
        Default = 0,
        High = 1,
        Max = 2
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; set; }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title;
        public string Text;
        public PendingIntent ContentIntent;
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// Context, request code and flags are ignored in this stub. Android uses the request code
        /// to tell pending intents apart, and UpdateCurrent to replace the extras of a matching
        /// one.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (channels)
                channels[channel.Id] = channel;
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (channels)
                return channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        // A notification that opens a link shows it, so a person can open it as a tap would.
        public void Notify(int id, Notification notification) => PhoneRecorder.Record("notification: " + notification.Title + " - " + notification.Text
            + (notification.ContentIntent?.Intent?.Data != null ? " -> " + notification.ContentIntent.Intent.Data : ""));
    }

    public class Dialog : Java.Lang.Object
    {
        static readonly List<Dialog> showing = new List<Dialog>();

        // The dialogs on screen, the top one last
        public static IReadOnlyList<Dialog> Showing
        {
            get
            {
                lock (showing)
                    return showing.ToList();
            }
        }

        public bool IsShowing
        {
            get
            {
                lock (showing)
                    return showing.Contains(this);
            }
        }

        /// <summary>
        /// Nothing is drawn in this stub: Show only adds the dialog to Showing, where Android puts
        /// its window on screen.
        /// </summary>
        public void Show()
        {
            lock (showing)
                showing.Add(this);
        }

        public event EventHandler DismissEvent;

        public void Dismiss()
        {
            lock (showing)
                showing.Remove(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    // The date dialog: it shows a date, which a person may change; OK hands it on, Cancel closes the dialog
    public class DatePickerDialog : Dialog
    {
        readonly EventHandler<DateSetEventArgs> callBack;

        public DatePickerDialog(Context context, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
        {
            this.callBack = callBack;
            UpdateDate(year, monthOfYear, dayOfMonth);
        }

        public DateTime Date { get; private set; }

        public void UpdateDate(int year, int monthOfYear, int dayOfMonth) => Date = new DateTime(year, monthOfYear + 1, dayOfMonth);

        public void Ok()
        {
            Dismiss();
            callBack?.Invoke(this, new DateSetEventArgs(Date));
        }

        public void Cancel() => Dismiss();

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date)
            {
                Date = date;
            }

            public DateTime Date { get; }
        }
    }
}
