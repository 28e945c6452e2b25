/*
 * Loads the user's Talberex transactions page by page for a date range and filters the loaded
 * items by Id. OnViewAppeared sets the range to the last two months and runs FetchCommandAction,
 * which empties both lists and reloads from page 1. FetchMoreCommandAction appends the next page
 * until _page reaches _lastPage, and it is skipped while a search is active or a load is running.
 * FetchTransactions, used by both, validates the user, sends the stored product setting, the dates
 * and _page to the API, and appends the returned rows.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using gem2go.data;
using static gem2go.data.sql.userSetting;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using Gem2Go.ViewModels.Base;
using Gem2Go.views;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace Gem2Go.ViewModels.Detail
{
    public sealed class TalberexTransactionsViewModel : ViewModelBase, ITalberexTransactionsViewModel
    {
        private readonly ITalberexRestApiClient _talberexApi;
        /// <summary>
        /// True while a non-blank search is active. It stops FetchMore from appending pages.
        /// </summary>
        private bool _isFilterMode;
        private ObservableRangeCollection<TransactionsData> _transactions;
        private DateTime _dateFrom;
        private DateTime _dateUntil;
        /// <summary>
        /// Every transaction loaded so far, rebuilt after each page. Searches filter this list, and
        /// clearing a search restores from it.
        /// </summary>
        private ObservableRangeCollection<TransactionsData> _allDisplayedTransaction;
        /// <summary>
        /// _page is the page requested next and _lastPage comes from the API's pagination. Both
        /// start at 1, so FetchMore does nothing until a response reports more pages.
        /// </summary>
        private int _page = 1;
        private int _lastPage = 1;

        public TalberexTransactionsViewModel(busyIndicatorView busyIndicator, ITalberexRestApiClient talberexRestApiClient)
            : base(busyIndicator, talberexRestApiClient)
        {
            _talberexApi = talberexRestApiClient ?? new Api.TalberexMobileApi.TalberexAccessApi();
            _transactions = new ObservableRangeCollection<TransactionsData>();
            _allDisplayedTransaction = new ObservableRangeCollection<TransactionsData>();
            FetchCommand = new AsyncCommand(FetchCommandAction);
            FetchMoreCommand = new AsyncCommand(FetchMoreCommandAction);
            PerformSearchCommand = new Command<string>(PerformSearchCommandAction);
        }

        /// <summary>
        /// Matches the query as an ordinal, case-sensitive substring of each Id's text. For
        /// example, "12" matches an Id whose text is "3125".
        /// </summary>
        private void PerformSearchCommandAction(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                _isFilterMode = false;
                // Clearing the search ends filter mode, so paging works again.
                Transactions = new ObservableRangeCollection<TransactionsData>(_allDisplayedTransaction);
                return;
            }

            var result = _allDisplayedTransaction.Where(w => w.Id.ToString().Contains(query)).ToArray();
            _isFilterMode = true;
            Transactions = new ObservableRangeCollection<TransactionsData>(result);
        }

        /// <summary>
        /// The guards run in order: filter mode, a load in progress, then the last page. For
        /// example, with _lastPage 3, two calls move _page from 1 to 3, and later calls return at
        /// once.
        /// </summary>
        private async Task FetchMoreCommandAction()
        {
            if (_isFilterMode)
                return;

            if (IsBusy)
                return;

            if (_page == _lastPage)
                return;

            try
            {
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);
                // Advanced before the request because FetchTransactions reads _page.
                _page++;
                await FetchTransactions();
            }
            catch (Exception e)
            {
                Logger.Log.Invoke(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        private async Task FetchCommandAction()
        {
            try
            {
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);

                // Emptying both lists and resetting the page means the first page replaces earlier
                // results. _lastPage is updated only from the next response.
                Transactions.Clear();
                _allDisplayedTransaction.Clear();
                _page = 1;

                await FetchTransactions();
            }
            catch (Exception e)
            {
                Logger.Log.Invoke(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        /// <summary>
        /// The request uses DateFrom, DateUntil, the current _page and the stored GemeindeProducts
        /// setting for the current Gnr, and a successful page is appended.
        /// </summary>
        private async Task FetchTransactions()
        {
            var validateResult = await ValidateUser();
            if (!validateResult.IsValid)
            {
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    var errorText = validateResult.AuthError?.Message ?? validateResult.ApiError?.Message ?? "Sie haben keine Berechtigung";
                    App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis,
                                            errorText,
                                            App.MessageBoxButtons.Ok);
                });
                ClearApiCredentials();
                OnSwitchGemeinde(Tools.instanceConfig.Gnr,
                                 FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                return;
            }
            
            var gemeindeProductList = SqlDatabase.getSetting<string>(Tools.instanceConfig.Gnr,
                                                                     SettingType.GemeindeProducts);
            
            var (result, error) = await _talberexApi.GetTransactionsData(validateResult.AuthToken, gemeindeProductList, DateFrom, DateUntil, _page);
            if (error != null)
            {
                var errorMessage = $"Talberex Api - {nameof(_talberexApi.GetTransactionsData)} Error - Code: {error.Code}, Message: {error.Message}";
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

            if (result != null && result.Code == 200)
            {
                // A null LastPage keeps the previous value.
                _lastPage = result.Pagination.LastPage ?? _lastPage;
                // An empty page changes neither list.
                if (result.Data.Any())
                {
                    Transactions.AddRange(result.Data);
                    // Rebuilt from Transactions so searches cover every page loaded so far.
                    _allDisplayedTransaction = new ObservableRangeCollection<TransactionsData>(Transactions);
                }
            }
        }

        /// <summary>
        /// The range runs from two months before now up to now. FetchCommandAction handles the busy
        /// indicator.
        /// </summary>
        public override async Task OnViewAppeared()
        {
            try
            {
                await base.OnViewAppeared();

                DateFrom = DateTime.Now.AddMonths(-2);
                DateUntil = DateTime.Now;

                await FetchCommandAction();
            }
            catch (Exception e)
            {
                Logger.Log.Invoke(e.Message);
            }
        }

        #region Properties

        /// <summary>
        /// A search replaces this collection, and later pages are appended to whichever instance it
        /// holds.
        /// </summary>
        public ObservableRangeCollection<TransactionsData> Transactions
        {
            get => _transactions;
            set => SetProperty(ref _transactions, value);
        }

        public DateTime DateFrom
        {
            get => _dateFrom;
            set => SetProperty(ref _dateFrom, value);
        }

        public DateTime DateUntil
        {
            get => _dateUntil;
            set => SetProperty(ref _dateUntil, value);
        }

        public ICommand FetchCommand { get; }
        public ICommand FetchMoreCommand { get; }
        public ICommand PerformSearchCommand { get; }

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
