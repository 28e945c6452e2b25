// Stand-in for Firebase (app, instance id, messaging) and Google Play services as the phone provides them
using System;
using System.Collections.Generic;
using Android.Content;

namespace Firebase
{
    /// <summary>
    /// Stands in for Firebase and Play services on a phone where all of them are present. The token
    /// is made once per process, kept in the task and given back by AsAsync.
    /// </summary>
    public class FirebaseApp : Java.Lang.Object
    {
        /// <summary>
        /// Each call gives a new app, where Firebase returns its one default app.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => new FirebaseApp();
    }
}

namespace Firebase.Iid
{
    public interface IInstanceIdResult
    {
        string Token { get; }
    }

    public class FirebaseInstanceId : Java.Lang.Object
    {
        // The messaging token of this app install, made once, as Firebase makes one per install
        readonly string token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public Android.Gms.Tasks.Task GetInstanceId() => new Android.Gms.Tasks.Task(new InstanceIdResult(token));

        class InstanceIdResult : Java.Lang.Object, IInstanceIdResult
        {
            public InstanceIdResult(string token)
            {
                Token = token;
            }

            public string Token { get; }
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        RemoteMessage(string messageId, IDictionary<string, string> data)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; }
        public IDictionary<string, string> Data { get; }

        /// <summary>
        /// This is always null, unlike Firebase when the message carries a notification.
        /// </summary>
        public Notification GetNotification() => null;

        public class Notification : Java.Lang.Object
        {
            public string Body { get; }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Dictionary<string, string> data = new Dictionary<string, string>();
            string messageId;

            public Builder(string to)
            {
            }

            public Builder SetMessageId(string messageId)
            {
                this.messageId = messageId;
                return this;
            }

            public Builder AddData(string key, string value)
            {
                data[key] = value;
                return this;
            }

            public RemoteMessage Build() => new RemoteMessage(messageId, new Dictionary<string, string>(data));
        }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnNewToken(string token)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }
}

namespace Android.Gms.Tasks
{
    public class Task : Java.Lang.Object
    {
        internal readonly Java.Lang.Object Result;

        internal Task(Java.Lang.Object result)
        {
            Result = result;
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        public static System.Threading.Tasks.Task<TResult> AsAsync<TResult>(this Android.Gms.Tasks.Task task) where TResult : class =>
            System.Threading.Tasks.Task.Run(() => task.Result as TResult);
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
    }
}
