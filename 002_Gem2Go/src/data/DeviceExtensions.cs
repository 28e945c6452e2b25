using System;

namespace Xamarin.Forms
{
    /// <summary>Picks the value (or runs the action) for Device.RuntimePlatform: iOS, Android, else the UWP one.</summary>
    public static class DeviceExtensions
    {
        public static T OnPlatform<T>(T _iOS, T _Android, T _UWP)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return _iOS;
                case Device.Android:
                    return _Android;
                default:
                    return _UWP;
            }
        }

        /// <summary>Runs the platform's action, or _Default when that one is null.</summary>
        public static void OnPlatform(Action _iOS, Action _Android, Action _UWP, Action _Default = null)
        {
            (OnPlatform<Action>(_iOS, _Android, _UWP) ?? _Default)?.Invoke();
        }
    }
}
