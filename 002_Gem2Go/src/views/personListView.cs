/*
 * Fetches a list of people for a tile and fills the inherited Items collection with person entries
 * built from the JSON. Loading blocks on the HTTP call, then hands item creation to the main
 * thread, and tapping an entry asks for that person's details.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Syncfusion.SfListView.XForms;
using Newtonsoft.Json;
using RedCorners.Forms;

using gem2go.data;
using Syncfusion.SfComboBox.XForms;
using gem2go.data.json;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class personListView : MasterListView
    {
        public personListView () : base (true, false){}

        /// <summary>
        /// Tells the base list which request to issue when a row is tapped.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction ()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.getPersonDetails;
        }

        protected override void loadListData (Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Result blocks until the request finishes; a position of zero or below is sent as
            // "0", so -3 becomes "0".
            List<jsonPersonListItem> personlist = connection.getDataList<jsonPersonListItem> (data.Funktion.ToString (), new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                    new KeyValuePair<string, string>("position", data.KachelPosition > 0 ? data.KachelPosition.ToString() : "0"),
                    new KeyValuePair<string, string>("typ", data.TypId.ToString())
            }).Result;
            // A null list leaves Items unchanged.
            if (personlist != null) {
                // Queued onto the UI thread, so Items fills after this method has already
                // returned.
                Device.BeginInvokeOnMainThread (() => {
                    foreach( jsonPersonListItem item in personlist) {
                        personItem person = new personItem ();
                        person.loadFromJson (connection.Gnr, true, item);
                        // Only lists whose type id is 210 switch the subtitle to the email format.
                        if (data.TypId == 210){
                            person.SubTitleFormat = personItem.SubTitleFormatTyp.Email;
                        }
                        Items.Add (person);
                    }
                });
            }
        }
    }
}
