/*
 * Builds in code, without XAML markup, the visual tree for one booking entry: a light-blue rounded
 * frame around a seven-row, two-column grid of labels, with a nested product table, bound to a
 * TransactionsData item. The nested type keeps a factory delegate, assigned in its constructor,
 * that creates a new Frame on each call, so each item gets its own controls. Bindings name
 * TransactionsData properties, plus one path through Terminal, so they resolve against whatever
 * item becomes the binding context. Text colors are dynamic resources that follow changes to the
 * application resources, while the outer background is looked up directly when a frame is built.
 */
using Gem2Go.Contracts.Models.Api.AccessControl.Transactions;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using Xamarin.Forms;
using Xamarin.Forms.Markup;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
    public partial class TalberexTransactionsDetailView : MasterDetailView
    {
        /// <summary>
        /// Nested in the view so the item layout sits beside the page that shows the list; its
        /// public fields are plain state with no logic of their own.
        /// </summary>
        private sealed class TransactionItemTemplate
        {
            public TalberexTransactionsDetailView root;
            public object[] parentValues;
            /// <summary>
            /// Returns object, so a caller that needs layout members must cast the result to Frame;
            /// each invocation runs the whole initializer again and yields a separate tree.
            /// </summary>
            public System.Func<object> LoadDataTemplate;
        /// <summary>
        /// The constructor only stores the delegate, so no controls exist and no resource is read
        /// until LoadDataTemplate is called.
        /// </summary>
        public TransactionItemTemplate()
        {
            // Outer grid columns are 1* and 1.5*, so a 250-unit-wide grid gives 100 to captions
            // and 150 to values. All seven rows are Auto and hold: 0 status banner, 1 booking
            // number, 2 booking time, 3 product table, 4 terminal, 5 community, 6 card number.
            // Rows 4 and 5 use font size 18 and the rest use 24. The booking time format uses the
            // same value {0} twice: day.month.year, then " um ", then 24-hour
            // hours:minutes:seconds. The direct lookup of TalberexLightBlue with a cast means that
            // key must exist and hold a Color, or building the frame fails when the delegate runs.
            this.LoadDataTemplate = () => new Frame()
            {
                HasShadow = false,
                CornerRadius = 5,
                BackgroundColor = (Color)Application.Current.Resources["TalberexLightBlue"],
                Content = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Children = {
                        new Frame()
                        {
                            // The status banner spans both columns. Its background binds to
                            // StatusColor and its bold white text binds to Status, so the banner
                            // color changes from item to item, and the 5-unit top margin separates
                            // it from the frame edge.
                            HasShadow = false,
                            CornerRadius = 5,
                            Padding = 5,
                            Margin = new Thickness(0, 5, 0, 0),
                            Content =  new TextLabel()
                            {
                                FontAttributes = FontAttributes.Bold,
                                TorreviaFontSize = 24
                            }
                            .DynamicResource(Label.TextColorProperty, "White")
                            .Bind(Label.TextProperty, nameof(TransactionsData.Status))
                        }
                        .Row(0).Column(0).ColumnSpan(2)
                        .Bind(VisualElement.BackgroundColorProperty, nameof(TransactionsData.StatusColor)),
                        new TextLabel()
                        {
                            Text = "Buchungsnummer: ",
                            TorreviaFontSize = 24
                        }.Row(1).Column(0)
                        .DynamicResource(Label.TextColorProperty, "White"),
                        new TextLabel()
                        {
                            TorreviaFontSize = 24
                        }.Row(1).Column(1)
                        .DynamicResource(Label.TextColorProperty, "White")
                        .Bind(Label.TextProperty, nameof(TransactionsData.Id)),
                        new TextLabel()
                        {
                            Text = "Buchungszeit: ",
                            TorreviaFontSize = 24
                        }.Row(2).Column(0)
                        .DynamicResource(Label.TextColorProperty, "White"),
                        new TextLabel()
                        {
                            TorreviaFontSize = 24
                        }.Row(2).Column(1)
                        .DynamicResource(Label.TextColorProperty, "White")
                        .Bind(Label.TextProperty, nameof(TransactionsData.DateTime),
                        stringFormat: "{0:dd.MM.yyyy} um {0:HH:mm:ss}"),
                        new Frame()
                        {
                            HasShadow = false,
                            CornerRadius = 5,
                            Padding = 5,
                            Margin = new Thickness(0, 5, 0, 0),
                            Content = new Grid()
                            {
                                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = GridLength.Auto}
                        },
                                RowDefinitions =
                        {
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto },
                            new RowDefinition { Height = GridLength.Auto }
                        },
                                Children =
                        {
                            new TextLabel()
                            {
                                // The product table uses columns 1*, 1* and Auto. The Auto price
                                // column takes the width of its widest text and the two star
                                // columns split the rest equally. Row 0 holds bold headers, row 1
                                // the italic bound values, row 2 a 2-unit BoxView drawn only under
                                // the price column as a sum line, and row 3 the total caption
                                // spanning the first two columns. The total caption is
                                // right-aligned so it sits directly next to the bound total.
                                // Prices are right-aligned so unit price and total line up on the
                                // same edge. Text uses ColorBlack because this frame's background
                                // is ColorBackgroundEven and not the light blue behind the white
                                // labels.
                                Text = "Produkt",
                                FontAttributes = FontAttributes.Bold,
                                TorreviaFontSize = 24
                            }.Row(0).Column(0)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack"),
                            new TextLabel()
                            {
                                Text = "Menge",
                                FontAttributes = FontAttributes.Bold,
                                TorreviaFontSize = 24
                            }.Row(0).Column(1)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack"),
                            new TextLabel()
                            {
                                Text = "Preis(EH)",
                                FontAttributes = FontAttributes.Bold,
                                TorreviaFontSize = 24,
                                HorizontalTextAlignment = TextAlignment.End,
                            }.Row(0).Column(2)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack"),
                            new TextLabel()
                            {
                                FontAttributes = FontAttributes.Italic,
                                TorreviaFontSize = 24
                            }.Row(1).Column(0)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack")
                            .Bind(Label.TextProperty, nameof(TransactionsData.ProductName)),
                            new TextLabel()
                            {
                                FontAttributes = FontAttributes.Italic,
                                TorreviaFontSize = 24
                            }.Row(1).Column(1)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack")
                            .Bind(Label.TextProperty, nameof(TransactionsData.QuantityWithUnit)),
                            new TextLabel()
                            {
                                TorreviaFontSize = 24,
                                FontAttributes = FontAttributes.Italic,
                                HorizontalTextAlignment = TextAlignment.End,
                            }.Row(1).Column(2)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack")
                            .Bind(Label.TextProperty, nameof(TransactionsData.PriceUnit)),
                            new BoxView()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                HeightRequest = 2
                            }.Row(2).Column(2).ColumnSpan(1)
                            .DynamicResource(BoxView.ColorProperty, "ColorBlack"),
                            new TextLabel()
                            {
                                TorreviaFontSize = 24,
                                Text = "Gesamtpreis: ",
                                FontAttributes = FontAttributes.Bold,
                                HorizontalTextAlignment = TextAlignment.End
                            }.Row(3).Column(0).ColumnSpan(2)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack"),
                            new TextLabel()
                            {
                                TorreviaFontSize = 24,
                                FontAttributes = FontAttributes.Bold,
                                HorizontalTextAlignment = TextAlignment.End,

                            }.Row(3).Column(2)
                            .DynamicResource(Label.TextColorProperty, "ColorBlack")
                            .Bind(Label.TextProperty, nameof(TransactionsData.PriceTotalUnit))
                        }
                            }
                        }
                        .Row(3).Column(0).ColumnSpan(2)
                        .DynamicResource(VisualElement.BackgroundColorProperty, "ColorBackgroundEven"),
                        new TextLabel()
                        {
                            Text = "Terminal: ",
                            TorreviaFontSize = 18
                        }.Row(4).Column(0)
                        .DynamicResource(Label.TextColorProperty, "White"),
                        new TextLabel()
                        {
                            TorreviaFontSize = 18
                        }.Row(4).Column(1)
                        .DynamicResource(Label.TextColorProperty, "White")
                        .Bind(Label.TextProperty, "Terminal.Name"),
                        new TextLabel()
                        {
                            Text = "Gemeinde: ",
                            TorreviaFontSize = 18
                        }.Row(5).Column(0)
                        .DynamicResource(Label.TextColorProperty, "White"),
                        new TextLabel()
                        {
                            TorreviaFontSize = 18
                        }.Row(5).Column(1)
                        .DynamicResource(Label.TextColorProperty, "White")
                        .Bind(Label.TextProperty, nameof(TransactionsData.CommunityName)),
                        new TextLabel()
                        {
                            Text = "Kartennummer: ",
                            TorreviaFontSize = 24
                        }.Row(6).Column(0)
                        .DynamicResource(Label.TextColorProperty, "White"),
                        new TextLabel()
                        {
                            TorreviaFontSize = 24
                        }.Row(6).Column(1)
                        .DynamicResource(Label.TextColorProperty, "White")
                        .Bind(Label.TextProperty, nameof(TransactionsData.CardNumber))
                    }
                }
            }
        // Closes the lambda assigned to LoadDataTemplate. The terminal label binds the path
        // Terminal.Name, so it follows a nested property, unlike the other labels, which bind
        // direct TransactionsData members by nameof. A null Terminal leaves that label empty
        // instead of raising an error. Captions in column 0 are fixed German text. Each value
        // label in column 1 has no Text of its own and shows only what its binding supplies.
        ;
        }
        }
    }
}
