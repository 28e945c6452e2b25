// Stand-in for the AndroidX libraries the head uses (Core, AppCompat dialogs, WorkManager)
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.App
{
    public class ActivityCompat : Java.Lang.Object
    {
        public interface IOnRequestPermissionsResultCallback
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
        }

        // This phone grants every permission asked for
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Xamarin.Forms.Platform.Android.UiThread.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        /// <summary>
        /// Always false in this stub, whereas Android returns true after the user has turned the
        /// permission down without asking not to be asked again.
        /// </summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public abstract class Style : Java.Lang.Object
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text;

            public BigTextStyle BigText(string cs)
            {
                Text = cs;
                return this;
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            /// <summary>
            /// Context and channel id are dropped in this stub, while on Android the channel id
            /// decides which channel the notification posts to.
            /// </summary>
            public Builder(Context context, string channelId)
            {
            }

            public Builder SetContentText(string text)
            {
                notification.Text = text;
                return this;
            }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                notification.ContentIntent = intent;
                return this;
            }

            public Builder SetStyle(Style style)
            {
                if (style is BigTextStyle big && big.Text != null)
                    notification.Text = big.Text;
                return this;
            }

            /// <summary>
            /// These five setters return the builder without storing anything in this stub.
            /// AndroidX applies color, icon, defaults, priority and auto-cancel to the
            /// notification.
            /// </summary>
            public Builder SetColor(int argb) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetPriority(int pri) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;

            public Notification Build() => notification;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        /// <summary>
        /// Always true in this stub; AndroidX reports false when the user has turned off the app's
        /// notifications.
        /// </summary>
        public bool AreNotificationsEnabled() => true;
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
        /// <summary>
        /// Always Granted in this stub, whereas Android answers Denied for a runtime permission
        /// until the user grants it.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
    }

    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) =>
            Android.Net.Uri.ForFile("content://" + authority + "/files/" + file.Name, file.AbsolutePath);
    }
}

namespace AndroidX.Core.Content.PM
{
    public class ShortcutManagerCompat : Java.Lang.Object
    {
    }
}

namespace AndroidX.AppCompat.App
{
    public class AlertDialog : Dialog
    {
        public const int ButtonPositive = -1;
        public const int ButtonNegative = -2;
        public const int ButtonNeutral = -3;

        readonly SortedDictionary<int, (string text, EventHandler<DialogClickEventArgs> handler)> buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public string Title { get; private set; }
        public string Message { get; private set; }
        public Android.Views.View View { get; private set; }

        // The buttons from left to right: neutral, negative, positive
        public IReadOnlyList<(int which, string text)> Buttons => buttons.Select(b => (b.Key, b.Value.text)).ToList();

        public void Click(int which)
        {
            Dismiss();
            if (buttons.TryGetValue(which, out var button))
                button.handler?.Invoke(this, new DialogClickEventArgs(which));
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog = new AlertDialog();

            public Builder(Context context)
            {
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetView(Android.Views.View view)
            {
                dialog.View = view;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonPositive, text, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNegative, text, handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(ButtonNeutral, text, handler);

            Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.buttons[which] = (text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace AndroidX.Work
{
    public sealed class Data : Java.Lang.Object
    {
        readonly Dictionary<string, object> values;

        Data(Dictionary<string, object> values)
        {
            this.values = values;
        }

        public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public string GetString(string key) => values.TryGetValue(key, out var v) ? v as string : null;

        public sealed class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            public Builder PutInt(string key, int value)
            {
                values[key] = value;
                return this;
            }

            public Builder PutString(string key, string value)
            {
                values[key] = value;
                return this;
            }

            public Data Build() => new Data(new Dictionary<string, object>(values));
        }
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Data inputData)
        {
            InputData = inputData;
        }

        internal Data InputData { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
            InputData = workerParams.InputData;
        }

        public Context ApplicationContext { get; }
        public Data InputData { get; }

        public class Result : Java.Lang.Object
        {
            Result()
            {
            }

            public static Result InvokeSuccess() => new Result();
            /// <summary>
            /// Success and failure give alike objects here, so nothing can tell them apart, unlike
            /// WorkManager's distinct results.
            /// </summary>
            public static Result InvokeFailure() => new Result();
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams)
        {
        }

        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        internal Type WorkerType;
        internal Data InputData;
    }

    public sealed class OneTimeWorkRequest : WorkRequest
    {
        public sealed class Builder : Java.Lang.Object
        {
            readonly OneTimeWorkRequest request = new OneTimeWorkRequest();

            public static Builder From<TWorker>() where TWorker : ListenableWorker
            {
                var builder = new Builder();
                builder.request.WorkerType = typeof(TWorker);
                return builder;
            }

            public Builder SetInputData(Data inputData)
            {
                request.InputData = inputData;
                return this;
            }

            public OneTimeWorkRequest Build() => request;
        }
    }

    public class WorkManager : Java.Lang.Object
    {
        public static WorkManager Instance { get; } = new WorkManager();

        // The work runs once, in the background, as soon as it is enqueued
        public void Enqueue(WorkRequest request)
        {
            var worker = (Worker)Activator.CreateInstance(request.WorkerType, Application.Context, new WorkerParameters(request.InputData ?? new Data.Builder().Build()));
            System.Threading.Tasks.Task.Run(() => worker.DoWork());
        }
    }
}
