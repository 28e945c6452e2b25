/*
 * Loads the photo gallery list for a tile: it fetches the galleries by tile GUID and type,
 * converts each JSON entry into a fotogalerieItem, and appends them to Items on the main thread.
 * Tapping an entry requests the gallery detail function.
 */
using System.Collections.Generic;
using Gem2Go.Api.TalberexMobileApi;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;
using Gem2Go.Contracts;

namespace Gem2Go.views
{
	public class fotogalerieListView : MasterListView
	{
		public fotogalerieListView() : base(true, false)
		{

		}

		protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
		{
			return Gem2GoHttpConnection.Gem2GoFunktion.GETJSONFOTOGALERIEDETAIL;
		}

		protected override bool ListHasSubtitle()
		{
			return true;
		}

		protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
		{
			// The request blocks until it finishes; when it returns null, nothing is added.
			List<jsonFotogalerieListItem> fotogalerielist = connection.getDataList<jsonFotogalerieListItem>(data.Funktion.ToString(), new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()), new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;

			if (fotogalerielist != null)
			{
				// Items is changed on the main thread, because it is the list shown on screen.
				Device.BeginInvokeOnMainThread(() =>
				{
					foreach (jsonFotogalerieListItem item in fotogalerielist)
					{
						fotogalerieItem ObjectToAdd = new fotogalerieItem();
						// Passes true here, while the detail view passes false for the same item
						// type.
						ObjectToAdd.loadFromJson(connection.Gnr, true, item);

						Items.Add(ObjectToAdd);
					}
				});
			}
		}
	}
}
