using System;
using Gem2Go.Contracts.Models;

namespace Gem2Go.Contracts.Views
{
    /// <summary>
    /// The side menu: a bar that also reports tile taps and asks to be closed.
    /// </summary>
    public interface IMenuController : INavBarController
    {
        event EventHandler<MenuItemClickedEventArgs> MenuItemClicked;
        event EventHandler CloseMenu;

        void UpdateMenuList();
        void RefreshMenuItems();
    }
}
