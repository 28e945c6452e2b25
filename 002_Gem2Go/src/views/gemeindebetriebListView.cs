/*
 * Lists gemeindebetrieb entries for a tile and type, with an optional radius filter based on the
 * device location. loadListData fetches the records and decides whether a radius slider can be
 * offered before it switches to the main thread. There it either fills Items directly, or leaves
 * the filling to the slider's SelectionChanged handler, which rebuilds Items through FilteredList
 * with the chosen radius. getOnMapClickData turns the current Items into map pins whose click
 * opens the GnrICE95 view, as a list tap does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using gem2go.data.json;
using gem2go.data;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class gemeindebetriebListView : MasterListView
    {
        /// <summary>
        /// Set only when the location permission is granted and a location is returned; while it is
        /// null, FilteredList lets every entry pass.
        /// </summary>
        private App.GpsLocation gpsLocation = null;
        /// <summary>
        /// Created only together with gpsLocation; when it exists, loadListData takes the filtered
        /// path.
        /// </summary>
        private FilterUmkreisSlider filterUmkreisSlider = null;
        /// <summary>
        /// Radius passed to gpsTools.InRange; it stays -1 until the slider first reports a value.
        /// </summary>
        private int umkreis = -1;

        public gemeindebetriebListView() : base(true)
        {
        }
        protected override bool ListHasSubtitle()
        {
            return false;
        }
        /// <summary>
        /// Tapped rows open GnrICE95, the same function that map pins use.
        /// </summary>
        protected override Gem2GoHttpConnection.Gem2GoFunktion ItemTappedFunction()
        {
            return Gem2GoHttpConnection.Gem2GoFunktion.GnrICE95;
        }
        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Waits synchronously; entries are requested by tile GUID (kachelgid) and type (typ).
            // A null result adds nothing to the view, not even the ListAndMap action.
            List<jsonGemeindeBetriebListItem> gemeindebetrieblist = connection.getDataList<jsonGemeindeBetriebListItem>(
                        data.Funktion.ToString(),
                        new KeyValuePair<string, string>("kachelgid", data.KachelGuid.ToString()),
                        new KeyValuePair<string, string>("typ", data.TypoId.ToString())).Result;

            if (gemeindebetrieblist != null)
            {
                this.addActionBarItem(MasterListView.ActionType.ListAndMap);

                // The radius filter is offered only outside kiosk mode, when at least one entry
                // has a latitude and the Location permission check passes.
                if (App.KioskGnr == 0)
                {
                   if( gemeindebetrieblist.Any(a => !Double.IsNaN(a.latitude)) && App.CheckPermission(new App.AppPermission[] { App.AppPermission.Location }) )
                    {
                        gpsLocation = App.GetGpsLocation(false);
                        if (gpsLocation != null)
                        {
                            filterUmkreisSlider = new FilterUmkreisSlider(AppResourceTexts.lblUmkreissuche);
                        }
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    var actionBarFilters = new List<View>();
                    if (filterUmkreisSlider != null) actionBarFilters.Add(filterUmkreisSlider);

                    if (actionBarFilters.Any())
                    {
                        this.addActionBarItem(MasterListView.ActionType.Filter, null, AppResourceTexts.lblFilter, actionBarFilters);
                        this.addActionsGrid(false);

                        if (filterUmkreisSlider != null)
                        {
                            // In the filtered path, Items are filled only here. Each change stores
                            // the radius, clears Items and reloads only the entries in range, then
                            // shows or hides the map and its bar button depending on whether any
                            // loaded entry has both coordinates.
                            filterUmkreisSlider.SelectionChanged += (s, e) =>
                            {
                                umkreis = e.Value;
                                Items.Clear();
                                bool hasAnyMapEntries = false;
                                foreach (var g in FilteredList(gemeindebetrieblist))
                                {
                                    gemeindebetriebItem itemData = new gemeindebetriebItem();
                                    itemData.loadFromJson(connection.Gnr, true, g);
                                    Items.Add(itemData);
                                    if (!Double.IsNaN(itemData.Latitude) && !Double.IsNaN(itemData.Longitude))
                                        hasAnyMapEntries = true;
                                }
                                this.OnShowMap(hasAnyMapEntries);
                                if (hasAnyMapEntries)
                                    this.OnBarButtons(MainPage.BarButtons.ButtonMap, true);
                                else
                                    this.OnBarButtonsRemove(MainPage.BarButtons.ButtonMap);
                            };
                        }
                    }
                    else
                    {
                        // Without a filter, every entry is added once and the map bar button is
                        // left untouched.
                        this.addActionsGrid(false);
                        bool hasAnyMapEntries = false;
                        foreach (var g in gemeindebetrieblist)
                        {
                            gemeindebetriebItem itemData = new gemeindebetriebItem();
                            itemData.loadFromJson(connection.Gnr, true, g);
                            Items.Add(itemData);
                            if (!Double.IsNaN(itemData.Latitude) && !Double.IsNaN(itemData.Longitude))
                                hasAnyMapEntries = true;
                        }
                        this.OnShowMap(hasAnyMapEntries);
                    }
                });
            }
        }
        public override mapViewData getOnMapClickData()
        {
            mapViewData mapData = new mapViewData();
            mapData.Pins = new List<mapViewDataPin>();
            // Entries without both coordinates get no pin. Each pin shows the item's Text as click
            // info, and clicking it opens the same detail view as a list tap.
            foreach (var item in this.Items)
            {
                gemeindebetriebItem itemData = item as gemeindebetriebItem;
                if (!Double.IsNaN(itemData.Latitude) && !Double.IsNaN(itemData.Longitude))
                    mapData.Pins.Add(new mapViewDataPin()
                    {
                        Latitude = itemData.Latitude,
                        Longitude = itemData.Longitude,
                        PinTitle = itemData.Title,
                        PinFoto = itemData.Foto,
                        PinIcon = itemData.MapIcon,
                        PinIconDesc = itemData.MapIconDesc,
                        ClickInfo = itemData.Text,
                        ClickActionData = new LoadContentEventArgs()
                        {
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.GnrICE95,
                            SourceItemData = itemData,
                            Target = LoadContentEventArgs.SwitchTarget.GenericView
                        }
                    });
            }
            return mapData;
        }

        private IEnumerable<jsonGemeindeBetriebListItem> FilteredList(List<jsonGemeindeBetriebListItem> gList)
        {
            // Lazy: the predicate runs each time the result is enumerated and reads the current
            // gpsLocation and umkreis. E.g. with umkreis 10, only entries for which InRange
            // returns true for radius 10 remain.
            return gList.Where(w => gpsLocation == null || (gpsLocation != null && gpsTools.InRange(gpsLocation.lat, gpsLocation.lng, w.latitude, w.longitude, umkreis)));
        }
    }
}
