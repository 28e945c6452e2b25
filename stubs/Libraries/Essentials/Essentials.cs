// Stand-in for Xamarin.Essentials (the members the app calls); phone actions go out through Platform.ActionRequested.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Raised for each action the phone must carry out ("open URI", "share ...", "clipboard ...", "permission NAME").</summary>
        public static event Action<string> ActionRequested;

        /// <summary>Asked when the app requests a permission; true grants it. Unset means denied.</summary>
        public static Func<string, bool> PermissionRequested;

        /// <summary>
        /// Does nothing in this stub; on Android, Xamarin.Essentials keeps the activity here for
        /// its later calls.
        /// </summary>
        public static void Init(object activity, object bundle)
        {
        }

        internal static void Request(string line)
        {
            ActionRequested?.Invoke(line);
        }
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            if (Device.IsInvokeRequired)
            {
                Device.BeginInvokeOnMainThread(action);
            }
            else
            {
                action();
            }
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (!Device.IsInvokeRequired)
            {
                action();
                return Task.CompletedTask;
            }
            var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            });
            return tcs.Task;
        }
    }

    public static class Preferences
    {
        static readonly object gate = new object();

        /// <summary>
        /// Values live in a tab-separated text file, not in Android's shared preferences, and only
        /// int values can be stored or read.
        /// </summary>
        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GEM2GO_PREFS");
                return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gem2Go", "preferences.txt") : path;
            }
        }

        public static int Get(string key, int defaultValue)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out string value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
            }
        }

        public static void Set(string key, int value)
        {
            lock (gate)
            {
                var values = Read();
                values[key] = value.ToString(CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value));
            }
        }

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                    {
                        values[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
                }
            }
            return values;
        }
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }

    public static class Permissions
    {
        static readonly Dictionary<Type, PermissionStatus> states = new Dictionary<Type, PermissionStatus>();

        /// <summary>
        /// Gives Unknown for a permission not requested in this run and afterwards the last answer,
        /// whereas Xamarin.Essentials asks Android for the current status.
        /// </summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (states)
            {
                return Task.FromResult(states.TryGetValue(typeof(TPermission), out PermissionStatus status) ? status : PermissionStatus.Unknown);
            }
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            string name = typeof(TPermission).Name;
            Platform.Request("permission " + name);
            PermissionStatus status = Platform.PermissionRequested?.Invoke(name) == true ? PermissionStatus.Granted : PermissionStatus.Denied;
            lock (states)
            {
                states[typeof(TPermission)] = status;
            }
            return Task.FromResult(status);
        }

        public abstract class BasePermission
        {
        }

        public class Camera : BasePermission
        {
        }
    }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }

    public static class DeviceDisplay
    {
        /// <summary>The size of the app's main page, as the phone lays it out.</summary>
        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                Page page = Application.Current?.MainPage;
                // With no main page this gives 0 by 0; Xamarin.Essentials reports the screen
                // itself in pixels, with density and orientation, not the page's layout size.
                return page == null ? default : new DisplayInfo(page.Width, page.Height);
            }
        }
    }

    public static class ColorConverters
    {
        /// <summary>"#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" as a System.Drawing.Color.</summary>
        public static System.Drawing.Color FromHex(string hex)
        {
            hex = (hex ?? "").TrimStart('#');
            if (hex.Length <= 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "FF" + hex;
            return System.Drawing.Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This is the machine's name, not the phone model that Xamarin.Essentials reports.
        /// </summary>
        public static string Model => Environment.MachineName;
    }

    public static class Launcher
    {
        /// <summary>
        /// Any absolute URI gives true here, while Xamarin.Essentials checks whether an installed
        /// app can handle it.
        /// </summary>
        public static Task<bool> CanOpenAsync(string uri)
        {
            return Task.FromResult(Uri.TryCreate(uri, UriKind.Absolute, out _));
        }

        /// <summary>
        /// Nothing is opened: the URI only goes out through Platform.ActionRequested.
        /// </summary>
        public static Task OpenAsync(string uri)
        {
            new Uri(uri);
            Platform.Request("open " + uri);
            return Task.CompletedTask;
        }

        public static Task<bool> TryOpenAsync(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out _))
            {
                return Task.FromResult(false);
            }
            Platform.Request("open " + uri);
            return Task.FromResult(true);
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// The text is only reported through Platform.ActionRequested and is not put on any
        /// clipboard.
        /// </summary>
        public static Task SetTextAsync(string text)
        {
            Platform.Request("clipboard " + text);
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }

        public string Title { get; set; }

        public string Subject { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            // on one line, as the phone prints each thing Android does
            Platform.Request("share " + request.Title + " | " + request.Subject + " | " + request.Text?.Replace("\n", " "));
            return Task.CompletedTask;
        }
    }
}
