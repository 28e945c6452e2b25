/*
 * Builds and drives an offline download screen. CreateView assembles the offline switch, a photo
 * switch, a progress bar with a stop icon and a start button. Start runs one background pass over
 * map search entries, filtered tile menu entries, optional base-map tiles and queued photos, with
 * the connection's ForceCaching turned on. DownloadListData walks list and detail data
 * recursively, turning each child record into a new menuItem and calling itself again, while
 * LoadImage preloads pictures. The worker writes the shared progress field, and UpdateProgress
 * copies it to the bar, ending the run through Stop once it reaches 1.
 */
using System;
using Gem2Go.views;
using gem2go.data;
using gem2go.data.json;
using static gem2go.data.sql.userSetting;
using Xamarin.Forms;
using gem2go.data.sql;
using static gem2go.data.sql.itemBase;
using System.Linq;
using FFImageLoading;
using FFImageLoading.Transformations;
using System.Threading.Tasks;
using System.Collections.Generic;
using MvvmHelpers;
using System.Threading;
using System.Text.RegularExpressions;

namespace Gem2Go
{
    /// <summary>
    /// Keeps the view, the connection and the run state across calls, so CreateView can hand back
    /// the same layout while a download continues in the background.
    /// </summary>
    public class OfflineDownloader
    {
        /// <summary>
        /// Read by PreFilterFunc. While true, only tile menu entries whose function is in that
        /// method's list are downloaded. While false, every stored entry is downloaded.
        /// </summary>
        public Boolean filterKachelList = true;
        public StackLayout slMain;
        public Grid gridMap;
        public StackLayout slDownloadMapdata;
        public Grid gridProgress;
        public Frame frame;
        private TextLabel tlDownloadMapdata;
        private PushSwitch swEnableFotos;
        private TextLabel lblEnableFotos;
        private GradientProgressBar progressBar;
        /// <summary>
        /// Cancelling this source ends both the worker loop in Start and the progress poll started
        /// by the tap handler. A new source is made for each run, so an older run's source is left
        /// cancelled.
        /// </summary>
        public CancellationTokenSource ctsMapDownload;
        /// <summary>
        /// Set from the photo switch. Start reads it to decide whether search-entry photos are
        /// queued, and LoadImage reads it whenever a caller does not force the download.
        /// </summary>
        public Boolean DownloadFotos = false;
        private Gem2GoHttpConnection connection;
        /// <summary>
        /// Fraction of the run from 0 to 1. The worker thread writes it and UpdateProgress reads
        /// it. A value of 1 or more makes the next UpdateProgress call finish the run.
        /// </summary>
        public float progress = 0;
        /// <summary>
        /// Set by the start tap and by Start, and cleared by Stop. While it is true, the offline
        /// switch handler keeps HTTP offline mode off.
        /// </summary>
        public Boolean isRunning = false;

        /// <summary>
        /// Expects a non-null mainConnection, because its Gnr and SprachId are read before anything
        /// else.
        /// </summary>
        public StackLayout CreateView(Gem2GoHttpConnection mainConnection)
        {
            // Reuses the built layout when the connection has the same Gnr and SprachId, so a
            // running download keeps its bar and state. Any other connection tears down the old
            // run and builds new controls.
            if (connection != null && connection.Gnr == mainConnection.Gnr && connection.SprachId == mainConnection.SprachId && slMain != null) return slMain;
            // Cancels the previous run before Stop resets the state. Stop still sees the old
            // connection, so it clears ForceCaching on that connection before the new one is
            // stored.
            if (ctsMapDownload != null) ctsMapDownload.Cancel();
            Stop();
            connection = mainConnection;

            slMain = new StackLayout();
            var gridOffline = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition {Height = GridLength.Auto },
                    new RowDefinition {Height = GridLength.Auto },
                }
            };
            var lblOfflineVerwenden = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblOfflineVerwenden.VerticalOptions = LayoutOptions.Center;
            lblOfflineVerwenden.Text = AppResourceTexts.lblAppOfflineVerwenden;
            gridOffline.Children.Add(lblOfflineVerwenden, 0, 0);

            PushSwitch swButton = new PushSwitch(null);
            swButton.VerticalOptions = LayoutOptions.Start;
            swButton.HorizontalOptions = LayoutOptions.Center;

            // The offline mode flag is stored under key 0, so it is shared by all connections. The
            // last-download time further down is stored under the connection's Gnr instead.
            if (SqlDatabase.getSetting<bool>(0, SettingType.OfflineMode))
            {
                swButton.IsSwitchOn = SwitchStatus.On;
            }
            else
            {
                swButton.IsSwitchOn = SwitchStatus.Off;
            }

            // Saves the new state every time it changes, but applies it to HttpRequest only when
            // no download runs. Otherwise it holds offline mode off, and Stop later applies the
            // saved value.
            swButton.OnSwitchStatusChanged += (object s, PushSwitchSwitchedEventArgs e) =>
            {
                SqlDatabase.setSetting(0, SettingType.OfflineMode, e.NewState);
                if (!isRunning) HttpRequest.EnableOfflineMode = e.NewState;
                else HttpRequest.EnableOfflineMode = false; // disable offline mode while downloaading data
            };

            gridOffline.Children.Add(swButton, 1, 0);

            lblEnableFotos = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            lblEnableFotos.VerticalOptions = LayoutOptions.Center;
            lblEnableFotos.Text = AppResourceTexts.lblOfflineFotosDownload;
            lblEnableFotos.IsVisible = false;
            gridOffline.Children.Add(lblEnableFotos, 0, 1);

            // Shown only while idle. The start tap hides the switch so the photo choice cannot
            // change in the middle of a run, and Stop and the stop tap show it again.
            swEnableFotos = new PushSwitch(null);
            swEnableFotos.VerticalOptions = LayoutOptions.Start;
            swEnableFotos.HorizontalOptions = LayoutOptions.Center;
            if (isRunning)
            {
                swEnableFotos.IsVisible = lblEnableFotos.IsVisible = false;
            }
            else
            {
                swEnableFotos.IsSwitchOn = (DownloadFotos ? SwitchStatus.On : SwitchStatus.Off);
                swEnableFotos.IsVisible = lblEnableFotos.IsVisible = true;
            }
            gridOffline.Children.Add(swEnableFotos, 1, 1);

            slMain.Children.Add(gridOffline);
            // Changes only the field. Start takes DownloadFotos into account when it builds its
            // photo queue at the start of a run, while LoadImage reads the field again on every
            // call.
            swEnableFotos.OnSwitchStatusChanged += (object s, PushSwitchSwitchedEventArgs e) =>
            {
                DownloadFotos = e.NewState;
            };

            gridMap = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions = {
                    new ColumnDefinition {Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions = {
                    new RowDefinition{Height = GridLength.Auto },
                    new RowDefinition{Height = GridLength.Auto },
                    new RowDefinition{Height = GridLength.Auto }
                },
                RowSpacing = 20
            };

            slDownloadMapdata = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };

            tlDownloadMapdata = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
            tlDownloadMapdata.Text = AppResourceTexts.lblDownloadMapdata;

            // Holds UTC ticks written by UpdateProgress. A value of 0 or less means no finished
            // download for this Gnr yet, so the label text stays without a date.
            var lastOfflineDownload = SqlDatabase.getSetting<long>(connection.Gnr, SettingType.OfflineMapDownload);
            if (lastOfflineDownload > 0)
            {
                // The ticks are read back as UTC and converted to local time for display. A run
                // finished at 10:00 UTC shows as 12:00 in a zone two hours ahead, formatted
                // day.month.year.
                var last = (new DateTime(lastOfflineDownload, DateTimeKind.Utc));
                tlDownloadMapdata.Text += " (" + AppResourceTexts.lblLast + ": " + last.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss") + ")";
            }
            slDownloadMapdata.Children.Add(tlDownloadMapdata);

            var labelList = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListSubItem);
            labelList.Text = AppResourceTexts.lblAppOfflineVerwendenDescription;


            slDownloadMapdata.Children.Add(labelList);

            // A wide column for the bar and an auto-sized column for the stop icon. The grid is
            // shown only while a run is active.
            gridProgress = new Grid()
            {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto }
                },
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 30,
            };
            var slProgress = new StackLayout();
            progressBar = new GradientProgressBar()
            {
                Percentage = 0,
            };
            progressBar.BarBackgroundColor = Color.LightGray;
            progressBar.CornerRadius = 5;
            progressBar.GradientStartColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ImageBorderColor);
            progressBar.GradientEndColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ImageBorderColor);
            progressBar.HeightRequest = 30;
            progressBar.TextColor = Color.White;
            progressBar.AlternativeTextColor = Color.Black;
            progressBar.FontSize = 18;
            progressBar.VerticalOptions = LayoutOptions.Center;
            slProgress.Children.Add(progressBar);
            gridProgress.Children.Add(progressBar, 0, 0);
            var iconPause = new FontAwesomeIconTextLabel();
            iconPause.CustomFont = TextLabel.FontStyle.FontAwesomeRegular;
            // The icon size follows the container height. A 1000-unit tall container gives a font
            // size of 41.
            iconPause.CustomFontSize = LayoutSettings.appContainerHeight * 0.041;
            iconPause.VerticalOptions = LayoutOptions.Center;
            iconPause.Text = FontAwesome.FAStopCircle;
            iconPause.TextColor = LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ColorAction);
            iconPause.AltText = AppResourceTexts.lblSnStop;
            gridProgress.Children.Add(iconPause, 1, 0);
            slMain.Children.Add(gridProgress);

            frame = new Frame();
            frame.BackgroundColor = Color.LightGray;
            var slDownloadButton = new StackLayout();
            slDownloadButton.Orientation = StackOrientation.Horizontal;
            frame.WidthRequest = LayoutSettings.appContainerWidth * 0.95;
            var iconRating5 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelRatingSolidStar);
            iconRating5.Text = FontAwesome.FADownload;
            // Shrinks the download icon relative to the label layout's size. A base size of 30
            // becomes 20 on iOS and 15 on other platforms, and the label next to it copies the
            // result.
            iconRating5.CustomFontSize = iconRating5.CustomFontSize / (Xamarin.Forms.Device.RuntimePlatform == "iOS" ? 1.5 : 2);
            slDownloadButton.Children.Add(iconRating5);
            var lblRating5 = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
            lblRating5.CustomFontSize = iconRating5.CustomFontSize;
            lblRating5.Text = AppResourceTexts.lblDownloadStart;
            slDownloadButton.Children.Add(lblRating5);
            slDownloadButton.HorizontalOptions = LayoutOptions.Center;
            frame.Content = slDownloadButton;

            // Initial idle state: the start button is visible and the progress row is hidden. Stop
            // and the stop tap restore this same pair.
            frame.IsVisible = true;
            gridProgress.IsVisible = false;

            var downloadGestureRecognizer = new TapGestureRecognizer();
            // Ignores taps while a run is active, so a second tap cannot start a parallel run.
            downloadGestureRecognizer.Tapped += (s, e) =>
                {
                    if (!isRunning)
                    {
                        swEnableFotos.IsVisible = lblEnableFotos.IsVisible = false;
                        // Replaces any leftover token source before Start runs. Start captures
                        // ctsMapDownload as its own token, so the new source must exist first or
                        // StartNew would fail on a null source.
                        if (ctsMapDownload != null) ctsMapDownload.Cancel();
                        ctsMapDownload = new CancellationTokenSource();
                        isRunning = true;
                        progressBar.Percentage = 0;
                        // Called without coordinates, so lat and lng keep double.MinValue and no
                        // base-map tiles are queued from this button.
                        this.Start();
                        // Passes UpdateProgress, 500 and the new run's token to
                        // App.SetIntervalAsync, so the progress poll is tied to the same
                        // cancellation as the worker.
                        App.SetIntervalAsync(UpdateProgress, 500, ctsMapDownload.Token);

                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            frame.IsVisible = false;
                            gridProgress.IsVisible = true;
                        });
                    }
                };
            frame.GestureRecognizers.Add(downloadGestureRecognizer);

            var pauseGestureRecognizer = new TapGestureRecognizer();
            // Cancels the current run at once, then restores the idle controls and the offline
            // settings on the main thread through Stop.
            pauseGestureRecognizer.Tapped += (s, e) =>
            {
                if (ctsMapDownload != null) ctsMapDownload.Cancel();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    swEnableFotos.IsSwitchOn = (DownloadFotos ? SwitchStatus.On : SwitchStatus.Off);
                    swEnableFotos.IsVisible = lblEnableFotos.IsVisible = true;
                    frame.IsVisible = true;
                    gridProgress.IsVisible = false;
                    this.Stop();
                });
            };
            iconPause.GestureRecognizers.Add(pauseGestureRecognizer);

            gridMap.Children.Add(slDownloadMapdata, 0, 0);
            gridMap.Children.Add(gridProgress, 0, 1);
            gridMap.Children.Add(frame, 0, 2);
            slMain.Children.Add(gridMap);

            return slMain;
        }

        /// <summary>
        /// Takes the finish path only once progress reaches 1. This happens when the worker finds
        /// all queues empty, and Stop also sets progress to 1 after a cancellation. Below 1, only
        /// the bar value changes.
        /// </summary>
        public void UpdateProgress()
        {
            if (progressBar != null)
            {
                progressBar.Percentage = progress;
                if (progressBar.Percentage >= 1)
                {
                    // Cancelling here ends the worker loop at its next check and stops the
                    // progress poll, so the finish path runs once per run.
                    if (ctsMapDownload != null) ctsMapDownload.Cancel();
                    progressBar.Percentage = 0;

                    // Stores the finish time as UTC ticks under the connection's Gnr. CreateView
                    // reads this value back to show the last download time.
                    SqlDatabase.setSetting(connection.Gnr, SettingType.OfflineMapDownload, DateTime.UtcNow.Ticks);

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        tlDownloadMapdata.Text = AppResourceTexts.lblDownloadMapdata;
                        // The label reads the clock a second time, so the shown time can differ
                        // from the stored ticks by the short delay before the main thread runs
                        // this code.
                        var last = new DateTime(DateTime.UtcNow.Ticks, DateTimeKind.Utc);
                        tlDownloadMapdata.Text += " (" + AppResourceTexts.lblLast + ": " + last.ToLocalTime().ToString("dd.MM.yyyy HH:mm:ss") + ")";
                        this.Stop();
                    });
                }
            }

        }

        /// <summary>
        /// Each control is checked for null because CreateView calls Stop before the view is built
        /// for the first time. In that case only the connection block and the two fields below take
        /// effect.
        /// </summary>
        public void Stop()
        {
            if (swEnableFotos != null)
            {
                swEnableFotos.IsSwitchOn = (DownloadFotos ? SwitchStatus.On : SwitchStatus.Off);
                swEnableFotos.IsVisible = lblEnableFotos.IsVisible = true;
            }
            if (frame != null)
            {
                frame.IsVisible = true;
            }
            if (gridProgress != null)
            {
                gridProgress.IsVisible = false;
            }

            if (connection != null)
            {
                // Puts back the offline mode the user saved, which Start and the switch handler
                // held off during the run. ForceCaching is cleared on the same connection that
                // Start set it on.
                HttpRequest.EnableOfflineMode = SqlDatabase.getSetting<bool>(0, SettingType.OfflineMode);
                connection.ForceCaching = false;
            }

            isRunning = false;
            // Progress is set to 1, the same value a finished run reaches.
            progress = 1;
        }

        /// <summary>
        /// Caller precondition: ctsMapDownload must already hold the source for this run, and
        /// connection must be set. Passing lat and lng adds base-map tiles within about 5 km of
        /// that point. With showPopup false, the worker finishes the run itself through
        /// UpdateProgress.
        /// </summary>
        public void Start(Boolean showPopup = true, double lat = double.MinValue, double lng = double.MinValue)
        {
            // Downloads go through the caching connection with offline mode off, so each request
            // reaches the server. Stop reverses both settings.
            connection.ForceCaching = true;
            HttpRequest.EnableOfflineMode = false; // disable offline mode while downloaading data

            isRunning = true;
            progress = 0;
            // The run keeps its own token source, so a later start cannot keep this loop going.
            var cts = ctsMapDownload;

            // StartNew with an async delegate returns a Task of Task. Unwrap yields the inner
            // task, so an exception inside the loop reaches the fault handler below. If the token
            // is already cancelled, the delegate never runs and the handler sees a cancelled task,
            // not a faulted one.
            Task.Factory.StartNew(async delegate
            {
                List<jsonDataList> dataListFoto = new List<jsonDataList>();
                Stack<BaseMapTileProvider.Tile> tilesQueue = new Stack<BaseMapTileProvider.Tile>();
                Stack<jsonSuche> searchItemsQueue = new Stack<jsonSuche>();
                Stack<menuItem> dataListQueue = new Stack<menuItem>();
                Stack<jsonDataList> dataFotoQueue = new Stack<jsonDataList>();

                // Result blocks this worker thread until the search list arrives. Nothing on the
                // UI thread waits on it.
                var searchItems = connection.getDataList<jsonSuche>("suchekarte", null).Result;

                if (searchItems != null)
                {
                    searchItemsQueue = new Stack<jsonSuche>(searchItems);
                    // Photos of search entries are queued only when DownloadFotos is on, but map
                    // icons are always queued. Both queued kinds are later loaded with
                    // forceDownload set, so the photo switch is not checked again for them.
                    if (DownloadFotos) dataListFoto.AddRange(searchItemsQueue.Where(w => !string.IsNullOrEmpty(w.foto)).Select(s => new jsonDataList() { foto = s.foto }).Distinct().ToList());
                    dataListFoto.AddRange(searchItemsQueue.Where(w => !string.IsNullOrEmpty(w.mapicon)).Select(s => new jsonDataList() { foto = s.mapicon }).Distinct().ToList());
                }

                List<menuItem> dataItems = SqlDatabase.gemeindeKachelGetList(connection.Gnr);

                if (dataItems != null)
                {
                    // Entries are read from the local database for this Gnr and narrowed by
                    // PreFilterFunc, so only the listed tile functions count toward the work
                    // total.
                    dataItems = dataItems.Where(w => PreFilterFunc(w)).ToList();
                    dataListQueue = new Stack<menuItem>(dataItems);
                }

                if (dataListFoto.Any())
                {
                    dataFotoQueue = new Stack<jsonDataList>(dataListFoto);
                }

                string baseMapUrl = AppResourceTexts.basemapUrl;
                tilesQueue = new Stack<BaseMapTileProvider.Tile>() { };

                if(lat != double.MinValue && lat != double.NaN && lng != double.MinValue && lng != double.NaN)
                {
                    // Destination points 5 km from the centre on bearings 45 (north-east) and 225
                    // (south-west). They become the north-east and south-west corners of the tile
                    // box, stored in the row order GetTiles expects.
                    var maxUpperLeft = MaxLatLongOnBearing(lat, lng, 45, 5);
                    var maxLowerRight = MaxLatLongOnBearing(lat, lng, 225, 5);
                    double[,] gemeindebereicheList = new double[,] { { maxLowerRight.Longitude, maxLowerRight.Latitude }, { maxUpperLeft.Longitude, maxUpperLeft.Latitude } };
                    // Zoom levels 8 through 16 are covered, so most tiles come from the deepest
                    // levels, where each tile spans the smallest area.
                    tilesQueue = new Stack<BaseMapTileProvider.Tile>(new BaseMapTileProvider().GetTiles(gemeindebereicheList, 8, 16));
                }

                // Total work units used as the progress denominator. Example: 40 tiles, 10 search
                // entries, 3 tiles weighted 5 each and 7 photos give 40 + 10 + 15 + 7 = 72.
                Int32 bound = tilesQueue.Count + searchItemsQueue.Count + dataListQueue.Count * 5 + dataFotoQueue.Count;
                // curr counts work units already done and bound is the total, so progress stays
                // below 1 while any queue holds an item.
                Int32 curr = 0;
                var popupShown = false;
                // Each pass handles one item from the first non-empty queue: tiles, then search
                // entries, then menu entries, then photos. The stacks pop in reverse order of
                // insertion.
                while (!cts.IsCancellationRequested)
                {
                    if (tilesQueue != null && tilesQueue.Any())
                    {
                        var tile = tilesQueue.Pop();
                        // The base map URL template gets the tile's zoom, column and row in place
                        // of {z}, {x} and {y}. Tile z=12, x=2200, y=1400 replaces them with 12,
                        // 2200 and 1400.
                        App.SaveImage(baseMapUrl.Replace("{z}", tile.z + "").Replace("{x}", tile.x + "").Replace("{y}", tile.y + ""));
                        // Post-increment, so progress uses the count before this step. The first
                        // tile reports 0/72, and the last single step reports 71/72, never 1.
                        progress = (float)curr++ / (float)bound;

                    }
                    else if (searchItemsQueue != null && searchItemsQueue.Any())
                    {
                        // A search entry expands into a detail download through DownloadMapData,
                        // which may trigger many nested requests but counts as one unit.
                        DownloadMapData(searchItemsQueue.Pop());
                        progress = (float)curr++ / (float)bound;

                    }
                    else if (dataListQueue != null && dataListQueue.Any())
                    {
                        DownloadListData(dataListQueue.Pop());
                        // Each tile advances the count by 5 instead of 1, because it can expand
                        // into many recursive requests. It counts 5 in the total as well.
                        curr = curr + 5;
                        progress = (float)curr / (float)bound;

                    }
                    else if (dataFotoQueue != null && dataFotoQueue.Any())
                    {
                        // Photos are loaded last, after every list download, so the icons and
                        // photos collected from search entries are fetched only once the data has
                        // been saved.
                        LoadImage(dataFotoQueue.Pop().foto, true, true);
                        progress = (float)curr++ / (float)bound;

                    }
                    else
                    {
                        // With every queue empty, the loop keeps turning and setting progress to 1
                        // until its token is cancelled. The poller's UpdateProgress does this when
                        // a popup is shown. Without a popup, the direct UpdateProgress call does
                        // it on this thread.
                        progress = 1f;
                        // popupShown makes the finish message appear only once per run, even
                        // though this branch repeats until cancellation arrives.
                        if (popupShown == false & showPopup) Device.BeginInvokeOnMainThread(() => { App.GetMessageBoxDialog(AppResourceTexts.dlgTitleNote, AppResourceTexts.lblDownloadFinished, App.MessageBoxButtons.Ok, null); });
                        popupShown = true;
                        if (!showPopup) UpdateProgress();
                    }
                    Logger.Log("Download running");
                }
                // Reached only after cancellation, so a stopped run also ends with progress 1; a run
                // that a later start replaced leaves the progress to the new run.
                if (cts == ctsMapDownload) progress = 1f;
                Logger.Log("Download finished!!");
            }, ctsMapDownload.Token).Unwrap().ContinueWith(t =>
            {
                // A failed run is logged and ended like a stopped one.
                if (t.IsFaulted)
                {
                    // Logs the full exception and cancels this run's own token, so its progress
                    // poll stops too. The idle state is restored only when ctsMapDownload is still
                    // this run's source, so a newer run is not reset.
                    Logger.Log("Download error: " + t.Exception.ToString());
                    cts.Cancel();
                    if (cts == ctsMapDownload) Device.BeginInvokeOnMainThread(() => this.Stop());
                }
            });
            
        }

        /// <summary>
        /// Always returns true. Does nothing for an empty url, or when neither forceDownload nor
        /// DownloadFotos is set. Otherwise it blocks the calling thread until the preload of the
        /// chosen URL completes or fails.
        /// </summary>
        public bool LoadImage(String url, Boolean isIcon = false, Boolean forceDownload = false, String resizedUrl = null)
        {
            if (!string.IsNullOrEmpty(url) && (forceDownload || DownloadFotos))
            {
                Boolean loading = true;
                CachedImageFF img = null;
                // Waits in a loop until the preload continuation sets loading to false. Because
                // the request is issued only while img is null, the loop sends one request and
                // then only waits.
                while (loading)
                {
                    try
                    {
                        if (img == null)
                        {
                            img = new CachedImageFF(false, true);
                            var resize = new ImageSourceValueConverter()
                            {
                                PreferedWidth = (int)LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ListImage),
                                PreferedHeight = (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.ListImage)
                            };
                            // A relative path gets the instance root domain and a slash in front.
                            // For example, "bilder/a.jpg" becomes the root domain followed by
                            // "/bilder/a.jpg". A full http or https URL is left as it is.
                            url = ((!string.IsNullOrEmpty(url) && !url.StartsWith("http")) ? (Tools.instanceRootDomain + "/") : "") + url;
                            // An explicit resizedUrl takes priority. Otherwise a URL containing
                            // mode=o (any case) is resized to the container width and the detail
                            // image height, and one containing mode=t to the list image size. Any
                            // other URL is loaded unchanged.
                            if (!string.IsNullOrEmpty(resizedUrl))
                            {
                                url = resizedUrl;
                            }
                            else if (url.ToLower().Contains("mode=o"))
                            {
                                url = resize.getResizedImageUrl(url, (int)LayoutSettings.appContainerWidth, (int)LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailImage));
                            }
                            else if (url.ToLower().Contains("mode=t"))
                            {
                                url = resize.getResizedImageUrl(url, resize.PreferedWidth, resize.PreferedHeight);
                            }
                            // Icons stay cached for 365 days and other images for 7. ContinueWith
                            // runs whether the preload succeeds or fails, so the wait loop ends in
                            // both cases.
                            ImageService.Instance.LoadUrl(url, (isIcon ? TimeSpan.FromDays(365) : TimeSpan.FromDays(7))).PreloadAsync().ContinueWith(t =>
                            {
                                loading = false;
                            });
                        }
                    }
                    catch (Exception)
                    {
                        // An exception while building the request also ends the wait, so a bad URL
                        // costs one attempt and the download run continues.
                        loading = false;
                    }
                }
                if (img != null)
                {
                    img = null;
                }
            }
            return true;
        }
        public void DownloadMapData(jsonSuche mapItem)
        {
            if (!string.IsNullOrEmpty(mapItem.link))
            {
                var startParameter = Tools.GetStartParameter("gem2go://" + mapItem.link);
                startParameter.onr = startParameter.Onr.ToString();
                startParameter.onrgnr = startParameter.OnrGnr.ToString();
                menuItem menu = new menuItem();
                menu.KachelFunktion = startParameter.Funktion;
                menu.DetailOnr = startParameter.onrAsInt;
                menu.onr = startParameter.onrAsInt.ToString();
                menu.onrgnr = startParameter.onrGnrAsInt.ToString();
                DownloadListData(menu);
            }
        }


        /// <summary>
        /// Blocks on each request and recurses into every child record it finds, so one call can
        /// fan out into many requests. A DetailOnr above 0 selects the single-object branches and
        /// otherwise the list branches. Any generic result left in dataList is handled at the end.
        /// branchenId is only used by the yellow-pages list branch.
        /// </summary>
        public void DownloadListData(menuItem menuItem, Int32 branchenId = int.MinValue)
        {
            List<jsonDataList> dataList = null;
            var filter = new List<KeyValuePair<string, string>>();
            if (menuItem.DetailOnr > 0)
            {
                // A committee detail loads each returned record's photo. Member lists come only
                // from the first record, one request per member kind whose show flag is set, each
                // with that kind's own type id.
                if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gremiumdetail)
                {
                    filter = new List<KeyValuePair<string, string>>();
                    filter.Add(new KeyValuePair<string, string>("detailonr", menuItem.DetailOnr.ToString()));
                    filter.Add(new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString()));
                    var gremiumitems = connection.getDataList<jsonGremiumItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                    var fpersonitems = new List<jsonFuehrungsPersonListItem>();

                    if (gremiumitems != null && gremiumitems.Count > 0)
                    {
                        foreach (var gremiumitem in gremiumitems)
                        {
                            LoadImage(gremiumitem.foto);
                        }

                        // Person Detail
                        if (gremiumitems[0].showmitglieder) fpersonitems.AddRange(connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.gremiummitgliederliste.ToString(), new KeyValuePair<string, string>("detailonr", gremiumitems[0].onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremiumitems[0].mitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString())).Result ?? new List<jsonFuehrungsPersonListItem>());
                        if (gremiumitems[0].showmitgliederErsatz) fpersonitems.AddRange(connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.gremiummitgliederliste.ToString(), new KeyValuePair<string, string>("detailonr", gremiumitems[0].onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremiumitems[0].ersatzmitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString())).Result ?? new List<jsonFuehrungsPersonListItem>());
                        if (gremiumitems[0].showmitgliederBerater) fpersonitems.AddRange(connection.getDataList<jsonFuehrungsPersonListItem>(Gem2GoHttpConnection.Gem2GoFunktion.gremiummitgliederliste.ToString(), new KeyValuePair<string, string>("detailonr", gremiumitems[0].onrAsInt.ToString()), new KeyValuePair<string, string>("typ", gremiumitems[0].beratendemitgliedertypid.ToString()), new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString())).Result ?? new List<jsonFuehrungsPersonListItem>());

                        // Each member becomes a person detail download. With DetailOnr above 0,
                        // that call takes the general detail branch with a position filter and
                        // loads only the returned photos, because the name of the person detail
                        // function contains no "list".
                        foreach (var fpersonitem in fpersonitems)
                        {
                            LoadImage(fpersonitem.foto);
                            var personMenuItem = new menuItem();
                            personMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.personenansprechpartnerdetail;
                            // The person detail and onr are keyed by the member's own number.
                            personMenuItem.DetailOnr = fpersonitem.onrAsInt;
                            personMenuItem.onr = fpersonitem.onrAsInt.ToString();
                            personMenuItem.onrgnr = fpersonitem.onrGnrAsInt.ToString();
                            DownloadListData(personMenuItem);
                        }

                    }
                }
                else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routedetail)
                {
                    var filterPoi = new List<KeyValuePair<string, string>>();
                    filterPoi.Add(new KeyValuePair<string, string>("detailonr", menuItem.DetailOnr.ToString()));
                    filterPoi.Add(new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString()));
                    var routeitems = connection.getDataList<jsonRouteListItem>(menuItem.KachelFunktion.ToString(), filterPoi.ToArray()).Result;
                    // Only the first route record is used. Its photo and icon are preloaded, the
                    // icon with the 365-day icon cache.
                    if (routeitems != null && routeitems.Count > 0)
                    {
                        LoadImage(routeitems[0].foto);
                        LoadImage(routeitems[0].mapicon, true);
                        if (routeitems[0].pois != null && routeitems[0].pois.Any())
                        {
                            foreach (var poiItem in routeitems[0].pois)
                            {
                                LoadImage(poiItem.foto);
                                LoadImage(poiItem.mapicon, true);

                                var rMenuItem = new menuItem();
                                // A POI that points to a yellow-pages entry is downloaded as that
                                // contact's detail, keyed by the cross-reference number. Every
                                // other POI is downloaded as a POI detail under its own number.
                                if (poiItem.querverweis > 0 && poiItem.querverweisobjekttyp == "GELBESEITE")
                                {
                                    rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ansprechpartnerdetail;
                                    rMenuItem.DetailOnr = poiItem.querverweis;
                                    rMenuItem.onr = poiItem.querverweis.ToString();
                                    rMenuItem.onrgnr = poiItem.onrGnrAsInt.ToString();
                                }
                                else
                                {
                                    rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.poilistdetail;
                                    rMenuItem.DetailOnr = poiItem.onrAsInt;
                                    rMenuItem.onr = poiItem.onrAsInt.ToString();
                                    rMenuItem.onrgnr = poiItem.onrGnrAsInt.ToString();
                                }
                                DownloadListData(rMenuItem);
                            }
                        }
                    }
                }
                else if (connection.PlayerOnr > 0 && menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.zeitungstafel) // Playermode
                {
                    filter = new List<KeyValuePair<string, string>>();
                    filter.Add(new KeyValuePair<string, string>("detailonr", menuItem.DetailOnr.ToString()));
                    filter.Add(new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString()));
                    foreach (var item in connection.getDataList<jsonZeitungListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result ?? new List<jsonZeitungListItem>())
                    {
                        LoadImage(item.foto);
                        try
                        {
                            if (!String.IsNullOrEmpty(item.datei))
                            {
                                // The stream is opened and disposed at once without reading it. A
                                // failure is logged and the loop moves on to the next item.
                                using (var teststream = connection.getStreamFromUrl(item.datei).Result) { }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log("Zeitung Dokument Download Error: " + e.ToString());
                        }
                    }
                }
                else
                {
                    filter = new List<KeyValuePair<string, string>>();
                    filter.Add(new KeyValuePair<string, string>("detailonr", menuItem.DetailOnr.ToString()));
                    filter.Add(new KeyValuePair<string, string>("onrgnr", menuItem.onrGnrAsInt.ToString()));
                    // The person detail request also carries a position, sent as "0" when the menu
                    // item has none above 0.
                    if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.personenansprechpartnerdetail)
                    {
                        filter.Add(new KeyValuePair<string, string>("position", (menuItem.Position > 0 ? menuItem.Position.ToString() : "0")));
                    }
                    // The generic detail result falls through to the end of the method, where its
                    // photos are loaded and any list-type functions recurse.
                    dataList = connection.getDataList<jsonDataList>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                }
            }
            else
            {
                // The radius search first reads the street list and takes the type ids of the
                // first street's first house number. For example, ids 3 and 7 are sent as "3,7",
                // and a missing list sends an empty value. The result falls through as a plain
                // list.
                if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.suche_karte_umkreis)
                {
                    var filterResult = connection.getDataList<jsonMuellkalenderStrassen>(menuItem.KachelFunktion.ToString(), null).Result;
                    var distancetyp = filterResult?.FirstOrDefault()?.hnrs?.FirstOrDefault()?.muellkalendertypoonrs;
                    dataList = connection.getDataList<jsonDataList>(Gem2GoHttpConnection.Gem2GoFunktion.eventskalendermehrtaeger.ToString(), new[] { new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()), new KeyValuePair<string, string>("typeids", (distancetyp != null ? string.Join(",", distancetyp) : "")) }).Result;
                }
                else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelistfromtyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatfromgm || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.branchenlistfromtypsuche || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.branchenlistfromtypgeo || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelistfullbranch)
                {
                    filter = new List<KeyValuePair<string, string>>();
                    filter.Add(new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()));
                    filter.Add(new KeyValuePair<string, string>("kachelid", menuItem.KachelId.ToString()));
                    // The type filter uses the first usable source: TypoOnr when above 0, then
                    // TypId when above 0, and otherwise GelbeseiteTypId. Only in that last case is
                    // a positive branchenId added as detailonr.
                    if (menuItem.TypoOnr > 0) filter.Add(new KeyValuePair<string, string>("typ", menuItem.TypoOnr.ToString()));
                    else if (menuItem.TypId > 0) filter.Add(new KeyValuePair<string, string>("typ", menuItem.TypId.ToString()));
                    else
                    {
                        filter.Add(new KeyValuePair<string, string>("typ", menuItem.GelbeseiteTypId.ToString()));
                        if (branchenId != int.MinValue && branchenId > 0) filter.Add(new KeyValuePair<string, string>("detailonr", branchenId.ToString()));
                    }
                    List<jsonGelbeSeiteListItem> items = connection.getDataList<jsonGelbeSeiteListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                    if (items != null && items.Any())
                    {
                        foreach (var gelbeseitenitem in items)
                        {
                            LoadImage(gelbeseitenitem.foto);

                            // The child's function starts as a contact detail and each later rule
                            // can override it: a municipal business gives the business detail, a
                            // yellow-pages-by-type parent or a non-zero branch id gives the
                            // yellow-pages list, and a type id above 2 gives the branch list by
                            // type search.
                            var rMenuItem = new menuItem();
                            rMenuItem.GelbeseiteTypId = gelbeseitenitem.imenuAsInt;
                            rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ansprechpartnerdetail;

                            if (gelbeseitenitem.isgmdbetrieb) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitebetriebsdetail;
                            if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelistfromtyp || (gelbeseitenitem.branchenid != int.MinValue && gelbeseitenitem.branchenid != 0)) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelist;

                            if (gelbeseitenitem.typid != "")
                            {
                                Int32 tID = 0;
                                // A typid that does not parse leaves tID at 0, so the child keeps
                                // the function chosen so far. For example, "5" gives TypId 5 and
                                // switches the child to the branch list search.
                                Int32.TryParse(gelbeseitenitem.typid, out tID);
                                rMenuItem.TypId = tID;
                                if (tID > 2) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.branchenlistfromtypsuche;
                            }
                            rMenuItem.Position = menuItem.Position;
                            // Detail children are keyed by the record's own number. List children
                            // instead inherit the parent's KachelId and come back into this
                            // branch, where the type filter and the passed branch id select the
                            // next level.
                            if (rMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.ansprechpartnerdetail || rMenuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitebetriebsdetail)
                            {
                                rMenuItem.DetailOnr = gelbeseitenitem.onrAsInt;
                                rMenuItem.onr = gelbeseitenitem.onrAsInt.ToString();
                                rMenuItem.onrgnr = gelbeseitenitem.onrGnrAsInt.ToString();
                            }
                            else rMenuItem.KachelId = menuItem.KachelId;
                            DownloadListData(rMenuItem, gelbeseitenitem.branchenid > 0 ? gelbeseitenitem.branchenid : int.MinValue);
                        }
                    }
                }
                else
                {
                    filter = new List<KeyValuePair<string, string>>();
                    filter.Add(new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()));

                    // These tile functions also send kachelid. In player mode the two slideshow
                    // kinds drop kachelgid and send isslideshow=true instead. KeyValuePair
                    // compares by value, so Remove finds the entry added above.
                    if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalendermehrtaeger || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalendermehrtaeger || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelistfromtyp
                        || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.vordergrundbildersliderlist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafelinzigerhinweis || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.aktuellessliderlist
                        || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.liste || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poisortiertnachkategorie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poikatfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routessortiertnachkategorie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routekatfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.schaufenstershowcase
                        || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowroute || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowall || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute
                        || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.aktuellesliderlisthinweis || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.aktuelleslisteinzigerhinweis || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityAction || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityTour)
                    {
                        filter.Add(new KeyValuePair<string, string>("kachelid", menuItem.KachelId.ToString()));
                        if (connection.PlayerOnr > 0 && (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.vordergrundbildersliderlist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafelinzigerhinweis))
                        {
                            filter.Remove(new KeyValuePair<string, string>("kachelgid", menuItem.KachelGid.ToString()));
                            filter.Add(new KeyValuePair<string, string>("isslideshow", "true"));
                        }
                    }
                    // The typ value comes from the menu item's TypoOnr for these functions, from
                    // TypId for the group in the next branch, and is left empty for multi-day
                    // calendars without a TypoOnr.
                    if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.newslisttyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.rsslisttyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalenderletztermonattyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalenderletztermonattyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalendermehrtaegerletztermonattyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalendermehrtaegerletztermonattyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.newslist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.rsslist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.stadtfuehrungenlisttyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungsbild || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungsGalerie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalender || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalender || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalendertyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalendertyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.aktuellesliderlisthinweis || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.aktuelleslisteinzigerhinweis || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafellistzeitraum || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityActionClose || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityAction || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityTour || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafellisttyp || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafellisttypzeitraum || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.liste)
                    {
                        filter.Add(new KeyValuePair<string, string>("typ", menuItem.TypoOnr.ToString()));
                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.personenansprechpartner || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poisortiertnachkategorie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poikatfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routessortiertnachkategorie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routekatfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowroute || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowall || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute)
                    {
                        if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.personenansprechpartner)
                        {
                            filter.Add(new KeyValuePair<string, string>("position", (menuItem.Position > 0 ? menuItem.Position.ToString() : "0")));
                        }
                        filter.Add(new KeyValuePair<string, string>("typ", menuItem.TypId.ToString()));
                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalendermehrtaeger || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalendermehrtaeger)
                    {
                        filter.Add(new KeyValuePair<string, string>("typ", (menuItem.TypoOnr > 0 ? menuItem.TypoOnr.ToString() : "")));
                    }

                    // Sorted category lists fetch their categories, then queue each one as a
                    // category slideshow of the same kind. The category id is parsed into TypId,
                    // with 0 when it does not parse.
                    if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poisortiertnachkategorie || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routessortiertnachkategorie)
                    {
                        var poikats = connection.getDataList<jsonPoiKatListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                        foreach (var rItem in poikats ?? new List<jsonPoiKatListItem>())
                        {
                            LoadImage(rItem.icon);
                            var rMenuItem = new menuItem();
                            if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routessortiertnachkategorie) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routekatfromkatslideshow;
                            else rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.poikatfromkatslideshow;

                            Int32 rID = 0;
                            Int32.TryParse(rItem.katid, out rID);
                            rMenuItem.TypId = rID;
                            rMenuItem.Position = menuItem.Position;
                            rMenuItem.KachelId = menuItem.KachelId;
                            DownloadListData(rMenuItem);
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowroute)
                    {
                        // Each theme category becomes the matching route map slideshow: the plain,
                        // POI or route variant according to the parent function.
                        var rkats = connection.getDataList<jsonThemaKatListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                        foreach (var rItem in rkats ?? new List<jsonThemaKatListItem>())
                        {
                            LoadImage(rItem.icon);
                            var rMenuItem = new menuItem();
                            if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshow) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshow;
                            else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowpoi) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi;
                            else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowroute) rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute;
                            else rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routedetail;

                            Int32 rID = 0;
                            Int32.TryParse(rItem.katid, out rID);
                            rMenuItem.Position = menuItem.Position;
                            rMenuItem.TypId = rID;
                            rMenuItem.KachelId = menuItem.KachelId;
                            DownloadListData(rMenuItem);
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowall || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshow || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute)
                    {
                        // For each category only the first entry's lists are used. The POI variant
                        // skips routes, the route variant skips POIs, and the other two variants
                        // take both.
                        var rkats = connection.getDataList<jsonThemaKatListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                        foreach (var rItem in rkats ?? new List<jsonThemaKatListItem>())
                        {
                            LoadImage(rItem.icon);

                            List<jsonRoutesListListItem> routes = new List<jsonRoutesListListItem>();
                            List<jsonPoiListItem> pois = new List<jsonPoiListItem>();

                            if (menuItem.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute)
                            {
                                var rrPois = rItem.items[0].pois;
                                if (rrPois != null) pois.AddRange(rrPois);
                            }
                            if (menuItem.KachelFunktion != Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi)
                            {
                                var rrRoutes = rItem.items[0].routes;
                                if (rrRoutes != null) routes.AddRange(rrRoutes);
                            }

                            if (pois != null && pois.Any())
                            {
                                foreach (var rItem2 in pois)
                                {
                                    LoadImage(rItem2.foto);
                                    LoadImage(rItem2.mapicon, true);
                                    var rMenuItem = new menuItem();
                                    // A POI linked to a yellow-pages entry is downloaded as that
                                    // contact's detail. Every other POI is downloaded as a POI
                                    // detail, following the same rule used for route POIs.
                                    if (rItem2.querverweis > 0 && rItem2.querverweisobjekttyp == "GELBESEITE") { rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ansprechpartnerdetail; rMenuItem.DetailOnr = rItem2.querverweis; rMenuItem.onr = rItem2.querverweis.ToString(); rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString(); }
                                    else { rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.poilistdetail; rMenuItem.DetailOnr = rItem2.onrAsInt; rMenuItem.onr = rItem2.onrAsInt.ToString(); rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString(); }
                                    DownloadListData(rMenuItem);
                                }

                            }
                            if (routes != null && routes.Any())
                            {
                                foreach (var rItem2 in routes)
                                {
                                    LoadImage(rItem2.foto);
                                    LoadImage(rItem2.mapicon, true);
                                    var rMenuItem = new menuItem();
                                    rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routedetail;
                                    rMenuItem.DetailOnr = rItem2.onrAsInt;
                                    rMenuItem.onr = rItem2.onrAsInt.ToString();
                                    rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString();
                                    DownloadListData(rMenuItem);
                                }
                            }
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poikatfromkatslideshow)
                    {
                        var poikats = connection.getDataList<jsonPoiKatListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                        // Each POI category preloads its icon, then downloads its POIs with the
                        // same contact or POI detail rule.
                        foreach (var rItem in poikats ?? new List<jsonPoiKatListItem>())
                        {
                            LoadImage(rItem.icon);
                            if (rItem.pois != null && rItem.pois.Any())
                            {
                                foreach (var rItem2 in rItem.pois)
                                {
                                    LoadImage(rItem2.foto);
                                    LoadImage(rItem2.mapicon, true);
                                    var rMenuItem = new menuItem();
                                    if (rItem2.querverweis > 0 && rItem2.querverweisobjekttyp == "GELBESEITE") { rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.ansprechpartnerdetail; rMenuItem.DetailOnr = rItem2.querverweis; rMenuItem.onr = rItem2.querverweis.ToString(); rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString(); }
                                    else { rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.poilistdetail; rMenuItem.DetailOnr = rItem2.onrAsInt; rMenuItem.onr = rItem2.onrAsInt.ToString(); rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString(); }
                                    DownloadListData(rMenuItem);
                                }

                            }
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routekatfromkatslideshow)
                    {
                        var routekats = connection.getDataList<jsonRoutesKatListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                        // Each route category preloads its icon, then downloads every route in it
                        // as a route detail.
                        foreach (var rItem in routekats ?? new List<jsonRoutesKatListItem>())
                        {
                            LoadImage(rItem.icon);
                            if (rItem.routes != null && rItem.routes.Any())
                            {
                                foreach (var rItem2 in rItem.routes)
                                {
                                    LoadImage(rItem2.foto);
                                    LoadImage(rItem2.mapicon, true);
                                    var rMenuItem = new menuItem();
                                    rMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.routedetail;
                                    rMenuItem.DetailOnr = rItem2.onrAsInt;
                                    rMenuItem.onr = rItem2.onrAsInt.ToString();
                                    rMenuItem.onrgnr = rItem2.onrGnrAsInt.ToString();
                                    DownloadListData(rMenuItem);
                                }
                            }
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.newslist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.rsslist)
                    {
                        foreach (var item in connection.getDataList<jsonNewsListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result ?? new List<jsonNewsListItem>())
                        {
                            LoadImage(item.foto);
                            menuItem nMenuItem = new menuItem();
                            // A positive objektlink builds a link URL. category=(\w+) gives the
                            // function name, onr=(\d+) the number, and an optional typ=(\d+) the
                            // TypId. For example, "category=newsdetail&onr=42&typ=3" gives
                            // newsdetail, 42 and 3.
                            String objectLink = item.objektlink > 0 ? item.buildObjektlinkUrl() : null;
                            if (!string.IsNullOrEmpty(objectLink))
                            {
                                // Enum.Parse throws for an unknown category and Int32.Parse throws
                                // when onr is missing. Either exception leaves the method and
                                // faults the whole run, which the handler in Start logs and stops.
                                nMenuItem.KachelFunktion = (Gem2GoHttpConnection.Gem2GoFunktion)Enum.Parse(typeof(Gem2GoHttpConnection.Gem2GoFunktion), Regex.Match(objectLink, @"category=(\w+)").Groups[1].Value);
                                Int32 onr = Int32.Parse(Regex.Match(objectLink, @"onr=(\d+)").Groups[1].Value);
                                nMenuItem.DetailOnr = onr;
                                nMenuItem.onr = onr.ToString();
                                nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                                Int32 typ = 0;
                                Match match = Regex.Match(objectLink, @"typ=(\d+)");
                                if(match.Success && Int32.TryParse(match.Groups[1].Value, out typ))
                                {
                                    nMenuItem.TypId = typ;
                                }
                            }
                            else
                            {
                                // Without a link, the item opens as an RSS detail when isrss is 1,
                                // and as a news detail otherwise.
                                nMenuItem.KachelFunktion = item.isrss == 1 ? Gem2GoHttpConnection.Gem2GoFunktion.RSSdetail : Gem2GoHttpConnection.Gem2GoFunktion.newsdetail;
                                nMenuItem.DetailOnr = item.onrAsInt;
                                nMenuItem.onr = item.onrAsInt.ToString();
                                nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                            }
                            DownloadListData(nMenuItem);
                        }

                    }
                    else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.fuehrungspersonlist)
                    {
                        foreach (var item in connection.getDataList<jsonFuehrungsPersonListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result ?? new List<jsonFuehrungsPersonListItem>())
                        {
                            // Only the first linked person's photo is preloaded. The child
                            // download is keyed by the list item's own number and keeps the
                            // parent's position.
                            if (item.person != null && item.person.Any()) LoadImage(item.person[0].foto);
                            var personMenuItem = new menuItem();
                            personMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.personenansprechpartnerdetail;
                            personMenuItem.DetailOnr = item.onrAsInt;
                            personMenuItem.onr = item.onrAsInt.ToString();
                            personMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                            personMenuItem.Position = menuItem.Position;
                            DownloadListData(personMenuItem);
                        }
                    }
                    else
                    {
                        if (connection.PlayerOnr > 0 && (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.vordergrundbildersliderlist || menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafelinzigerhinweis))
                        {
                            foreach (var item in connection.getDataList<jsonAmtstafelListItem>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result ?? new List<jsonAmtstafelListItem>())
                            {
                                // The cell size follows the container width, split into three
                                // columns in kiosk landscape and two otherwise, then scaled by
                                // display density. For example, width 1000, density 2, not
                                // landscape gives ((1000 − 0) / 2 − 2) × 2 = 996.
                                Int32 cellHeight = (Int32)(((LayoutSettings.appContainerWidthCurrent - (LayoutSettings.isKioskLandscape ? LayoutSettings.menuFaktor : 0)) / (LayoutSettings.isKioskLandscape ? 3 : 2) - (LayoutSettings.isKioskLandscape ? 3 : 2)) * LayoutSettings.appDisplayDensity);
                                var amtstafelItem = new amtstafelItem();
                                // The precomputed resized URL, built from the cell height and
                                // twice that value, is passed as resizedUrl, so LoadImage skips
                                // its own resizing. The photo loads only when DownloadFotos is on.
                                LoadImage(item.foto, false, false, amtstafelItem.getResizedImageUrl(item.foto, cellHeight, cellHeight * 2, false, true));
                                try
                                {
                                    if (!String.IsNullOrEmpty(item.datei))
                                    {
                                        using (var teststream = connection.getStreamFromUrl(item.datei).Result) { }
                                    }
                                }
                                catch (Exception e)
                                {
                                    Logger.Log("Amtstafel Dokument Download Error: " + e.ToString());
                                }

                                menuItem nMenuItem = new menuItem();
                                String objectLink = item.objektlink > 0 ? item.buildObjektlinkUrl() : null;
                                if (!string.IsNullOrEmpty(objectLink))
                                {
                                    nMenuItem.KachelFunktion = (Gem2GoHttpConnection.Gem2GoFunktion)Enum.Parse(typeof(Gem2GoHttpConnection.Gem2GoFunktion), Regex.Match(objectLink, @"category=(\w+)").Groups[1].Value);
                                    Int32 onr = Int32.Parse(Regex.Match(objectLink, @"onr=(\d+)").Groups[1].Value);
                                    nMenuItem.DetailOnr = onr;
                                    nMenuItem.onr = onr.ToString();
                                    nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                                    Int32 typ = 0;
                                    Match match = Regex.Match(objectLink, @"typ=(\d+)");
                                    if (match.Success && Int32.TryParse(match.Groups[1].Value, out typ))
                                    {
                                        nMenuItem.TypId = typ;
                                    }
                                }
                                else
                                {
                                    // Without a link, the notice board item is downloaded as a
                                    // notice board detail under its own number.
                                    nMenuItem.KachelFunktion = Gem2GoHttpConnection.Gem2GoFunktion.amtstafeldetail;
                                    nMenuItem.DetailOnr = item.onrAsInt;
                                    nMenuItem.onr = item.onrAsInt.ToString();
                                    nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                                }
                                DownloadListData(nMenuItem);
                            }
                        }
                        else if (menuItem.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gemeindeansprechpartner)
                        {

                            // The municipal contacts tile sends no filter and preloads only the
                            // standard photo of the first record.
                            var infolist = connection.getDataList<jsonGemeindeInfo>(menuItem.KachelFunktion.ToString()).Result;
                            if (infolist != null && infolist.Any()) LoadImage(infolist[0].stdfoto);
                        }
                        else dataList = connection.getDataList<jsonDataList>(menuItem.KachelFunktion.ToString(), filter.ToArray()).Result;
                    }
                }
            }
            // The next function is derived from the current name by removing "typlist", then
            // "listfromkat", then "list". For example, "gremiumlist" becomes "gremium". When the
            // result is not an enum name, TryParse leaves the default and only photos are loaded.
            if (dataList != null && dataList.Any())
            {
                Gem2GoHttpConnection.Gem2GoFunktion callNextFunktion = default(Gem2GoHttpConnection.Gem2GoFunktion);
                if (menuItem.KachelFunktion.ToString().Contains("list"))
                {
                    Enum.TryParse(menuItem.KachelFunktion.ToString().Replace("typlist", "").Replace("listfromkat", "").Replace("list", ""), out callNextFunktion);
                }

                foreach (var item in dataList)
                {
                    LoadImage(item.foto);
                    // Only names containing "list" can lead to recursion. Detail results and other
                    // functions stop here after their photos.
                    if (callNextFunktion != default(Gem2GoHttpConnection.Gem2GoFunktion))
                    {
                        menuItem nMenuItem = new menuItem();
                        String objectLink = item.objektlink > 0 ? item.buildObjektlinkUrl() : null;
                        // Items with a link follow the link's category, number and optional type,
                        // as in the news branch. The others open with the derived function and
                        // keep the parent's position.
                        if (!string.IsNullOrEmpty(objectLink))
                        {
                            nMenuItem.KachelFunktion = (Gem2GoHttpConnection.Gem2GoFunktion)Enum.Parse(typeof(Gem2GoHttpConnection.Gem2GoFunktion), Regex.Match(objectLink, @"category=(\w+)").Groups[1].Value);
                            Int32 onr = Int32.Parse(Regex.Match(objectLink, @"onr=(\d+)").Groups[1].Value);
                            nMenuItem.DetailOnr = onr;
                            nMenuItem.onr = onr.ToString();
                            nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                            Int32 typ = 0;
                            Match match = Regex.Match(objectLink, @"typ=(\d+)");
                            if (match.Success && Int32.TryParse(match.Groups[1].Value, out typ))
                            {
                                nMenuItem.TypId = typ;
                            }
                        }
                        else
                        {
                            nMenuItem.KachelFunktion = callNextFunktion;
                            nMenuItem.DetailOnr = item.onrAsInt;
                            nMenuItem.onr = item.onrAsInt.ToString();
                            nMenuItem.onrgnr = item.onrGnrAsInt.ToString();
                            nMenuItem.Position = menuItem.Position;
                        }
                        DownloadListData(nMenuItem);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for every entry while filterKachelList is false. Otherwise only the tile
        /// functions listed here are downloaded by Start.
        /// </summary>
        private Boolean PreFilterFunc(menuItem w)
        {
            return (!filterKachelList || (w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.newslist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.rsslist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.vordergrundbildersliderlist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.amtstafelinzigerhinweis || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalender || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalender || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungsbild || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungsGalerie || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.eventskalendermehrtaeger || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.veranstaltungskalendermehrtaeger || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gremiumlist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.gelbeseitelist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatfromgm || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.branchenlistfromtypsuche || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.branchenlistfromtypgeo || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poisortiertnachkategorie || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.poikatfromkatslideshow || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routessortiertnachkategorie || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routekatfromkatslideshow || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.schaufenstershowcase || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshow || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowpoi || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.listfromkatslideshowroute || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowall || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshow || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowpoi || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.routemapslideshowroute || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.playlist || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityAction || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.communityTour || w.KachelFunktion == Gem2GoHttpConnection.Gem2GoFunktion.MuellKalender));
        }

        /// <summary>
        /// A plain latitude and longitude pair in degrees, as returned by MaxLatLongOnBearing.
        /// </summary>
        public class Coordinate
        {
            public Double Latitude;
            public Double Longitude;
        }

        /// <summary>
        /// Great-circle destination from a centre point, bearing in degrees clockwise from north
        /// and distance in kilometres on a sphere of radius 6371 km. For example, from 0,0 at
        /// bearing 90 and 5 km, the longitude becomes about 0.04497 and the latitude stays 0.
        /// </summary>
        public static Coordinate MaxLatLongOnBearing(double centerLat, double centerLong, double bearing, double distance)
        {
            double theLong = ConvertToRadians(centerLong);
            double theLat = ConvertToRadians(centerLat);
            double brng = ConvertToRadians(bearing);
            // distance / 6371.0 is the angular distance in radians. 5 km gives about 0.000785.
            var maxLat = Math.Asin(Math.Sin(theLat) * Math.Cos(distance / 6371.0) + Math.Cos(theLat) * Math.Sin(distance / 6371.0) * Math.Cos(brng));
            var maxLng = theLong + Math.Atan2(Math.Sin(brng) * Math.Sin(distance / 6371.0) * Math.Cos(theLat), Math.Cos(distance / 6371.0) - Math.Sin(theLat) * Math.Sin(maxLat));
            var lat = ConvertRadiansToDegrees(maxLat);
            var lng = ConvertRadiansToDegrees(maxLng);
            return new Coordinate() { Latitude = lat, Longitude = lng };
        }

        /// <summary>
        /// Degrees to radians. For example, 180 gives π and 90 gives about 1.5708.
        /// </summary>
        public static double ConvertToRadians(double angle)
        {
            return (Math.PI / 180) * angle;
        }

        /// <summary>
        /// Radians to degrees, the inverse of ConvertToRadians. For example, π gives 180.
        /// </summary>
        public static double ConvertRadiansToDegrees(double radians)
        {
            return (180.0 / Math.PI) * radians;
        }

    }

    /// <summary>
    /// Slippy-map tiles (OSM scheme) that cover a box, for the offline base map.
    /// </summary>
    public class BaseMapTileProvider
    {
        /// <summary>
        /// Column x and row y within zoom level z. Each level has 2^z columns and 2^z rows.
        /// </summary>
        public class Tile
        {
            public int x;
            public int y;
            public int z;
        }

        /// <summary>
        /// box holds two rows { longitude, latitude }: the south-west corner, then the north-east corner.
        /// </summary>
        public List<Tile> GetTiles(double[,] box, int minZoom, int maxZoom)
        {
            // For each zoom, columns run from the western to the eastern longitude and rows from
            // the northern latitude (smaller y) to the southern one, both inclusive. A box inside
            // one tile at zoom 8 adds one tile for that level.
            List<Tile> tiles = new List<Tile>();
            for (int z = minZoom; z <= maxZoom; z++)
            {
                int xMin = TileX(box[0, 0], z), xMax = TileX(box[1, 0], z);
                int yMin = TileY(box[1, 1], z), yMax = TileY(box[0, 1], z);
                for (int x = xMin; x <= xMax; x++)
                    for (int y = yMin; y <= yMax; y++)
                        tiles.Add(new Tile { x = x, y = y, z = z });
            }
            return tiles;
        }

        private static int TileX(double lng, int z)
        {
            // Longitude mapped linearly onto 2^z columns. For example, at zoom 1, −180 gives
            // column 0 and 0 gives column 1. Valid columns are 0 to 2^z − 1, for longitudes from
            // −180 up to but not including 180.
            return (int)Math.Floor((lng + 180.0) / 360.0 * (1 << z));
        }

        private static int TileY(double lat, int z)
        {
            double rad = lat * Math.PI / 180.0;
            // Web Mercator row: ln(tan φ + sec φ) is the Mercator y. At zoom 1, latitude 0 gives
            // (1 − 0) / 2 × 2 = row 1, and latitudes further north give smaller rows.
            return (int)Math.Floor((1 - Math.Log(Math.Tan(rad) + 1 / Math.Cos(rad)) / Math.PI) / 2 * (1 << z));
        }
    }
}
