/*
 * Turns tracking calls into log lines through Logger.Log and sends nothing. The site label set by
 * the constructor, and replaced by setupTracker, prefixes each trackAction and trackScreenView
 * line, while trackExtraAction uses its own id instead.
 */
using System.Collections.Generic;

namespace gem2go.data
{
    /// <summary>Usage tracking: here it only writes what it would track to the log and sends nothing.</summary>
    public class PiwikTracking
    {
        string site;

        public PiwikTracking(bool regional, int gnr)
        {
            // Example: gnr 12 with regional true gives the label "12 regional".
            site = gnr + (regional ? " regional" : "");
        }

        public void setupTracker(string mobileName, object siteId, string domain, int width, int height, string userAgent, int trackId, string arg, bool regional, string region, int gnr)
        {
            // A non-null region wins over gnr: mobile name "App", site id 5, track id 3, region
            // null and gnr 12 give "App (5, 3, 12)".
            site = mobileName + " (" + siteId + ", " + trackId + ", " + (region ?? gnr.ToString()) + ")";
            Logger.Log("tracking " + site + " " + width + "x" + height + (arg != null ? " " + arg : ""));
        }

        public void trackAction(string url, string title, string target)
        {
            Logger.Log("tracking " + site + ": " + url + " " + title + (target != null ? " -> " + target : ""));
        }

        public void trackExtraAction(int extraPiwikId, string page, List<string> actions)
        {
            Logger.Log("tracking " + extraPiwikId + ": " + page + " " + string.Join(", ", actions ?? new List<string>()));
        }

        public void trackScreenView(string title, string name)
        {
            Logger.Log("tracking " + site + ": screen " + name + " " + title);
        }
    }
}
