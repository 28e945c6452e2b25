/*
 * Declares a photo-click delegate on the partial kioskView class and a KioskLine class that only
 * holds state for one kiosk line. That state covers the kiosk items, the current timeline entry, a
 * timer value starting at -1, a page number starting at 1, a status and load-item flag, the layout
 * and tap recognizer in use, and the request function. KioskLine has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using gem2go.data.json;
using FFImageLoading.Forms;

namespace Gem2Go.views
{
    public partial class kioskView : ViewContainer
    {
        public delegate void FotoClicked(object sender, EventArgs e);
    }

    public class KioskLine
    {
        public List<kioskItem> KioskItems { get; set; }
        public kioskItem CurrentKioskItem { get; set; }

        public jsonKioskTimelineItem currentTimelineItem;
        public List<jsonKioskTimelineItem> currentTimelineItemList;

        public int nextTimer = -1;
        public bool loadNextItem = true;

        public int currentPage = 1;

        public enum LoadTimelineItem
        {
            Yes,
            No,
            Skip,
            TimeLineModified
        }
        public KioskLine.Status eStatus;
        public KioskLine.LoadTimelineItem eLoadTimelineItem;

        public enum Status
        {
            Running,
            Stopped,
            NoTimeline
        }
        public AbsoluteLayout al;
        public TapGestureRecognizer tgr;
        public View curView;

        public Gem2GoHttpConnection.Gem2GoFunktion funktion;
    }
}
