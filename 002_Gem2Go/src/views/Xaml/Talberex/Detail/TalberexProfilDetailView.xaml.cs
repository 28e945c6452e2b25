using gem2go.data;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexProfileDetailView : MasterDetailView
    {
        public TalberexProfileDetailView()
        {
            // Must run first; it builds the compiled XAML layout.
            InitializeComponent();
        }

        /// <summary>
        /// Only logs; the page gets its address and credits through bindings to
        /// ITalberexProfileViewModel declared in the XAML, so no data is fetched here.
        /// </summary>
        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            Logger.Log("TalberexProfileDetailView.loadDetailData invoked ...");
        }
    }
}
