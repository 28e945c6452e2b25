/*
 * Runs the main page's background loops. A push-tag loop copies the user's server-side interests
 * into local push tags and registers them with the server. On kiosk devices, an idle loop counts
 * inactivity down about once a second and then starts a photo slideshow or a kiosk playlist. Both
 * loops sleep on AutoResetEvents held in Tools: pushTagAdd, pushTagDel and
 * Favoriten_ResetAllPushes set flags and signal the push event, while ResetIdleTimeout ends the
 * idle loop by replacing its event and calls ResumeTasks to start a new one. StartKioskGuard adds
 * a watchdog that restarts the tasks once Tools.KioskEndTask reports the idle loop's end, plus
 * repeating timers for a last-seen report and hourly offline downloads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Syncfusion.Licensing;
using Syncfusion.SfRating.XForms;
using Xamarin.Forms;
using Log = gem2go.data.Logger;

namespace Gem2Go.views
{
    public partial class MainPage : ContentPage
	{
        /// <summary>
        /// Starts whichever background loops are not running yet, so it can be called again (for
        /// example from ResetIdleTimeout) without creating a second push loop; a null event in
        /// Tools is the marker that a loop must be created.
        /// </summary>
        public void ResumeTasks()
        {
            // The push loop is created only once per event; the event stays non-null while the
            // loop runs, so later calls skip this block.
            if (Tools.arePushTagSync == null)
            {
                Tools.arePushTagSync = new AutoResetEvent(false);
                taskPushTagSync = Task.Factory.StartNew(() =>
                {
                    bool isInternalRepeat = false;

                    // Each pass handles at most one sync, then waits on the event. It waits up to
                    // 5 s when a retry is pending and indefinitely when not, so a failed sync is
                    // retried about every five seconds until it succeeds.
                    while (!App.appIsSleeping)
                    {
                        if (pushNeedResync)
                        {
                            //Bleibt das Flag nach kurzer Wartezeit gesetzt, dann wird Refresh wiederholt, ansonsten wird gegebenenfalls
                            //Neustart by AutoResetEvent abgewartet
                            isInternalRepeat = true;
                            // Sync needs a known municipality (Gnr > 0) or a pending reset, plus a
                            // device id. If this check fails, pushNeedResync stays set and
                            // isInternalRepeat is true, so the loop keeps polling every 5 s until
                            // the precondition holds.
                            if ((Tools.instanceConfig.Gnr > 0 || pushNeedReset) && !String.IsNullOrEmpty(Gem2GoHttpConnection.AppDeviceId))
                            {
                                // The flag is cleared before the work so that a request arriving
                                // during this sync sets it again and gets its own pass.
                                pushNeedResync = false;
                                bool syncSuccess = false;
                                try
                                {
                                    // A reset may run before any connection exists, so a
                                    // connection with Gnr 0 is built for it here.
                                    if (instanceHttpConnection == null && pushNeedReset)
                                        instanceHttpConnection = new Gem2GoHttpConnection(0, (int)App.CurrentLanguage, Tools.instanceRootDomain);
                                    
                                    // Interest matching needs a logged-in session; without one the
                                    // local tags are still sent unchanged further down.
                                    if (!String.IsNullOrEmpty(instanceHttpConnection.SessionId))
                                    {
                                        //PERSON INTERESSEN EINLESEN
                                        List<jsonInteressenItem> interests = instanceHttpConnection.getDataList<jsonInteressenItem>("userinteressen",
                                            new KeyValuePair<string, string> ("useronr", instanceHttpConnection.UserOnr.ToString ())).Result;
                                        // A null interest list (failed request) leaves the local
                                        // tags untouched instead of deleting them all.
                                        if (interests != null)
                                        {
                                            //PUSHTAG ABGLEICH IN DB
                                            List<pushTags> pushTagsList = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                                            if (pushTagsList == null) pushTagsList = new List<pushTags>();
                                            // Starts by assuming every interest-driven tag is
                                            // stale: tags with a TypoOnr, and the single standard
                                            // tag (no Onr, no function type, no TypoOnr, no
                                            // HnrId). Each interest that still matches one removes
                                            // it from this list, so only unmatched tags are
                                            // deleted. Other tags, such as those with an Onr or
                                            // HnrId, are never touched here.
                                            List<pushTags> kioskPushesToRemove = pushTagsList.Where(w => !String.IsNullOrEmpty(w.TypoOnr) ||
                                                                                                    (w.Onr < 1 && w.FunktionTypId < 1 && String.IsNullOrEmpty(w.TypoOnr) && String.IsNullOrEmpty(w.HnrId))).ToList();
                                            List<pushTags> kioskPushesToAdd = new List<pushTags>();
                                            // Category list used only to look up the gsonr for new
                                            // interest tags; if it is null, new tags get Onr 0.
                                            List<jsonInteressenItem> categories = instanceHttpConnection.getDataList<jsonInteressenItem>("interessenlistvereine").Result;
                                            foreach (jsonInteressenItem interesse in interests)
                                            {
                                                if (interesse.isStandard)
                                                {
                                                    // A standard interest maps to the one standard tag;
                                                    // several standard interests all match the same tag,
                                                    // so at most one is created per pass only if none
                                                    // exists yet.
                                                    pushTags oPushTag = pushTagsList.Where(x => x.Onr < 1
                                                                                         && x.FunktionTypId < 1
                                                                                         && String.IsNullOrEmpty(x.TypoOnr)
                                                                                         && String.IsNullOrEmpty(x.HnrId)).FirstOrDefault();
                                                    if (oPushTag == null)
                                                    {
                                                        // FunktionTypId int.MinValue keeps the new tag
                                                        // matching the standard-tag filter (FunktionTypId <
                                                        // 1) on the next pass.
                                                        oPushTag = new pushTags
                                                        {
                                                            Gnr = instanceHttpConnection.Gnr,
                                                            Onr = 0,
                                                            FunktionTypId = int.MinValue
                                                        };
                                                        kioskPushesToAdd.Add(oPushTag);
                                                    }
                                                    else
                                                        kioskPushesToRemove.Remove(oPushTag);
                                                }
                                                else
                                                {
                                                    // Non-standard interests are matched by TypoOnr
                                                    // equal to the interest's onr, e.g. interest onr
                                                    // "12" keeps an existing tag with TypoOnr "12" and
                                                    // otherwise creates one.
                                                    pushTags oPushTag = pushTagsList.Where(x => x.TypoOnr == interesse.onr).FirstOrDefault();
                                                    if (oPushTag == null)
                                                    {
                                                        jsonInteressenItem oCategory = categories?.FirstOrDefault(f => f.onr == interesse.onr);

                                                        oPushTag = new pushTags
                                                        {
                                                            Gnr = instanceHttpConnection.Gnr,
                                                            TypoOnr = interesse.onr,
                                                            Onr = oCategory != null ? oCategory.gsonr : 0
                                                        };
                                                        kioskPushesToAdd.Add(oPushTag);
                                                    }
                                                    else
                                                        kioskPushesToRemove.Remove(oPushTag);
                                                }
                                            }

                                            // Deletes the tags whose interest is gone.
                                            foreach (pushTags oPushTag in kioskPushesToRemove)
                                                SqlDatabase.gemeindePushTagDel(oPushTag);
                                            foreach (pushTags oPushTag in kioskPushesToAdd)
                                            {
                                                // Deleting before adding keeps a repeated add from
                                                // leaving a duplicate row.
                                                SqlDatabase.gemeindePushTagDel(oPushTag);
                                                SqlDatabase.gemeindePushTagAdd(oPushTag);
                                            }
                                        }
                                    }

                                    // The full local tag list for the municipality is sent,
                                    // including tags this pass did not manage.
                                    List<pushTags> onlinepushtags = SqlDatabase.gemeindePushList(Tools.instanceConfig.Gnr);
                                    syncSuccess = instanceHttpConnection.setPush(onlinepushtags, isInitialRegister, pushNeedReset).Result;
                                    Log.Log($"Tags: {onlinepushtags.Count} - Update: {syncSuccess}");

                                    // With no tags left, the next successful-or-not pass registers
                                    // as initial again.
                                    if (onlinepushtags.Count == 0)
                                        isInitialRegister = true;
                                }
                                catch (Exception ex)
                                {
                                    Log.Log(ex.ToString());
                                }

                                // A reset is attempted only once per request, even if the sync
                                // failed; the resync flag alone drives retries.
                                pushNeedReset = false;
                                if (!syncSuccess)
                                    pushNeedResync = true;
                                else
                                {
                                    // Success ends the 5 s retry cycle, so the loop next waits for
                                    // a signal.
                                    isInternalRepeat = false;
                                    isInitialRegister = false;
                                }
                            }
                        }
                        else
                        {
                            // Nothing to do: wait indefinitely for the next Set from a push-tag
                            // change.
                            isInternalRepeat = false;
                        }

                        if (Tools.arePushTagSync != null)
                        {
                            // The timeout -1 means no timeout. Reset drops a signal that arrived
                            // after the wait returned; the request is not lost because it was also
                            // recorded in pushNeedResync, which the next pass checks.
                            Tools.arePushTagSync.WaitOne(isInternalRepeat ? 5000 : -1);
                            Tools.arePushTagSync.Reset();
                        }
                    }
                });
            }

            //KIOSKMODUS ONLY
            Log.Log($"AREIDLETIMEOUT {(Tools.areIdleTimer != null ? "NICHT NULL" : "NULL")}");
            // The idle loop runs only in kiosk mode and only when no idle event exists, so calls
            // from ResetIdleTimeout, which nulls the event first, start exactly one new loop.
            if (Tools.areIdleTimer == null && App.KioskGnr > 0)
            {
                // The global tap recognizer is added once; it is rebuilt only if it was never made
                // or the page content lost its recognizers.
                if (tgrGlobalKlick == null || Content.GestureRecognizers.Count == 0)
                {
                    tgrGlobalKlick = new TapGestureRecognizer();
                    // Any tap counts as user activity: it either leaves the screensaver or
                    // restarts the inactivity countdown.
                    tgrGlobalKlick.Tapped += (s, e) =>
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            App.CloseKeyboard();
                        }

                        // The screensaver is showing when the top child is the photo or kiosk view
                        // and the countdown has reached 0; only then does a tap return to the
                        // kiosk municipality.
                        if (rootGrid.Children.Last() is fotoView || rootGrid.Children.Last() is kioskView)
                        {
                            if (Tools.idleTimeout == 0)
                            {
                                cleanViewContainer(false);
                                // After the municipality reloads, the kiosk's configured exit
                                // tile, if present in the menu, is opened as if the user had
                                // clicked it.
                                MainPage_OnGemeindeSwitch(App.KioskGnr, FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome, () =>
                                {
                                    if (kiosk != null && kiosk.exitScreensaverKachelId > 0
                                        && instanceMenuItems != null && instanceMenuItems.Any(a => a.KachelId == kiosk.exitScreensaverKachelId))
                                    {
                                        menuItem menuItem = instanceMenuItems.FirstOrDefault(a => a.KachelId == kiosk.exitScreensaverKachelId);
                                        menuClicked(this, new Gem2Go.Contracts.Models.MenuItemClickedEventArgs
                                        {
                                            MenuGroupReihung = -1,
                                            MenuGuid = menuItem.KachelGid
                                        });
                                    }
                                }
                                );
                                // Restarts the idle loop so it begins a fresh countdown, and
                                // returns so the countdown reset below is skipped.
                                ResetIdleTimeout();
                                return;
                            }
                        }
                        // Outside the screensaver a tap just restarts the countdown from the full
                        // timeout.
                        resetIdleTimer();
                    };
                    Content.GestureRecognizers.Add(tgrGlobalKlick);

                }

                // The loop keeps its own copy of the event; ResetIdleTimeout replaces
                // Tools.areIdleTimer, and the identity check in the loop condition then ends this
                // loop even after a newer loop has cleared KioskEndTask.
                Tools.areIdleTimer = new AutoResetEvent(false);
                AutoResetEvent loopIdleTimer = Tools.areIdleTimer;
                taskIdleTimer = Task.Factory.StartNew(() =>
                {
                    // A custom kiosk id above 0 selects the playlist mode; otherwise kiosk is left
                    // as it is and the slideshow mode is used if it is null.
                    int userSettingOnrCustomKiosk = SqlDatabase.getSetting<int>(0, userSetting.SettingType.UserSettingOnrCustomKiosk, 0);
                    if (userSettingOnrCustomKiosk > 0)
                    {
                        try
                        {
                            Gem2GoHttpConnection oCon = new Gem2GoHttpConnection(App.KioskGnr, (int)App.CurrentLanguage, Tools.instanceRootDomain);
                            // Only the first returned kiosk entry is used; an empty or null result
                            // leaves kiosk unchanged.
                            List<jsonKiosk> kioskItems = oCon.getDataList<jsonKiosk>(Gem2GoHttpConnection.Gem2GoFunktion.KIOSKDETAIL.ToString(), new KeyValuePair<string, string>("detailonr", userSettingOnrCustomKiosk.ToString())).Result;
                            if (kioskItems != null && kioskItems.Any())
                            {
                                var oKioskItem = kioskItems.First();
                                kiosk = oKioskItem;
                            }
                        }
                        catch(Exception exError)
                        {
                            Log.Log("Error getting Playlist: " + exError.ToString());
                            // A failed load falls back to the photo slideshow mode.
                            kiosk = null;
                        }
                    }
                    // Called after the kiosk is loaded so its inactivityTime, if any, sets the
                    // first countdown.
                    resetIdleTimer();

            jsonKioskPlaylist currentPlayList = null;
                    // Cleared at loop start; the guard reads it to learn whether this loop is
                    // still running.
                    Tools.KioskEndTask = false;
                    while (!App.appIsSleeping && !Tools.KioskEndTask && Tools.areIdleTimer == loopIdleTimer)
                    {
                        // Slideshow mode: without a kiosk definition the screensaver is the first
                        // photo gallery.
                        if (kiosk == null)
                        {
                            // Prefix decrement fires exactly once per countdown: a value of 1
                            // becomes 0 and triggers, and later ticks see 0 and skip until
                            // resetIdleTimer sets it again.
                            if (Tools.idleTimeout > 0 && --Tools.idleTimeout == 0)
                            {
                                // Runs the gallery requests off the loop thread so the one-second
                                // tick continues while they load.
                                Task.Run(() =>
                                {
                                    bool success = false;

                                    // Uses the page's shared connection and takes only the first
                                    // gallery in the list.
                                    List<jsonFotogalerieListItem> galleries = instanceHttpConnection.getDataList<jsonFotogalerieListItem>(Gem2GoHttpConnection.Gem2GoFunktion.FOTOGALERIELIST.ToString()).Result;
                                    if (galleries != null && galleries.Any())
                                    {
                                        jsonFotogalerieListItem gallery = galleries.First();

                                        List<jsonFotogalerieListItem> fotoItems = instanceHttpConnection.getDataList<jsonFotogalerieListItem>(Gem2GoHttpConnection.Gem2GoFunktion.FOTOGALERIEDETAIL.ToString(),
                                            new KeyValuePair<string, string>("detailonr", gallery.onr),
                                            new KeyValuePair<string, string>("onrgnr", gallery.onrgnr)).Result;
                                        if (fotoItems != null && fotoItems.Any())
                                        {
                                            List<fotogalerieItem> fotoList = new List<fotogalerieItem>();
                                            // Photos without both a thumbnail and a full image are
                                            // skipped.
                                            foreach (jsonFotogalerieListItem oFoto in fotoItems)
                                                if (!String.IsNullOrEmpty(oFoto.thumbnail) && !String.IsNullOrEmpty(oFoto.foto))
                                                {
                                                    fotogalerieItem oItem = new fotogalerieItem();
                                                    oItem.loadFromJson(Tools.instanceConfig.Gnr, false, oFoto);
                                                    fotoList.Add(oItem);
                                                }
                                            if (fotoList.Any())
                                            {
                                                Log.Log("Starte Fotogalerie " + gallery.bez + " > " + fotoList.Count + " Fotos!");
                                                success = true;
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    if (Device.RuntimePlatform == Device.Android)
                                                    {
                                                        App.CloseKeyboard();
                                                    }

                                                    // A reduce factor below 1.0 is set back to 1.0 and
                                                    // the accessibility view is reloaded before the
                                                    // slideshow is shown.
                                                    if (LayoutSettings.reduzeFaktor < 1.0d)
                                                    {
                                                        LayoutSettings.reduzeFaktor = 1.0d;
                                                        MainPage_SwitchContent(this, new LoadContentEventArgs
                                                        {
                                                            Target = LoadContentEventArgs.SwitchTarget.BarriereFreiheitsView,
                                                            TypId = 1
                                                        });
                                                    }
                                                    else
                                                    {
                                                        cleanViewContainer(false);
                                                    }


                                                    // Opens the slideshow on the first photo with the
                                                    // whole list, marked as an idle-timer slideshow so
                                                    // it can be told apart from a user-opened gallery.
                                                    MainPage_SwitchContent(null, new fotogalerieDetailView.LoadContentFotogalerieEventArgs
                                                    {
                                                        SourceItemData = fotoList[0],
                                                        GalerieItems = fotoList,
                                                        IsIdleTimerSlideshow = true,
                                                        Target = LoadContentEventArgs.SwitchTarget.FullscreenFotoView
                                                    });
                                                    // Starts the 15-tick photo advance countdown used
                                                    // below.
                                                    resetNextFotoTimer();
                                                });
                                            }
                                        }

                                    }

                                    // With no usable gallery the countdown restarts, so the next
                                    // attempt comes after another full timeout; the check on 0
                                    // avoids overriding a countdown reset by a tap in the
                                    // meantime.
                                    if (!success && Tools.idleTimeout == 0)
                                    {
                                        resetIdleTimer();
                                    }
                                });
                            }

                            Log.Log("FotoTimer: " + Tools.nextFotoTimer.ToString());
                            // While the screensaver is active and the photo view is on top, the
                            // photo advances once every 15 ticks, e.g. 15 → 0 over fifteen
                            // one-second waits, then resets to 15.
                            if (Tools.idleTimeout == 0 && Tools.nextFotoTimer > 0 && --Tools.nextFotoTimer == 0
                                && rootGrid.Children.Last() is fotoView)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    (rootGrid.Children.Last() as fotoView).switchFoto(true, false);
                                });
                                resetNextFotoTimer();
                            }
                        }
                        else
                        {
                            // Playlist mode: the same one-shot trigger as above starts or advances
                            // the playlist.
                            if (Tools.idleTimeout > 0 && --Tools.idleTimeout == 0)
                            {
                                bool success = false;

                                try
                                {
                                    if (kiosk != null && kiosk.playlist != null)
                                    {
                                        // Only entries currently in their time window are played;
                                        // if none is, nothing is shown.
                                        if (kiosk.playlist.Any(a => a.isInTime))
                                        {
                                            if (currentPlayList != null)
                                            {
                                                bool switched = false;
                                                // Picks the next in-time entry after the current
                                                // one. With [A in, B out, C in] and current A the
                                                // result is C; with current C nothing follows, so it
                                                // falls back to the first in-time entry, A. If the
                                                // current entry is no longer in the list, IndexOf
                                                // returns -1 and the search covers the whole list.
                                                foreach (jsonKioskPlaylist playlistItem in kiosk.playlist.Skip(kiosk.playlist.IndexOf(currentPlayList) + 1))
                                                    if (playlistItem.isInTime)
                                                    {
                                                        currentPlayList = playlistItem;
                                                        switched = true;
                                                        break;
                                                    }

                                                if (!switched)
                                                    currentPlayList = null;
                                            }

                                            if (currentPlayList == null)
                                                currentPlayList = kiosk.playlist.Where(w => w.isInTime).FirstOrDefault();

                                            success = true;
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                // An already visible kiosk view just switches
                                                // playlist; otherwise the page content is cleared
                                                // and a kiosk view is opened.
                                                if (rootGrid.Children.Last() is kioskView)
                                                {
                                                    (rootGrid.Children.Last() as kioskView).initialize = false;
                                                    (rootGrid.Children.Last() as kioskView).SwitchPlaylist(currentPlayList, kiosk);
                                                }
                                                else
                                                {
                                                    if (Device.RuntimePlatform == Device.Android)
                                                    {
                                                        App.CloseKeyboard();
                                                    }

                                                    cleanViewContainer(false);
                                                    MainPage_SwitchContent(null, new kioskView.LoadContentKioskEventArgs
                                                    {
                                                        CurrentPlayList = currentPlayList,
                                                        Target = LoadContentEventArgs.SwitchTarget.KioskView
                                                    });
                                                }
                                            });
                                        }
                                    }

                                    if (!success && Tools.idleTimeout == 0)
                                    {
                                        // Without any playlist the loop is restarted, which
                                        // reloads the kiosk definition; the return ends this task,
                                        // since ResetIdleTimeout has already started a replacement
                                        // loop.
                                        if (kiosk == null || kiosk.playlist == null || !kiosk.playlist.Any())
                                        {
                                            ResetIdleTimeout();
                                            return;
                                        }
                                        else
                                            resetIdleTimer();

                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Log("Playlist Init: " + ex.ToString());
                                    // Any failure while starting the playlist restarts the whole
                                    // idle loop in the same way.
                                    ResetIdleTimeout();
                                    return;
                                }

                            }

                            // While the screensaver is active, the kiosk view gets one IdleTimer
                            // call per tick to drive its own timing.
                            if (Tools.idleTimeout == 0 && rootGrid.Children.Last() is kioskView)
                            {
                                try
                                {
                                    (rootGrid.Children.Last() as kioskView).IdleTimer();
                                }
                                catch (Exception ex)
                                {
                                    Log.Log("IdleTimer: " + ex.ToString());
                                    ResetIdleTimeout();
                                    return;
                                }
                            }
                        }

                        Log.Log("IdleTimer: " + Tools.idleTimeout.ToString());
                        // A null event means ResetIdleTimeout has ended this loop, so the wait is
                        // skipped and the loop condition fails at once. Otherwise the wait lasts
                        // up to 1 s, which sets the tick length used by every countdown above; a
                        // Set wakes it early.
                        if (Tools.areIdleTimer != null)
                        {
                            loopIdleTimer.WaitOne(1000);
                            loopIdleTimer.Reset();
                        }
                    }

                    // Tells the guard that this loop has ended, unless a newer loop has replaced it.
                    if (Tools.areIdleTimer == null || Tools.areIdleTimer == loopIdleTimer)
                        Tools.KioskEndTask = true;
                });                
            }
        }

        /// <summary>
        /// Ends the running idle loop and starts a new one with a fresh countdown. Setting
        /// KioskEndTask and signalling the event wakes the old loop, which then leaves its while
        /// condition. Nulling the event lets ResumeTasks create a new loop.
        /// </summary>
        public void ResetIdleTimeout()
        {
            if (Tools.areIdleTimer != null)
            {
                Tools.KioskEndTask = true;
                Tools.areIdleTimer.Set(); // Ende von Idlettimer
                if (taskIdleTimer != null)
                {
                    // Only the reference is dropped; the old task is not awaited and finishes on
                    // its own after the wake-up.
                    taskIdleTimer = null;
                }
            }
            Tools.areIdleTimer = null;
            ResumeTasks();
        }


        /// <summary>
        /// Starts, in kiosk mode only, a watchdog task that polls every 2 s and restarts the
        /// background tasks after the idle loop has ended, plus two repeating timers that are
        /// installed once per app run through flags in Tools.
        /// </summary>
        public void StartKioskGuard()
        {
            if (App.KioskGnr > 0)
            {
                Log.Log($"GUARD STARTED");
                // Fields are replaced before the new task starts; an older guard loop waiting on
                // the previous event keeps running on that event until it leaves its loop.
                taskGuard = null;
                areKioskGuard = null;
                areKioskGuard = new AutoResetEvent(false);
                try
                {
                    taskGuard = Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            int watchDog = 0;
                            while (!App.appIsSleeping && areKioskGuard != null)
                            {
                                Log.Log($"GUARD RUNNING {watchDog}");
                                // Each wait lasts up to 2 s, so five waits are about 10 s when
                                // nothing signals the event.
                                areKioskGuard.WaitOne(2000); // 2 Sekunden Watchdogsignal
                                watchDog++;
                                // After five waits the guard either restarts the tasks, if the
                                // idle loop has reported its end, or leaves its loop; the counter
                                // is reset only after a restart.
                                if (Tools.KioskEndTask)
                                {
                                    //Ende vom IdleTimer Task
                                    if (watchDog >= 5)
                                    {
                                        //Watchdog für den IdleTimer wird alle 10 Sec getriggert
                                        StopTasks(true);
                                        // StopTasks comes first so that ResumeTasks finds the
                                        // events null and creates new loops.
                                        ResumeTasks();
                                        watchDog = 0;
                                    }
                                }
                                else if (watchDog >= 5)
                                {
                                    //Watchdog-Error
                                    break;
                                }
                            }
                            Log.Log($"GUARD STOPPED");

                        }
                        catch (Exception exGuard)
                        {
                        }
                    });
                }
                catch (Exception ex) { }

                // The last-seen report is installed once, and only for a kiosk with a custom kiosk
                // id.
                if (!Tools.aliveTrigger && SqlDatabase.getSetting<int>(0, userSetting.SettingType.UserSettingOnrCustomKiosk, 0) > 0)
                {
                    Tools.aliveTrigger = true;
                    // TimeSpan(0, 0, 5, 0) is days, hours, minutes, seconds: every 5 minutes.
                    // Returning true keeps the timer repeating, also while the app sleeps; the
                    // sleep check only skips the work.
                    Device.StartTimer(new TimeSpan(0, 0, 5, 0), () =>
                    {
                        if (!App.appIsSleeping)
                        {
                            Task.Factory.StartNew(async () =>
                            {
                                // Starts at int.MinValue so that a failed settings read skips the
                                // report.
                                int Value = int.MinValue;
                                try
                                {
                                    Value = SqlDatabase.getSetting<int>(0, userSetting.SettingType.UserSettingOnrCustomKiosk, 0);
                                }
                                catch (Exception ex) { }

                                if (Value > 0)
                                {
                                    await instanceHttpConnection.setKioskLastSeen(Value, App.KioskGnr);
                                }
                            });
                        }
                        return true;
                    });
                }

                // The offline pre-fill is likewise installed once, and only for a custom kiosk.
                if (!Tools.preFillTrigger && SqlDatabase.getSetting<int>(0, userSetting.SettingType.UserSettingOnrCustomKiosk, 0) > 0)
                {
                    Tools.preFillTrigger = true;
                    // TimeSpan(0, 1, 0, 0, 0) is one hour; a run is skipped while the previous
                    // download is still running.
                    Device.StartTimer(new TimeSpan(0, 1, 0, 0, 0), () =>
                    {
                        if (!App.appIsSleeping)
                        {
                            if (App.offlineDownloader == null || !App.offlineDownloader.isRunning)
                            {
                                if (App.offlineDownloader == null)
                                {
                                    App.offlineDownloader = new OfflineDownloader();
                                }

                                App.offlineDownloader.CreateView(instanceHttpConnection);
                                App.offlineDownloader.DownloadFotos = true;
                                App.offlineDownloader.filterKachelList = false;

                                // Any running map download is cancelled and the downloader stopped
                                // before a new token is created, so the new run starts from a
                                // stopped state.
                                if (App.offlineDownloader.ctsMapDownload != null)
                                    App.offlineDownloader.ctsMapDownload.Cancel();
                                App.offlineDownloader.Stop();

                                App.offlineDownloader.ctsMapDownload = new CancellationTokenSource();

                                bool downloadMaps = false;
                                DateTime lastDownload = SqlDatabase.getSetting<DateTime>(0, userSetting.SettingType.UserSettingLastMapDownload, DateTime.MinValue);
                                // Maps are downloaded when none were ever fetched or the last
                                // fetch is more than 300 days old; the time is saved before the
                                // start, so a failed download is not retried until 300 days later.
                                if (lastDownload == DateTime.MinValue || lastDownload.AddDays(300) < DateTime.Now)
                                {
                                    downloadMaps = true;
                                    SqlDatabase.setSetting<DateTime>(0, userSetting.SettingType.UserSettingLastMapDownload, DateTime.Now);
                                }

                                // When maps are not due, double.MinValue is passed for both
                                // coordinates.
                                App.offlineDownloader.Start(false, downloadMaps ? Tools.instanceConfig.Latitude : double.MinValue, downloadMaps ? Tools.instanceConfig.Longitude : double.MinValue);
                            }
                        }
                        return true;
                    });
                }
            }
        }

        /// <summary>
        /// Returns the first item of the first timeline entry that has any items, skipping empty
        /// entries; e.g. timelines [empty, [x, y]] give x. Returns null when no entry has items.
        /// </summary>
        jsonKioskTimelineItem GetFirstTimelineItem(jsonKioskPlaylist playlist)
        {
            if (playlist.timeline != null && playlist.timeline.Any())
            {
                foreach (jsonKioskTimeline timelineItem in playlist.timeline)
                    if (timelineItem.timelineitem != null && timelineItem.timelineitem.Any())
                        return timelineItem.timelineitem.FirstOrDefault();
            }

            return null;

        }

        /// <summary>
        /// Test, ob der Beacon-Scanner aktiv ist und gegebenenfalls wird nach Rückfrage der Beacon-Screen angezeigt
        /// </summary>
        public void CheckResumeRedirect()
        {
            // The prompt is shown only while the beacon scanner task exists, no automatic switch
            // has happened, no popup is open and a connection exists.
            if (App.taskBeaconScanner != null && !App.autoSwitched && !App.PopUpVisible && instanceHttpConnection != null)
            {

                MainPageViewContainer container = null;
                if (viewContainers != null && viewContainers.Any())
                    container = viewContainers.Last();

                // No prompt when the top container is already the beacon list.
                if (container != null && container.Content != null && !(container.Content is beaconListView))
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        // Set before the dialog opens so repeated resume calls do not stack a
                        // second prompt.
                        App.PopUpVisible = true;
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblBeaconscanneraktiviert, DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Yes | App.MessageBoxButtons.No, App.MessageBoxButtons.Cancel | App.MessageBoxButtons.Ok), (sender, e) =>
                        {
                            // The confirming button differs by platform: Yes on the first two
                            // variants, Ok on the third, matching the button sets offered above.
                            if (e.ButtonClicked == DeviceExtensions.OnPlatform(App.MessageBoxButtons.Yes, App.MessageBoxButtons.Yes, App.MessageBoxButtons.Ok))
                            {
                                menuItem oItem = null;
                                // The beacon view is opened only if a menu tile with the
                                // beacon-list function exists; otherwise confirming does nothing.
                                oItem = instanceMenuItems.FirstOrDefault(x => x.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.BEACONVLIST);
                                if (oItem != null)
                                {
                                    MainPage_SwitchContent(this, new LoadContentEventArgs
                                    {
                                        Target = LoadContentEventArgs.SwitchTarget.GenericView,
                                        TargetFunktion = oItem.KachelFunktion,
                                        SourceItemData = oItem
                                    });
                                }
                            }
                            // Cleared after any button, so the prompt can appear again on a later
                            // resume.
                            App.PopUpVisible = false;
                        });
                    });
                }
            }
        }

        void resetNextFotoTimer()
        {
            Log.Log($"FotoTimer: Next");
            // 15 ticks of the idle loop, about 15 seconds per photo.
            Tools.nextFotoTimer = 15;
        }

        void resetIdleTimer()
        {
            Log.Log($"IdleTimer: RESET");
            // The kiosk's inactivityTime wins when positive; otherwise 300 ticks, about five
            // minutes at one tick per second.
            Tools.idleTimeout = (kiosk != null && kiosk.inactivityTime > 0) ? kiosk.inactivityTime : 300;
        }

        #region pushtoken

        /// <summary>
        /// Stores a tag locally and asks the push loop to send the whole tag list; deleting first
        /// keeps a re-added tag from being stored twice.
        /// </summary>
        void pushTagAdd(pushTags tag)
        {
            SqlDatabase.gemeindePushTagDel(tag);
            SqlDatabase.gemeindePushTagAdd(tag);

            // The flag is set even when the event is null, so a loop started later still picks up
            // the request.
            pushNeedResync = true;
            if (Tools.arePushTagSync != null)
                Tools.arePushTagSync.Set();
        }

        /// <summary>
        /// Stores the push setting; enabling it also starts AddStandardPushes on a new task, off
        /// the caller's thread.
        /// </summary>
        void setPushNews(bool enabled)
        {
            SqlDatabase.setSetting<bool>(0, userSetting.SettingType.PushEnabled, enabled);
            if (enabled)
                new TaskFactory().StartNew(() => AddStandardPushes());
        }

        /// <summary>
        /// A reset makes the next sync pass run even without a municipality, create a connection if
        /// none exists, and pass the reset flag to setPush once.
        /// </summary>
        void Favoriten_ResetAllPushes(object sender, EventArgs e)
        {
            pushNeedReset = true;
            pushNeedResync = true;
            if (Tools.arePushTagSync != null)
                Tools.arePushTagSync.Set();
        }

        /// <summary>
        /// A null tag skips the delete but still triggers a full resync of the stored tags.
        /// </summary>
        void pushTagDel(pushTags tag)
        {
            if (tag != null)
                SqlDatabase.gemeindePushTagDel(tag);

            pushNeedResync = true;
            if (Tools.arePushTagSync != null)
                Tools.arePushTagSync.Set();
        }
        #endregion
        #region overlays
        /// <summary>
        /// Wraps a view in a one-row, full-height grid inside an inner-layout container parked on
        /// the right, then pushes it onto the page's view stack and returns it.
        /// </summary>
        MainPageViewContainer getGenericInnerContentPage(string piwikPageTrackingName, string headTitle, ViewContainer innerContent, bool ViewStackClearParents = false)
        {
            var innerMainContainer = new MainPageViewContainer
            {
                ContentType = MainPageViewContainer.ViewContentType.InnerLayout,
                ParkPosition = MainPageViewContainer.ViewParking.Right,
                ViewStackClearParents = ViewStackClearParents,
                Content = new Grid
                { 
                    RowDefinitions =
                        {
                            new RowDefinition {Height = new GridLength(1, GridUnitType.Star)},
                        },
                    RowSpacing = 0,
                }
            };


            var content = (Grid)innerMainContainer.Content;

            // The view's back request goes through the same per-platform back handling as the
            // device button.
            innerContent.GoBack += (s, e) => SendBackButton();
            innerContent.SetPageTitle(headTitle);
            content.Children.Add(innerContent, 0, 0);

            // Tracking runs only when a page name is given.
            if (!String.IsNullOrEmpty(piwikPageTrackingName))
                Tools.piwikTracker.trackAction(null, piwikPageTrackingName, null);

            addViewContainer(innerMainContainer);

            // Bar buttons are restored only after the container has been added.
            innerContent.RestoreBarButtons();

            return innerMainContainer;
        }

        #endregion

        /// <summary>
        /// Routes a back request by platform: the first variant calls OnBackButtonPressed, the
        /// second and third do nothing, and the fourth, marked UWP, calls the base
        /// SendBackButtonPressed.
        /// </summary>
        protected void SendBackButton()
        {
            Xamarin.Forms.DeviceExtensions.OnPlatform(
                () => OnBackButtonPressed(),
                () => { },
                () => { },
                //UWP
                () => base.SendBackButtonPressed()
                );
        }
	}
}
