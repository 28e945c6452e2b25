// Stand-in for the Android Forms platform services: a headless phone of 360 x 640 dp on the one UI queue
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Headless
{
    /// <summary>
    /// Installs the headless phone. Its services run on the UI queue, and the screen reports 1080 x
    /// 1920 pixels at a scale of 3. Animation frames come from a timer, and isolated storage lives
    /// in a folder under local application data.
    /// </summary>
    public static class HeadlessPlatform
    {
        public static void Init()
        {
            if (!UiThread.IsAttached)
                UiThread.Attach();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Ticker.SetDefault(new QueueTicker());
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        readonly ResourceDictionary resources = new ResourceDictionary();

        public IResourceDictionary GetSystemResources() => resources;
    }

    // Animation frames: while animations run, a frame with the time passed since the last one goes to the UI queue every 16 ms
    class QueueTicker : Ticker
    {
        Timer timer;
        int framePending;

        protected override void EnableTimer()
        {
            timer?.Dispose();
            // one ticker serves every start of the app in this process: its frames belong to none of them
            using (ExecutionContext.SuppressFlow())
                timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref framePending, 1) == 0)
                    UiThread.Post(() =>
                    {
                        framePending = 0;
                        SendSignals();
                    });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !UiThread.IsUiThread;
        public OSAppTheme RequestedTheme => (global::Android.Content.Res.Resources.System.Configuration.UiMode & global::Android.Content.Res.UiMode.NightMask) == global::Android.Content.Res.UiMode.NightYes ? OSAppTheme.Dark : OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);

        public Ticker CreateTicker() => new QueueTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Medium:
                case NamedSize.Body:
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Large:
                    return 20;
                case NamedSize.Title:
                    return 24;
                case NamedSize.Header:
                    return 96;
                default:
                    return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

        public void OpenUriAction(Uri uri) => global::Android.App.Application.Context.StartActivity(new global::Android.Content.Intent(global::Android.Content.Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString)));

        public void StartTimer(TimeSpan interval, Func<bool> callback) => Tick(interval, callback, 0);

        static void Tick(TimeSpan interval, Func<bool> callback, int ticks) => UiThread.PostDelayed(interval, () =>
        {
            if (callback())
                Tick(interval, callback, ticks + 1);
        }, ticks > 0);

        public void QuitApplication() => FormsAppCompatActivity.Current?.Finish();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => NativeSize.Measure(view, widthConstraint, heightConstraint);
    }

    class IsolatedStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IsolatedStorage");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
