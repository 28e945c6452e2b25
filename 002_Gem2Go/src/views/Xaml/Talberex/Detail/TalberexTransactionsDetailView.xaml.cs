/*
 * Code-behind for the Talberex transactions detail page: it builds the XAML view, only logs when
 * asked to load data, and gives the search bar clear and focus handlers.
 */
using gem2go.data;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TalberexTransactionsDetailView : MasterDetailView {
        public TalberexTransactionsDetailView () {
            InitializeComponent ();
        }

        /// <summary>
        /// Nothing is loaded here, because both the connection and the data are ignored.
        /// </summary>
        protected override void loadDetailData (Gem2GoHttpConnection connection, DetailLoadingData data) {
            Logger.Log ("TalberexTransactionsDetailView.loadDetailData invoked ...");
        }

        void OnClearSearchbarTapGestureRecognizerTapped (object sender, EventArgs args) {
            if (SearchBar != null) {
                SearchBar.Text = "";
                // Focus is queued on the main thread.
                Device.BeginInvokeOnMainThread (() => SearchBar.Focus ());
            }
        }

        public override bool toggleSearch () {
            if (SearchBar != null) {
                Device.BeginInvokeOnMainThread (() => SearchBar.Focus ());
            }
            // Returns true even when SearchBar is null, so the result does not show whether focus
            // was requested.
            return true;
        }
    }
}
