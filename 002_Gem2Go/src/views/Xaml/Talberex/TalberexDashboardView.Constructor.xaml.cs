/*
 * Constructs the Talberex dashboard, a ViewContainer whose layout comes from XAML compiled at
 * build time.
 */
using Gem2Go.Contracts;
using Gem2Go.Contracts.App;
using Gem2Go.Contracts.ViewModels.Talberex;
using MvvmHelpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Gem2Go.views.Xaml.Talberex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TalberexDashboardView : ViewContainer
	{
		public TalberexDashboardView()
		{
			// Loads the XAML-defined content; named elements stay null until this call returns.
			InitializeComponent();

		}
	}
}
