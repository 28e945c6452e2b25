/*
 * A popup page with the lblPushVerwalten text above a close button; the button pops whichever
 * popup is topmost on the Rg.Plugins.Popup stack.
 */
using Gem2Go;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace gem2go.views.generics
{
    public class ReminderPopupView : PopupPage
    {
        public ReminderPopupView()
        {
            Button close = new Button() { Text = AppResourceTexts.sprclosewindow };
            close.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();
            Content = new StackLayout()
            {
                Children = { new Label() { Text = AppResourceTexts.lblPushVerwalten }, close }
            };
        }
    }
}
