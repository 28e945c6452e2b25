/*
 * Code-behind for a detail view built on MasterDetailView. Loading detail data only writes a log
 * line. A tap on the clear control empties the search bar and moves focus back to it. Toggling
 * search focuses the search bar on the main thread.
 */
using System;
using Gem2Go.Contracts;
using Gem2Go.Contracts.Models.Api.AccessControl.Products;
using Gem2Go.Contracts.ViewModels;
using Gem2Go.Contracts.ViewModels.Talberex.Detail;
using gem2go.data;
using MvvmHelpers;
using Plugin.NFC;
using RedCorners.Forms;
using Syncfusion.ListView.XForms;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views.Xaml.Talberex.Detail
{
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class TalberexProductsDetailView : MasterDetailView
   {
      public TalberexProductsDetailView()
      {
         InitializeComponent();
      }

      /// <summary>
      /// The connection and data arguments are ignored, so nothing is fetched here.
      /// </summary>
      protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
      {
         Logger.Log("TalberexProductsDetailView.loadDetailData invoked ...");
      }

      void OnClearSearchbarTapGestureRecognizerTapped(object sender, EventArgs args)
      {
         if (SearchBar != null) 
         {
            SearchBar.Text = "";
            // Focus is posted to the main thread rather than called directly.
            Device.BeginInvokeOnMainThread(() =>
            {
               SearchBar.Focus();
            });
         }
      }

      public override bool toggleSearch()
      {
         if (SearchBar != null)
         {
            Device.BeginInvokeOnMainThread(() =>
            {
               SearchBar.Focus();
            });
         }

         // Returns true even when SearchBar is null and nothing was focused.
         return true;
      }


   }
}
