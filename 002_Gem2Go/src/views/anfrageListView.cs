/*
 * Loads the current device's requests from the server and shows them as a list with subtitles.
 * Tapping an entry opens the request detail function. loadListData waits for the request, turns
 * each JSON entry into an anfrageItem and adds it to Items on the main thread.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Syncfusion.XForms.ComboBox;
using Syncfusion.XForms.Graphics;
using Syncfusion.XForms.Buttons;
using gem2go.data;
using gem2go.data.sql;
using gem2go.data.json;

namespace Gem2Go.views
{
    /// <summary>
    /// List view for user requests (anfragen).
    /// </summary>
    public class anfrageListView : MasterListView
    {
        public anfrageListView() : base(true, false)
        {
        }

        protected override bool ListHasSubtitle()
        {
            return true;
        }

        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.anfrageDetail;
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // The request sends the escaped device id, which is the unique id when set and
            // AppDeviceId otherwise. It also sends the current tick count as ts, so each call
            // carries a different ts value.
            List<jsonAnfrageListItem>? anfragen = connection.getDataList<jsonAnfrageListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("deviceId", Uri.EscapeDataString(Gem2GoHttpConnection.AppUniqueDeviceId ?? Gem2GoHttpConnection.AppDeviceId)),
                new KeyValuePair<string, string>("ts", DateTime.Now.Ticks.ToString())).Result;
            // A null result leaves Items unchanged.
            if (anfragen != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (jsonAnfrageListItem json in anfragen)
                    {
                        anfrageItem item = new anfrageItem();
                        item.loadFromJson(connection.Gnr, true, json);
                        Items.Add(item);
                    }
                });
            }
        }
    }
}
