/*
 * Extends the Xamarin.Forms Image with a file cache keyed by URL, plus optional pinch, pan and
 * double-tap zoom. Setting UrlSource starts a background task that shows the cached file if there
 * is one. If the file is missing, or its name is not yet in the static imagesTested set, the task
 * also adds the control to a static queue. A single worker task drains that queue, favouring
 * images inside kiosk, photo or map views and then visible main-page containers. It downloads
 * missing files through NativeFile, sets Source on the main thread and raises AfterLoading. Zoom
 * state lives in Scale and Anchor; each measure pass resets it, and panning moves the anchor
 * rather than translating the image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Net.Http;
using System.IO;
using System.Net;

using static gem2go.data.Logger;
using Gem2Go.views;
using static gem2go.data.FileInfo;
using Plugin.NFC;

namespace Gem2Go
{
    /// <summary>
    /// Instances share the static queue, worker task and tested-file set below, so one control's
    /// URL change can cause another queued control to be loaded first.
    /// </summary>
    public class CachedImage : Image
    {
        public bool enableLogging;
        /// <summary>
        /// Registered under the name "UrlSource", which is the name CachedImage_PropertyChanged
        /// compares against to trigger loading; it is one-way with a null default.
        /// </summary>
        public static readonly BindableProperty CacheUrlSource = BindableProperty.Create("UrlSource", typeof(string), typeof(CachedImage), null, BindingMode.OneWay);
        public static readonly BindableProperty AltTextProperty = BindableProperty.Create("AltText", typeof(string), typeof(CachedImage), null, BindingMode.OneWay);

        public string UrlSource
        {
            get
            {
                string url = (string)GetValue(CacheUrlSource);
                // A value that is neither empty nor absolute gets the instance root domain
                // prepended, so "img/a.png" becomes root + "/img/a.png". Null or empty yields ""
                // because concatenating null adds nothing.
                return (!(string.IsNullOrEmpty(url) || url.StartsWith("http")) ? Tools.instanceRootDomain + "/" : "") + url;
            }
            set { SetValue(CacheUrlSource, value); }
        }

        public String AltText
        {
            get
            {
                return (String)GetValue(AltTextProperty); ;
            }
            set
            {
                // The image joins the accessibility tree only when it has a non-empty name, so
                // clearing the text hides it from screen readers.
                AutomationProperties.SetIsInAccessibleTree(this, !String.IsNullOrEmpty(value));
                AutomationProperties.SetName(this, value);
                SetValue(AltTextProperty, value);
            }
        }

        /// <summary>
        /// Set when the worker finds the queue empty.
        /// </summary>
        private static bool cacheCleared = false;
        /// <summary>
        /// Static queue of controls waiting for the worker; it also serves as the lock guarding
        /// imageLoaderTask.
        /// </summary>
        private static List<CachedImage> imageLoaders = new List<CachedImage>();
        /// <summary>
        /// Non-null while a worker loop is running; the loop resets it under the lock when the
        /// queue drains, so the next enqueue starts a fresh worker.
        /// </summary>
        private static Task imageLoaderTask = null;
        /// <summary>
        /// File names already handled by the worker in this process. A file that is cached and
        /// listed here is shown from disk without queueing; error paths remove entries so the name
        /// is queued again.
        /// </summary>
        private static HashSet<string> imagesTested = new HashSet<string>();

        public CachedImage(bool EnableZoom = false, bool EnableDoubleTap = true)
        {
            // Non-iOS platforms get a default accessible name straight away; on iOS the image
            // stays outside the accessibility tree until AltText is set.
            if (Device.RuntimePlatform != Device.iOS)
            {
                AltText = AppResourceTexts.sprbild;
            }
            PropertyChanged += CachedImage_PropertyChanged;
            this.EnableZoom = EnableZoom;
            if (EnableZoom == true)
            {
                PinchGestureRecognizer pinchImage = new PinchGestureRecognizer();
                pinchImage.PinchUpdated += OnPinchUpdated;
                GestureRecognizers.Add(pinchImage);

                pan = new PanGestureRecognizer();
                pan.PanUpdated += OnPanUpdated;

                // On iOS the pan recognizer is attached only while zoomed in, added and removed by
                // OnTapped and the pinch completion; elsewhere it is always attached.
                if (Device.RuntimePlatform != Device.iOS)
                    GestureRecognizers.Add(pan);

                if (EnableDoubleTap)
                {
                    TapGestureRecognizer du = new TapGestureRecognizer() { NumberOfTapsRequired = 2 };
                    du.Tapped += OnTapped;
                    GestureRecognizers.Add(du);
                }

                // Start unzoomed and centred so the first pinch or tap has a known baseline.
                Scale = 1;
                TranslationX = TranslationY = 0;
                AnchorX = AnchorY = 0.5;
            }
        }

        // this event is useful in situations of device rotations.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Only zoomable images with a real width count. The first allocation just marks the
            // control as laid out; every later one raises OnOrientationChanged with the new size.
            if (width != -1 && EnableZoom == true)
            {
                if (initialLoaded == true)
                {
                    // in case the Width and/or Height of the Image changes because of an orientation change
                    if (OnOrientationChanged != null)
                        OnOrientationChanged(this, width, height);
                }
                initialLoaded = true;
            }
        }

        public delegate void FotoZoomed(object sender, bool zoomedIn);
        public event FotoZoomed OnFotoZoomed;

        public delegate void OrientationChanged(object sender, double Width, double Height);
        public event OrientationChanged OnOrientationChanged;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            // Each measure pass resets zoom to scale 1 with a centred anchor, so any relayout
            // undoes the user's zoom.
            if (EnableZoom == true)
            {
                Scale = 1;
                TranslationX = TranslationY = 0;
                AnchorX = AnchorY = 0.5;
            }
            return base.OnMeasure(widthConstraint, heightConstraint);
        }


        private void OnTapped(object sender, EventArgs e)
        {
            // Double tap toggles between scale 1 and scale 4. The duration is 250 ms when
            // animations are enabled and 0 otherwise, so the change is instant.
            if (Scale > 1)
            {
                this.ScaleTo(1, App.IsAnimationEnabled() ? 250u : 0u, Easing.CubicInOut);
                this.TranslateTo(0, 0, App.IsAnimationEnabled() ? 250u : 0u, Easing.CubicInOut);


                if (Device.RuntimePlatform == Device.iOS)
                    GestureRecognizers.Remove(pan);

                if (OnFotoZoomed != null)
                    OnFotoZoomed(this, false);
            }
            else
            {
                // The anchor is recentred first so the 4x zoom grows from the middle rather than
                // from where an earlier pan left it.
                AnchorX = AnchorY = 0.5;
                this.ScaleTo(4, App.IsAnimationEnabled() ? 250u : 0u, Easing.CubicInOut);

                if (Device.RuntimePlatform == Device.iOS)
                    GestureRecognizers.Add(pan);

                if (OnFotoZoomed != null)
                    OnFotoZoomed(this, true);
            }
        }

        /// <summary>
        /// Panning shifts the scale anchor rather than translating the view, so the zoomed image
        /// moves while the control stays in place; Completed and Canceled are ignored.
        /// </summary>
        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    // Stores the anchor as a pixel offset from the right and bottom edges. For
                    // example, Width 200 and AnchorX 0.5 give LastX 100.
                    LastX = (1 - AnchorX) * Width;
                    LastY = (1 - AnchorY) * Height;
                    break;
                case GestureStatus.Running:
                    // Dragging right moves the anchor left. With LastX 100, TotalX 50 and Width
                    // 200 this gives 1 - 150/200 = 0.25; the result is clamped to 0..1 so the
                    // anchor stays inside the image.
                    AnchorX = Clamp(1 - ((LastX + e.TotalX) / Width), 0, 1);
                    AnchorY = Clamp(1 - ((LastY + e.TotalY) / Height), 0, 1);
                    break;
            }
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            switch (e.Status)
            {
                case GestureStatus.Started:
                    // e.Scale is a per-update factor near 1, so its first value and the current
                    // Scale are kept as the baseline. The anchor jumps to the pinch centre.
                    LastScale = e.Scale;
                    StartScale = Scale;
                    AnchorX = e.ScaleOrigin.X;
                    AnchorY = e.ScaleOrigin.Y;
                    break;
                case GestureStatus.Running:
                    // Updates are accepted only if e.Scale differs from the previous one by at
                    // most 30% of it. With LastScale 1.0, 1.2 is taken (0.2 ≤ 0.3) and 1.5 is
                    // dropped as a spike.
                    if (e.Scale >= 0 &&
                            Math.Abs(LastScale - e.Scale) <= (LastScale * 1.3 - LastScale))
                    {
                        LastScale = e.Scale;
                        // The scale grows by the update's excess over 1, weighted by the scale at
                        // gesture start. With Scale 2, StartScale 2 and e.Scale 1.1 this gives 2 +
                        // 0.1·2 = 2.2.
                        var relScale = Scale + (e.Scale - 1) * StartScale;
                        // While the fingers are down, the scale may go past the 1..4 limits, down
                        // to 0.85 and up to 4.6; Completed animates it back inside.
                        Scale = Clamp(relScale, 0.85, 4.6);
                    }
                    break;
                case GestureStatus.Completed:
                    // Snaps back to MAX_SCALE or MIN_SCALE with a spring easing, or instantly when
                    // animations are off.
                    if (Scale > MAX_SCALE)
                        this.ScaleTo(MAX_SCALE, App.IsAnimationEnabled() ? 250u : 0u, Easing.SpringOut);
                    else if (Scale < MIN_SCALE)
                        this.ScaleTo(MIN_SCALE, App.IsAnimationEnabled() ? 250u : 0u, Easing.SpringOut);

                    // This keeps the iOS pan recognizer in step with the zoom state: it is
                    // attached when zoomed in and removed at scale 1 or below.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        if (Scale <= 1)
                            GestureRecognizers.Remove(pan);
                        else
                            GestureRecognizers.Add(pan);
                    }

                    // Listeners get true only when the scale is above 1.
                    if (OnFotoZoomed != null)
                        OnFotoZoomed(this, (Scale <= 1) ? false : true);
                    break;
            }
        }

        /// <summary>
        /// Returns minimum if the value is below it, maximum if above, and otherwise the value
        /// itself; a value equal to a bound is returned unchanged.
        /// </summary>
        T Clamp<T>(T value, T minimum, T maximum) where T : IComparable
        {
            if (value.CompareTo(minimum) < 0)
                return minimum;
            return ((value.CompareTo(maximum) > 0) ? maximum : value);
        }

        const Double MIN_SCALE = 1;
        const Double MAX_SCALE = 4;
        const Double OVERSHOOT = 0.15;

        /// <summary>
        /// StartScale and LastScale are pinch baselines from the Started event; LastX and LastY are
        /// the pan anchor offsets in pixels.
        /// </summary>
        Double StartScale, LastScale;
        Double LastX, LastY;

        /// <summary>
        /// Set from the constructor; it also gates the zoom resets in OnMeasure and
        /// OnSizeAllocated.
        /// </summary>
        public bool EnableZoom;
        bool initialLoaded;
        PanGestureRecognizer pan;

        #region loader

        public delegate void AfterLoadingEvent(object sender, EventArgs e);
        /// <summary>
        /// Raised from background threads, either the worker loop or the property-change task, not
        /// from the main thread.
        /// </summary>
        public event AfterLoadingEvent AfterLoading;


        #endregion

        /// <summary>
        /// Starts the shared worker only if none is running; all callers enqueue under the same
        /// lock before calling this.
        /// </summary>
        private void processImageQueu()
        {
            lock (imageLoaders)
            {
                if (imageLoaderTask != null)
                
                    return;
                
            }
            // The worker loops until the queue is empty. It reads and removes one control under
            // the lock and does the network and file work outside it.
            imageLoaderTask = new Task(async () =>
            {
                while (true)
                {
                    // return if the current image is up to date. No need to reload.
                    bool currentImageUpToDate = true;

                    bool breakImageLoop = false;
                    CachedImage img = null;
                    lock (imageLoaders)
                    {
                        // prio1Position is the queue index chosen so far (-1 means none yet). The
                        // three flags mark a kiosk, photo or map hit, which ends the scan.
                        int prioPosition = 0;
                        int prio1Position = -1;

                        bool prio1 = false;
                        bool prio2 = false;

                        bool prio3 = false;

                        // This scan picks the next image. By default it is the first one inside a
                        // MainPageViewContainer whose ParkPosition is None. An image inside a
                        // kioskView, fotoView, HuaweiMapViewRender or TorreviaMapViewRender ends the
                        // scan at once and is taken instead, even if an earlier candidate was
                        // found.
                        for (int y = 0; y < imageLoaders.Count; y++)
                        {
                            // The search walks up the visual tree from each queued image to find
                            // the first ancestor that decides its priority.
                            for (Xamarin.Forms.Element parent = imageLoaders[y].Parent; parent != null; parent = parent.Parent)
                            {
                                // Only the first image found in a MainPageViewContainer counts. If
                                // the container's ParkPosition is not Visible, the walk stops
                                // here, so ancestors above it are never checked for this image.
                                if (prio1Position < 0 && parent is MainPageViewContainer)
                                {
                                    if (((MainPageViewContainer)parent).ParkPosition != MainPageViewContainer.ViewParking.Visible) break;

                                    prio1Position = y;
                                    break;
                                }

                                // A kiosk ancestor replaces any earlier choice and ends the whole
                                // scan.
                                if (parent is kioskView)
                                {
                                    prio1Position = y;
                                    prio1 = true;
                                    break;
                                }

                                if (parent is fotoView)
                                {
                                    prio1Position = y;
                                    prio2 = true;
                                    break;
                                }

                                if (parent is HuaweiMapViewRender)
                                {
                                    prio1Position = y;
                                    prio3 = true;
                                    break;

                                }

                                if (parent is TorreviaMapViewRender)
                                {
                                    prio1Position = y;
                                    prio3 = true;
                                    break;
                                }
                            }

                            // Any of these hits ends the outer loop, so the first such image in
                            // queue order wins.
                            if (prio1 || prio2 || prio3)
                            {
                                break;
                            }
                        }

                        // With no candidate, the head of the queue is taken.
                        if (prio1Position < 0 || prio1Position >= imageLoaders.Count) prio1Position = 0;

                        if (imageLoaders.Count > 0)
                        {
                            // take the first image from the list:
                            img = imageLoaders[prio1Position];
                            imageLoaders.RemoveAt(prio1Position);
                        }
                        else
                        {
                            // Clearing the task under the same lock used for enqueueing means a
                            // later enqueue starts a new worker.
                            imageLoaderTask = null;
                            if (cacheCleared == false)
                            {
                                cacheCleared = true;
                            }
                            break;
                        }
                    }

                    if (img != null)
                    {
                        // An empty value here means the URL was null or empty, so the control is
                        // dropped without raising AfterLoading.
                        if (!string.IsNullOrEmpty(img.UrlSource))
                        {
                            if (img.UrlSource.ToUpper().Contains("MODE=O") && enableLogging)
                            {
                                Log.Invoke(">> MODE=O FOTO GEFUNDEN !?");
                            }

                            // The cache file name is derived from the control's current URL at
                            // dequeue time, not from the URL that was set when it was queued.
                            string fileName = img.GetFilename;
                            bool testImage = false;

                            lock (imagesTested)
                            {
                                testImage = imagesTested.Contains(fileName);
                            }

                            // check the server for a new image:
                            if (testImage == false)
                            {
                                // A cached preload image needs no network work, because its Source
                                // is never set.
                                if (img.imageFromCacheLoaded == true && img.PreLoadImage == true)
                                {
                                    if (enableLogging)
                                        Log.Invoke("Image already loaded and in preload procedure");
                                }
                                else
                                {
                                    try
                                    {
                                        DateTime uploadDate = DateTime.MinValue;

                                        var f = NativeFile.Invoke(StreamMode.Read, fileName, int.MinValue);

                                        // The server is contacted only when no cached file exists,
                                        // so an existing file is never refreshed by this loop.
                                        if (f.FileExists == false)
                                        {
                                            using (var clientHandler = new HttpClientHandler
                                            {
                                                AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
                                            })
                                            using (var httpClient = new HttpClient(clientHandler))
                                            using (var r = new HttpRequestMessage(HttpMethod.Get, new Uri(img.UrlSource)))
                                            {
                                                if (f.LastWriteTime != DateTime.MinValue)
                                                    r.Headers.IfModifiedSince = new DateTimeOffset(f.LastWriteTime);

                                                HttpResponseMessage response = await httpClient.SendAsync(r);
                                                if (response.IsSuccessStatusCode)
                                                {
                                                    // is it an image?
                                                    if (response.Content.Headers.Where(x => x.Key == "Content-Type" && x.Value.First().StartsWith("image")).Any())
                                                    {
                                                        int maxAge = int.MinValue;
                                                        // A Cache-Control max-age in whole seconds is passed
                                                        // on to the file writer; for example, max-age=3600
                                                        // gives 3600. Without it the value stays
                                                        // int.MinValue.
                                                        if (response.Headers.CacheControl != null && response.Headers.CacheControl.MaxAge.HasValue)
                                                        {
                                                            maxAge = (int)response.Headers.CacheControl.MaxAge.Value.TotalSeconds;
                                                        }
                                                        try
                                                        {
                                                            using (var c = await response.Content.ReadAsStreamAsync())
                                                            using (var fs = NativeFile.Invoke(StreamMode.Create, fileName, maxAge).FileStream)
                                                            {
                                                                await c.CopyToAsync(fs);
                                                            }
                                                            // A successful write marks the image as changed so
                                                            // the control is refreshed below.
                                                            currentImageUpToDate = false;
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            if (enableLogging)
                                                                Log.Invoke("Filesystem problem - could not read/write: " + ex.ToString());
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Network and file errors are only logged; the file name
                                        // is still recorded as tested below.
                                        if (enableLogging)
                                            Log.Invoke("LoadImageException: " + ex.Message);
                                    }
                                }

                                lock (imagesTested)
                                {
                                    // The name is recorded even when the download failed, so later
                                    // URL changes to the same file skip the network until an error
                                    // path removes it.
                                    imagesTested.Add(fileName);
                                }
                            }
                            // A control that did not show a cached copy on its own must be updated
                            // from disk now.
                            if (img.imageFromCacheLoaded != true)
                            {
                                currentImageUpToDate = false;
                            }

                            if (img.AfterLoading != null || currentImageUpToDate == false)
                            {
                                if (enableLogging)
                                    Log.Invoke("CachedImage: refresh=" + !currentImageUpToDate + " / " + fileName);
                            }

                            // update the control:
                            if (currentImageUpToDate == false && img.PreLoadImage == false)
                            {
                                try
                                {
                                    if (NativeFile.Invoke(StreamMode.Read, fileName, int.MinValue).FileExists)
                                    {
                                        // The stream factory runs lazily when the image decodes.
                                        // It copies the file into memory so the file handle is
                                        // closed before decoding.
                                        var download = ImageSource.FromStream(() =>
                                        {
                                            var ms = new MemoryStream();
                                            using (var fs = NativeFile.Invoke(StreamMode.Open, fileName, int.MinValue).FileStream)
                                            {
                                                fs.CopyTo(ms);
                                            }
                                            ms.Position = 0;
                                            return ms;
                                        });

                                        // Source must be set on the main thread; the assignment is
                                        // only posted, so AfterLoading below can fire before the
                                        // image is shown.
                                        Device.BeginInvokeOnMainThread(
                                            () =>
                                            {
                                                img.Source = download;
                                            });

                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (enableLogging)
                                        Log.Invoke("CachedImageException: " + ex.Message);
                                }
                            }

                            if (img.AfterLoading != null)
                            {
                                img.AfterLoading(img, new EventArgs());
                            }
                        }
                    }
                }
            });

            imageLoaderTask.Start();
        }



        public string GetFilename
        {
            get
            {
                return Regex.Replace(UrlSource.ToString(), "[^\\w]", "_") + ".img";
            }
        }

        #region load from server and disk (async stuff)

        /// <summary>
        /// Despite its name, this runs on a background thread. It builds a stream-backed source and
        /// posts only the Source assignment to the main thread.
        /// </summary>
        private void updateImgSource_OnMainThread()
        {
            var fileName = GetFilename;
            try
            {
                if (enableLogging)
                    Log.Invoke("CachedImge: local available " + fileName);

                var download = ImageSource.FromStream(() =>
                {
                    var ms = new MemoryStream();

                    try
                    {
                        // GetFilename is evaluated again when the stream is opened, so it reads
                        // the file for whatever URL the control has at that moment.
                        using (var fs = NativeFile.Invoke(StreamMode.Open, GetFilename, int.MinValue).FileStream)
                        {
                            fs.CopyTo(ms);
                        }

                        ms.Position = 0;
                    }
                    catch (Exception ex)
                    {
                        if (enableLogging)
                            Log.Invoke("CachedImageFromStreamException: " + ex.Message);
                    }

                    // If reading fails, an empty or partly filled stream is returned instead of
                    // throwing into the image loader.
                    return ms;
                });

                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        try
                        {
                            Source = download;
                        }
                        catch (Exception ex)
                        {
                            if (enableLogging)
                                Log.Invoke("CachedImageException: " + ex.Message);
                        }
                    });
            }
            catch (Exception ex)
            {
                if (enableLogging)
                    Log.Invoke("CachedImageException: " + ex.Message);

                // On failure the name is removed from the tested set and the cached flag is
                // cleared, so a later URL set queues the control for the worker again.
                lock (imagesTested)
                {
                    if (imagesTested.Contains(fileName))
                    {
                        imagesTested.Remove(fileName);
                    }
                }
                imageFromCacheLoaded = false;
            }
        }

        /// <summary>
        /// When true, the image is cached on disk but its Source is not set from the cache.
        /// </summary>
        public bool PreLoadImage;
        /// <summary>
        /// Set by the property-change task when a cached file exists; the worker reads it to decide
        /// whether the control still needs a refresh.
        /// </summary>
        private bool imageFromCacheLoaded = false;
        /// <summary>
        /// Every property change comes through here, but only a change of UrlSource starts loading,
        /// and that work runs on a separate task.
        /// </summary>
        private void CachedImage_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == CacheUrlSource.PropertyName)
            {
                Task.Factory.StartNew(() =>
                {
                    // try to load from local cache:
                    Uri outUri;
                    // UrlSource is absolute unless it is empty, because relative values are
                    // prefixed with the root domain.
                    if (Uri.TryCreate(UrlSource, UriKind.Absolute, out outUri))
                    {
                        string fileName = GetFilename;
                        imageFromCacheLoaded = false;
                        try {
                            // The cached file counts as loaded as soon as it exists on disk,
                            // before any bytes are read.
                            imageFromCacheLoaded = NativeFile.Invoke (StreamMode.Read, fileName, int.MinValue).FileExists;

                            // load local cached image if available:
                            if (imageFromCacheLoaded) {

                                if (PreLoadImage == false)
                                {
                                    // Of the four platform branches, the third delays 300 ms
                                    // before loading from disk and the fourth loads at once; the
                                    // first two do nothing.
                                    DeviceExtensions.OnPlatform(
                                        null,
                                        null,
                                        () =>
                                        {
                                            Task.Run(async () =>
                                            {
                                                await Task.Delay(300);
                                                updateImgSource_OnMainThread();
                                            });
                                        },
                                         () =>
                                         {
                                             updateImgSource_OnMainThread();
                                         }
                                    );
                                }
                            } else {
                                if (enableLogging)
                                    Log.Invoke("Datei nicht im cache (" + fileName +")!");
                            }
                        } catch (Exception ex) {
                            if (enableLogging)
                                Log.Invoke("CachedImageException: " + ex.Message);

                            // A failed cache check forgets the file name so the worker will check
                            // it again.
                            lock (imagesTested) {
                                if (imagesTested.Contains(fileName)) {
                                    imagesTested.Remove(fileName);
                                }
                            }
                        }

                        bool testImage;

                        lock (imagesTested)
                        {
                            testImage = !imagesTested.Contains(fileName);
                        }

                        if (enableLogging)
                            Log.Invoke("CachedImge: loaderqueu " + testImage + " / " + fileName);

                        // The control is queued if its file has not been tested yet or no cached
                        // copy exists. Otherwise it is already showing the cached file and only
                        // AfterLoading fires.
                        if (testImage || imageFromCacheLoaded == false)
                        {
                            lock (imageLoaders)
                            {
                                imageLoaders.Add(this);
                            }
                            processImageQueu();
                        }
                        else
                        {
                            if (AfterLoading != null)
                                AfterLoading(this, new EventArgs());
                        }
                    }
                    else
                    {
                        // An empty or unusable URL clears the image and still raises AfterLoading,
                        // so listeners are not left waiting.
                        if (AfterLoading != null)
                            AfterLoading(this, new EventArgs());

                        Device.BeginInvokeOnMainThread(
                                     () =>
                                     {
                                         Source = null;
                                     });
                    }
                });
            }
        }

        #endregion
    }
}
