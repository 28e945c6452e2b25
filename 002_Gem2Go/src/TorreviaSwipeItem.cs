/*
 * A StackLayout used as a swipe item that carries a bindable CommandParameter and a public Execute
 * flag. Neither value is read in this class.
 */
using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaSwipeItem : StackLayout
    {
        public bool Execute;

        /// <summary>
        /// Backs the CommandParameter property.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TorreviaSwipeItem), null);

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }
    }
}
