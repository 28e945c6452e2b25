using Xamarin.Forms;

namespace Gem2Go
{
    public class TorreviaSwipeItem : StackLayout
    {
        public bool Execute;

        /// <summary>
        /// The field is declared but never assigned; the CommandParameter property does not use it.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty;

        public object CommandParameter { get; set; }
    }
}
