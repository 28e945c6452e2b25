/*
 * Abstract base for view models: it sets Title from QueryParams when the view appears, raises a
 * Gemeinde-switch event, toggles a busy indicator on the main thread, and stores Talberex API
 * credentials as settings in the SQL database. ValidateUser loads the stored credentials and sends
 * them to the API client. On success it writes them back with the new token and expiry; on failure
 * it logs the errors and leaves storage as it was. ClearApiCredentials calls SetApiCredentials
 * with every argument left at its default. Settings are keyed by Tools.instanceConfig.Gnr, read at
 * call time, so credentials belong to whichever Gnr is current.
 */
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Models.Api.AccessControl;
using Gem2Go.ViewModels.Navigation;
using static Gem2Go.views.FavoritenView;
using MvvmHelpers;

namespace Gem2Go.ViewModels.Base;
using System;
using System.Threading.Tasks;
using Gem2Go.Contracts.ViewModels.Base;
using Xamarin.Essentials;
using SettingType = gem2go.data.sql.userSetting.SettingType;

public abstract class ViewModelBase : BaseViewModel, IContentViewModel
{
    /// <summary>
    /// Shared with subclasses; in this class it is driven through ShowMainPageBusyIndicator.
    /// </summary>
    protected readonly busyIndicatorView _busyIndicatorView;

    private readonly ITalberexRestApiClient _talberexApi;

    protected ViewModelBase(busyIndicatorView busyIndicatorView, ITalberexRestApiClient talberexRestApiClient)
    {
        _busyIndicatorView = busyIndicatorView;

        // A null client falls back to TalberexAccessApi, so _talberexApi is never null after
        // construction.
        _talberexApi = talberexRestApiClient ?? new TalberexAccessApi();
        // QueryParams starts out non-null so OnViewAppeared can read its Title before any caller
        // assigns it.
        QueryParams = new QueryParams();
    }

    public QueryParams QueryParams { get; set; }

    /// <summary>
    /// Overrides that do not call base leave Title unchanged when the view appears.
    /// </summary>
    public virtual Task OnViewAppeared()
    {
        Title = QueryParams.Title;
        return Task.CompletedTask;
    }

    public virtual Task OnViewDisappeared()
    {
        return Task.CompletedTask;
    }

    public event SwitchGemeinde GemeindeSwitch;

    /// <summary>
    /// Each of the seven settings is always written for the current Gnr, so any argument left at
    /// its default overwrites the stored value with 0, null, false or a default expiration. The
    /// expiration is stored as its DateTime part, without the offset.
    /// </summary>
    protected void SetApiCredentials(int clientIdInt = 0, string rfId = null, string deviceId = null, string deviceName = null, string authToken = null, DateTimeOffset expiration = default(DateTimeOffset), bool isPCard = false)
    {
        int gnr = Tools.instanceConfig.Gnr;
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexClientId, clientIdInt);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexRfId, rfId);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexDeviceId, deviceId);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexDeviceName, deviceName);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexAuthToken, authToken);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexTokenExpiration, expiration.DateTime);
        gem2go.data.SqlDatabase.setSetting(gnr, SettingType.TalberexIsPCard, isPCard);
    }

    /// <summary>
    /// Passes every argument unchanged to subscribers and does nothing if there are none.
    /// </summary>
    protected virtual void OnSwitchGemeinde(int gnr, GemeindeSwitchMode switchMode, Action afterPrepare = null, App.AppStartParameter appStartParameter = null, bool reload = false, bool isRedirect = false)
    {
        GemeindeSwitch?.Invoke(gnr, switchMode, afterPrepare, appStartParameter, reload, isRedirect);
    }

    /// <summary>
    /// The update is queued on the main thread, so this returns before the indicator changes. If
    /// setLoading throws, the message is logged and the indicator is switched off, and a second
    /// failure is swallowed so the callback never throws.
    /// </summary>
    protected void ShowMainPageBusyIndicator(bool busy)
    {
        MainThread.BeginInvokeOnMainThread(delegate
        {
            try
            {
                _busyIndicatorView.setLoading(busy);
            }
            catch (Exception ex)
            {
                gem2go.data.Logger.Log(ex.Message);
                try
                {
                    _busyIndicatorView.setLoading(isLoading: false);
                }
                catch
                {
                }
            }
        });
    }

    /// <summary>
    /// Reads back the same seven settings that SetApiCredentials writes, with fallbacks of 0, null,
    /// default(DateTime) and false when a setting is absent.
    /// </summary>
    protected static TalberexAuthCredentials LoadTalberexAuthCredentials()
    {
        int srcNr = Tools.instanceConfig.Gnr;
        TalberexAuthCredentials talberexAuthCredentials = new TalberexAuthCredentials(gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexClientId, 0), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexRfId, (string)null), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexDeviceId, (string)null), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexDeviceName, (string)null), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexAuthToken, (string)null), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexTokenExpiration, default(DateTime)), gem2go.data.SqlDatabase.getSetting(srcNr, SettingType.TalberexIsPCard, false));
        TalberexAuthCredentials result = talberexAuthCredentials;
        return result;
    }

    protected async Task<ValidateUserResult> ValidateUser()
    {
        TalberexAuthCredentials authCredentials = LoadTalberexAuthCredentials();
        ValidateUserResult validateResult = await _talberexApi.ValidateUser(authCredentials);
        // An invalid result is logged and returned as is, and the stored credentials stay
        // untouched.
        if (!validateResult.IsValid)
        {
            if (validateResult.ApiError != null)
            {
                gem2go.data.Logger.Log("Talberex Api - validateResult Api-Error - " + $"Code: {validateResult.ApiError.Code}, " + "Message: " + validateResult.ApiError.Message);
            }
            if (validateResult.AuthError != null)
            {
                gem2go.data.Logger.Log("Talberex Api - validateResult Auth-Error - " + $"Code: {validateResult.AuthError.Code}, " + "Message: " + validateResult.AuthError.Message);
            }
            return validateResult;
        }
        // Only the token and expiry come from the response; the other fields are saved again
        // exactly as they were loaded.
        SetApiCredentials(authCredentials.ClientIdInt, authCredentials.RfId, authCredentials.DeviceId, authCredentials.DeviceName, validateResult.AuthToken, validateResult.ExpiresIn, authCredentials.IsPCard);
        return validateResult;
    }

    protected void ClearApiCredentials()
    {
        // After this, LoadTalberexAuthCredentials returns client id 0, null strings, the default
        // expiration and isPCard false.
        SetApiCredentials();
    }

    /// <summary>
    /// Explicit implementation backed by BaseViewModel.Title, so the interface and the base class
    /// share one value.
    /// </summary>
    string IContentViewModel.Title
    {
        get
        {
            return base.Title;
        }
        set
        {
            base.Title = value;
        }
    }

    public delegate void SwitchGemeinde(int gnr, GemeindeSwitchMode switchMode, Action afterPrepare = null, App.AppStartParameter appStartParameter = null, bool reload = false, bool isRedirect = false);
}
