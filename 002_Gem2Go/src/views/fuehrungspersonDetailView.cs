/*
 * Shows one leadership person in a detail view. It loads that person's data by DetailOnr and
 * DetailOnrGnr and fills the image, the title and an optional function line, and the view is
 * always shareable.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data;
using gem2go.data.sql;

namespace Gem2Go.views {
	public class fuehrungspersonDetailView : MasterDetailView {
		TextLabel lbl;


		fuehrungspersonItem FuehrungsPersonItem { get; set; }

		public fuehrungspersonDetailView() : base() {
			this.FuehrungsPersonItem = new fuehrungspersonItem();
		}

		public override bool CanShare() {
			return true;
		}

		/// <summary>
		/// Blocks on the request, then builds the UI on the main thread.
		/// </summary>
		protected override void loadDetailData( Gem2GoHttpConnection connection, DetailLoadingData data ) {

			List<jsonFuehrungsPersonListItem> fuehrungsPersonlist = connection.getDataList<jsonFuehrungsPersonListItem>(
				 data.Funktion.ToString(),
				   new KeyValuePair<string, string>( "detailonr", data.DetailOnr.ToString() ),
				   new KeyValuePair<string, string>( "onrgnr", data.DetailOnrGnr.ToString() )
			 ).Result;



			// Only a response with exactly one entry is shown; none or several leave the view
			// empty.
			if ( fuehrungsPersonlist != null && fuehrungsPersonlist.Count == 1 ) {

				Device.BeginInvokeOnMainThread(
					( ) => {

						this.FuehrungsPersonItem.loadFromJson( connection.Gnr, false, fuehrungsPersonlist[0] );
						this.LoadStartElements( this.FuehrungsPersonItem.Image, this.FuehrungsPersonItem.Title, null, true, false, true, false );

						// The function label is added only when Funktion has text.
						if ( !String.IsNullOrEmpty( FuehrungsPersonItem.Funktion ) ) {
							this.lbl = LayoutSettings.getLayoutLabel( LayoutSettings.LabelLayout.LabelDetailViewText );
							this.lbl.Text = this.FuehrungsPersonItem.Funktion;

							this.addContainer( ContainerType.Content, lbl, null, null, null );
						}

					} );
			}
		}
	}
}
