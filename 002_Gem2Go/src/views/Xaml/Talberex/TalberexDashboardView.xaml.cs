/*
 * Code-behind for a compiled XAML dashboard page whose constructor only builds the markup-defined
 * content.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Gem2Go.Contracts;
using static Gem2Go.Contracts.ResultSet;
using static Gem2Go.Contracts.Failure;
using Gem2Go.ViewModels;
using Gem2Go.Messaging.Talberex;

namespace Gem2Go.views.Xaml.Talberex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexDashboardView : ViewContainer
    {
        public TalberexDashboardView()
        {
            // Loads the XAML layout and sets up its named elements, so it must run before any code
            // uses them.
            InitializeComponent();
        }
    }
}
