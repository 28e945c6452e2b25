/*
 * Builds the transactions detail page in code as a four-row grid: a date range, a booking-number
 * search entry with a clear icon, a fetch button and a paged list. The controls bind by name to
 * the binding context's DateFrom, DateUntil, PerformSearchCommand, FetchCommand, FetchMoreCommand
 * and Transactions. A search runs on return and on every text change, each time passing the
 * entry's own text.
 */
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using RedCorners.Forms;
using Xamarin.Forms;
using Xamarin.Forms.BehaviorsPack;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
    public partial class TalberexTransactionsDetailView : MasterDetailView
    {
        private EntryRender SearchBar;
        private CollectionView ListView;
        private void InitializeComponent()
        {
            var rootGrid = new Grid { Padding = new Thickness(0, 5, 0, 0) };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Period selection
            var periodGrid = new Grid();
            Grid.SetRow(periodGrid, 0);
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            periodGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var periodLabel = new TextLabel
            {
                Text = "Zeitraum",
                Margin = new Thickness(5)
            };
            Grid.SetColumn(periodLabel, 0);
            periodLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 26d);
            periodLabel.VerticalTextAlignment = TextAlignment.Center;
            periodGrid.Children.Add(periodLabel);

            var dateFromPicker = new BorderlessDatePicker();
            dateFromPicker.SetBinding(DatePicker.DateProperty, "DateFrom");
            dateFromPicker.SetDynamicResource(DatePicker.TextColorProperty, "ColorBlack");
            dateFromPicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");
            var dateFromFrame = CreateShadowFrame(new Thickness(5), dateFromPicker);
            Grid.SetColumn(dateFromFrame, 1);
            periodGrid.Children.Add(dateFromFrame);

            var dateUntilPicker = new BorderlessDatePicker();
            dateUntilPicker.SetBinding(DatePicker.DateProperty, "DateUntil");
            dateUntilPicker.SetDynamicResource(DatePicker.TextColorProperty, "ColorBlack");
            dateUntilPicker.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");
            var dateUntilFrame = CreateShadowFrame(new Thickness(5), dateUntilPicker);
            Grid.SetColumn(dateUntilFrame, 2);
            periodGrid.Children.Add(dateUntilFrame);

            rootGrid.Children.Add(periodGrid);

            // Search by booking number
            var searchStack = new StackLayout { Spacing = 0 };
            Grid.SetRow(searchStack, 1);

            var searchGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(5)
            };
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var searchRow = new StackLayout
            {
                Spacing = 0,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var searchBar = new EntryRender();
            SearchBar = searchBar;
            searchBar.ShowBorder = false;
            searchBar.Placeholder = "Buchungsnummer ...";
            searchBar.VerticalOptions = LayoutOptions.CenterAndExpand;
            searchBar.HorizontalOptions = LayoutOptions.FillAndExpand;
            searchBar.SetBinding(Entry.ReturnCommandProperty, "PerformSearchCommand");
            searchBar.SetBinding(Entry.ReturnCommandParameterProperty, new Binding("Text", source: searchBar));

            var searchBehavior = new EventToCommandBehavior();
            searchBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "TextChanged");
            searchBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "PerformSearchCommand");
            searchBehavior.SetBinding(EventToCommandBehavior.CommandParameterProperty, new Binding("Text", source: searchBar));
            searchBar.Behaviors.Add(searchBehavior);
            searchRow.Children.Add(searchBar);

            var clearSearchLabel = new FontAwesomeIconTextLabel();
            clearSearchLabel.SetDynamicResource(Label.TextColorProperty, "ColorDetailText");
            clearSearchLabel.Text = FontAwesome.FATimes;
            clearSearchLabel.SetValue(TextLabel.CustomFontProperty, TextLabel.FontStyle.FontAwesomeSolid);
            clearSearchLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 30d);
            clearSearchLabel.VerticalTextAlignment = TextAlignment.Center;
            clearSearchLabel.HorizontalTextAlignment = TextAlignment.Center;
            var clearSearchTap = new TapGestureRecognizer();
            clearSearchTap.Tapped += OnClearSearchbarTapGestureRecognizerTapped;
            clearSearchLabel.GestureRecognizers.Add(clearSearchTap);
            searchRow.Children.Add(clearSearchLabel);

            var searchFrame = CreateShadowFrame(new Thickness(5, 5, 10, 5), searchRow);
            searchGrid.Children.Add(searchFrame);
            searchStack.Children.Add(searchGrid);
            rootGrid.Children.Add(searchStack);

            // Search button
            var searchButton = new Button
            {
                Text = "Suchen",
                Margin = new Thickness(5, 0, 5, 0)
            };
            Grid.SetRow(searchButton, 2);
            searchButton.SetDynamicResource(Button.BorderColorProperty, "TalberexLightBlue");
            searchButton.BorderWidth = 1d;
            searchButton.CornerRadius = 5;
            searchButton.SetDynamicResource(Button.TextColorProperty, "White");
            searchButton.BackgroundColor = (Color)Application.Current.Resources["TalberexLightBlue"];
            searchButton.SetBinding(Button.CommandProperty, "FetchCommand");
            rootGrid.Children.Add(searchButton);

            // Transactions list
            var transactionsView = new CollectionView
            {
                Margin = new Thickness(5, 0, 5, 0),
                EmptyView = "Keine Buchungen für diesen Zeitraum"
            };
            ListView = transactionsView;
            Grid.SetRow(transactionsView, 3);
            transactionsView.SetBinding(ItemsView.ItemsSourceProperty, "Transactions");
            transactionsView.RemainingItemsThreshold = 3;
            transactionsView.SetBinding(ItemsView.RemainingItemsThresholdReachedCommandProperty, "FetchMoreCommand");
            transactionsView.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
            transactionsView.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 10d };

            var itemTemplateLoader = new TransactionItemTemplate { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, transactionsView, rootGrid, this };
            transactionsView.ItemTemplate = itemTemplate;
            rootGrid.Children.Add(transactionsView);

            Content = rootGrid;
        }

        private static Frame2 CreateShadowFrame(Thickness padding, View content)
        {
            var frame = new Frame2();
            frame.SetValue(Frame2.HasShadowProperty, true);
            frame.SetDynamicResource(Frame2.ShadowColorProperty, "ColorBlack");
            frame.SetDynamicResource(Frame.BorderColorProperty, "ColorDetailText");
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");
            frame.SetValue(Frame.CornerRadiusProperty, 5f);
            frame.Padding = padding;
            frame.SetValue(Frame2.ShadowRadiusProperty, GetShadowRadius());
            frame.Content = content;
            return frame;
        }

        private static float GetShadowRadius()
        {
            // Android and UWP get 10, iOS gets 1, and any other platform gets 0.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                case Device.UWP:
                    return 10f;
                case Device.iOS:
                    return 1f;
                default:
                    return 0f;
            }
        }
    }
}
