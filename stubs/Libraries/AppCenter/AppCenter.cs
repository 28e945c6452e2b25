// Stand-in for Microsoft.AppCenter (Analytics, Crashes): Start keeps the secret and services as given; nothing is sent, there is no network.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        static string appSecret;
        static Type[] startedServices = Type.EmptyTypes;

        public static void Start(string appSecret, params Type[] services)
        {
            AppCenter.appSecret = appSecret;
            startedServices = services ?? Type.EmptyTypes;
        }

        internal static bool IsStarted(Type service)
        {
            return !string.IsNullOrEmpty(appSecret) && Array.IndexOf(startedServices, service) >= 0;
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        // Events wait here for a sender, which this stand-in does not have.
        static readonly ConcurrentQueue<(string Name, IDictionary<string, string> Properties)> pending = new ConcurrentQueue<(string, IDictionary<string, string>)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (AppCenter.IsStarted(typeof(Analytics)))
                pending.Enqueue((name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
