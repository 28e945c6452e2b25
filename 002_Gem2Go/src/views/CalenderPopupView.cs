using Gem2Go;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace gem2go.views.generics
{
    public class CalenderPopupView : PopupPage
    {
        public CalenderPopupView(string noti)
        {
            Button close = new Button() { Text = AppResourceTexts.sprclosewindow };
            close.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();
            Content = new StackLayout()
            {
                Children = { new Label() { Text = AppResourceTexts.sprsavetermin }, new Label() { Text = noti }, close }
            };
        }
    }
}
