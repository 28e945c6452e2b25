/*
 * Declares what the products, profile and transactions screens of the access-control area bind to.
 * Each extends IContentViewModel, so it is told when its screen appears and disappears. The lists
 * are ObservableRangeCollection, which can add a whole range of results in one change
 * notification.
 */
using System;
using System.Windows.Input;
using Gem2Go.Contracts.Models.Api.AccessControl.Customer;
using Gem2Go.Contracts.Models.Api.AccessControl.Products;
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using Gem2Go.Contracts.ViewModels.Base;
using MvvmHelpers;

namespace Gem2Go.Contracts.ViewModels.Talberex.Detail
{
    public interface ITalberexProductsViewModel : IContentViewModel
    {
        ObservableRangeCollection<Product> ProductSearchResult { get; set; }
        ICommand PerformSearchCommand { get; }
    }

    public interface ITalberexProfileViewModel : IContentViewModel
    {
        Customer CustomerData { get; set; }
        ObservableRangeCollection<Credit> Credits { get; }
        bool IsCreditsVisible { get; set; }
        string CreditsText { get; set; }
        ICommand CreditsCommand { get; }
        ICommand SignOutCommand { get; }
    }

    public interface ITalberexTransactionsViewModel : IContentViewModel
    {
        ObservableRangeCollection<TransactionsData> Transactions { get; set; }
        DateTime DateFrom { get; set; }
        DateTime DateUntil { get; set; }
        ICommand FetchCommand { get; }
        ICommand FetchMoreCommand { get; }
        ICommand PerformSearchCommand { get; }
    }
}
