/*
 * Drives a dashboard screen that shows an access card as a QR code with its card details, a list
 * of capacity entries and shortcut tiles. When the view appears, a background loop fetches card
 * and capacity data with a stored auth token. Between fetches it counts down one second at a time
 * so the screen can show how long until the next fetch. When the view disappears, the loop is
 * cancelled through the shared token source and awaited through the stored task, so each disappear
 * pairs with the run started by the preceding appear. Commands open a dialog listing a capacity
 * entry's times by weekday, pass a tapped shortcut to the start view's menu handling, and flip the
 * QR code color.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Gem2Go.Contracts.Extensions;
using Gem2Go.Contracts.Models;
using Gem2Go.Contracts.Models.Api.AccessControl._Base;
using Gem2Go.Contracts.Models.Api.AccessControl.Capacity;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.ViewModels.Talberex;
using Gem2Go.ViewModels.Base;
using gem2go.data;
using gem2go.data.sql;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;
using Xamarin.Forms;
using Command = MvvmHelpers.Commands.Command;
using Log = gem2go.data.Logger;

namespace Gem2Go.ViewModels
{
    public sealed partial class DashboardViewModel : ViewModelBase, IDashboardViewModel, IContentViewModel
    {
        private readonly ITalberexStartViewModel _talberexStartViewModel;
        /// <summary>
        /// Cancelled in OnViewDisappeared and replaced in OnViewAppeared once cancelled, since a
        /// cancelled source cannot be reset for a new run.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();
        private int _refreshCountDown;
        private int _shortcutSize;
        private int _qrSize;
        private string _tagNumber;
        private string _info;
        private string _validUntil;
        private string _validFrom;
        private menuItem _shortcutItem;
        private string _qrCodeValue;
        private Color _qrCodeImageColor;
        private double _qrCountDownValue;
        /// <summary>
        /// Starts as a completed task so OnViewDisappeared can await it even when no refresh loop
        /// has been started.
        /// </summary>
        private Task _runTask= Task.CompletedTask;

        public DashboardViewModel(ITalberexStartViewModel talberexStartViewModel, busyIndicatorView busyIndicator)
            : base(busyIndicator, talberexStartViewModel.TalberexAccessApi)
        {
            _talberexStartViewModel = talberexStartViewModel;
            _tagNumber = string.Empty;
            _info = string.Empty;
            // Shortcut tiles are taken from the start view model once, at construction.
            ShortCutItems = new ObservableRangeCollection<menuItem>(_talberexStartViewModel.ShortCutItems);
            CapacityItems = new ObservableRangeCollection<CapacityFacade>();
            ShortcutCommand = new Command(ShortcutCommandAction);
            ToggleQrCodeImageColorCommand = new Command(ToggleQrCodeImageColorCommandAction);
            CapacityCommand = new AsyncCommand<object>(CapacityCommandAction);
            QrCodeImageColor = Color.Black;
            // 1.0 matches a full countdown; the refresh loop later sets this to countDown / 25
            // after each second.
            QrCountDownValue = 1.0;
        }

        /// <summary>
        /// Ignores any argument that is not a CapacityFacade; the dialog is posted to the main
        /// thread and the method returns a completed task without waiting for the dialog.
        /// </summary>
        private static Task CapacityCommandAction(object arg)
        {
            if (arg is CapacityFacade capacityFacade)
            {
                var businessHoursData = GetBusinessWeek(capacityFacade.Capacity.Times);
                MainThread.BeginInvokeOnMainThread(() => App.GetMessageBoxDialog("Öffnungszeiten",
                    businessHoursData, App.MessageBoxButtons.Ok, null));
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds one line per time entry, grouped by weekday from Sonntag to Samstag, each
        /// prefixed with the weekday name; for example two entries under Montag and none elsewhere
        /// give two "Montag: ..." lines. A null Times, or one where every day is null or empty,
        /// yields the fixed no-data text instead of an empty string.
        /// </summary>
        private static string GetBusinessWeek(Times times)
        {
            if (times is null || IsEmptyBusinessWeekData(times))
            {
                return "Keine Daten verfügbar";
            }

            var sb = new StringBuilder();

            times.Sonntag?.ForEach(item => sb.AppendLine($"Sonntag: {item}"));
            times.Montag?.ForEach(item => sb.AppendLine($"Montag: {item}"));
            times.Dienstag?.ForEach(item => sb.AppendLine($"Dienstag: {item}"));
            times.Mittwoch?.ForEach(item => sb.AppendLine($"Mittwoch: {item}"));
            times.Donnerstag?.ForEach(item => sb.AppendLine($"Donnerstag: {item}"));
            times.Freitag?.ForEach(item => sb.AppendLine($"Freitag: {item}"));
            times.Samstag?.ForEach(item => sb.AppendLine($"Samstag: {item}"));

            return sb.ToString();
        }

        /// <summary>
        /// Returns false as soon as any weekday list has an entry and true only when every list is
        /// null or empty; with only Samstag holding one entry, every earlier check falls through
        /// and the last line returns !(true), which is false. A null times also yields true because
        /// each ?. test sees null.
        /// </summary>
        private static bool IsEmptyBusinessWeekData(Times times)
        {
            if (times?.Sonntag is not null && times.Sonntag.Any())
            {
                return false;
            }

            if (times?.Montag != null && times.Montag.Any())
            {
                return false;
            }

            if (times?.Dienstag != null && times.Dienstag.Any())
            {
                return false;
            }

            if (times?.Mittwoch != null && times.Mittwoch.Any())
            {
                return false;
            }

            if (times?.Donnerstag != null && times.Donnerstag.Any())
            {
                return false;
            }

            if (times?.Freitag != null && times.Freitag.Any())
            {
                return false;
            }

            return !(times?.Samstag != null && times.Samstag.Any());
        }

        public override async Task OnViewAppeared()
        {
            try
            {
                await base.OnViewAppeared();
                // A source cancelled by the previous disappear cannot be reused, so it is disposed
                // and replaced before the token is taken; otherwise the new loop would stop at its
                // first cancellation check.
                if (_cts.IsCancellationRequested)
                {
                    _cts.Dispose();
                    _cts = new CancellationTokenSource();
                }

                var ct = _cts.Token;
                // The task is kept so OnViewDisappeared can await the loop's end; passing ct to
                // Task.Run also keeps the loop from starting if cancellation comes first.
                _runTask = Task.Run(async () => { await RefreshAccessToken(ct); }, ct);
            }
            catch (Exception e)
            {
                Log.Log.Invoke(e.Message);
            }
        }

        /// <summary>
        /// Polls the card and capacity endpoints about every 25 seconds until the token is
        /// cancelled. countDown starts at 25, so the first pass fetches at once; each pass then
        /// decrements, waits one second and publishes 24, 23 ... 0, with QrCountDownValue as
        /// countDown / 25 (12 gives 0.48). After 0 is published the next pass resets it to 25 and
        /// fetches again.
        /// </summary>
        private async Task RefreshAccessToken(CancellationToken cancellationToken)
        {
            try
            {
                const int interval = 25;
                var countDown = interval;
                // The auth token is read once per run, so a changed setting is only used after the
                // next appear.
                var authToken =
                    SqlDatabase.getSetting<string>(Tools.instanceConfig.Gnr, userSetting.SettingType.Talberex_AuthToken);

                while (true)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    if (countDown == 0)
                    {
                        countDown = interval;
                    }

                    if (countDown % interval == 0)
                    {
                        var (cardResponse, cardApiErrorResponse) =
                            await _talberexStartViewModel.TalberexAccessApi.GetCardData(authToken);
                        // A card error skips the capacity request and the countdown, waits one
                        // second and retries; countDown is still a multiple of 25, so the next
                        // pass fetches again.
                        if (cardApiErrorResponse is not null)
                        {
                            Log.Log.Invoke(
                                $"Talberex Api - GetCardData Error - Code: {cardApiErrorResponse?.Code}, Message: {cardApiErrorResponse?.Message}");
                            await Task.Delay(1000, cancellationToken);
                            continue;
                        }

                        // Only a 200 response replaces the shown card data; any other response
                        // keeps the previous values.
                        if (cardResponse is not null && cardResponse.Code == 200)
                        {
                            Log.Log.Invoke("Talberex Api GetCard received new access token");
                            QrCodeValue = cardResponse.Data.CardHashed;
                            TagNumber = cardResponse.Data.CardNumber;
                            Info = cardResponse.Data.Info;
                            ValidFrom = cardResponse.Data.ValidFrom;
                            ValidUntil = cardResponse.Data.ValidUntil;
                        }

                        var (capacityResponse, capacityApiError) =
                            await _talberexStartViewModel.TalberexAccessApi.GetCapacityData(authToken);
                        // A capacity error also retries both requests after one second, so card
                        // data already applied is fetched again before the countdown resumes.
                        if (capacityApiError is not null)
                        {
                            Log.Log.Invoke(
                                $"Talberex Api - GetCapacityData Error - Code: {capacityApiError?.Code}, Message: {capacityApiError?.Message}");
                            await Task.Delay(1000, cancellationToken);
                            continue;
                        }

                        if (capacityResponse is not null && capacityResponse.Code == 200)
                        {
                            var capacities = capacityResponse.Data.Capacity;
                            // A null or empty capacity list leaves the current items in place
                            // instead of clearing them.
                            if (capacities != null && capacities.Any())
                            {
                                // The collection is replaced on the main thread as one clear
                                // followed by one range add of new facades.
                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    CapacityItems.Clear();
                                    var newCapacityCollection = capacities.Select(c => new CapacityFacade(c)).ToArray();
                                    CapacityItems.AddRange(newCapacityCollection, NotifyCollectionChangedAction.Add);
                                });
                            }
                        }
                    }

                    // Decrementing before the delay means the first value published after a fetch
                    // is 24, and 0 is published before the reset.
                    countDown--;
                    await Task.Delay(1000, cancellationToken);
                    RefreshCountDown = countDown;
                    QrCountDownValue = (double) countDown / interval;
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                Log.Log.Invoke(e.Message);
            }
        }

        public int RefreshCountDown
        {
            get => _refreshCountDown;
            set => SetProperty(ref _refreshCountDown, value);
        }

        public int ShortcutSize
        {
            get => _shortcutSize;
            set => SetProperty(ref _shortcutSize, value);
        }

        public int QrSize
        {
            get => _qrSize;
            set => SetProperty(ref _qrSize, value);
        }

        public ObservableRangeCollection<CapacityFacade> CapacityItems { get; set; }
        public ICommand CapacityCommand { get; }

        public string TagNumber
        {
            get => _tagNumber;
            set => SetProperty(ref _tagNumber, value);
        }

        public string Info
        {
            get => _info;
            set => SetProperty(ref _info, value);
        }

        public string ValidUntil
        {
            get => _validUntil;
            set => SetProperty(ref _validUntil, value);
        }

        public string ValidFrom
        {
            get => _validFrom;
            set => SetProperty(ref _validFrom, value);
        }

        public override async Task OnViewDisappeared()
        {
            try
            {
                // The busy indicator stays up while the loop is stopped and is hidden in finally,
                // even when stopping fails.
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);
                await base.OnViewDisappeared();
                _cts.Cancel();
                // Awaiting the stopped loop surfaces its rethrown cancellation, which reaches the
                // first catch below as the expected outcome.
                await _runTask;
            }
            catch (OperationCanceledException e)
            {
                Log.Log.Invoke("Talberex DashboardViewModel - _runTask properly cancelled. message: " + e.Message);
            }
            catch (Exception e)
            {
                Log.Log.Invoke(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        private void ToggleQrCodeImageColorCommandAction()
        {
            // Flips between black and white; any color other than black becomes black.
            QrCodeImageColor = QrCodeImageColor == Color.Black ? Color.White : Color.Black;
        }

        private void ShortcutCommandAction(object arg)
        {
            // Arguments that are not a menuItem are ignored.
            if (!(arg is menuItem selectedMenuItem))
            {
                return;
            }

            // Only the tile's Gid, group order and function are passed on to the start view's menu
            // click handling.
            _talberexStartViewModel.GemeindeStartView.OnMenuItemClicked(new MenuItemClickedEventArgs
            {
                MenuGuid = selectedMenuItem.KachelGid,
                MenuGroupReihung = selectedMenuItem.GruppeReihung,
                KachelFunktion = selectedMenuItem.KachelFunktion
            });

            selectedMenuItem = null;
        }

        public ObservableRangeCollection<menuItem> ShortCutItems { get; set; }
        public ICommand ShortcutCommand { get; }

        public menuItem ShortCutItem
        {
            get => _shortcutItem;
            set => SetProperty(ref _shortcutItem, value);
        }

        public ICommand ToggleQrCodeImageColorCommand { get; }

        public Color QrCodeImageColor
        {
            get => _qrCodeImageColor;
            set => SetProperty(ref _qrCodeImageColor, value);
        }

        public string QrCodeValue
        {
            get => _qrCodeValue;
            set => SetProperty(ref _qrCodeValue, value);
        }

        public double QrCountDownValue
        {
            get => _qrCountDownValue;
            set => SetProperty(ref _qrCountDownValue, value);
        }
    }
}
