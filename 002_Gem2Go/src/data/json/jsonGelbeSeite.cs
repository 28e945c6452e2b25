/*
 * Models business directory entries with their sector filters, a variant that adds staff and
 * hours, interest choices and several small list records. Coordinates default to NaN, and calendar
 * items nest their own children.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace gem2go.data.json
{
    public class jsonGelbeSeiteListItem : jsonDataItem
    {
        public string bez { get; set; }
        public string foto { get; set; }
        public string typid { get; set; }
        public int branchenid { get; set; }
        public List<jsonBranchenfilter> branchenfilter { get; set; }
        public string imenu { get; set; }
        /// <summary>
        /// int.MinValue when imenu is missing or not a number.
        /// </summary>
        [JsonIgnore]
        public int imenuAsInt { get { return toInt(imenu); } }
        public bool isgmdbetrieb { get; set; }
        public bool isverein { get; set; }
        public bool Kontaktdaten { get; set; }
        /// <summary>
        /// NaN stays when the JSON has no latitude, so a missing position is not mistaken for 0,0.
        /// Passed to gpsTools, NaN makes the distance NaN and InRange false unless umkreis is
        /// negative.
        /// </summary>
        public double latitude { get; set; } = double.NaN;
        public double longitude { get; set; } = double.NaN;
        public bool showkalendar { get; set; }
        public bool showva { get; set; }
    }

    public class jsonBranchenfilter
    {
        public int id { get; set; }
        public string bez { get; set; }
    }

    public class jsonsprechzeiten : jsonGelbeSeiteListItem
    {
        public List<Personal> personen { get; set; }
    }

    public class Personal
    {
        public string name { get; set; }
        public string tel { get; set; }
        public string zeiten { get; set; }
    }

    public class jsonInteressenItem : jsonDataItem
    {
        public string bez { get; set; }
        public int gsonr { get; set; }
        public bool isStandard { get; set; }
    }

    /// <summary>
    /// Has no members of its own: all content besides the ids lands in the extension dictionary.
    /// </summary>
    public class jsonBranchenListItem : jsonDataItem
    {
    }

    public class jsonGemeindeBetriebListItem : jsonDataItem
    {
        public double latitude { get; set; } = double.NaN;
        public double longitude { get; set; } = double.NaN;
    }

    public class jsonSehenswuerdigkeitListItem : jsonDataItem
    {
        public bool showkalendar { get; set; }
        public bool showva { get; set; }
    }

    public class jsonKalenderListItem : jsonDataItem
    {
        public string typtext { get; set; }
        /// <summary>
        /// Nests the same type, so a calendar entry can hold a tree of entries of any depth.
        /// </summary>
        public List<jsonKalenderListItem> kalenderitems { get; set; }
    }
}
