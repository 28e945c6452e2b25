/*
 * Collects highlight entries from the server for the municipality start page and prepares the
 * header image area. fromServer walks this.instanceMenuItems in order and awaits one
 * connection.getDataList request per tile whose function it recognises. Each tile type builds its
 * own request parameters, filters the returned items and caps how many it contributes to one
 * shared list. The list is then sorted, duplicates are dropped, and the remaining entries become
 * this.highlightItems. That count decides showSlider, which in turn sets the image height stored
 * on isvc before the resized start-image URL is requested.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using FFImageLoading.Forms;
using Syncfusion.SfRotator.XForms;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;
using System.Collections.Generic;
using static gem2go.data.Gem2GoHttpConnection;
using ZXing.Net.Mobile.Forms;
using System.Linq;

namespace Gem2Go.views
{
    public partial class GemeindeStartView : views.ViewContainer, Contracts.Views.IGemeindeStartView
    {
        /// <summary>
        /// Tiles are requested one after another, each awaited, so a slow response delays every
        /// later tile. Only tiles whose KachelFunktion matches one of the branches below add
        /// anything; all others are skipped without a request.
        /// </summary>
        private async Task fromServer()
        {
            // Highlights from all tiles are gathered here before any sorting or deduplication
            // happens.
            List<jsonHighlight> tempHighlights = new List<jsonHighlight>();
            gem2go.data.sql.favoritObjektCache favObj = null;
            // Becomes true once at least one event tile has added an entry, and this switches the
            // final sort order to oldest-first.
            bool isVeranstaltung = false;
            foreach (gem2go.data.sql.menuItem instanceMenuItem in this.instanceMenuItems)
            {
                // Default query for a tile is its KachelGid plus its TypoOnr sent as "typ". The
                // announcement, coupon and stamp-card branches replace this list, and the
                // press-release branch trims it.
                List<KeyValuePair<string, string>> param = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("kachelgid", instanceMenuItem.KachelGid.ToString()),
                    new KeyValuePair<string, string>("typ", instanceMenuItem.TypoOnr.ToString())
                };

                #region nachricht funktion = 14 | 16
                // News tiles contribute up to five items each. An item counts only if its date is
                // set (not DateTime.MinValue) and it has either a foto or an icon. The same test
                // recurs in every branch.
                if (instanceMenuItem.KachelFunktion == Gem2GoFunktion.FUNKTION_NACHRICHT || instanceMenuItem.KachelFunktion == Gem2GoFunktion.FUNKTION_KIRCHENNACHRICHT)
                {
                    List<jsonNewsListItem> results = await connection.getDataList<jsonNewsListItem>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());
                    if (results != null && results.Any())
                    {
                        #region add highlights
                        tempHighlights.AddRange(
                            results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .Take(5)
                                );
                        #endregion
                    }
                }
                #endregion nachricht funktion = 14 | 16

                #region veranstaltung funktion = 11 | 12
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_VERANSTALTUNG || instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_KIRCHENVERANSTALTUNG)
                {
                    List<jsonVeranstaltungListItem> results = await connection.getDataList<jsonVeranstaltungListItem>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        // Taking the count before AddRange lets the check below tell whether this
                        // tile added anything. A tile whose items all fail the filter leaves
                        // isVeranstaltung unchanged.
                        var count = tempHighlights.Count();
                        tempHighlights.AddRange(
                            results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .Take(5)
                                );
                        if (count < tempHighlights.Count())
                        {
                            isVeranstaltung = true;
                        }
                        #endregion
                    }
                }
                #endregion veranstaltung funktion == 11 | 12

                #region zeitung = 8 oder 159
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_ZEITUNG || instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_KIRCHENZEITUNG)
                {
                    // Newspaper tiles add at most one item. Items without a datei value are
                    // dropped before the conversion and the usual date and image test.
                    List<jsonZeitungListItem> results = await connection.getDataList<jsonZeitungListItem>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        tempHighlights.AddRange(
                                    results
                                        .Where(w => !String.IsNullOrEmpty(w.datei))
                                        .Select(x => (jsonHighlight)x)
                                        .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                        .Take(1)
                                    );
                        #endregion
                    }
                }
                #endregion zeitung = 8 oder 159

                #region presseinformation
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_PRESSEINFORMATION)
                {
                    // Removes the "typ" entry at index 1, so press releases are requested with
                    // kachelgid only.
                    param.RemoveAt(1);
                    List<jsonPresseinfoListItem> results = await connection.getDataList<jsonPresseinfoListItem>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        tempHighlights.AddRange(
                            results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .Take(5)
                                );
                        #endregion
                    }
                }
                #endregion

                #region amtstafel funktion = 66 or 99
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_AMTSTAFEL || instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.FUNKTION_OCTOPUS)
                {
                    // Announcement-board tiles are queried by KachelId rather than KachelGid, with
                    // isslideshow set to "true".
                    param = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("kachelid", instanceMenuItem.KachelId.ToString()),
                    new KeyValuePair<string, string>("isslideshow","true")
                };
                    List<jsonAmtstafelListItem> results = await connection.getDataList<jsonAmtstafelListItem>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        // Keeps entries with no end date (datumbis at MinValue) or with an end
                        // date still after the current UTC time. For example, an entry ending
                        // yesterday is dropped before the date and image test runs.
                        tempHighlights.AddRange(
                            results
                            .Where(w => w.datumbis == DateTime.MinValue || ((w.datumbis != DateTime.MinValue) && (w.datumbis > DateTime.UtcNow)))
                               .Select(x => (jsonHighlight)x)
                               .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                               .Take(5)
                               );
                        #endregion
                    }
                }
                #endregion amtstafel funktion = 66 or 99

                #region bonuscoupon funktion = 190
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.GUTSCHEINE_GUTSCHEIN)
                {
                    // Coupon tiles send only isslideshow; no tile identifier goes into the query.
                    param = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("isslideshow", "true")
                };
                    List<jsonBonusCouponlist> results = await connection.getDataList<jsonBonusCouponlist>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        // For a user with UserOnr above zero, favourites come first, then newer
                        // dates. Anonymous users get pure newest-first order. In both cases up to
                        // ten coupons are added per tile.
                        if (connection.UserOnr > 0)
                        {
                            if (favObj == null) favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);
                            tempHighlights.AddRange(results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .OrderByDescending(o => o.isFavorit)
                                .ThenByDescending(o => o.datum)
                                .Take(10)
                            );
                        }
                        else
                        {
                            tempHighlights.AddRange(results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .OrderByDescending(o => o.datum)
                                .Take(10)
                                );
                        }
                        #endregion
                    }
                }
                #endregion bonuscoupon funktion = 190

                #region stampcard funktion = 211
                else if (instanceMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.STEMPELKARTE_STEMPELKARTE)
                {
                    param = new List<KeyValuePair<string, string>> {
                    new KeyValuePair<string, string>("isslideshow", "true")
                };
                    List<jsonBonusStempelpasslist> results = await connection.getDataList<jsonBonusStempelpasslist>(instanceMenuItem.KachelFunktion.ToString(), param.ToArray());

                    if (results != null && results.Any())
                    {
                        #region add highlights
                        if (connection.UserOnr > 0)
                        {
                            if (favObj == null) favObj = SqlDatabase.favoritObjektGetList(connection.Gnr);
                        }
                        // Unlike coupons, stamp cards are always ordered favourites-first then
                        // newest. The UserOnr check only guards the favourites lookup.
                        tempHighlights.AddRange(
                                results
                                .Select(x => (jsonHighlight)x)
                                .Where(w => w.datum != System.DateTime.MinValue && (!String.IsNullOrEmpty(w.foto) || !String.IsNullOrEmpty(w.icon)))
                                .OrderByDescending(o => o.isFavorit)
                                .ThenByDescending(o => o.datum)
                                .Take(10)
                            );
                        #endregion
                    }
                }
                #endregion stampcard funktion = 211
            }
            #region update UI - highlights
            // highlightItems is replaced with a new list rather than cleared, so each call
            // rebuilds the slider content from scratch.
            this.highlightItems = new List<gem2go.data.sql.highlightItem>();
            int currentCount = 0;

            int index = 0;
            var today = DateTime.Now.Date;
            // Outside the bonus world, the combined list runs oldest-first if any event tile
            // contributed and newest-first otherwise. This order applies to every entry, not just
            // the events. In the bonus world, favourites lead, then newer dates.
            if (!Tools.IsBonusWorld)
            {
                if (isVeranstaltung)
                {
                    tempHighlights = tempHighlights.OrderBy(o => o.datum).ToList();
                }
                else
                {
                    tempHighlights = tempHighlights.OrderByDescending(o => o.datum).ToList();
                }
            }
            else
            {
                tempHighlights = tempHighlights.OrderByDescending(o => o.isFavorit).ThenByDescending(o => o.datum).ToList();
            }
            foreach (jsonHighlight highlight in tempHighlights)
            {
                gem2go.data.sql.highlightItem inst = new gem2go.data.sql.highlightItem();
                // The item is filled from the highlight using the municipality number Gnr before
                // the duplicate check, so the Datum and KachelFunktion tests below read the loaded
                // values.
                inst.loadFromJson(connection.Gnr, true, highlight);

                // Two highlights count as the same entry when both onr and onrgnr match. The first
                // one in sorted order is kept and later copies are skipped.
                if (!this.highlightItems.Any(a => a.onr.Equals(highlight.onr)
                                                  && a.onrgnr.Equals(highlight.onrgnr)))
                {
                    if (isVeranstaltung)
                    {
                        // Counts event entries dated before today's local date. Datum.Date drops
                        // the time, so an event earlier today is not counted.
                        if (inst.Datum.Date < today)
                        {
                            index = index + 1;
                        }
                    }

                    // Entries whose KachelFunktion is FUNKTION_BEKANNTMACHUNG get the "published"
                    // subtitle format instead of the default.
                    if (inst.KachelFunktion == Gem2GoFunktion.FUNKTION_BEKANNTMACHUNG)
                    {
                        inst.SubTitleFormat = AppResourceTexts.lblNewsPublished;
                    }

                    this.highlightItems.Add(inst);
                    currentCount++;
                }
            }
            // The image source is marshalled to the UI thread because this method continues after
            // awaits that may resume elsewhere.
            Device.BeginInvokeOnMainThread(() =>
            {

                this.gemeindeImage.Source = gmdConfig.StartImage;
            });

            // Width and height are stored on isvc before getResizedImageUrl below, which receives
            // them as arguments.
            isvc.PreferedWidth = (int)this.maxWidth;
            // The slider appears only when the configuration says the municipality has an app and
            // at least one highlight survived filtering.
            this.showSlider = gmdConfig.HasApp && (this.highlightItems.Count > 0);
            // The image takes a share of innerHeight. For example, with innerHeight 1000 it is 330
            // with a slider (360 in the bonus world) and 660 without one.
            double heightt = this.innerHeight * (this.showSlider ? (Tools.IsBonusWorld ? 0.36: 0.33) : 0.66);
            // Kiosk landscape overrides the shares above: 39 percent of innerHeight with a slider,
            // or the full height without. With innerHeight 1000 that gives 390 or 1000.
            if (LayoutSettings.isKioskLandscape)
            {
                if (this.showSlider)
                    heightt = this.innerHeight * 0.39;
                else
                    heightt = this.innerHeight * 1.0;
            }

            isvc.PreferedHeight = (int)heightt;
            // The resized URL is requested only when the start page has no image slider of its own
            // and a start image is configured. Otherwise UrlSource is left unchanged.
            if (!this.hasSilderStartSeite)
                if (!String.IsNullOrEmpty(gmdConfig.StartImage))
                {
                    // The requested image size is the pixel values just stored on isvc, truncated
                    // to int from the computed doubles.
                    this.gemeindeImage.UrlSource = isvc.getResizedImageUrl(gmdConfig.StartImage, isvc.PreferedWidth, isvc.PreferedHeight, false, true);
                }
            #endregion
        }
    }
}
