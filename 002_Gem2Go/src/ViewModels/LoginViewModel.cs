/*
 * Drives a login screen where a card id comes from an NFC tag, a scanned QR code, manual entry or
 * a P-card id built from the current HTTP connection, and is then sent to the access API's
 * Authenticate call. The constructor wires the commands and, on Android, starts a background loop
 * that checks the NFC setting once a second, attaching or detaching the tag handler and refreshing
 * NfcText. Tag reads and scan results flow into RfIdCardId, whose setter also switches which input
 * fields are visible using a mobile flag carried over from the scan. RegisterUser sorts the id by
 * its suffix into mobile, P-card or plain, validates it, authenticates, and on code 200 stores
 * credentials, clears the inputs and swaps in the dashboard view. Setting IsNfcScanning to false
 * there ends the NFC loop.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Forms;
using ZXing;
using Gem2Go.Contracts.Models.Api;
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.ViewModels.Talberex;
using Gem2Go.Contracts.Models.Api.AccessControl.Auth;
using Gem2Go.views.Xaml.Talberex;
using Xamarin.Essentials;
using System.Linq;
using System.Runtime.CompilerServices;
using gem2go.data;
using Gem2Go.ViewModels.Navigation;
using Plugin.NFC;

namespace Gem2Go.ViewModels
{
    public sealed class LoginViewModel : Gem2Go.ViewModels.Base.ViewModelBase, ILoginViewModel, IContentViewModel
    {
        #region Fields
        /// <summary>
        /// Parent view model; supplies the API, the dashboard view model and shortcut items, and
        /// receives the dashboard as its ContentView after a successful login.
        /// </summary>
        readonly ITalberexStartViewModel _talberexStartViewModel;
        /// <summary>
        /// Taken from the parent, or a new TalberexAccessApi when the parent has none.
        /// </summary>
        readonly ITalberexRestApiClient _talberexApi;
        /// <summary>
        /// True while Current_OnMessageReceived is subscribed and StartListening has been called,
        /// so the loop and the IsNfcScanning setter keep subscribe and unsubscribe paired.
        /// </summary>
        private bool isNfcListening = false;
        /// <summary>
        /// The scanner starts at one third of the container height.
        /// </summary>
        private int _scannerSize = (int)(LayoutSettings.appContainerHeight / 3);
        bool _isClientIdVisible;
        bool _isPCardVisible;
        string _isClientId;
        string _rfIdCardId;
        bool _isRfIdCardIdVisible;
        /// <summary>
        /// Set only while ScanResultCommandAction assigns RfIdCardId; the setter copies it into
        /// _isMobileCardId, which RegisterUser reads because the mobile suffix has already been
        /// stripped from the id by then.
        /// </summary>
        bool _isMobile;
        bool _isMobileCardId;
        bool _isPCard;
        Gem2GoHttpConnection _instanceHttpConnection;
        #endregion
        #region Constructors

        public LoginViewModel(ITalberexStartViewModel talberexStartViewModel, busyIndicatorView busyIndicator) 
            : base(busyIndicator, talberexStartViewModel.TalberexAccessApi)
        {
            _talberexStartViewModel = talberexStartViewModel;
            _talberexApi = _talberexStartViewModel.TalberexAccessApi ?? new TalberexAccessApi();


            QrCodeScanCommand = new AsyncCommand(QrCodeScanCommandAction);
            ScanResultCommand = new AsyncCommand(ScanResultCommandAction);
            RegisterCommand = new AsyncCommand(RegisterCommandAction);
            ManualInputCommand = new AsyncCommand(ManualInputCommandAction);
            PCardCommand = new AsyncCommand(PCardCommandAction);

            if (Device.RuntimePlatform == Device.Android)
            {
                // NFC listening is only started on Android; other platforms never run the loop.
                InitNfc();
            }
        }

        #endregion

        #region Methods

        private void InitNfc()
        {
            if (Plugin.NFC.CrossNFC.IsSupported && Plugin.NFC.CrossNFC.Current.IsAvailable)
            {
                // The loop runs on the thread pool until IsNfcScanning becomes false, which
                // RegisterUser does after a successful login.
                Task.Run(async () =>
                {
                    isNfcListening = false;
                    IsNfcScanning = true;
                    try
                    {
                        while (IsNfcScanning)
                        {
                            if (Plugin.NFC.CrossNFC.Current.IsEnabled)
                            {
                                // Already listening: wait and skip the NfcText refresh for this
                                // pass.
                                if (isNfcListening)
                                {
                                    await Task.Delay(1000);
                                    continue;
                                }
                                Plugin.NFC.CrossNFC.Current.OnMessageReceived += Current_OnMessageReceived;
                                Plugin.NFC.CrossNFC.Current.StartListening();
                                isNfcListening = true;
                                Logger.Log("[NFC] - Start Listening");
                            }
                            else if (isNfcListening)
                            {
                                // NFC was switched off while listening: detach, so that turning it
                                // back on starts a fresh subscription on a later pass.
                                Plugin.NFC.CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
                                Plugin.NFC.CrossNFC.Current.StopListening();
                                isNfcListening = false;
                                Logger.Log("[NFC] - Stopped Listening");
                            }

                            // Raised on each pass that is not already listening, so the label
                            // follows the device's NFC setting.
                            OnPropertyChanged(nameof(NfcText));

                            await Task.Delay(1000);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here ends the loop, and whatever listening state it reached
                        // stays in place.
                        Logger.Log(ex.Message);
                    }
                }).SafeFireAndForget(ex =>
                {
                    Logger.Log(ex.Message);
                });

            }
            else
            {
                // Without NFC support the label is still raised once so the UI reads NfcText.
                OnPropertyChanged(nameof(NfcText));
            }
        }

        /// <summary>
        /// Called by the NFC plugin for each tag read; turns the tag's identifier bytes into a
        /// decimal card id.
        /// </summary>
        private void Current_OnMessageReceived(ITagInfo tagInfo)
        {
            if (tagInfo == null)
            {
                Logger.Log("No tag found");
                return;
            }

            // Grab the unique ID
            var identifier = tagInfo.Identifier;

            // Build a "long" from all of the tag ID bytes.
            if (identifier != null && identifier.Any())
            {
                // Bytes are packed little-endian: identifier {0x04, 0xA1} gives 4 + (0xA1 << 8) =
                // 4 + 41216 = 41220.
                long result = 0;
                for (var i = 0; i < identifier.Length; i++)
                {
                    // C# masks long shift counts to six bits, so bytes beyond the eighth are ORed
                    // onto the low bytes again.
                    result |= ((long)identifier[i]) << (i * 8);
                }
                Logger.Log($"RFID [DEC]: {result}");
                // Assigning through the property also shows the card-id field and, since _isMobile
                // is false outside a scan, the client-id field.
                RfIdCardId = result.ToString();
            }

        }

        #endregion

        #region Properties

        /// <summary>
        /// Plain property without change notification; P-card login needs it set, and after login
        /// it is used to report the user to the server.
        /// </summary>
        public Gem2GoHttpConnection InstanceHttpConnection
        {
            get => _instanceHttpConnection;
            set => _instanceHttpConnection = value;
        }
        
        public bool IsClientIdVisible
        {
            get => _isClientIdVisible;
            set => SetProperty(ref _isClientIdVisible, value);
        }

        
        public bool IsPCardVisible
        {
            get => _isPCardVisible;
            set => SetProperty(ref _isPCardVisible, value);
        }
        public string ClientId
        {
            get => _isClientId;
            set => SetProperty(ref _isClientId, value);
        }

        public string RfIdCardId
        {
            get => _rfIdCardId;
            set
            {
                // Whatever the value, even null after a successful login, the card-id field is
                // shown, and the client-id field is shown unless the value came from a mobile QR
                // scan.
                SetProperty(ref _rfIdCardId, value);
                _isMobileCardId = _isMobile;
                IsClientIdVisible = _isMobile ? false : true;
                IsRfIdCardIdVisible = true;
            }
        }

        public bool IsRfIdCardIdVisible
        {
            get => _isRfIdCardIdVisible;
            set => SetProperty(ref _isRfIdCardIdVisible, value);
        }

        public FormattedString NfcText
        {
            // A new FormattedString is built on each read: crimson text while NFC is disabled,
            // green otherwise.
            get
            {
                if (!Plugin.NFC.CrossNFC.Current.IsEnabled)
                {
                    return new FormattedString()
                    {
                        Spans = {
                        new Span{
                            TextColor=Color.Crimson,
                            Text = "Bitte NFC aktiveren :-)"
                        }
                    }
                    };
                }

                return new FormattedString()
                {
                    Spans={
                        new Span{
                            TextColor=Color.Green,
                            Text="NFC aktiv"
                        }
                    }
                };
            }
        }

        public ICommand QrCodeScanCommand { get; }

        public ICommand ManualInputCommand { get; }

        public ICommand PCardCommand { get; }


        bool _isScanning;
        public bool IsScanning
        {
            get => _isScanning;
            set => SetProperty(ref _isScanning, value);
        }

        bool _isNfcScanning;
        public bool IsNfcScanning
        {
            get => _isNfcScanning;
            set
            {
                SetProperty(ref _isNfcScanning, value);
                // Clearing the flag stops the loop at its next check and detaches the handler at
                // once if it is listening.
                var isEnabled = !value;
                if (isEnabled && isNfcListening)
                {
                    Plugin.NFC.CrossNFC.Current.OnMessageReceived -= Current_OnMessageReceived;
                    Plugin.NFC.CrossNFC.Current.StopListening();
                    isNfcListening = false;
                    Logger.Log("[NFC] - Stopped Listening");
                }
            }
        }

        Task QrCodeScanCommandAction()
        {
            IsClientIdVisible = false;
            IsRfIdCardIdVisible = false;
            Logger.Log("LoginViewModel QrCodeScanCommandAction invoked");

            // Scanning starts either when the check returns true or later when its callback
            // reports that camera access was allowed.
            if (App.CheckPermission(new App.AppPermission[1] { App.AppPermission.Camera }, true, allowed =>
            {
                if (allowed)
                {
                    IsScanning = true;
                }
            }))
            {
                IsScanning = true;
            }

            return Task.CompletedTask; ;
        }

        Task ManualInputCommandAction()
        {
            // Manual entry shows both input fields and stops any running camera scan.
            IsClientIdVisible = true;
            IsRfIdCardIdVisible = true;
            if (IsScanning)
                IsScanning = false;
            return Task.CompletedTask; ;
        }

        async Task PCardCommandAction()
        {

            // Without a connection the command does nothing.
            if (InstanceHttpConnection != null)
            {

                IsClientIdVisible = false;
                IsRfIdCardIdVisible = false;
                // The id is UserOnr followed by Gnr and the PCardCode suffix; for UserOnr 12 and
                // Gnr 345 it is "12345" plus the suffix, which RegisterUser detects and strips.
                await RegisterUser(InstanceHttpConnection.UserOnr.ToString() + InstanceHttpConnection.Gnr.ToString() + TalberexAccessApi.PCardCode);
            }
        }

        

        public ICommand ScanResultCommand { get; }

        object _scanResult;
        public object ScanResult
        {
            get => _scanResult;
            set => SetProperty(ref _scanResult, value);
        }

        public int ScannerSize
        {
            get => _scannerSize;
            set => SetProperty(ref _scannerSize, value);
        }

        Task ScanResultCommandAction()
        {
            IsScanning = false;

            // Only a ZXing Result yields text; any other or null ScanResult gives null.
            var barcodeResult = (ScanResult as Result)?.Text;
            // Used only for the log line: a result counts as valid when it is an integer or ends
            // with the mobile suffix.
            var isMobile = !string.IsNullOrWhiteSpace(barcodeResult) && (int.TryParse(barcodeResult, out _) || barcodeResult.EndsWith(TalberexAccessApi.MobileQrCode));
            
            Logger.Log($"{nameof(ScanResult)}: {barcodeResult ?? "null"}, {"isValid"}: {isMobile}");
            
            if (!string.IsNullOrWhiteSpace(barcodeResult))
            {
                // The mobile flag has to be taken before Replace removes the suffix, because
                // afterwards the suffix can no longer be detected.
                this._isMobile = barcodeResult.EndsWith(TalberexAccessApi.MobileQrCode);
                barcodeResult = barcodeResult.Replace(TalberexAccessApi.MobileQrCode, "");
            }
      
            
            // A null or blank result is still assigned, which clears the previous card id.
            RfIdCardId = barcodeResult;

            // Reset so that later NFC or manual assignments are not treated as mobile.
            this._isMobile = false;

            return Task.CompletedTask;
        }

        public ICommand RegisterCommand { get; }

        async Task RegisterCommandAction()
        {
            await RegisterUser();
        }

        /// <summary>
        /// A non-empty PCardRfId overrides the entered RfIdCardId.
        /// </summary>
        private async Task RegisterUser(string PCardRfId =null)
        {
            try
            {
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);

                // A numeric client id is only demanded while its field is visible; otherwise
                // clientIdInt stays 0.
                bool isclientIdNumeric = int.TryParse(ClientId, out var clientIdInt);
                if (IsClientIdVisible && !isclientIdNumeric)
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        App.GetMessageBoxDialog("Hinweis", "Bitte geben Sie eine gültige Kundennummer ein!", App.MessageBoxButtons.Ok, null);
                    });
                    return;
                }

                
                string rfId= !string.IsNullOrEmpty(PCardRfId) ? PCardRfId : RfIdCardId;

                bool isMobile = false ;
                bool isPCard = false;
                // Mobile ids keep only the part before the first '-', so "4711-abc" becomes
                // "4711", and the client id is dropped; for a P-card call _isMobileCardId is
                // ignored.
                if (rfId!=null && (rfId.EndsWith(TalberexAccessApi.MobileQrCode) || (string.IsNullOrEmpty(PCardRfId) && _isMobileCardId))) {
                    rfId = rfId.Split('-').FirstOrDefault();
                    isMobile = true;
                    isclientIdNumeric = false;
                    clientIdInt = 0;
                }
                else if (rfId != null && (rfId.EndsWith(TalberexAccessApi.PCardCode)))
                {
                    rfId = rfId.Replace(TalberexAccessApi.PCardCode, "");
                    isPCard = true;
                    isclientIdNumeric = false;
                    clientIdInt = 0;
                }
                // A missing card id gets a dialog and ends the attempt.
                if (string.IsNullOrWhiteSpace(rfId))
                {
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        App.GetMessageBoxDialog("Hinweis", "Bitte geben Sie die RFID der Karte ein!", App.MessageBoxButtons.Ok, null);
                    });
                    return;
                }


                var deviceId = Gem2GoHttpConnection.AppUniqueDeviceId;
                var deviceName = DeviceInfo.Model;


                if (string.IsNullOrEmpty(rfId))
                {
                    Logger.Log($"[TalberexStartViewModel] invalid params  - " +
                        $"client_id: {clientIdInt}, " +
                        $"rfid_card_id: {rfId}, device_id: {deviceId}, device_name: {deviceName}");
                    return;
                }

                // A client id is sent only for plain cards; mobile and P-card logins pass null.
                var (apiData, error) = await _talberexApi.Authenticate((isMobile || isPCard) ? null : (int?)clientIdInt, rfId, deviceId, deviceName, isMobile, isPCard);

                if (error != null)
                {
                    // With a message "X" and missing input "rfid" the dialog reads "X. missing
                    // input: rfid".
                    var message = (string.IsNullOrWhiteSpace(error.MissingInput) ? (error.Message ?? "")
                                  : $"{error.Message}. missing input: {error.MissingInput}");
                    await MainThread.InvokeOnMainThreadAsync(() =>
                    {
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis, message, App.MessageBoxButtons.Ok, null);
                    });
                    return;
                }

                // Throwing here lands in the catch below, so a null response is only logged.
                if (apiData == null)
                {
                    throw new InvalidOperationException($"[TalberexStartViewModel] Api response mustn't be null on Auth Call. " +
                                                        $"Query Params: " +
                                                        $"client_id: {clientIdInt}, " +
                                                        $"rfid_card_id: {rfId}, device_id: {deviceId}, device_name: {deviceName}");
                }
                // Any other code is only logged; the user sees no dialog.
                if (apiData.Code == 200)
                {
                
                    string accessToken = apiData.Data.AccessToken;
                    System.DateTimeOffset expiresIn = apiData.Data.ExpiresIn;

                    SetApiCredentials(clientIdInt, rfId, deviceId, deviceName, accessToken, expiresIn, isPCard);
                    // Clearing RfIdCardId goes through its setter, so both input fields become
                    // visible again.
                    ClientId = null;
                    RfIdCardId = null;

                    _talberexStartViewModel.IsRegistered = true;
                
                    Logger.Log($"[TalberexStartViewModel] Successfully registered Client: {clientIdInt} with {{ RfId={rfId} }}");

                    // Runs in the background only when a session exists; the client id is passed
                    // only for plain cards, as the mobile and P-card branches clear
                    // isclientIdNumeric.
                    if(InstanceHttpConnection!=null && !string.IsNullOrEmpty(InstanceHttpConnection.SessionId))
                        _ = Task.Factory.StartNew(
                            async () =>
                            {
                                await InstanceHttpConnection.setUserLoggedInForTalberex(rfId, isclientIdNumeric ? clientIdInt.ToString() : null, false);
                            });

                    if(_talberexStartViewModel.DashboardViewModel!=null)
                    {

                        // Shortcut items are copied into the dashboard view model before it is
                        // shown.
                        _talberexStartViewModel.DashboardViewModel.ShortCutItems = new ObservableRangeCollection<gem2go.data.sql.menuItem>(_talberexStartViewModel.ShortCutItems);
                        _talberexStartViewModel.ContentView = new TalberexDashboardView() { BindingContext = _talberexStartViewModel.DashboardViewModel };
                        // Stops the NFC loop once the dashboard replaces the login view.
                        IsNfcScanning = false;
                    }
                    else
                    {
                        Logger.Log($"DashboardViewModel must not be null.");

                    }

                }
                else
                {
                    Logger.Log($"[TalberexStartViewModel] Auth Api call is not Ok (200). " +
                               $"Actual Http Response Code: {apiData.Code} " +
                               $"with message: {apiData.Message}");
                }
            }
            catch (Exception e)
            {
                // Failures are only logged; no dialog is shown.
                Logger.Log(e.Message);
                return;
            }
            finally
            {
                // The finally block also runs after the early returns, so the busy indicator is
                // cleared on every path.
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }


        string IContentViewModel.Title
        {
            // Forwards the interface's Title to the base view model's Title.
            get => Title;
            set => Title = value;
        }
        #endregion
    }
}
