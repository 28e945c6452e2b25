/*
 * Decides whether the start screen shows the dashboard or the login view, based on API credentials
 * stored in the local settings database. When the view appears, it loads those credentials into
 * private fields and, if any are present, first checks the saved token and then, if needed,
 * authenticates again with the stored identifiers. On success it builds a dashboard view bound to
 * its own DashboardViewModel. Otherwise it builds a new login view and model, and reloading that
 * view reruns the whole sequence. The busy indicator stays on from the start of that sequence
 * until its finally block.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using Newtonsoft.Json;
using Gem2Go.Contracts.Api.AccessControl;
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Essentials;
using Gem2Go.Contracts.Views;
using Gem2Go.Contracts.ViewModels.Talberex;
using Gem2Go.Contracts.Api;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.ViewModels.Base;
using gem2go.data.sql;
using gem2go.data;
using Gem2Go.Api.TalberexMobileApi;
using static gem2go.data.Logger;
using Gem2Go.Contracts.Models.Api.AccessControl.Auth;
using Gem2Go.views.Xaml.Talberex;

namespace Gem2Go.ViewModels
{
    /// <summary>
    /// Serves as the Talberex start screen's content model. Its content can swap between a
    /// dashboard view and a login view.
    /// </summary>
    public sealed class TalberexStartViewModel : ViewModelBase, ITalberexStartViewModel, IContentViewModel
    {
        /// <summary>
        /// These credential fields are filled by LoadApiCredentials on each appearance and then
        /// read by the authentication steps in OnViewAppeared.
        /// </summary>
        bool _isRegistered;
        string? _authToken;
        DateTime _autTokenExpiry;
        bool _isPCard = false;
        bool _isNotRegistered;
        ContentView _contentView;

        int _clientIdInt;
        string? _rfId, _deviceId, _deviceName;

        public TalberexStartViewModel(IGemeindeStartView gemeindeStartView,
                                     busyIndicatorView busyIndicator,
                                     ITalberexRestApiClient talberexRestApiClient)
            : base(busyIndicator, talberexRestApiClient)
        {
            GemeindeStartView = gemeindeStartView;
            ShortCutItems = new ObservableRangeCollection<menuItem>();
            // Falls back to a new TalberexAccessApi when no client is injected. The base
            // constructor still receives the injected value.
            TalberexAccessApi = talberexRestApiClient ?? new TalberexAccessApi();
            DashboardViewModel = new DashboardViewModel(this, busyIndicator);
        }

        public bool IsRegistered
        {
            get => _isRegistered;
            // Setting IsRegistered also sets IsNotRegistered to its inverse, so bindings to either
            // property stay consistent.
            set
            {
                SetProperty(ref _isRegistered, value);
                IsNotRegistered = !_isRegistered;
            }
        }
        public bool IsNotRegistered
        {
            get => _isNotRegistered;
            set => SetProperty(ref _isNotRegistered, value);
        }

        public ContentView ContentView
        {
            get => _contentView;
            set => SetProperty(ref _contentView, value);
        }

        public ILoginViewModel LoginViewModel { get; set; }
        public IDashboardViewModel DashboardViewModel { get; set; }
        public ITalberexRestApiClient TalberexAccessApi { get; }
        public ObservableRangeCollection<menuItem> ShortCutItems { get; set; }
        public IGemeindeStartView GemeindeStartView { get; }

        /// <summary>
        /// Sets ContentView on each success path and on the login path. After a CheckValid or
        /// Authenticate error it returns early, and after an exception it only logs, so ContentView
        /// keeps its previous value in those cases.
        /// </summary>
        public override async Task OnViewAppeared()
        {
            try
            {
                // The finally block turns the indicator off again on every exit, including the
                // early returns and caught exceptions.
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);
                await base.OnViewAppeared();

                // Must run before any API call, because the calls below read the fields it fills.
                IsRegistered = LoadApiCredentials();

                if (IsRegistered)
                {
                    // CheckValid as NoContent, so that there will be no sql update for client
                    if (_authToken != null)
                    {
                        var (validity, err) = await TalberexAccessApi.CheckValid(_authToken!, _deviceId!);
                        if (err == null && validity?.Code == 200)
                        {
                            Log($"[TalberexStartViewModel] Successful verified registered DeviceId {_deviceId} with " +
                                $"{{ client Id: {_clientIdInt}, rf Id: {_rfId} }}");

                            // Hands the dashboard a new collection built from the current shortcut
                            // items, so adding or removing items later in ShortCutItems does not
                            // change the dashboard's list.
                            DashboardViewModel.ShortCutItems = new ObservableRangeCollection<menuItem>(ShortCutItems);
                            ContentView = new TalberexDashboardView
                            {
                                BindingContext = DashboardViewModel,
                            };
                            return;
                        }
                    }

                    // Authenticate user again with clientId, rfId or pCardId and deviceId
                    var isClientOrRf = _clientIdInt == 0 || _clientIdInt == 0;
                    var isPcard = _isPCard;
                    // The client id is passed only when neither flag is set. For example, with
                    // _clientIdInt 0 the first flag is true and null is sent. With 42 and PCard
                    // mode off, 42 is sent.
                    var (response, error) = await TalberexAccessApi.Authenticate(
                                                                    !(isClientOrRf || isPcard) ? (int?)_clientIdInt : null,
                                                                    _rfId,
                                                                    _deviceId,
                                                                    _deviceName,
                                                                    isClientOrRf,
                                                                    isPcard);

                    // An API error shows a dialog and stops here without building the login view.
                    // The finally block still clears the busy state.
                    if (error != null)
                    {
                        // For example, Message "Invalid" with MissingInput "device_id" gives
                        // "Invalid. missing input: device_id".
                        var errMsgs = !string.IsNullOrWhiteSpace(error.MissingInput) ? $"{error.Message}. missing input: {error.MissingInput}" : $"{error.Message}";

                        // error dialog is only shown, 
                        // after pages has been fully initialized
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            App.GetMessageBoxDialog(
                                    AppResourceTexts.dlgTitelHinweis,
                                    errMsgs,
                                    App.MessageBoxButtons.Ok, null);
                        });

                        return;
                    }

                    if (response == null)
                    {
                        // This exception is caught by the handler below, which only logs its
                        // message.
                        throw new InvalidOperationException($"[TalberexStartViewModel] Api response mustn't be null on Auth Call. Query Params: " +
                                                            $"client_id: {_clientIdInt}, " +
                                                            $"rfid_card_id: {_rfId}, device_id: {_deviceId}, device_name: {_deviceName}");
                    }

                    if (response.Code == 200)
                    {
                        // Stores the new token and its lifetime together with the identifiers
                        // loaded earlier, so the next appearance can try CheckValid first.
                        var token = response.Data!.AccessToken;
                        var expiresIn = response.Data!.ExpiresIn;
                        SetApiCredentials(_clientIdInt, _rfId, _deviceId, _deviceName, token, expiresIn, _isPCard);

                        IsRegistered = true;

                        Log($"[TalberexStartViewModel] Successful re-auth of registered DeviceId {_deviceId} with " +
                            $"{{ client Id: {_clientIdInt}, rf Id: {_rfId} }}");

                        DashboardViewModel.ShortCutItems = new ObservableRangeCollection<menuItem>(ShortCutItems);
                        ContentView = new TalberexDashboardView
                        {
                            BindingContext = DashboardViewModel,
                        };
                        return;
                    }

                    // A non-200 code is only logged, and control falls through to the login view
                    // below.
                    Log($"[TalberexStartViewModel] Auth Api call is not Ok (200). " +
                        $"Actual Http Response Code: {response.Code} " +
                        $"with message: {response.Message}");
                }

                // Reads the PCard visibility from the old login model before it is replaced, so
                // the new model keeps that state across reloads.
                var pCardLoginViewVisibility = false;
                if (this.LoginViewModel is not null)
                    pCardLoginViewVisibility = this.LoginViewModel.IsPCardVisible;
                this.LoginViewModel = new LoginViewModel(this, _busyIndicatorView);
                var talberexLoginView = new TalberexLoginView
                {
                    BindingContext = this.LoginViewModel,
                };


                if (pCardLoginViewVisibility)
                    this.LoginViewModel.IsPCardVisible = pCardLoginViewVisibility;

                // A reload stops NFC scanning before rerunning the whole start sequence, so the
                // new login model is created fresh.
                talberexLoginView.ReloadPage += (object s) =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        StopNfcScanning();
                        // The returned task is discarded. OnViewAppeared catches and logs its own
                        // exceptions, and it also clears the busy state in its finally block.
                        _ = OnViewAppeared();
                        return;
                    });
                };
                // Checks permissions before the view is assigned as the current content.
                talberexLoginView.CheckPermission();
                ContentView = talberexLoginView;
                return;
            }
            catch (Exception e)
            {
                Log(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        public override async Task OnViewDisappeared()
        {
            // Stops scanning before the base handling runs, so the login model does not keep
            // scanning NFC once the view is gone.
            StopNfcScanning();
            await base.OnViewDisappeared();
        }

        private void StopNfcScanning()
        {
            // Does nothing until a login model has been created.
            if (this.LoginViewModel is not null)
                this.LoginViewModel.IsNfcScanning = false;
        }

        bool LoadApiCredentials()
        {
            // Every setting below is read under this instance's Gnr value.
            int gnr = Tools.instanceConfig.Gnr;

            // Passes 0 as the fallback value, which the registration check below treats as "no
            // client id".
            _clientIdInt = SqlDatabase.getSetting<int>(gnr, (userSetting.SettingType.GsnrMobileApiClientId), 0);
            _rfId = SqlDatabase.getSetting<string>(gnr, (userSetting.SettingType.GsnrMobileApiClientRfid));
            _deviceId = SqlDatabase.getSetting<string>(gnr, (userSetting.SettingType.GsnrMobileApiDeviceId));
            _deviceName = SqlDatabase.getSetting<string>(gnr, (userSetting.SettingType.GsnrMobileApiDeviceName));
            _authToken = SqlDatabase.getSetting<string>(gnr, (userSetting.SettingType.GsnrMobileApiClientToken));
            _autTokenExpiry = SqlDatabase.getSetting<DateTime>(gnr, (userSetting.SettingType.GsnrMobileApiClientTokenExpiryDate));
            _isPCard = SqlDatabase.getSetting<bool>(gnr, userSetting.SettingType.EmergoMobilePCardMode);

            // Reports registered unless every value is empty or default. For example, a client id
            // of 0 with a stored rfId still counts as registered and leads to an authentication
            // attempt.
            return !(_clientIdInt == 0 && _rfId == null && _deviceId == null && _deviceName == null &&
                     string.IsNullOrWhiteSpace(_authToken) && _autTokenExpiry == default);
        }

        /// <summary>
        /// Explicitly implements the interface Title by forwarding both get and set to the base
        /// Title.
        /// </summary>
        string IContentViewModel.Title { get => base.Title; set => base.Title = value; }
    }
}
