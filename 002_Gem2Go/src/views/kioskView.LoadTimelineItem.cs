/*
 * Turns the current timeline entry of a kiosk line into the kiosk items that line shows, and
 * declares two event-argument types used for kiosk loading. LoadTimelineItem reads the entry's
 * duration and function type. It then either builds one item locally or fetches items from the
 * server and filters them. Last, it writes the timer, function, KioskItems and CurrentKioskItem
 * back onto the line.
 */
using gem2go.data;
using gem2go.data.json;
using static gem2go.data.json.jsonGmdKonfig;
using gem2go.data.sql;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public partial class kioskView : ViewContainer
    {
        void LoadTimelineItem(KioskLine line)
        {
            // With no current entry, the line is left untouched.
            if (line.currentTimelineItem != null)
            {
                line.nextTimer = line.currentTimelineItem.duration;
                var kt = new KachelGruppeItem { funktiontypid = line.currentTimelineItem.funktiontypid };
                line.funktion = kt.getFunktion;
                // These two function types need no server call: a single item is built from the
                // entry's bez alone.
                if (line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TYPEONR ||
                    line.funktion == Gem2GoHttpConnection.Gem2GoFunktion.TYPONRS)
                {
                    var itemList = new List<kioskItem>();
                    var jd = new jsonKioskItem { bez = line.currentTimelineItem.bez };
                    var kit = new gem2go.data.sql.kioskItem();
                    kit.loadFromJson(instanceHttpConnection.Gnr, false, jd);
                    itemList.Add(kit);
                    line.KioskItems = itemList;
                    line.CurrentKioskItem = line.KioskItems.FirstOrDefault();
                    return;
                }
                // Optional filters are sent only when set. For example, typoonrs [4, 7] becomes
                // typeids=4,7, and a detailonr or typoonr of zero is left out.
                var parms = new List<KeyValuePair<string, string>>();
                parms.Add(new KeyValuePair<string, string>("isslideshow", "true"));
                if (line.currentTimelineItem.detailonr > 0)
                {
                    parms.Add(new KeyValuePair<string, string>("detailonr", line.currentTimelineItem.detailonr.ToString()));
                }
                parms.Add(new KeyValuePair<string, string>("onrgnr", line.currentTimelineItem.onrgnr.ToString()));
                if (line.currentTimelineItem.typoonrs != null && line.currentTimelineItem.typoonrs.Any())
                {
                    parms.Add(new KeyValuePair<string, string>("typeids", string.Join(",", line.currentTimelineItem.typoonrs)));
                }
                if (line.currentTimelineItem.typoonr > 0)
                {
                    parms.Add(new KeyValuePair<string, string>("typ", line.currentTimelineItem.typoonr.ToString()));
                }
                // .Result blocks the calling thread until the request finishes.
                var result = instanceHttpConnection.getDataList<jsonKioskItem>(kt.getFunktion.ToString(), parms.ToArray()).Result;
                if (line.currentTimelineItem.nrofentries > 0 && result != null)
                {
                    // DateTime.MinValue means no end date. Take runs before the photo or video
                    // check below. With nrofentries 3 and five results where the second has
                    // expired, entries one, three and four are taken. Any of those without media
                    // still drop out, which can leave fewer than three.
                    result = result.Where(w => w.datumbis == DateTime.MinValue || (w.datumbis != DateTime.MinValue && w.datumbis > DateTime.UtcNow)).Take(line.currentTimelineItem.nrofentries).ToList();
                }
                // On a null or empty result, KioskItems and CurrentKioskItem keep their previous
                // values.
                if (result != null && result.Any())
                {
                    var itemList = new List<kioskItem>();
                    foreach (var ires in result)
                    {
                        if (!string.IsNullOrEmpty(ires.foto) || !string.IsNullOrEmpty(ires.videourl))
                        {
                            // This expiry check also covers the results when nrofentries is zero
                            // and the filter above was skipped.
                            if (ires.datumbis != DateTime.MinValue && ires.datumbis < DateTime.UtcNow)
                            {
                                continue;
                            }
                            var kit = new gem2go.data.sql.kioskItem();
                            kit.loadFromJson(instanceHttpConnection.Gnr, false, ires);
                            kit.Funktion = kt.getFunktion.ToString();
                            itemList.Add(kit);
                        }
                    }
                    line.KioskItems = itemList;
                    line.CurrentKioskItem = line.KioskItems.FirstOrDefault();
                }
            }
        }

        public class LoadContentKioskEventArgs : LoadContentEventArgs
        {
            /// <summary>
            /// Playlist carried alongside the base load-content data.
            /// </summary>
            public jsonKioskPlaylist CurrentPlayList { get; set; }
        }

        public class KioskLoadEventArgs : MasterDetailView.ActionLoadEventArgs
        {
            /// <summary>
            /// Starts as true for every new instance.
            /// </summary>
            public bool isKiosk = true;
        }
    }
}
