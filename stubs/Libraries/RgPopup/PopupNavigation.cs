// Stand-in for Rg.Plugins.Popup (PopupPage, PopupNavigation): a popup is shown modally over Application.Current.MainPage.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(page, animate);
        }

        public Task PopAsync(bool animate = true)
        {
            // Pops the top modal page, popup or not, unlike the library.
            return Application.Current.MainPage.Navigation.PopModalAsync(animate);
        }
    }
}
