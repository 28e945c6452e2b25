/*
 * Code-behind for a XAML resource dictionary; the constructor loads its compiled XAML resources
 * into the dictionary.
 */
namespace Gem2Go.Styles
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThemePalette : ResourceDictionary
    {
        public ThemePalette()
        {
            this.InitializeComponent();
        }
    }
}
