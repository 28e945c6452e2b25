/*
 * A labelled filter row: a grid puts a text label in an auto-width column and a PushSwitch in the
 * star column. The control copies the switch's state into its own bindable IsSwitchOn property and
 * then passes the switch's change event on to its own subscribers. ClearFilter puts both the
 * switch and the copied property back to BOTH and raises the same event with NewState false, so
 * listeners handle a reset the same way as a tap.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class FilterCheckbox : ContentView
    {
        public delegate void SwitchStatusChanged(object sender, views.PushSwitchSwitchedEventArgs e);

        public event SwitchStatusChanged OnSwitchStatusChanged;
        public views.PushSwitch filter;
        public TextLabel lbl;

        public gem2go.data.sql.itemBase.SwitchStatus IsSwitchOn
        {
            get { return (gem2go.data.sql.itemBase.SwitchStatus)GetValue(IsSwitchOnProperty); }
            set { SetValue(IsSwitchOnProperty, value); }
        }
        /// <summary>
        /// One-way bindable property that starts as BOTH, the neutral state that ClearFilter also
        /// restores.
        /// </summary>
        public static readonly BindableProperty IsSwitchOnProperty =
                    BindableProperty.Create("IsSwitchOn", typeof(gem2go.data.sql.itemBase.SwitchStatus), typeof(views.PushSwitch),
                                            gem2go.data.sql.itemBase.SwitchStatus.BOTH, BindingMode.OneWay);

        public FilterCheckbox(string LabelText)
        {
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                VerticalOptions = LayoutOptions.Center
            };
            TextLabel lbl = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelFilterActionLarger);
            lbl.VerticalOptions = LayoutOptions.Center;
            lbl.HorizontalTextAlignment = TextAlignment.Start;
            lbl.Text = LabelText;
            grid.Children.Add(lbl, 0, 0);

            filter = new Gem2Go.views.PushSwitch(LabelText)
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            filter.OnSwitchStatusChanged += (s, e) =>
            {
                // The state is copied before the event is raised, so handlers that read IsSwitchOn
                // already see the new value.
                IsSwitchOn = filter.IsSwitchOn;
                OnSwitchStatusChanged?.Invoke(s, e);
            };

            grid.Children.Add(filter, 1, 0);

            this.Content = grid;

        }

        public void ClearFilter()
        {
            // The chained assignment sets the switch to BOTH first and then gives the same value
            // to this control's property, keeping the two in step.
            IsSwitchOn = filter.IsSwitchOn = gem2go.data.sql.itemBase.SwitchStatus.BOTH;
            OnSwitchStatusChanged?.Invoke(this, new views.PushSwitchSwitchedEventArgs { NewState = false });
        }
    }
}
