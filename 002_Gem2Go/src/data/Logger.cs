using System;

namespace gem2go.data
{
    /// <summary>The app's log; the platform sets Log (e.g. Xplat.Log). Until then messages are dropped.</summary>
    public static class Logger
    {
        public static Action<string> Log = message => { };

        public static void Invoke(this Action<string> log, string message, debugMessage.DebugCategory category, Exception e = null)
        {
            log(category + ": " + message + (e != null ? " (" + e.Message + ")" : ""));
        }
    }
}
