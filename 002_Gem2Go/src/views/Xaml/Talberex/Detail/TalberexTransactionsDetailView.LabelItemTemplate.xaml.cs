/*
 * Defines the item template for a transaction list: each transaction renders as a vertical stack
 * of labels bound to its properties, starting with a colored status line.
 */
using System;
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using Gem2Go.Contracts.ViewModels.Talberex;
using gem2go.data;
using gem2go.data.sql;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
    public partial class TalberexTransactionsDetailView : MasterDetailView
    {
        private static DataTemplate CreateTransactionItemTemplate()
        {
            // The factory runs for each created item, so every row gets its own labels and
            // bindings.
            return new DataTemplate(() =>
            {
                var statusLabel = new Label();
                // The status text and its color come from two separate properties of the same
                // item.
                statusLabel.SetBinding(Label.TextProperty, nameof(TransactionsData.Status));
                statusLabel.SetBinding(Label.TextColorProperty, nameof(TransactionsData.StatusColor));

                var layout = new StackLayout();
                layout.Children.Add(statusLabel);

                // Each path becomes one label below the status, in this order; the Terminal entry
                // is a nested path that binds to the Name of the item's Terminal object.
                var paths = new[]
                {
                    nameof(TransactionsData.Id),
                    nameof(TransactionsData.DateTime),
                    nameof(TransactionsData.ProductName),
                    nameof(TransactionsData.QuantityWithUnit),
                    nameof(TransactionsData.PriceUnit),
                    nameof(TransactionsData.PriceTotalUnit),
                    nameof(TransactionsData.Terminal) + "." + nameof(RecyclingHof.Name),
                    nameof(TransactionsData.CommunityName),
                    nameof(TransactionsData.CardNumber)
                };

                foreach (var path in paths)
                {
                    var label = new Label();
                    label.SetBinding(Label.TextProperty, path);
                    layout.Children.Add(label);
                }

                return layout;
            });
        }
    }
}
