/*
 * Defines the base record that every payload type extends, plus a date-range type that renders
 * itself as text. Each record carries its ids onr and onrgnr as strings with int views, and any
 * JSON key without a matching property is kept in the extension dictionary. VeranstaltungDatum
 * turns its two instants into local time and picks one of three text layouts. JSON never fills its
 * two format strings, so the caller must set them before calling ToString.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace gem2go.data.json
{
    public class jsonDataItem
    {
        public string onr { get; set; }
        public string onrgnr { get; set; }
        // the record's other fields, as the server sends them; loadFromJson hands them to the item
        [JsonExtensionData]
        public IDictionary<string, Newtonsoft.Json.Linq.JToken> fields { get; set; }
        [JsonIgnore]
        public int onrAsInt { get { return toInt(onr); } }
        [JsonIgnore]
        public int onrGnrAsInt { get { return toInt(onrgnr); } }

        /// <summary>
        /// Returns int.MinValue when the text is not a whole number: "42" gives 42, while null,
        /// empty or "4a" give the sentinel, so callers test for that value rather than 0.
        /// </summary>
        internal static int toInt(string value)
        {
            int i;
            return int.TryParse(value, out i) ? i : int.MinValue;
        }
    }

    public class jsonTyp : jsonDataItem
    {
        public string bez { get; set; }
        public int typid { get; set; }
    }

    public class jsonFilter : jsonDataItem
    {
        public string bez { get; set; }
        public string value { get; set; }
    }

    public class jsonStatusResponse : jsonDataItem
    {
        public int status { get; set; }
        public bool success { get; set; }
        public string response { get; set; }
        public int bonusStatusTypId { get; set; }
        public bool isValidToEditBonussystem { get; set; }
    }

    public class jsonTextListItem : jsonDataItem
    {
        public string text { get; set; }
        public string Value { get; set; }
        public string GnrAnzeigen { get; set; }
        public string Headline { get; set; }
        public string Info { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Logo { get; set; }
        public string NoData { get; set; }
    }

    public class jsonGmdKonfig : jsonDataItem
    {
        public string domain { get; set; }
    }

    public class VeranstaltungDatum
    {
        public DateTime datumvon { get; set; }
        public DateTime datumbis { get; set; }
        [JsonIgnore]
        public DateTime dtVon { get { return datumvon.ToLocalTime(); } }
        [JsonIgnore]
        public DateTime dtBis { get { return datumbis.ToLocalTime(); } }
        /// <summary>
        /// All-day when the start is midnight and the end is midnight or 23:59: 00:00 to 23:59
        /// qualifies, 00:00 to 18:00 does not.
        /// </summary>
        [JsonIgnore]
        public bool isGanztaegig { get { return dtVon.TimeOfDay == TimeSpan.Zero && (dtBis.TimeOfDay == TimeSpan.Zero || isEndOfDay); } }
        [JsonIgnore]
        public string UntilEndOfDayFormatString { get; set; }
        [JsonIgnore]
        public string AllDayLongFormatString { get; set; }

        bool isEndOfDay { get { return dtBis.Hour == 23 && dtBis.Minute == 59; } }

        public override string ToString()
        {
            string s = dtVon.ToString("dd.MM.yyyy");
            // Start date, then the end date only if it falls on a later day, then
            // AllDayLongFormatString appended with no space.
            if (isGanztaegig)
                return s + (dtBis.Date > dtVon.Date ? " - " + dtBis.ToString("dd.MM.yyyy") : "") + AllDayLongFormatString;
            // A same-day range ending at 23:59, such as 10:00 to 23:59, shows the date, the
            // optional UntilEndOfDayFormatString and only the start time.
            if (isEndOfDay && dtBis.Date == dtVon.Date)
                return s + " " + (UntilEndOfDayFormatString != null ? UntilEndOfDayFormatString + " " : "") + dtVon.ToString("HH:mm");
            // Otherwise both times, with the end date added only when it falls on a later day; the
            // trailing space in its format separates it from the end time.
            return s + " " + dtVon.ToString("HH:mm") + " - " + (dtBis.Date > dtVon.Date ? dtBis.ToString("dd.MM.yyyy ") : "") + dtBis.ToString("HH:mm");
        }
    }
}

namespace gem2go.data
{
    public class Gem2GoFullActionResult
    {
        public Gem2GoHttpConnection.Gem2GoActionResult TypeResult { get; set; }
        public string Msg { get; set; }
        public int RaeTselGnr { get; set; }
    }
}
