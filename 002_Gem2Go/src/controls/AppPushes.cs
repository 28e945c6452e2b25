using System.Collections.Generic;

namespace Gem2Go
{
    /// <summary>
    /// The switch entries the app offers, by group; a page builds its PushSwitch from one group.
    /// </summary>
    public static class AppPushes
    {
        public class AppPushItem
        {
            public int GroupIndex { get; set; }
            public object Value { get; set; }
            public object ValueSelected { get; set; }
        }

        public static List<AppPushItem> pushItems { get; } = new List<AppPushItem>();
    }
}
