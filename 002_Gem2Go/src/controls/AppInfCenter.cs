using System.Collections.Generic;

namespace Gem2Go
{
    /// <summary>
    /// Usage events of the detail pages, sent to App Center analytics.
    /// </summary>
    public static class AppInfCenter
    {
        public static class TrackingConstants
        {
            public const string EVENT_CLICK = "Click";
            public const string PROPERTY_ELEM = "Element";
            public const string PROPERTY_PARENT_ELEM = "ParentElement";
        }

        public static void TrackEvent(string eventName, Dictionary<string, string> properties)
        {
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent(eventName, properties);
        }
    }
}
