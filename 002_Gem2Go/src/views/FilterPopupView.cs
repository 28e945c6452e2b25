/*
 * A popup page with a filter label above a close button; the button pops whichever popup is
 * topmost on the Rg.Plugins.Popup stack.
 */
using gem2go.data;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class FilterPopupView : PopupPage
    {
        public FilterPopupView(Gem2GoHttpConnection.Gem2GoFunktion funktion)
        {
            Button close = new Button() { Text = AppResourceTexts.sprclosewindow };
            close.Clicked += async (s, e) => await PopupNavigation.Instance.PopAsync();
            Content = new StackLayout()
            {
                Children = { new Label() { Text = AppResourceTexts.lblFilter }, close }
            };
        }
    }
}
