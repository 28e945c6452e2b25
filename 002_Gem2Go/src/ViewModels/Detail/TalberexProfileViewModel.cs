/*
 * Loads the signed-in customer's profile and credits from the Talberex API, toggles whether the
 * credits are shown, and handles signing out. OnViewAppeared validates the user, fetches the
 * customer data with the AuthToken, splits each credit's comma-separated Products string into
 * ProduktToken objects, and replaces the Credits contents. CreditsCommand flips IsCreditsVisible,
 * and its setter keeps CreditsText in step. SignOutCommand asks for confirmation, tells the server
 * about the sign-out when InstanceHttpConnection has a session, then clears the credentials and
 * calls OnSwitchGemeinde.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using gem2go.data;
using static gem2go.data.sql.userSetting;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Models.Api.AccessControl.Customer;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using Gem2Go.ViewModels.Base;
using Gem2Go.views;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace Gem2Go.ViewModels.Detail
{
    public sealed class TalberexProfileViewModel : ViewModelBase, ITalberexProfileViewModel
    {
        private readonly ITalberexRestApiClient _talberexApi;
        private Customer _customerData;
        private bool _isCreditsVisible;
        /// <summary>
        /// Set only through InstanceHttpConnection and read only during sign-out.
        /// </summary>
        private Gem2GoHttpConnection _instanceHttpConnection;
        private string _creditsText;

        public TalberexProfileViewModel(busyIndicatorView busyIndicator, ITalberexRestApiClient talberexRestApiClient)
            : base(busyIndicator, talberexRestApiClient)
        {
            // Created once. Later loads replace its contents, not the instance, so bindings to
            // Credits stay attached.
            Credits = new ObservableRangeCollection<Credit>();
            _talberexApi = talberexRestApiClient ?? new Api.TalberexMobileApi.TalberexAccessApi();
            // Gives bindings an object before the first successful load.
            _customerData = new Customer();

            CreditsCommand = new Command(CreditsCommandAction);
            SignOutCommand = new Command(SignOutCommandAction);

            // The field is set directly here. The IsCreditsVisible setter below also assigns
            // CreditsText, so both start consistent.
            _creditsText = "Anzeigen";
            IsCreditsVisible = false;
        }

        /// <summary>
        /// The IsCreditsVisible setter updates the button label as a side effect.
        /// </summary>
        private void CreditsCommandAction()
        {
            IsCreditsVisible = !IsCreditsVisible;
        }

        /// <summary>
        /// Shows the busy indicator, validates the user, fetches the customer data and fills
        /// CustomerData and Credits. The finally block clears the busy state even after an early
        /// return.
        /// </summary>
        public override async Task OnViewAppeared()
        {
            try
            {
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);
                await base.OnViewAppeared();

                // The AuthToken in this result is needed for the API call below.
                var validateResult = await ValidateUser();
                if (!validateResult.IsValid)
                {
                    // Queued to the UI thread. The dialog text falls back from AuthError to
                    // ApiError to the fixed German text.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        var errorText = validateResult.AuthError?.Message ?? validateResult.ApiError?.Message ?? "Sie haben keine Berechtigung";
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis,
                                                errorText,
                                                App.MessageBoxButtons.Ok);
                    });
                    // Only failed validation clears the credentials. The API-error path below
                    // keeps them.
                    ClearApiCredentials();
                    OnSwitchGemeinde(Tools.instanceConfig.Gnr,
                                     FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                    return;
                }

                var (result, error) = await _talberexApi.GetCustomerData(validateResult.AuthToken);
                if (error != null)
                {
                    var errorMessage = $"Talberex Api - {nameof(_talberexApi.GetCustomerData)} Error - Code: {error.Code}, Message: {error.Message}";
                    Logger.Log.Invoke(errorMessage);
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis,
                                                errorMessage,
                                                App.MessageBoxButtons.Ok);
                    });
                    OnSwitchGemeinde(Tools.instanceConfig.Gnr,
                                     FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                    return;
                }

                // A null result or a non-200 code without an error keeps the previously shown
                // data.
                if (result != null && result.Code == 200)
                {
                    CustomerData = result.Data.Customer;
                    // Splitting on commas with RemoveEmptyEntries turns "a,b,,c" into three
                    // tokens. Whitespace is not trimmed, so "a, b" yields "a" and " b".
                    foreach (var credit in CustomerData.Credit)
                    {
                        credit.ProductTokens = credit.Products.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries)
                                                     .Select(t => new ProduktToken(t))
                                                     .ToArray();
                    }
                    
                    // Credits is replaced, so each time the view appears the list holds only the
                    // latest credits.
                    Credits.ReplaceRange(CustomerData.Credit);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one thrown while reading the response, is only logged,
                // and the earlier data stays visible.
                Logger.Log.Invoke(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        #region Properties

        public ICommand SignOutCommand { get; }

        public Customer CustomerData
        {
            get => _customerData;
            set => SetProperty(ref _customerData, value);
        }

        public ICommand CreditsCommand { get; }
        public ObservableRangeCollection<Credit> Credits { get; }

        /// <summary>
        /// CreditsText is reassigned on every set, even when the value is unchanged: "Verbergen"
        /// while visible, "Anzeigen" while hidden.
        /// </summary>
        public bool IsCreditsVisible
        {
            get => _isCreditsVisible;
            set
            {
                SetProperty(ref _isCreditsVisible, value);
                CreditsText = _isCreditsVisible
                                  ? "Verbergen"
                                  : "Anzeigen";
            }
        }

        /// <summary>
        /// This plain setter raises no property-change notification.
        /// </summary>
        public Gem2GoHttpConnection InstanceHttpConnection
        {
            get => _instanceHttpConnection;
            set => _instanceHttpConnection = value;
        }

        public string CreditsText
        {
            get => _creditsText;
            set => SetProperty(ref _creditsText, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Queues a Yes/No confirmation on the UI thread. Any answer other than Yes does nothing.
        /// On Yes, the server is notified if a session exists, then the credentials are cleared and
        /// OnSwitchGemeinde is called.
        /// </summary>
        private void SignOutCommandAction()
        {
            try
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    App.GetMessageBoxDialog("Abmelden",
                                            "Wollen Sie sich wirklich abmelden?",
                                            App.MessageBoxButtons.Yes | App.MessageBoxButtons.No,
                                            (o, result) =>
                                            {
                                                if (result.ButtonClicked != App.MessageBoxButtons.Yes)
                                                    return;

                                                // The server is notified only when a connection
                                                // exists with a non-empty SessionId.
                                                if (InstanceHttpConnection != null && !string.IsNullOrEmpty(InstanceHttpConnection.SessionId))
                                                {
                                                    // Started without being awaited, so clearing the
                                                    // credentials and switching happen immediately, not
                                                    // after the server call finishes.
                                                    Task.Factory.StartNew(async () =>
                                                    {
                                                        await InstanceHttpConnection.setUserLoggedInForTalberex(null,
                                                                                           null,
                                                                                           true);
                                                    });
                                                }

                                                // Runs whether or not the server was notified.
                                                ClearApiCredentials();
                                                OnSwitchGemeinde(Tools.instanceConfig.Gnr,
                                                                 FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                                            });
                });
            }
            catch (Exception e)
            {
                // The dialog's result callback runs after the user answers, outside this try
                // block.
                Logger.Log.Invoke(e.Message);
            }
        }
        #endregion

        #region Implementation of IContentViewModel

        /// <summary>
        /// Explicit interface member that forwards to the base Title.
        /// </summary>
        string IContentViewModel.Title
        {
            get => Title;
            set => Title = value;
        }

        #endregion
    }
}
