/*
 * Singleton that binds the shared App to the Android main activity. Init stores the activity once
 * and plugs platform delegates for logging, status-bar theming and sharing into static hooks on
 * Logger and App. InitLaunchMode then chooses the first content URL from App.LaunchMode and the
 * launch intent. Init must run before ChangeStatusBarTheme or ShareUrl is used, since both act
 * through MainActivity.
 */
using System;

using FensaRen.Droid;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;

using Gem2Go.views;
using gem2go.data;

using Microsoft.AppCenter.Analytics;

namespace Gem2Go.Shared
{
    public sealed class Xplat
    {
        private Xplat() { }
        public static readonly Xplat Instance = new Xplat();

        public static bool IsInitialized { get; private set; }

        public FormsAppCompatActivity MainActivity { get; private set; }

        /// <summary>
        /// Later calls return the existing instance and ignore the activity passed in, so the first
        /// activity stays bound.
        /// </summary>
        public static Xplat Init(FormsAppCompatActivity mainActivity)
        {
            if (IsInitialized)
            {
                return Xplat.Instance;
            }
            IsInitialized = true;
            Instance.MainActivity = mainActivity;
            Logger.Log = Xplat.Log;

            App.ChangeStatusBarTheme = Instance.ChangeStatusBarTheme;
            // Sends title, URI and a footer built from resource texts as one text/plain intent
            // through a chooser titled with the title. Exceptions are swallowed.
            App.ShareUrl = (string title, string uri) =>
            {
                try
                {
                    Intent sendIntent = new Intent();
                    sendIntent.SetAction(Intent.ActionSend);
                    sendIntent.SetType("text/plain");
                    sendIntent.PutExtra(Intent.ExtraText, title + "\n" + uri + "\n\n" + string.Format(AppResourceTexts.lblShareFooter, AppResourceTexts.appTitle));
                    Instance.MainActivity.StartActivity(Intent.CreateChooser(sendIntent, title));
                }
                catch(Exception e)
                {
                }
            };
            return Instance;
        }

        /// <summary>
        /// Logs go to App Center as an event name prefixed with the device id, and nothing is sent
        /// while App Center logging is disabled.
        /// </summary>
        private static void Log(string message)
        {
            if (App.IsAppCenterLoggingEnabled)
            {
                Analytics.TrackEvent(Gem2GoHttpConnection.AppUniqueDeviceId + "-" + message, null);
            }
        }

        /// <summary>
        /// Window flags have to be changed on the UI thread, hence RunOnUiThread. The dark theme
        /// uses the dark status colour with default icons, while the light theme uses the header
        /// colour with LightStatusBar for dark icons.
        /// </summary>
        void ChangeStatusBarTheme()
        {
            MainActivity.RunOnUiThread(() =>
                {
                    Xamarin.Forms.Color statusBarColor = (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark) ? LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.ThemeStatusDark) : LayoutSettings.getLayoutColor(LayoutSettings.LayoutColor.TopHeader);
                    
                    MainActivity.Window.DecorView.SystemUiVisibility =
                        (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Dark) ?
                        StatusBarVisibility.Visible : StatusBarVisibility.LightStatusBar;
                    var androidColor = statusBarColor.ToAndroid();
                    MainActivity.SetStatusBarColor(androidColor);

                    // The navigation bar colour and its light flag are set from API 26 on. The |=
                    // keeps the status-bar flag set above.
                    if ((int)Build.VERSION.SdkInt >= 26) // Build.VERSION_CODES.O
                    {
                        MainActivity.Window.SetNavigationBarColor(androidColor);
                        if (ThemeColor.Instance.eThemeMode == ThemeColor.ThemeMode.Light)
                        {
                            MainActivity.Window.DecorView.SystemUiVisibility |= StatusBarVisibility.LightNavigationBar;
                        }
                    }
                });
        }

        /// <summary>
        /// Only the Gem2Go run mode is supported; any other value throws SwitchExpressionException.
        /// </summary>
        public static bool InitLaunchMode(App app, Intent intent, bool redirectToIntent)
        {
            bool result;
            App.AppRunAs eAppRunAs = App.ApplicationRunAs;
            if (eAppRunAs == App.AppRunAs.Gem2Go)
            {
                result = LoadContentForGem2Go(app, intent, redirectToIntent);
            }
            else
            {
                throw new System.Runtime.CompilerServices.SwitchExpressionException(eAppRunAs);
            }
            return result;
        }

        /// <summary>
        /// Returns true whenever it does not throw. LegacyFallback opens the intent's data URL only
        /// when redirectToIntent is set and the app was not relaunched from recents; otherwise it
        /// passes null. The other two modes load fixed URLs, and an unknown mode throws.
        /// </summary>
        private static bool LoadContentForGem2Go(App app, Intent intent, bool redirectToIntent)
        {
            switch (App.LaunchMode)
            {
            case App.Gem2GoLaunchMode.LegacyFallback:

                if (intent.Data != null)
                {
                    if (redirectToIntent && !intent.Flags.HasFlag(ActivityFlags.LaunchedFromHistory))
                        app.loadContentFromUrl(intent.Data != null ? intent.Data.ToString() : null);
                    else
                        app.loadContentFromUrl(null);
                }
                else
                    app.loadContentFromUrl(null);

                break;
            case App.Gem2GoLaunchMode.Static51ClickRunOnly:

                app.loadContentFromUrl("gem2go://home?kioskgnr=3070&playerId=1");
                break;

            case App.Gem2GoLaunchMode.ExpandMode:

                app.loadContentFromUrl("gem2go://home?gnr=4");
                break;

            default:
                    throw new ArgumentOutOfRangeException($"Invalid launch mode: {App.LaunchMode}");
            }

            return true;
        }
    }
}
