// Stand-in for FFImageLoading's ImageService and Configuration: loads image data over HttpClient and keeps it in memory for its cache duration.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading.Cache;
using FFImageLoading.Config;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        TaskCompletionSource<bool> pause;

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }

        /// <summary>
        /// Entries live only in memory here, so this drops everything, including what
        /// FFImageLoading would still keep in its disk cache.
        /// </summary>
        public void InvalidateMemoryCache()
        {
            ImageCache.Clear();
        }

        public void SetPauseWork(bool pauseWork)
        {
            lock (this)
            {
                if (pauseWork && pause == null)
                    pause = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                else if (!pauseWork && pause != null)
                {
                    pause.SetResult(true);
                    pause = null;
                }
            }
        }

        public TaskParameter LoadUrl(string url, TimeSpan? cacheDuration = null)
        {
            return new TaskParameter(this, url, cacheDuration);
        }

        internal async Task<byte[]> LoadUrlAsync(string url, TimeSpan? cacheDuration)
        {
            var waiting = pause;
            if (waiting != null)
                await waiting.Task;

            var key = Config.MD5Helper.MD5(url);
            var data = ImageCache.Get(key);
            if (data != null)
                return data;

            // Offline mode sets both timeouts to 0, so only the cache answers then.
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(Config.HttpHeadersTimeout)))
            using (var response = await (Config.HttpClient ?? SharedClient).GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token))
            {
                response.EnsureSuccessStatusCode();
                cts.CancelAfter(TimeSpan.FromSeconds(Config.HttpReadTimeout));
                data = await response.Content.ReadAsByteArrayAsync(cts.Token);
                var maxAge = Config.TryToReadDiskCacheDurationFromHttpHeaders ? response.Headers.CacheControl?.MaxAge : null;
                ImageCache.Add(key, data, maxAge ?? cacheDuration ?? TimeSpan.FromDays(30));
                return data;
            }
        }

        static readonly HttpClient SharedClient = new HttpClient();
    }

    public class TaskParameter
    {
        readonly ImageService service;
        readonly string url;
        readonly TimeSpan? cacheDuration;

        internal TaskParameter(ImageService service, string url, TimeSpan? cacheDuration)
        {
            this.service = service;
            this.url = url;
            this.cacheDuration = cacheDuration;
        }

        public Task PreloadAsync()
        {
            return service.LoadUrlAsync(url, cacheDuration);
        }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
        public int HttpHeadersTimeout { get; set; } = 15;
        public int HttpReadTimeout { get; set; } = 30;
        public bool TryToReadDiskCacheDurationFromHttpHeaders { get; set; } = true;
        public MD5Helper MD5Helper { get; set; } = new MD5Helper();
    }

    public class MD5Helper
    {
        public string MD5(string input)
        {
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }
    }
}

namespace FFImageLoading.Cache
{
    internal static class ImageCache
    {
        static readonly ConcurrentDictionary<string, (byte[] Data, DateTime Until)> entries = new ConcurrentDictionary<string, (byte[], DateTime)>();

        internal static byte[] Get(string key)
        {
            return entries.TryGetValue(key, out var entry) && entry.Until > DateTime.UtcNow ? entry.Data : null;
        }

        internal static void Add(string key, byte[] data, TimeSpan duration)
        {
            entries[key] = (data, DateTime.UtcNow + duration);
        }

        internal static void Clear()
        {
            entries.Clear();
        }
    }
}
