// Stand-in for the phone: plays Android's part, starts MainActivity and lets a person or a test use the app.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Device
{
    public class Phone
    {
        public readonly List<string> Printed = new List<string>();
        public Action<string> Print;
        public FensaRen.Droid.MainActivity Activity { get; private set; }
        object dialog;
        // dialogs an earlier phone in this process left open are not this phone's
        readonly HashSet<Android.App.Dialog> earlierDialogs = new HashSet<Android.App.Dialog>(Android.App.Dialog.Showing);
        List<ScreenItem> shown = new List<ScreenItem>();

        public Phone(string server, string home)
        {
            Environment.SetEnvironmentVariable("GEM2GO_SERVER", server);
            home = Path.GetFullPath(home);
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            // an app's own folders exist on Android (.NET answers "" for a missing one)
            foreach (var folder in new[] { Environment.SpecialFolder.Personal, Environment.SpecialFolder.ApplicationData, Environment.SpecialFolder.LocalApplicationData })
                Environment.GetFolderPath(folder, Environment.SpecialFolderOption.Create);
            UiThread.Attach();
            UiThread.NewGeneration();
            WebCalls.Watch();
            Android.App.PhoneRecorder.Recorded += Say;
            Xamarin.Essentials.Platform.ActionRequested += Say;
            Xamarin.Essentials.Platform.PermissionRequested = permission => true;
        }

        void Say(string line)
        {
            Printed.Add(line);
            Print?.Invoke(line);
        }

        // Android creates the launcher activity and runs its lifecycle on the UI thread.
        public void Start()
        {
            Run(() =>
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => dialog = a);
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => dialog = a);
                MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (p, a) => dialog = a);
                Activity = new FensaRen.Droid.MainActivity();
                // the phone's own calendar, which "add to calendar" offers
                var calendar = new Android.Content.ContentValues();
                calendar.Put("calendar_displayName", "Phone");
                calendar.Put("visible", 1);
                Activity.ContentResolver.Insert(Android.Provider.CalendarContract.Calendars.ContentUri, calendar);
                Activity.PerformCreate(null);
                Activity.PerformStart();
                Activity.PerformResume();
            });
            Wait();
        }

        // The thread that made the phone is its UI thread; a command runs there, then the UI queue is pumped.
        static void Run(Action action)
        {
            action();
            UiThread.RunPending();
        }

        // Settled: no web call is in flight and for a while nothing ran on the UI queue. A running timer's repeated
        // ticks count as work only in the first seconds after the command (a countdown or debounce reacting to it).
        public void Wait()
        {
            var start = DateTime.UtcNow;
            var end = start.AddSeconds(WaitSeconds);
            var quietSince = start;
            long ticks = UiThread.RepeatedTicks;
            while (DateTime.UtcNow < end)
            {
                bool ticked = UiThread.RepeatedTicks != ticks && DateTime.UtcNow - start < TimeSpan.FromSeconds(2);
                ticks = UiThread.RepeatedTicks;
                if (UiThread.RunPending() > 0 || WebCalls.InFlight > 0 || ticked)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(QuietMs))
                    return;
                System.Threading.Thread.Sleep(5);
            }
        }

        public int QuietMs = 600;

        public double WaitSeconds = 20;

        Page ShownPage()
        {
            Page page = FormsAppCompatActivity.Current?.ShownPage;
            while (true)
            {
                switch (page)
                {
                    case NavigationPage n when n.CurrentPage != null:
                        page = n.CurrentPage;
                        continue;
                    case FlyoutPage f:
                        page = f.IsPresented ? f.Flyout : f.Detail;
                        continue;
                    case TabbedPage t when t.CurrentPage != null:
                        page = t.CurrentPage;
                        continue;
                    case CarouselPage c when c.CurrentPage != null:
                        page = c.CurrentPage;
                        continue;
                }
                return page;
            }
        }

        public List<ScreenItem> Screen()
        {
            Run(() =>
            {
                if (dialog is AlertArguments a && a.Result.Task.IsCompleted || dialog is ActionSheetArguments s && s.Result.Task.IsCompleted || dialog is PromptArguments p && p.Result.Task.IsCompleted)
                    dialog = null;
                shown = Device.Screen.Read(ShownPage(), dialog ?? Android.App.Dialog.Showing.LastOrDefault(d => !earlierDialogs.Contains(d)));
            });
            return shown;
        }

        public string ScreenText()
        {
            var items = Screen();
            return string.Join("\n", items.Select((x, i) => (i + 1) + " " + x.Text));
        }

        ScreenItem Find(string which)
        {
            if (shown.Count == 0)
                Screen();
            if (int.TryParse(which, out int n))
                return n >= 1 && n <= shown.Count ? shown[n - 1] : null;
            which = which.Trim('"');
            // of several items with the same text, the one drawn last is on top (e.g. a menu over the home screen)
            return shown.LastOrDefault(x => x.Text == which && x.Tap != null)
                ?? shown.FirstOrDefault(x => x.Text.Contains(which) && x.Tap != null)
                ?? shown.FirstOrDefault(x => x.Text.Contains(which));
        }

        public bool Tap(string which)
        {
            var item = Find(which);
            if (item?.Tap == null)
                return false;
            Run(item.Tap);
            Wait();
            Screen();
            return true;
        }

        public bool Swipe(string which)
        {
            var item = Find(which);
            if (item?.Swipe == null)
                return false;
            Run(item.Swipe);
            Wait();
            Screen();
            return true;
        }

        public bool Type(string which, string text)
        {
            var item = Find(which);
            if (item?.Type == null)
                return false;
            Run(() => item.Type(text));
            Wait();
            Screen();
            return true;
        }

        public void Back()
        {
            Run(() => Activity.OnBackPressed());
            Wait();
            Screen();
        }

        // An intent with data reaches the running SingleTop activity through OnNewIntent. A web address opens in the
        // browser: where its page forwards to another address (a shared link to the app's own), the browser opens that.
        public void Open(string url)
        {
            bool web = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
            if (web)
            {
                Say("browser: " + url);
                url = Forwarded(url);
            }
            if (url != null)
                Run(() =>
                {
                    var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(url));
                    if (web)
                        Activity.StartActivity(intent);
                    else
                        Activity.PerformNewIntent(intent);
                });
            Wait();
            Screen();
        }

        // The address a web page forwards to (a redirect), or null.
        static string Forwarded(string url)
        {
            using (var browser = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }))
            {
                try
                {
                    var page = browser.GetAsync(url).Result;
                    return (int)page.StatusCode / 100 == 3 ? page.Headers.Location?.ToString() : null;
                }
                catch (AggregateException)
                {
                    return null;
                }
            }
        }

        // A person switches to another app and back: Android pauses and stops the activity, then starts and resumes it.
        public void Switch()
        {
            Run(() =>
            {
                Activity.PerformPause();
                Activity.PerformStop();
            });
            Run(() =>
            {
                Activity.PerformStart();
                Activity.PerformResume();
            });
            Wait();
            Screen();
        }

        public void Push(Dictionary<string, string> data)
        {
            var message = new Firebase.Messaging.RemoteMessage.Builder("phone").SetMessageId(Guid.NewGuid().ToString());
            foreach (var pair in data)
                message.AddData(pair.Key, pair.Value);
            Run(() => new FensaRen.Droid.FBMessagingService().OnMessageReceived(message.Build()));
            Wait();
        }

        // A swipe moves the first scrollable view on the screen by most of its height, down or up.
        public bool Scroll(bool up)
        {
            // a swipe over a blank stretch of a scroll view moves it too
            var view = Screen().SelectMany(i => Parents(i.Element).OfType<ScrollView>()).Concat(Visible(ShownPage()).OfType<ScrollView>())
                .FirstOrDefault(sv => sv.Height > 0 && (up ? sv.ScrollY > 0 : sv.ScrollY + sv.Height < sv.ContentSize.Height - 1));
            if (view == null)
                return false;
            double y = Math.Max(0, Math.Min(view.ContentSize.Height - view.Height, view.ScrollY + (up ? -0.8 : 0.8) * view.Height));
            Run(() => ((IScrollViewController)view).SetScrolledPosition(view.ScrollX, y));
            Wait();
            Screen();
            return true;
        }

        static IEnumerable<Element> Visible(Element e) => e == null || e is VisualElement v && !v.IsVisible ? Enumerable.Empty<Element>() : new[] { e }.Concat(((IElementController)e).LogicalChildren.SelectMany(Visible));

        static IEnumerable<Element> Parents(Element e)
        {
            for (e = e?.Parent; e != null; e = e.Parent)
                yield return e;
        }

        public void Gps(double lat, double lng)
        {
            var manager = (Android.Locations.LocationManager)Activity.GetSystemService(Android.Content.Context.LocationService);
            Run(() => manager.SetTestProviderLocation(Android.Locations.LocationManager.GpsProvider, new Android.Locations.Location(Android.Locations.LocationManager.GpsProvider) { Latitude = lat, Longitude = lng }));
            Wait();
        }

        // A card held to the phone: an NFC tag with one text record; its serial number is the card's RFID
        public bool Nfc(string text, long rfid)
        {
            var serial = BitConverter.GetBytes(rfid).Reverse().SkipWhile(b => b == 0).Reverse().ToArray();
            bool read = false;
            Run(() => read = Plugin.NFC.CrossNFC.Current.DeliverTag(new Plugin.NFC.TagInfo(serial) { Records = new[] { new Plugin.NFC.NFCNdefRecord { Message = text } } }));
            Wait();
            Screen();
            return read;
        }

        // The phone stays for six seconds near an Eddystone beacon with that instance id (12 hex digits), about that
        // many metres away: each second the scanner hears its UID frame, sent at -20 dBm calibrated power
        public void Beacon(string id, double metres)
        {
            const sbyte power = -20;
            var frame = new byte[18];
            frame[1] = unchecked((byte)power);
            for (int i = 0; i < 6; i++)
                frame[12 + i] = Convert.ToByte(id.Substring(2 * i, 2), 16);
            int rssi = (int)Math.Round(power - 41 - 20 * Math.Log10(metres));
            var eddystone = Android.OS.ParcelUuid.FromString("0000feaa-0000-1000-8000-00805f9b34fb");
            for (int second = 0; second < 6; second++)
            {
                Android.Bluetooth.LE.BluetoothLeScanner.Advertise("beacon-" + id, rssi, eddystone, frame);
                var next = DateTime.UtcNow.AddSeconds(1);
                while (DateTime.UtcNow < next)
                {
                    UiThread.RunPending();
                    System.Threading.Thread.Sleep(5);
                }
            }
            Wait();
            Screen();
        }

        // One command line, as a person types it; returns what the phone prints for it.
        public string Execute(string line)
        {
            var parts = Split(line);
            if (parts.Count == 0)
                return "";
            string arg(int i) => i < parts.Count ? parts[i] : "";
            switch (parts[0])
            {
                case "screen":
                    return ScreenText();
                case "tap":
                    return Tap(string.Join(" ", parts.Skip(1))) ? "" : "nothing to tap: " + arg(1);
                case "swipe":
                    return Swipe(string.Join(" ", parts.Skip(1))) ? "" : "nothing to swipe: " + arg(1);
                case "type":
                    return Type(arg(1), string.Join(" ", parts.Skip(2))) ? "" : "nothing to type in: " + arg(1);
                case "back":
                    Back();
                    return "";
                case "open":
                    Open(arg(1));
                    return "";
                case "push":
                    Push(parts.Skip(1).Select(p => p.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""));
                    return "";
                case "gps":
                    Gps(double.Parse(arg(1), CultureInfo.InvariantCulture), double.Parse(arg(2), CultureInfo.InvariantCulture));
                    return "";
                case "photo":
                    bool answered = false;
                    Run(() => answered = Activity.AnswerPhotoRequest(arg(1)));
                    Wait();
                    return answered ? "" : "no photo was asked for";
                case "scan":
                    bool scanned = false;
                    Run(() => scanned = Scan(ShownPage(), File.ReadAllBytes(arg(1))));
                    Wait();
                    Screen();
                    return scanned ? "" : "no scanner shown or no code in the image";
                case "switch":
                    Switch();
                    return "";
                case "nfc":
                    return Nfc(arg(1), parts.Count > 2 ? long.Parse(arg(2)) : 1) ? "" : "no app reads NFC tags now";
                case "beacon":
                    Beacon(arg(1), double.Parse(arg(2), CultureInfo.InvariantCulture));
                    return "";
                case "wait":
                    Wait();
                    return "";
                case "scroll":
                    return Scroll(arg(1) == "up") ? "" : "nothing to scroll";
            }
            return "unknown command: " + parts[0];
        }

        // The camera of a shown scanner sees the image: ZXing's view decodes it itself, the app's QrScanRender gets what its renderer decodes
        static bool Scan(Element e, byte[] image)
        {
            if (e is VisualElement v && !v.IsVisible)
                return false;
            if (e is ZXing.Net.Mobile.Forms.ZXingScannerView z)
                return z.ScanImage(image) != null;
            if (e is Gem2Go.QrScanRender q)
            {
                var code = new ZXing.Net.Mobile.Forms.ZXingScannerView { IsScanning = true }.ScanImage(image);
                return code != null && (q.ScanResultHandle(code) || true);
            }
            return ((IElementController)e).LogicalChildren.ToList().Any(c => Scan(c, image));
        }

        static List<string> Split(string line)
        {
            var parts = new List<string>();
            var current = new System.Text.StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line.Trim())
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (c == ' ' && !quoted)
                {
                    if (any)
                        parts.Add(current.ToString());
                    current.Clear();
                    any = false;
                }
                else
                {
                    current.Append(c);
                    any = true;
                }
            }
            if (any)
                parts.Add(current.ToString());
            return parts;
        }
    }
}
