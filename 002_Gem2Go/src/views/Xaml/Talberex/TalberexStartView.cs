/*
 * Shows a start page whose view model gets its login state and shortcut menu items from LoadData,
 * and whose menu taps are passed on as MenuItemClicked events. LoadData logs each incoming menu
 * item and stops early when no view model is bound. Otherwise, if a login view model exists, it
 * decides whether to show the card entry: this needs a session, one of two configured Gnr values,
 * and a first listed card that belongs to the owner and has not expired. It then replaces the
 * shortcut items.
 */
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.ViewModels.Talberex;
using Gem2Go.Contracts.Views;
using Gem2Go.ViewModels;
using MvvmHelpers;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;
using static gem2go.data.Logger;

namespace Gem2Go.views.Xaml.Talberex
{
    public class TalberexStartView : ViewContainer, IGemeindeStartView
    {
        /// <summary>
        /// This is read again from BindingContext on each access, so it is null while
        /// BindingContext is unset or is not this interface type.
        /// </summary>
        private ITalberexStartViewModel ViewModel => BindingContext as ITalberexStartViewModel;

        public void StopTasks()
        {
            Log.Invoke("[TalberexStartView] StopTasks not used.");
        }

        /// <summary>
        /// instanceMenuItems must not be null, because Any() is called on it before any other
        /// check.
        /// </summary>
        public void LoadData(Gem2GoHttpConnection instanceHttpConnection, gemeindeKonfig instanceConfig, List<menuItem> instanceMenuItems, List<menuItem> newItems, bool v)
        {
            if (instanceMenuItems.Any())
            {
                instanceMenuItems.ForEach(item =>
                {
                    Log.Invoke($"lbl.Text:{item.Text}, MenuGuid:{item.KachelGid}, MenuGroupReihung:{item.GruppeReihung}, Funktion:{item.KachelFunktion}");
                });
            }

            // Returning here skips both the login setup and the shortcut assignment, so the view
            // keeps whatever items it had before.
            if (ViewModel == null)
            {
                Log.Invoke("TalberexStartView ViewModel is null.");
                return;
            }

            if(ViewModel.LoginViewModel != null)
            {
                // Example: with a session and a matching Gnr, an owner card that expired yesterday
                // leaves this false.
                bool isPCardVisible = false;
                if (!string.IsNullOrEmpty(instanceHttpConnection.SessionId))
                {
                    if(Tools.instanceConfig.Gnr == 1967 || Tools.instanceConfig.Gnr == 3070)
                    {
                        // The card list is awaited synchronously, so LoadData blocks until the
                        // request finishes; a failed request is logged and leaves the entry hidden.
                        List<gem2go.data.json.jsonPcardListItem> res_pcardList = null;
                        try
                        {
                            res_pcardList = System.Threading.Tasks.Task.Factory.StartNew(() => instanceHttpConnection.getDataList<gem2go.data.json.jsonPcardListItem>(Gem2GoHttpConnection.Gem2GoFunktion.PCARDLIST.ToString(), null).Result).Result;
                        }
                        catch (System.Exception ex)
                        {
                            Log.Invoke("[TalberexStartView] PCard list could not be loaded: " + ex.Message);
                        }
                        if (res_pcardList?.Count > 0)
                        {
                            pcardItem usedCard = new pcardItem();
                            // Only the first returned card is checked; any other cards in the list
                            // are ignored.
                            usedCard.loadFromJson(instanceHttpConnection.Gnr, false, res_pcardList[0]);
                            if (usedCard.eUser == pcardItem.PCardUser.BESITZER && usedCard.AblaufdatumLocalDate > System.DateTime.Now)
                            {
                                isPCardVisible = true;
                            }
                        }
                    }
                }

                // The connection is passed on even when no session exists and the card check was
                // skipped.
                ViewModel.LoginViewModel.InstanceHttpConnection = instanceHttpConnection;
                ViewModel.LoginViewModel.IsPCardVisible = isPCardVisible;
            }

            // Each call wraps the list in a new collection instance instead of changing the
            // existing one.
            ViewModel.ShortCutItems = new ObservableRangeCollection<menuItem>(instanceMenuItems);
        }

        public event System.EventHandler<MenuItemClickedEventArgs> MenuItemClicked;
        public event System.EventHandler AreaItemClicked;

        public void BuildMostUsed(List<menuItem> newItems)
        {
        }

        public void OnMenuItemClicked(MenuItemClickedEventArgs menuItemClickedEventArgs)
        {
            // The event is raised only when a handler is attached, with this view as the sender.
            MenuItemClicked?.Invoke(this, menuItemClickedEventArgs);
        }
    }
}
