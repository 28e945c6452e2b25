using System;
using Xamarin.Forms;

namespace Gem2Go.Contracts.Views
{
    /// <summary>
    /// A bar (top, bottom or menu) that MainPage places and whose taps it routes.
    /// </summary>
    public interface INavBarController
    {
        delegate void SwitchContentDelegate(object sender, EventArgs e);
        delegate void TabBarDelegate(object sender, EventArgs e);

        event SwitchContentDelegate SwitchContent;
        event TabBarDelegate TapBarClicked;

        View GetView();
        void SetBindingContext(object context);
        void LoadBarriereFreiheitsView();
        void SetBackButtonAccessibility(bool isVisible);
        void UpdateHeader(string HeaderText);
        void UpdateView(bool forceUpdate = false);
    }
}
