/*
 * Defines the common shape of highlighted content: title, date, media, a file attachment and a
 * link to another object. The list-item types for news, events, notices, FAQs and others extend
 * it. buildObjektlinkUrl turns the link fields into an in-app detail route.
 */
using System;
using System.Collections.Generic;

namespace gem2go.data.json
{
    public class jsonHighlight : jsonDataItem
    {
        public string bez { get; set; }
        public DateTime datum { get; set; }
        public string externallink { get; set; }
        public string foto { get; set; }
        public string icon { get; set; }
        public int isrss { get; set; }
        public int objektlink { get; set; }
        public string objekttyp { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        public bool isFavorit { get; set; }
        public bool showDate { get; set; }
        public string datei { get; set; }
        public string dateibez { get; set; }
        public string dateisize { get; set; }
        public string dateiextension { get; set; }
        public string text { get; set; }

        public string buildObjektlinkUrl()
        {
            // Values are joined as they stand, with no escaping and null turned into empty text.
            // For example objekttyp "news", objektlink 5 and onrgnr "12" give
            // detailview?category=news&onr=5&onrgnr=12, and objektlink 0 still yields onr=0.
            return "detailview?category=" + objekttyp + "&onr=" + objektlink + "&onrgnr=" + onrgnr;
        }
    }

    public class jsonNewsListItem : jsonHighlight
    {
        public bool showdate { get; set; }
        public int gsonr { get; set; }
        public List<int> interessen { get; set; }
    }

    public class jsonVeranstaltungListItem : jsonHighlight
    {
        public DateTime dtBeginnDate { get; set; }
        public int vagnr { get; set; }
        public List<int> interessen { get; set; }
        public List<jsonTyp> typids { get; set; }
        /// <summary>
        /// NaN marks an event sent without a position.
        /// </summary>
        public double latitude { get; set; } = double.NaN;
        public double longitude { get; set; } = double.NaN;
    }

    public class jsonZeitungListItem : jsonHighlight
    {
    }

    public class jsonPresseinfoListItem : jsonHighlight
    {
        public DateTime dtBeginnDate { get; set; }
    }

    public class jsonAmtstafelListItem : jsonHighlight
    {
        public DateTime datumbis { get; set; }
        public string amtstafelText { get; set; }
        /// <summary>
        /// Categories attached to the notice, each only ids plus bez.
        /// </summary>
        public List<jsonTypoListItem> typolist { get; set; }
    }

    public class jsonTypoListItem : jsonDataItem
    {
        public string bez { get; set; }
    }

    public class jsonDataList : jsonHighlight
    {
    }

    public class jsonFaqListItem : jsonHighlight
    {
    }
}
