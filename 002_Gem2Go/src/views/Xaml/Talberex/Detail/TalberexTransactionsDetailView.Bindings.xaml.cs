/*
 * Connects the transactions detail view to an ITalberexTransactionsViewModel once the XAML is
 * loaded: search bar text changes and the return key drive the search command, a tap drives the
 * fetch command, and the list shows the view model's transactions and requests more through the
 * fetch-more command.
 */
using System;
using Gem2Go.Common.Controls;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using RedCorners.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexTransactionsDetailView : MasterDetailView
    {
        public TalberexTransactionsDetailView() : base()
        {
            // This must run before the bindings because it creates SearchBar and ListView.
            InitializeComponent();

            #region Data Bindings

            // The getter always returns null, so text never flows from the view model; each text
            // change executes PerformSearchCommand with the new text. Without a view model it does
            // nothing.
            SearchBar
                .Bind(
                    EntryRender.TextProperty,
                    EntryRender.TextChangedEventName,
                    static (ITalberexTransactionsViewModel? vm) => (string?)null,
                    static (ITalberexTransactionsViewModel? vm, string value) => vm?.PerformSearchCommand.Execute(value)
                )
                .Bind(
                    EntryRender.TextProperty,
                    EntryRender.TextChangedEventName,
                    static (ITalberexTransactionsViewModel? vm) => (string?)null,
                    static (ITalberexTransactionsViewModel? vm, string value) => vm?.PerformSearchCommand.Execute(value)
                )
                .ReturnCommand(
                    static (ITalberexTransactionsViewModel? vm) => vm?.PerformSearchCommand
                )
                .ReturnCommand(
                    static (ITalberexTransactionsViewModel? vm) => vm?.PerformSearchCommand
                )
                .TapCommand(
                    static (ITalberexTransactionsViewModel? vm) => vm?.FetchCommand
                );

            // With no view model, the source and load-more command are null.
            ListView
                .ItemsSource<ITalberexTransactionsViewModel>(
                    static (vm) => vm?.Transactions
                )
                .LoadMoreCommand(
                    static (vm) => vm?.FetchMoreCommand
                );

            #endregion
        }
    }
}
