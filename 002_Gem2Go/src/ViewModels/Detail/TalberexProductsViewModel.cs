/*
 * Loads the signed-in user's products from the Talberex API and lets the view filter them by name.
 * OnViewAppeared first validates the user, then fetches the products with the returned AuthToken
 * and stores them, sorted by Name, in _allProducts. PerformSearchCommand only filters that
 * in-memory list, so a search finds nothing until a load has succeeded. If validation or the API
 * call fails, a message dialog is queued and OnSwitchGemeinde is called with the current Gnr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using gem2go.data;
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.Contracts.Extensions;
using Gem2Go.Contracts.Models.Api.AccessControl.Products;
using Gem2Go.Contracts.ViewModels.Base;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using Gem2Go.ViewModels.Base;
using Gem2Go.views;
using MvvmHelpers;
using MvvmHelpers.Commands;
using Xamarin.Essentials;

namespace Gem2Go.ViewModels.Detail
{
    public sealed class TalberexProductsViewModel : ViewModelBase, ITalberexProductsViewModel
    {
        private readonly ITalberexRestApiClient _talberexApi;
        /// <summary>
        /// Full sorted product list and the only source for searches. It is refilled in place on
        /// each load and never replaced.
        /// </summary>
        private readonly ObservableRangeCollection<Product> _allProducts;
        private string _searchTerm;
        /// <summary>
        /// Backing field for ProductSearchResult. Each search or load assigns a new collection, so
        /// bindings get a property-change notification rather than item-level changes.
        /// </summary>
        private ObservableRangeCollection<Product> _productsearchResult;

        public TalberexProductsViewModel(busyIndicatorView busyIndicator, ITalberexRestApiClient talberexRestApiClient)
            : base(busyIndicator, talberexRestApiClient)
        {
            // Without an injected client, a default API client is created, so _talberexApi is never
            // null.
            _talberexApi = talberexRestApiClient ?? new Api.TalberexMobileApi.TalberexAccessApi();

            _allProducts = new ObservableRangeCollection<Product>();
            _productsearchResult = new ObservableRangeCollection<Product>();

            PerformSearchCommand = new Command<string>(PerformSearchCommandAction);
        }

        /// <summary>
        /// An empty or whitespace query restores the whole list. Any other query keeps products
        /// whose non-blank Name contains it, ignoring case, sorted by Name. For example, "Kar"
        /// becomes "kar" and matches both "Karte" and "Eintrittskarte".
        /// </summary>
        private void PerformSearchCommandAction(string query)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                ProductSearchResult = new ObservableRangeCollection<Product>(_allProducts);
                return;
            }

            // Lowercasing the query once with the invariant culture, and each name the same way,
            // makes the match independent of the device culture.
            query = query.ToLowerInvariant();
            var result = _allProducts.Where(p => p.Name != null
                                                                         && !string.IsNullOrWhiteSpace(p.Name)
                                                                         && (p.Name.ToLowerInvariant().StartsWith(query) || p.Name.ToLowerInvariant().Contains(query)))
                                                             .OrderBy(o => o.Name);

            ProductSearchResult = new ObservableRangeCollection<Product>(result);
        }

        /// <summary>
        /// Sets the busy state and shows the indicator, then validates the user, fetches the
        /// products and fills the lists. The error paths return early, but the finally block still
        /// clears the busy state.
        /// </summary>
        public override async Task OnViewAppeared()
        {
            try
            {
                IsBusy = true;
                ShowMainPageBusyIndicator(IsBusy);
                await base.OnViewAppeared();

                var validateResult = await ValidateUser();
                if (!validateResult.IsValid)
                {
                    // The dialog is queued to the UI thread, so it can be shown whichever thread
                    // the awaited calls resume on.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // The message comes from AuthError, then ApiError, then the fixed German
                        // text.
                        var errorText = validateResult.AuthError?.Message ?? validateResult.ApiError?.Message ?? "Sie haben keine Berechtigung";
                        App.GetMessageBoxDialog(AppResourceTexts.dlgTitelHinweis,
                                                errorText,
                                                App.MessageBoxButtons.Ok);
                    });
                    // Only a failed validation clears the stored API credentials. The API-error
                    // path below keeps them.
                    ClearApiCredentials();
                    OnSwitchGemeinde(Tools.instanceConfig.Gnr,
                                     FavoritenView.GemeindeSwitchMode.LoadGemeindeWithoutWelcome);
                    return;
                }

                var (result, error) = await _talberexApi.GetProductsData(validateResult.AuthToken);
                if (error != null)
                {
                    // The same text, with the method name taken via nameof, is both logged and
                    // shown to the user.
                    var errorMessage = $"Talberex Api - {nameof(_talberexApi.GetProductsData)} Error - Code: {error.Code}, Message: {error.Message}";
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

                // A null result or a code other than 200 without an error leaves the current list
                // unchanged and shows no dialog.
                if (result != null && result.Code == 200)
                {
                    // Null Products is treated as an empty array, so such a response empties the
                    // list.
                    var products = result.Data.Products ?? Array.Empty<Product>();
                    products.ForEach(p =>
                    {
                    });

                    // Clearing before AddRange stops repeated appearances from duplicating
                    // products.
                    _allProducts.Clear();
                    _allProducts.AddRange(products.OrderBy(o => o.Name));
                    // Resets the visible list to the full list, discarding any earlier filter
                    // result.
                    ProductSearchResult = new ObservableRangeCollection<Product>(_allProducts);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged by message. No dialog is shown.
                Logger.Log.Invoke(e.Message);
            }
            finally
            {
                IsBusy = false;
                ShowMainPageBusyIndicator(IsBusy);
            }
        }

        #region Properties

        public string SearchTerm
        {
            get => _searchTerm;
            set => SetProperty(ref _searchTerm, value);
        }

        public ObservableRangeCollection<Product> ProductSearchResult
        {
            get => _productsearchResult;
            set => SetProperty(ref _productsearchResult, value);
        }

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
