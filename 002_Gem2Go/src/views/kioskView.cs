/*
 * Plays a kiosk playlist in three stacked layers inside one AbsoluteLayout: a background photo at
 * the bottom, a pane area with two KioskLine panes in the middle, and a tappable overlay on top.
 * The constructor builds the layers and evaluates the overlay once. Each call to IdleTimer counts
 * as one tick: it first advances the overlay countdown, then the per-pane timers, and starts
 * LoadDetailData when a pane's timer runs out. LoadDetailData runs on a worker task. It picks the
 * in-time timeline, assigns timeline items to panes through SetTimelineLayout and SetTimeLineItem,
 * and advances them through NextTimelineItem. Layout changes are posted to the main thread, while
 * lines, currentTimeline, loading, initialize and kiosk.nextOverlayTimeout are shared between the
 * tick and the task.
 */
using FFImageLoading.Forms;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Gem2Go.views;
using Newtonsoft.Json;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.PDFViewer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Gem2Go.views
{
    public partial class kioskView : ViewContainer
    {
        /// <summary>
        /// Timelines of the active playlist, searched in list order; SwitchPlaylist replaces them.
        /// </summary>
        public List<jsonKioskTimeline> kioskTimelines;
        public event FotoClicked OnFotoClicked;
        jsonKioskPlaylist currentPlayList;
        gem2go.data.Gem2GoHttpConnection instanceHttpConnection;
        KioskAbsolutelayout alImgView;
        AbsoluteLayout alImgOverlay;
        CachedImageFF overlayImage;
        CachedImageFF StartImage;
        StackLayout slGemeindeName;
        AbsoluteLayout alBgImg;
        CachedImageFF bgImage;
        /// <summary>
        /// The constructor adds exactly two panes; index 0 is the top or left pane and index 1 the
        /// bottom or right pane in the two-pane layouts.
        /// </summary>
        public List<KioskLine> lines = new List<KioskLine>();
        /// <summary>
        /// Null means the next LoadDetailData pass must pick the first in-time timeline and lay it
        /// out; SwitchPlaylist resets it to null.
        /// </summary>
        jsonKioskTimeline currentTimeline = null;
        /// <summary>
        /// Set true only at the end of a complete LoadDetailData pass and set false when no in-time
        /// timeline is left; IdleTimer does nothing while it is false.
        /// </summary>
        public bool initialize = false;
        /// <summary>
        /// Written on the LoadDetailData task and read by IdleTimer, which can run on another
        /// thread, hence volatile.
        /// </summary>
        private volatile bool loading = false;
        jsonKiosk kiosk;
        public kioskView(gem2go.data.Gem2GoHttpConnection instanceHttpConnection, jsonKioskPlaylist CurrentPlayList, jsonKiosk kiosk)
        {

            lines.Add(new KioskLine());
            lines.Add(new KioskLine());
            this.instanceHttpConnection = instanceHttpConnection;
            kioskTimelines = CurrentPlayList.timeline;
            currentPlayList = CurrentPlayList;
            this.kiosk = kiosk;
            BackgroundColor = Color.Transparent;
            alImgView = new KioskAbsolutelayout();
            // With a background photo the pane area stays transparent so the photo shows through;
            // without one it is black.
            if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
            {
                alImgView.BackgroundColor = Color.Transparent;
            } else
            {
                alImgView.BackgroundColor = Color.Black;
            }
            alImgView.VerticalOptions = LayoutOptions.FillAndExpand;
            alImgView.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Bounds (0,0,1,1) with AbsoluteLayoutFlags.All make the layer fill its parent; the
            // same pattern is used for every full-size layer below.
            AbsoluteLayout.SetLayoutBounds(alImgView, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alImgView, AbsoluteLayoutFlags.All);

            alImgOverlay = new AbsoluteLayout();
            alImgOverlay.BackgroundColor = Color.Transparent;
            alImgOverlay.VerticalOptions = LayoutOptions.FillAndExpand;
            alImgOverlay.HorizontalOptions = LayoutOptions.FillAndExpand;
            AbsoluteLayout.SetLayoutBounds(alImgOverlay, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alImgOverlay, AbsoluteLayoutFlags.All);
            // Hidden until LoadOverlay reaches its display window.
            alImgOverlay.IsVisible = false;
            // Asks for image URLs sized to the current app container; shared by the overlay, start
            // and background images.
            ImageSourceValueConverter imgSource = new ImageSourceValueConverter() { PreferedWidth = (int)LayoutSettings.appContainerWidthCurrent, PreferedHeight = (int)LayoutSettings.appContainerHeightCurrent };

            // The overlay images are only created when a positive overlayTimeout is set, and
            // LoadOverlay checks the same condition, so overlayImage is null otherwise.
            if (kiosk != null && kiosk.overlayTimeout > 0)
            {
                overlayImage = new CachedImageFF(false, true, null, null) { Aspect = Aspect.Fill };
                if (kiosk.overlayFoto != null)
                {
                    overlayImage.UrlSource = imgSource.getResizedImageUrl(kiosk.overlayFoto, imgSource.PreferedWidth, imgSource.PreferedHeight, true);
                }
                overlayImage.AltText = "";

                StartImage = new CachedImageFF(false, true, null, null) { Aspect = Aspect.Fill };
                if (Tools.instanceConfig.StartImage != null)
                {
                    StartImage.UrlSource = imgSource.getResizedImageUrl(Tools.instanceConfig.StartImage, imgSource.PreferedWidth, imgSource.PreferedHeight, true);
                }
                StartImage.AltText = "";
                this.slGemeindeName = new StackLayout() { HorizontalOptions = LayoutOptions.CenterAndExpand };

                TextLabel tbGemeindeName = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelKioskGemeindeName);
                tbGemeindeName.Text = Tools.instanceConfig.HeaderTitle;
                this.slGemeindeName.Children.Add(tbGemeindeName);

                AbsoluteLayout.SetLayoutBounds(StartImage, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(StartImage, AbsoluteLayoutFlags.SizeProportional);

                // Centers the header title horizontally at a quarter of the height; -1 for width
                // and height lets it size to its content.
                AbsoluteLayout.SetLayoutBounds(slGemeindeName, new Rectangle(0.5, 0.25, -1, -1));
                AbsoluteLayout.SetLayoutFlags(slGemeindeName, AbsoluteLayoutFlags.PositionProportional);

                AbsoluteLayout.SetLayoutBounds(overlayImage, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(overlayImage, AbsoluteLayoutFlags.SizeProportional);

                // A fullscreen overlay shows the start image and header title beneath the overlay
                // image; otherwise only the overlay image is added, and LoadOverlay slides it in
                // and out.
                if (kiosk.fullscreenOverlay)
                {
                    alImgOverlay.Children.Add(StartImage);
                    alImgOverlay.Children.Add(this.slGemeindeName);
                }

                alImgOverlay.Children.Add(overlayImage);
            }
            // Tapping the overlay raises OnFotoClicked with the recognizer's CommandParameter cast
            // to KioskLoadEventArgs; that parameter is set to null just below, so handlers receive
            // null.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) =>
            {
                if (OnFotoClicked != null)
                    OnFotoClicked(this, (KioskLoadEventArgs)tgr.CommandParameter);
            };
            tgr.CommandParameter = null;
            alImgOverlay.GestureRecognizers.Add(tgr);

            // Children are, in order: the background layer (inserted at index 0 further down), the
            // pane area, and the overlay, which draws on top and catches the taps.
            AbsoluteLayout alImgContainer = new AbsoluteLayout();
            alImgContainer.Children.Add(this.alImgView);
            alImgContainer.Children.Add(this.alImgOverlay);
            Content = alImgContainer;

            // Each pane starts out filling the whole pane area; SetTimelineLayout later sets its
            // real bounds and visibility.
            foreach (var item in lines)
            {
                item.al = new AbsoluteLayout();
                item.al.VerticalOptions = LayoutOptions.FillAndExpand;
                item.al.HorizontalOptions = LayoutOptions.FillAndExpand;
                AbsoluteLayout.SetLayoutBounds(item.al, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(item.al, AbsoluteLayoutFlags.All);
                alImgView.Children.Add(item.al);
            }


            alBgImg = new AbsoluteLayout();


            bgImage = new CachedImageFF(false, true, null, null) { Aspect = Aspect.Fill };
            // The background image only gets a color and URL when the playlist has a photo;
            // otherwise the whole layer is hidden just below.
            if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
            {
                bgImage.BackgroundColor = currentPlayList.getColor();
                if (currentPlayList.hintergrundfoto != null)
                {
                    bgImage.UrlSource = imgSource.getResizedImageUrl(currentPlayList.hintergrundfoto, imgSource.PreferedWidth, imgSource.PreferedHeight, true);
                }
                bgImage.AltText = "";
            }

            AbsoluteLayout.SetLayoutBounds(bgImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(bgImage, AbsoluteLayoutFlags.SizeProportional);

            alBgImg.Children.Add(bgImage);

            AbsoluteLayout.SetLayoutBounds(alBgImg, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(alBgImg, AbsoluteLayoutFlags.All);
            alBgImg.IsVisible = !String.IsNullOrEmpty(currentPlayList.hintergrundfoto);
            ((AbsoluteLayout)Content).Children.Insert(0, alBgImg);

            // With initial true the countdown is not decremented. LoadDetailData is not started
            // here, so initialize stays false and IdleTimer returns at once until LoadDetailData
            // has been called.
            LoadOverlay(true);

        }

        /// <summary>
        /// Swaps in a new playlist on the existing layers instead of building a new view. It resets
        /// currentTimeline, re-evaluates the overlay, and reloads every pane.
        /// </summary>
        public void SwitchPlaylist(jsonKioskPlaylist CurrentPlayList, jsonKiosk kiosk)
        {
            GC.Collect();
            Logger.Log("Switching Playlist");
            kioskTimelines = CurrentPlayList.timeline;
            currentPlayList = CurrentPlayList;
            this.kiosk = kiosk;
            if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
            {
                alImgView.BackgroundColor = Color.Transparent;
            }
            else
            {
                alImgView.BackgroundColor = Color.Black;
            }

            if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
            {
                ImageSourceValueConverter imgSource = new ImageSourceValueConverter() { PreferedWidth = (int)LayoutSettings.appContainerWidthCurrent, PreferedHeight = (int)LayoutSettings.appContainerHeightCurrent };
                if (currentPlayList.hintergrundfoto != null)
                {
                    var urlSource = imgSource.getResizedImageUrl(currentPlayList.hintergrundfoto, imgSource.PreferedWidth, imgSource.PreferedHeight, true);
                    // The image is only reassigned when the URL changes, so a background shared by
                    // both playlists is not reloaded.
                    if (bgImage.UrlSource != urlSource)
                    {
                        bgImage.BackgroundColor = currentPlayList.getColor();
                        bgImage.UrlSource = urlSource;
                        bgImage.AltText = "";
                    }
                }
            }
            // Without a photo the previous background is hidden but keeps its old URL.
            alBgImg.IsVisible = !String.IsNullOrEmpty(currentPlayList.hintergrundfoto);
            // Forces LoadDetailData to choose the first in-time timeline of the new playlist and
            // to call SetTimelineLayout, which resets every pane's timer and item list.
            currentTimeline = null;

            LoadOverlay(true);
            // initial true loads each pane's first item without advancing through
            // NextTimelineItem.
            LoadDetailData(true);
        }

        /// <summary>
        /// One tick in a fixed order: the overlay countdown, then pane timers, then loading.
        /// Example: a pane whose item duration is 3 goes 3→2→1→0 over three ticks and is flagged on
        /// the third. Timers of 0 or -1 (no timeline) are never decremented.
        /// </summary>
        public void IdleTimer()
        {
            if (!initialize)
                return;

            // While the overlay is in its display window, the pane timers are frozen, so slides
            // resume where they stopped once it hides.
            if (LoadOverlay())
            {
                return;
            }

            Logger.Log("Time Overlay: " + kiosk?.nextOverlayTimeout.ToString());

            // While a load is still running, the pane timers wait for it to finish.
            if (loading)
                return;

            foreach (var item in lines)
            {
                Logger.Log("Time: " + item.nextTimer.ToString());

                if (item.nextTimer > 0)
                {
                    if (--item.nextTimer == 0)
                    {
                        item.loadNextItem = true;
                    }
                }
            }

            // Only flagged panes advance, but the whole pass, including the timeline-change check,
            // runs on a worker task.
            if (lines.Any(a => a.loadNextItem))
            {
                LoadDetailData();
            }

        }

        /// <summary>
        /// Returns true while the overlay is shown. Each non-initial call decrements
        /// nextOverlayTimeout. Example with overlayTimeout 10: values 0 to -4 show the overlay and
        /// return true for five ticks. At -5 neither branch matches, so false is returned and the
        /// overlay stays up. At -6 the counter resets to 10 and the overlay is hidden.
        /// </summary>
        private bool LoadOverlay(bool initial = false)
        {
            bool firstStart = initial;
            if (kiosk != null && kiosk.overlayTimeout > 0)
            {
                if (!firstStart)
                {
                    kiosk.nextOverlayTimeout--;
                }

                if (kiosk.nextOverlayTimeout <= 0 && kiosk.nextOverlayTimeout > -5)
                {
                    // Only starts showing when the overlay is hidden, so later ticks in the window
                    // do not restart the slide-in.
                    if (!alImgOverlay.IsVisible)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // The slide-in applies only to a non-fullscreen overlay on a
                            // non-initial call with animations enabled: the image starts one
                            // container height below and moves up over 1000 ms.
                            if (!kiosk.fullscreenOverlay && !firstStart && App.IsAnimationEnabled())
                            {
                                overlayImage.TranslationY = LayoutSettings.appContainerHeightCurrent;
                            }
                            alImgOverlay.IsVisible = true;
                            alImgOverlay.ForceLayout();
                            if (!kiosk.fullscreenOverlay && !firstStart && App.IsAnimationEnabled())
                            {
                                try
                                {
                                    overlayImage.TranslateTo(0, 0, 1000, Easing.Linear);
                                }
                                catch (Exception)
                                {
                                    // If starting the animation throws, the image is placed at its
                                    // final position and the overlay is shown without animation.
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (overlayImage != null && alImgOverlay != null)
                                        {
                                            overlayImage.TranslationY = 0;
                                            alImgOverlay.IsVisible = true;
                                            alImgOverlay.ForceLayout();
                                        }

                                    });
                                }
                            }
                        });
                    }
                    return true;
                }
                else if (kiosk.nextOverlayTimeout < -5)
                {
                    // Reset first, so the countdown for the next cycle starts from the full
                    // timeout on the following tick.
                    kiosk.nextOverlayTimeout = kiosk.overlayTimeout;

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!kiosk.fullscreenOverlay && App.IsAnimationEnabled() && overlayImage != null)
                        {
                            try
                            {
                                // The continuation may run off the main thread, so hiding the
                                // layer is posted back to it. The layer is hidden only after the
                                // slide-down finishes so the motion stays visible.
                                overlayImage.TranslateTo(0, LayoutSettings.appContainerHeightCurrent, 1000, Easing.Linear).ContinueWith((t) =>
                                {
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        if (alImgOverlay != null)
                                        {
                                            alImgOverlay.IsVisible = false;
                                            alImgOverlay.ForceLayout();
                                        }
                                    });

                                    return t.Result;
                                });
                            }
                            catch (Exception)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    if (alImgOverlay != null)
                                    {
                                        alImgOverlay.IsVisible = false;
                                        alImgOverlay.ForceLayout();
                                    }

                                });
                            }
                        }
                        else
                        {
                            // A fullscreen overlay, or one with animations disabled, is hidden at
                            // once.
                            if (alImgOverlay != null)
                            {
                                alImgOverlay.IsVisible = false;
                                alImgOverlay.ForceLayout();
                            }

                        }
                    });
                }
            }
            // False when no overlay is configured or the counter is outside the display window, so
            // IdleTimer goes on to the pane timers.
            return false;
        }

        public void LoadDetailData(bool initial = false)
        {
            // Set before the task starts so that a tick arriving first already skips the pane
            // timers; the finally block clears it even after an early return.
            loading = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                // First pass for a timeline: take the first one whose isInTime holds. If none
                // qualifies, initialize becomes false, Tools.idleTimeout is set to 1, and the
                // panes keep their previous state.
                if (currentTimeline == null)
                {
                    currentTimeline = kioskTimelines.Where(w => w.isInTime).FirstOrDefault();
                    if (currentTimeline == null)
                    {
                        initialize = false;
                        Tools.idleTimeout = 1;
                        return;
                    }

                    SetTimelineLayout();
                }

                // An initial load keeps each pane on its first item; otherwise panes whose timer
                // expired move forward.
                if (!initial)
                {
                    NextTimelineItem(lines);
                }

                // When every pane with a timeline has stopped, the next in-time timeline after the
                // current one is taken. The search does not wrap to the start of the list, and when nothing
                // follows, the same reset as above applies.
                if (lines.All(a => a.eStatus == KioskLine.Status.Stopped || a.eStatus == KioskLine.Status.NoTimeline) && lines.Any(a => a.eStatus == KioskLine.Status.Stopped))
                {
                    jsonKioskTimeline tempTimeline = null;
                    // Example: with timelines [A, B, C], current A and only C in time, the loop
                    // skips A, rejects B and picks C.
                    foreach (var item in kioskTimelines.Skip(kioskTimelines.IndexOf(currentTimeline) + 1))
                    {
                        if (item.isInTime)
                        {
                            tempTimeline = item;
                            break;
                        }
                    }

                    if (tempTimeline == null)
                    {
                        initialize = false;
                        Tools.idleTimeout = 1;
                        return;
                    }
                    currentTimeline = tempTimeline;

                    SetTimelineLayout();
                }

                // Panes marked Yes, because they got a new timeline item or this is an initial
                // load, have their item list loaded before anything is shown.
                foreach (var item in lines)
                {
                    if (initial || item.eLoadTimelineItem == KioskLine.LoadTimelineItem.Yes)
                    {
                        LoadTimelineItem(item);
                    }
                }

                // The flag is cleared after display so a pane is shown again only when its timer
                // next expires.
                foreach (var item in lines)
                {
                    if (item.loadNextItem)
                    {
                        ShowKioskItem(item);
                    }
                    item.loadNextItem = false;
                }

                // Reached only when the pass did not return early, which lets IdleTimer start
                // counting.
                initialize = true;
                }
                finally
                {
                    loading = false;
                }
            });

        }

        /// <summary>
        /// Advances every pane whose timer expired and whose items are loaded. When a pane's items
        /// run out, it moves to the pane's next timeline item, or marks the pane Stopped after the
        /// last one so LoadDetailData can switch timelines.
        /// </summary>
        private void NextTimelineItem(List<KioskLine> lines)
        {
            foreach (var item in lines)
            {
                // Reset on every pass, so a Yes lasts for only one LoadDetailData pass.
                item.eLoadTimelineItem = KioskLine.LoadTimelineItem.No;
                if (item.KioskItems != null && item.loadNextItem)
                {
                    // These functions show items in a grid of nrOfItemsPerLine × nrOfLines per
                    // page, so the pane steps a whole page at a time.
                    if (item.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Code_Barcode || item.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Kiosk_Datum || item.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Kiosk_Event || item.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Kiosk_Termine || item.funktion == Gem2GoHttpConnection.Gem2GoFunktion.Kiosk_Sportergebnisse)
                    {
                        if (item.currentTimelineItem.nrOfItemsPerLine > 1 || item.currentTimelineItem.nrOfLines > 1)
                        {

                            // Example: 2 items per line and 3 lines, current item at index 0:
                            // Skip(0 + 6) makes index 6 the first item of page 2.
                            item.CurrentKioskItem = item.KioskItems.Skip(item.KioskItems.IndexOf(item.CurrentKioskItem) + (item.currentTimelineItem.nrOfItemsPerLine * item.currentTimelineItem.nrOfLines)).FirstOrDefault();
                            item.currentPage++;
                        }
                        else
                        {
                            item.CurrentKioskItem = item.KioskItems.Skip(item.KioskItems.IndexOf(item.CurrentKioskItem) + 1).FirstOrDefault();
                        }    
                    }
                    else
                    {
                        item.CurrentKioskItem = item.KioskItems.Skip(item.KioskItems.IndexOf(item.CurrentKioskItem) + 1).FirstOrDefault();
                    }
                    // End of the pane's items: the page counter restarts and the next timeline
                    // item of the pane is chosen.
                    if (item.CurrentKioskItem == null)
                    {
                        item.currentPage = 1;
                        var tempTimelineItem = item.currentTimelineItemList.Skip(item.currentTimelineItemList.IndexOf(item.currentTimelineItem) + 1).FirstOrDefault();
                        if (tempTimelineItem == null)
                        {
                            // After the last timeline item the pane rewinds to its first one and
                            // becomes Stopped. Once no pane is Running, LoadDetailData moves to
                            // the next timeline.
                            item.currentTimelineItem = item.currentTimelineItemList.FirstOrDefault(); ;
                            item.eStatus = KioskLine.Status.Stopped;
                        }
                        else if (tempTimelineItem != item.currentTimelineItem)
                        {
                            item.currentTimelineItem = tempTimelineItem;
                        }
                        // Either way the pane's items must be loaded again for the chosen timeline
                        // item.
                        item.eLoadTimelineItem = KioskLine.LoadTimelineItem.Yes;
                    }
                    else
                    {
                        // Another item remains, so the countdown restarts with the duration of the
                        // current timeline item.
                        item.nextTimer = item.currentTimelineItem.duration;
                    }
                }
            }

        }

        /// <summary>
        /// A null list marks the pane NoTimeline with timer -1, so it is never loaded or counted
        /// down. A non-null list, even an empty one, makes the pane Running and flags it for
        /// loading and display. An empty list leaves currentTimelineItem null and the timer at -1.
        /// </summary>
        public void SetTimeLineItem(List<jsonKioskTimelineItem> timelineitem, KioskLine line)
        {
            line.currentTimelineItemList = timelineitem;
            line.currentTimelineItem = line.currentTimelineItemList != null ? line.currentTimelineItemList.FirstOrDefault() : null;
            line.nextTimer = line.currentTimelineItem != null ? line.currentTimelineItem.duration : -1;
            line.eStatus = timelineitem != null ? KioskLine.Status.Running : KioskLine.Status.NoTimeline;
            line.eLoadTimelineItem = timelineitem != null ? KioskLine.LoadTimelineItem.Yes : KioskLine.LoadTimelineItem.No;
            line.loadNextItem = (timelineitem != null);

        }

        /// <summary>
        /// Assigns the current timeline's items to the panes on the calling thread, then posts the
        /// pane geometry to the main thread. Every pane's content is cleared there before new items
        /// are shown.
        /// </summary>
        private void SetTimelineLayout()
        {
            switch (currentTimeline.layouttypid)
            {
                case (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.EinsMitZwei:
                case (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.ZweiMitEins:

                    for (var i = 0; i < lines.Count; i++) // nur 2 Zeilen im Gesamten
                    {
                        if (i == 0)
                        {
                            // The top pane takes items positioned Oben plus those whose
                            // positiontypid is int.MinValue; items with any other position besides
                            // Unten go to no pane.
                            SetTimeLineItem(currentTimeline.timelineitem.Where(w => w.positiontypid == (int)jsonKioskTimelineItem.PositionTyp.Oben || w.positiontypid == int.MinValue).ToList(), lines[i]);
                        }
                        else if (i == 1)
                        {
                            SetTimeLineItem(currentTimeline.timelineitem.Where(w => w.positiontypid == (int)jsonKioskTimelineItem.PositionTyp.Unten).ToList(), lines[i]);
                        }
                        else
                        {
                            SetTimeLineItem(null, lines[i]);
                        }
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        alImgView.Padding = alImgView.LayoutPadding = new Thickness(0, 0, 0, 0);
                        if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
                        {
                            // With a background photo the pane area gets 50 units of side padding
                            // and a top padding of 10.5% of the container height. For example, a
                            // height of 1920 gives (int)201.6 = 201. The bottom padding is 50,
                            // except 5 for portrait ZweiMitEins.
                            alImgView.Padding = alImgView.LayoutPadding = new Thickness(50, (int)(LayoutSettings.appContainerHeightCurrent * 0.105), 50, currentTimeline.layouttypid == (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.ZweiMitEins && !LayoutSettings.isKioskLandscape ? 5 : 50);
                        }

                        AbsoluteLayout.SetLayoutBounds(alImgView, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(alImgView, AbsoluteLayoutFlags.All);

                        for (var i = 0; i < lines.Count; i++)
                        {
                            lines[i].al.Children.Clear();
                            // Leaves a 5-unit gap between stacked panes: the bottom of pane 0 and,
                            // except for ZweiMitEins, the top of pane 1.
                            lines[i].al.Padding = new Thickness(0, i == 1 && currentTimeline.layouttypid != (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.ZweiMitEins ? 5 : 0, 0, i == 0 ? 5 : 0);

                            // In landscape the panes sit side by side at 45% width and full
                            // height. Proportional X of 0 and 1 aligns them to the left and right
                            // edges, leaving 10% between them.
                            if (LayoutSettings.isKioskLandscape)
                            {
                                lines[i].al.Padding = new Thickness(0, 0, 0, 0);
                                if (currentTimeline.layouttypid == (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.ZweiMitEins)
                                {
                                    AbsoluteLayout.SetLayoutBounds(lines[i].al, new Rectangle(i == 0 ? 0 : 1, 0.5, 0.45, 1));
                                }
                                else
                                {
                                    AbsoluteLayout.SetLayoutBounds(lines[i].al, new Rectangle(i == 0 ? 0 : 1, 0.5, 0.45, 1));
                                }
                            }
                            else
                            {

                                if (currentTimeline.layouttypid == (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.ZweiMitEins)
                                {
                                    // In portrait ZweiMitEins, pane 0 fills the full width of the
                                    // top half and pane 1 takes 56% of the width, aligned to the
                                    // bottom right. Other two-pane layouts stack two full-width
                                    // halves.
                                    AbsoluteLayout.SetLayoutBounds(lines[i].al, new Rectangle(i == 0 ? 0 : 1, i == 0 ? 0 : 1, i == 0 ? 1 : 0.56, 0.5));
                                }
                                else
                                {
                                    AbsoluteLayout.SetLayoutBounds(lines[i].al, new Rectangle(0, i == 0 ? 0 : 1, 1, 0.5));
                                }
                            }

                            AbsoluteLayout.SetLayoutFlags(lines[i].al, AbsoluteLayoutFlags.All);
                            // Only the first two panes are shown.
                            lines[i].al.IsVisible = i < 2;
                        }

                        alImgView.ForceLayout();
                    });
                    break;
                case (int)gem2go.data.json.jsonKioskTimeline.LayoutTyp.Eins:
                // Unknown layout types are handled like Eins: pane 0 gets every item of the
                // timeline and fills the pane area, and the other panes become NoTimeline and are
                // hidden.
                default:
                    for (var i = 0; i < lines.Count; i++)
                    {
                        SetTimeLineItem(i == 0 ? currentTimeline.timelineitem : null, lines[i]);
                    }

                    Device.BeginInvokeOnMainThread(() =>
                    {

                        alImgView.Padding = alImgView.LayoutPadding = new Thickness(0, 0, 0, 0);
                        if (!String.IsNullOrEmpty(currentPlayList.hintergrundfoto))
                        {
                            alImgView.Padding = alImgView.LayoutPadding = new Thickness(50, (int)(LayoutSettings.appContainerHeightCurrent * 0.105), 50, 50);
                        }

                        AbsoluteLayout.SetLayoutBounds(alImgView, new Rectangle(0, 0, 1, 1));
                        AbsoluteLayout.SetLayoutFlags(alImgView, AbsoluteLayoutFlags.All);

                        for (var i = 0; i < lines.Count; i++)
                        {
                            lines[i].al.Children.Clear();
                            lines[i].al.IsVisible = i == 0 ? true : false;
                            lines[i].al.Padding = new Thickness(0, 0, 0, 0);
                            AbsoluteLayout.SetLayoutBounds(lines[i].al, new Rectangle(0, 0, 1, 1));
                            AbsoluteLayout.SetLayoutFlags(lines[i].al, AbsoluteLayoutFlags.All);
                        }

                        alImgView.ForceLayout();

                    });

                    break;
            }

        }
    }

}
