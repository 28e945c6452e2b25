/*
 * Hides the Shell tab bar each time the dashboard page appears and opens the patient registration
 * page from an event handler, choosing the Shell route style by platform.
 */
using Gem2Go.view_model.Talberex;
using Gem2Go.Mobile.Talberex4.views;
using Gem2Go.Mobile.Talberex4.views.Xaml.Talberex;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexDashboardView : ViewContainer
    {
        public TalberexDashboardView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            Shell.SetTabBarIsVisible(this, false);

            base.OnAppearing();
        }

        void OnShowRegistrationView(System.Object sender, System.EventArgs e)
        {
            // On iOS the "///" prefix makes an absolute Shell route; other platforms push the
            // route named after the registration view type onto the current navigation stack.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Shell.Current.GoToAsync("///PatientRegistrationView", true);
            }
            else
                Shell.Current.GoToAsync(nameof(PatientRegistrationView));
        }
    }
}
