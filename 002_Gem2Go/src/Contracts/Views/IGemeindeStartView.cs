/*
 * Declares what a municipality start view offers its host. LoadData fills it from a connection,
 * the municipality configuration, the menu items and the recently used items, while BuildMostUsed
 * rebuilds only the recently used part. Events report tile and area taps, bar-button changes,
 * finished loading, busy state and the dynamic menu opening or closing back to the host, and
 * StopTasks lets the host halt the view's running work.
 */
using System;
using System.Collections.Generic;
using Gem2Go.Contracts.Models;
using gem2go.data;
using gem2go.data.sql;

namespace Gem2Go.Contracts.Views
{
    /// <summary>
    /// Start screen of a municipality (or of a world); MainPage fills it and listens for tile taps.
    /// </summary>
    public interface IGemeindeStartView
    {
        event EventHandler<MenuItemClickedEventArgs> MenuItemClicked;
        event EventHandler AreaItemClicked;

        void LoadData(Gem2GoHttpConnection connection, gemeindeKonfig gmdConfig, List<menuItem> instanceMenuItems, List<menuItem> lastUsed, bool ShowEntdecken);
        void BuildMostUsed(List<menuItem> lastUsed);
        void OnMenuItemClicked(MenuItemClickedEventArgs menuItemClickedEventArgs);
        void StopTasks();
        void RestoreBarButtons();
        void enableOrDisableMenu();
        event Gem2Go.views.ViewContainer.BarButtonDelegate SetBarButtons;
        event Gem2Go.views.ViewContainer.ContentLoadedDelegate ContentLoaded;
        event EventHandler OnGemeindeStartActivityLoad;
        event EventHandler OnGemeindeStartPrepareBusy;
        event EventHandler OnDynamicMenuOpenClose;
        Xamarin.Forms.View Content { get; set; }
        Xamarin.Forms.Brush Background { get; set; }
        double mainPageWidth { get; set; }
        double mainPageHeight { get; set; }
    }
}
