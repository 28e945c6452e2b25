/*
 * Builds in code the visual tree for one capacity entry on the dashboard, and adds a converter for
 * integer values. The tree is a grid with three rows stacked top to bottom. The first row shows
 * the location and the number of free places. The second shows the current open state in a bound
 * colour, plus an info icon. Tapping the icon runs the page's capacity command with the tapped
 * item. The third row shows a utilisation caption above a progress bar. All item values come from
 * bindings against the item's binding context.
 */
using System;
using Gem2Go.Contracts.ViewModels.Talberex;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex
{
    public partial class TalberexDashboardView : ViewContainer
    {
        private sealed class CapacityTemplate
        {
            /// <summary>
            /// The owning page is kept so the info icon's command binding can reach the page's own
            /// binding context instead of the item's.
            /// </summary>
            private readonly TalberexDashboardView page;

            internal CapacityTemplate(TalberexDashboardView page)
            {
                this.page = page;
            }

            /// <summary>
            /// Builds a new, independent tree on every call, so each item gets its own controls and
            /// bindings.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid();
                root.RowSpacing = 3;
                // All three rows are Auto, so each row is only as tall as its content, with 3
                // units of spacing between rows.
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var header = new Grid();
                Grid.SetRow(header, 0);
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var locationLabel = new TextLabel();
                Grid.SetColumn(locationLabel, 0);
                locationLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                locationLabel.SetBinding(Label.TextProperty, new Binding("Capacity.Location"));
                header.Children.Add(locationLabel);

                var freeLabel = new TextLabel();
                Grid.SetColumn(freeLabel, 1);
                freeLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                // The free count is inserted into the parenthesised text, so a value of 4 displays
                // as "(4 Plätze frei)".
                freeLabel.SetBinding(Label.TextProperty, new Binding("Free", stringFormat: "({0} Plätze frei)"));
                header.Children.Add(freeLabel);

                root.Children.Add(header);

                var statusLayout = new StackLayout();
                Grid.SetRow(statusLayout, 1);
                statusLayout.Orientation = StackOrientation.Horizontal;

                var currentlyLabel = new TextLabel();
                currentlyLabel.SetValue(Label.TextProperty, "Derzeit: ");
                currentlyLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                currentlyLabel.SetDynamicResource(Label.TextColorProperty, "ColorBlack");
                statusLayout.Children.Add(currentlyLabel);

                var openLabel = new TextLabel();
                openLabel.SetBinding(Label.TextProperty, new Binding("OpenText"));
                openLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                openLabel.SetBinding(Label.TextColorProperty, new Binding("OpenColor"));
                statusLayout.Children.Add(openLabel);

                var infoIcon = new FontAwesomeIconTextLabel();
                infoIcon.SetDynamicResource(Label.TextColorProperty, "ColorBlack");
                infoIcon.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                infoIcon.SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorWhite");
                infoIcon.SetValue(Label.TextProperty, FontAwesome.FAInfoCircle);
                infoIcon.SetValue(TextLabel.CustomFontProperty, TextLabel.FontStyle.FontAwesomeSolid);

                var infoTap = new TapGestureRecognizer();
                // The binding source is the page, so the path resolves against the page's
                // BindingContext, not the item. This lets one command serve every item.
                infoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.CapacityCommand", source: page));
                // The "." path passes the item's whole binding context as the parameter, telling
                // the command which entry was tapped.
                infoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                infoIcon.GestureRecognizers.Add(infoTap);
                statusLayout.Children.Add(infoIcon);

                root.Children.Add(statusLayout);

                var capacityGrid = new Grid();
                Grid.SetRow(capacityGrid, 2);
                capacityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                capacityGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var capacityLabel = new TextLabel();
                Grid.SetRow(capacityLabel, 0);
                capacityLabel.SetValue(TextLabel.TorreviaFontSizeProperty, 20d);
                capacityLabel.SetBinding(Label.TextProperty, new Binding("CapacityText", stringFormat: "Auslastung: {0}"));
                capacityGrid.Children.Add(capacityLabel);

                var capacityBar = new ProgressBar();
                Grid.SetRow(capacityBar, 1);
                // ProgressBar treats Progress as a fraction from 0 to 1, so CapacityValue must
                // already be in that range to show partial fill.
                capacityBar.SetBinding(ProgressBar.ProgressProperty, new Binding("CapacityValue"));
                capacityBar.SetBinding(ProgressBar.ProgressColorProperty, new Binding("CapacityColor"));
                capacityGrid.Children.Add(capacityBar);

                root.Children.Add(capacityGrid);

                return root;
            }
        }

    }


    /// <summary>
    /// Converts an integer so that small values are raised to a fixed floor of 2.
    /// </summary>
    public class CapacityConvertProgressbar : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The incoming value must be a boxed int or the cast throws. Values above 15 pass
            // through unchanged, so 40 gives 40, while 15 or 10 give 2.
            if ((int)value > 15)
            {
            return  System.Convert.ToInt32((int)value);
            }
            else
            {
                return 2;
            }
            
        }
        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the same integer without undoing the floor: a 2 cannot be traced back to the
            // value that produced it.
            return System.Convert.ToInt32((int)value);
        }
    }


}
