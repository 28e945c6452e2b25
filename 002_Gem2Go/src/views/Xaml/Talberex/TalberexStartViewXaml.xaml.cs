/*
 * Builds the compiled XAML start page and binds it to a new TalberexStartViewModel made from this
 * view, the busy indicator and the API client.
 */
using Gem2Go.Contracts.Api.AccessControl;
using Gem2Go.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexStartViewXaml : TalberexStartView
    {
        public TalberexStartViewXaml(busyIndicatorView busyIndicator, ITalberexRestApiClient talberexRestApiClient)
        {
            InitializeComponent();

            BindingContext = new TalberexStartViewModel(this, busyIndicator, talberexRestApiClient);
        }
    }
}
