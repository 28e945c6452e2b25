/*
 * Lists election entries: items for a tile's GUID are fetched as JSON, turned into wahlItem
 * objects, appended on the UI thread, and tapped items go to wahlpageItemSelect.
 */
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gem2Go.views
{
    public class wahlListView : MasterListView
    {
        public wahlListView() : base(true, true)
        {  }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return (Gem2GoHttpConnection.Gem2GoFunktion.wahlpageItemSelect);
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Reading .Result blocks until the request finishes; the tile GUID is sent as the
            // kachelgid parameter.
            List<jsonWahlListItem> wahllist = connection.getDataList<jsonWahlListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString())).Result;
            // On a null result nothing is added and Items stays as it was.
            if (wahllist != null)
            {
                // The additions are queued on the main thread, so this method may return before
                // any item is added.
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonWahlListItem item in wahllist)
                    {
                        wahlItem witem = new wahlItem();
                        witem.loadFromJson(connection.Gnr, true, item);
                        this.Items.Add(witem);
                    }
                });
            }
        }
    }



}
