/*
 * Fills a list of Lebenslage entries from a single server request that uses only the function
 * name, with no extra parameters. The request blocks until it finishes. Each JSON entry becomes a
 * lebenlageItem that is added to Items on the main thread in the order received. A null result
 * leaves the list unchanged. Items have no subtitle, and taps use the Lebenslage content function.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class lebenslageListView : MasterListView
    {
        public lebenslageListView() : base(true, false)
        {
        }

        protected override Boolean ListHasSubtitle()
        {
            return false;
        }

        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.APPJSON_LEBENSLAGENCONTENT;
        }

        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Result blocks until the request completes.
            List<jsonLebenslageListItem> lebenslagelist = connection.getDataList<jsonLebenslageListItem>(data.Funktion.ToString()).Result;
            if (lebenslagelist != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var ll in lebenslagelist)
                    {
                        var l = new lebenlageItem();
                        // Passes true here, where the detail view passes false for the same item
                        // type.
                        l.loadFromJson(connection.Gnr, true, ll);
                        this.Items.Add(l);
                    }
                });
        }
    }
}
