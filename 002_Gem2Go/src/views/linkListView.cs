/*
 * Lists links for one tile, requested by tile GUID and type, with the request blocking until it
 * finishes. Entries are converted to linkItem and appended on the main thread. Tapping a link
 * opens its URL as a web action instead of loading a detail view.
 */
using System;
using Xamarin.Forms;
using gem2go.data.sql;
using gem2go.data.json;
using System.Collections.Generic;
using Gem2Go.Contracts;

namespace Gem2Go.views
{
	public class linkListView : MasterListView
	{
        public linkListView() : base(true, true)
        {
        }

        protected override gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return gem2go.data.Gem2GoHttpConnection.Gem2GoFunktion.APPJSON_SITZUNGNRDETAIL;
        }

        /// <summary>
        /// Only taps on a linkItem act. Any other event is ignored, since the base handler is not
        /// called.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
		{
            if(e is ItemTappedEventArgs && ((ItemTappedEventArgs)e).Item is linkItem)
            {
                String link = ((linkItem)((ItemTappedEventArgs)e).Item).Url;
                OnSwitchContent(this, new MasterDetailView.ActionLoadEventArgs() { TypeOfAction = MasterDetailView.ActionType.Web, ActionValue = link });
            }
        }

        protected override void loadListData(gem2go.data.Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // kachelgid and typ are always sent, even when they hold default values.
            List<jsonLinkListItem> linklist = connection.getDataList<jsonLinkListItem>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                new KeyValuePair<string, string>("typ", data.TypoId.ToString())
                ).Result;
            // A null result leaves Items unchanged. Otherwise entries are added in server order.
            if (linklist != null)
                Device.BeginInvokeOnMainThread(() =>
                {
                    foreach (var s in linklist)
                    {
                        var l = new linkItem();
                        l.loadFromJson(connection.Gnr, true, s);
                        Items.Add(l);
                    }
                });
        }
    }
}
