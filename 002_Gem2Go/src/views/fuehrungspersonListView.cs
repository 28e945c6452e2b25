/*
 * Lists leadership persons for a tile (KachelGuid) and marks personjson as the function used for
 * tapped items, which fuehrungspersonDetailView loads.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;


namespace Gem2Go.views {
	public class fuehrungspersonListView : MasterListView {

		public fuehrungspersonListView() : base( true, false ) {

		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction() {
			return Gem2GoHttpConnection.Gem2GoFunktion.personjson;
		}

		/// <summary>
		/// Blocks on the request, then converts and adds the items on the main thread; a null
		/// response adds nothing.
		/// </summary>
		protected override void loadListData( Gem2GoHttpConnection connection, ListLoadingData data ) {

			List<jsonFuehrungsPersonListItem> fuehrungspersonlist = connection.getDataList<jsonFuehrungsPersonListItem>(
						   data.Funktion.ToString(),
							 new KeyValuePair<string, string>( "kachelgid", data.KachelGuid.ToString() )
			   ).Result;

			if ( fuehrungspersonlist != null ) {

				Device.BeginInvokeOnMainThread(
				   ( ) => {
					   foreach ( jsonFuehrungsPersonListItem item in fuehrungspersonlist ) {

						   fuehrungspersonItem fuehrungspersonItem = new fuehrungspersonItem();
						   fuehrungspersonItem.loadFromJson( connection.Gnr, true, item );

						   // Entries whose Person list is null or empty are skipped, so only items
						   // with at least one person appear.
						   if ( fuehrungspersonItem != null && fuehrungspersonItem.Person != null
							 && fuehrungspersonItem.Person.Count > 0 ) {
							   this.Items.Add( fuehrungspersonItem );
						   }
					   }
				   } );
			}
		}
	}
}
