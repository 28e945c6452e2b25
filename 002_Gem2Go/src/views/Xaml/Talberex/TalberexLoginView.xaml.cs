/*
 * Runs the app-level permission check and, only when its callback reports the permission as
 * allowed, raises ReloadPage with this view as sender so subscribers can rebuild the page.
 */
using Xamarin.Forms;

using ZXing.Net.Mobile.Forms;

namespace Gem2Go.views.Xaml.Talberex
{
    public partial class TalberexLoginView : ContentView
    {
        public event ReloadPageDelegate ReloadPage;
        public delegate void ReloadPageDelegate(object sender);
        public TalberexLoginView()
        {
            InitializeComponent();
        }

        public void CheckPermission()
        {
            App.CheckPermission(
                new App.AppPermission[1],
                false,
                new App.PermissionCheckCallback((allowed) =>
                {
                    if (allowed)
                    {
                        // Without this null check, invoking the event with no subscriber would
                        // throw a NullReferenceException.
                        if (ReloadPage != null)
                            this.ReloadPage(this);
                    }
                }
                ));
        }
    }
}
