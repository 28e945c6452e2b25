/*
 * Models map data: search hits, POI categories, thematic categories, routes, a scavenger hunt and
 * photo gallery entries. Categories and items refer to each other in both directions, because POI
 * categories list POIs whose themen list categories again, and the same holds for routes. A
 * deserialized graph is therefore only as deep as the JSON itself. Positions default to NaN, so an
 * absent coordinate can be told apart from zero.
 */
using System;
using System.Collections.Generic;

namespace gem2go.data.json
{
    public class jsonSuche : jsonDataItem
    {
        public string foto { get; set; }
        public string mapicon { get; set; }
        public string link { get; set; }
        /// <summary>
        /// Search hits name their coordinates lat and lng, unlike the POI records, so each spelling
        /// has to match its own payload's keys.
        /// </summary>
        public double lat { get; set; } = double.NaN;
        public double lng { get; set; } = double.NaN;
    }

    public class jsonPoiKatListItem : jsonDataItem
    {
        public string bez { get; set; }
        public string icon { get; set; }
        public string katid { get; set; }
        public List<jsonPoiListItem> pois { get; set; }
    }

    public class jsonPoiListItem : jsonDataItem
    {
        public string foto { get; set; }
        public string mapicon { get; set; }
        /// <summary>
        /// querverweis and querverweisobjekttyp are read as separate values, and nothing here joins
        /// them into a link.
        /// </summary>
        public int querverweis { get; set; }
        public string querverweisobjekttyp { get; set; }
        public int gnr { get; set; }
        public double latitude { get; set; } = double.NaN;
        public double longitude { get; set; } = double.NaN;
        public List<jsonPoiKatListItem> themen { get; set; }
    }

    public class jsonThemaKatListItem : jsonDataItem
    {
        public string icon { get; set; }
        public string katid { get; set; }
        /// <summary>
        /// Theme categories nest themselves, and each level can hold both POIs and routes.
        /// </summary>
        public List<jsonThemaKatListItem> items { get; set; }
        public List<jsonPoiListItem> pois { get; set; }
        public List<jsonRoutesListListItem> routes { get; set; }
    }

    public class jsonRoutesKatListItem : jsonDataItem
    {
        public string bez { get; set; }
        public string icon { get; set; }
        public string katid { get; set; }
        public List<jsonRoutesListListItem> routes { get; set; }
    }

    public class jsonRoutesListListItem : jsonDataItem
    {
        public string foto { get; set; }
        public string mapicon { get; set; }
        public int gnr { get; set; }
        public List<jsonRoutesKatListItem> themen { get; set; }
    }

    public class jsonRouteListItem : jsonDataItem
    {
        public string foto { get; set; }
        public string mapicon { get; set; }
        public int punkte { get; set; }
        public List<jsonPoiListItem> pois { get; set; }
    }

    public class jsonSchnitzeljagd : jsonDataItem
    {
        public string helptext { get; set; }
        /// <summary>
        /// Each route of the hunt reuses jsonRouteListItem and carries its POIs directly.
        /// </summary>
        public List<jsonRouteListItem> routes { get; set; }
    }

    public class jsonFotogalerieListItem : jsonDataItem
    {
        public string bez { get; set; }
        public string foto { get; set; }
        public string thumbnail { get; set; }
    }

    public class jsonFotoInfo : jsonDataItem
    {
        public int typid { get; set; }
        public string bez { get; set; }
        public string altbez { get; set; }
        public string copyright { get; set; }
    }
}
