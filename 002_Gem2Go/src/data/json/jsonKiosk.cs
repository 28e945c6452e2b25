/*
 * Models a kiosk display: timing settings for the overlay and the screensaver, then a playlist of
 * backgrounds, each holding timelines whose items describe what is shown and where. Playlists and
 * timelines each carry a validity window checked against the current UTC clock. A playlist's
 * background colour is parsed from a hex string when it is asked for.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace gem2go.data.json
{
    public class jsonKiosk : jsonDataItem
    {
        public int overlayTimeout { get; set; }
        public string overlayFoto { get; set; }
        public bool fullscreenOverlay { get; set; }
        public int nextOverlayTimeout { get; set; }
        public int exitScreensaverKachelId { get; set; }
        public int inactivityTime { get; set; }
        public List<jsonKioskPlaylist> playlist { get; set; }
    }

    public class jsonKioskPlaylist : jsonDataItem
    {
        public string hintergrundfoto { get; set; }
        public string hintergrundfarbe { get; set; }
        public DateTime datumvon { get; set; }
        public DateTime datumbis { get; set; }
        public List<jsonKioskTimeline> timeline { get; set; }
        public bool isInTime { get { return jsonKioskTimeline.inTime(datumvon, datumbis); } }

        public Color getColor()
        {
            // Null or empty gives transparent; any other text goes to Color.FromHex, so "#FF0000"
            // gives red.
            return string.IsNullOrEmpty(hintergrundfarbe) ? Color.Transparent : Color.FromHex(hintergrundfarbe);
        }
    }

    public class jsonKioskTimeline : jsonDataItem
    {
        /// <summary>
        /// Numbered from 1, so a layouttypid of 0 from a missing key matches no layout.
        /// </summary>
        public enum LayoutTyp { Eins = 1, EinsMitZwei = 2, ZweiMitEins = 3 }

        public int layouttypid { get; set; }
        public DateTime datumvon { get; set; }
        public DateTime datumbis { get; set; }
        public List<jsonKioskTimelineItem> timelineitem { get; set; }
        public bool isInTime { get { return inTime(datumvon, datumbis); } }

        internal static bool inTime(DateTime von, DateTime bis)
        {
            // An unset bound, DateTime.MinValue, counts as open. The start is inclusive and the
            // end exclusive. DateTime comparison ignores Kind, so local values are compared as if
            // they were UTC. With von unset and bis one hour ahead, the item is in time now.
            return (von == DateTime.MinValue || von <= DateTime.UtcNow) && (bis == DateTime.MinValue || bis > DateTime.UtcNow);
        }
    }

    public class jsonKioskTimelineItem : jsonDataItem
    {
        public enum PositionTyp { Oben = 1, Unten = 2 }

        public string bez { get; set; }
        public int detailonr { get; set; }
        public int duration { get; set; }
        public string externallink { get; set; }
        public int funktiontypid { get; set; }
        public string laufschrift { get; set; }
        public int nrofentries { get; set; }
        public int nrOfItemsPerLine { get; set; }
        public int nrOfLines { get; set; }
        /// <summary>
        /// int.MinValue stays when the key is absent, which is distinct from Oben 1 and Unten 2.
        /// </summary>
        public int positiontypid { get; set; } = int.MinValue;
        public int typoonr { get; set; }
        public List<int> typoonrs { get; set; }
    }

    public class jsonKioskItem : jsonDataItem
    {
        public string bez { get; set; }
        public string foto { get; set; }
        public string videourl { get; set; }
        public DateTime datumbis { get; set; }
    }
}
