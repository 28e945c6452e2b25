/*
 * Defines the SQLite record shapes for municipalities: a list entry used by search and the
 * neighbour lists, the configuration that sets a municipality's app colours, images and feature
 * switches, and a favourite entry. Any list-valued data sits in an [Ignore] list for code and a
 * string property for the table. Neighbour numbers are joined with ';' and start-page images are
 * stored as JSON. The string property converts on every get and set, so both forms always describe
 * the same data. gemeindeKonfigBonus adds no members but is a separate type name, which sqlite-net
 * uses as its default table name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    /// <summary>
    /// One municipality in the selectable list, with its feature flags and map position.
    /// </summary>
    public class gemeindeListItem
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Gnr { get; set; }
        public string Name { get; set; }
        public bool HasApp { get; set; }
        public bool HasAmtswege { get; set; }
        public bool HasMapfinder { get; set; }
        public string FavImage { get; set; }
        /// <summary>
        /// nachbarn is the working copy; SQLite skips it, and the table stores NachbarnDb instead.
        /// </summary>
        [Ignore]
        public List<int> nachbarn { get; set; } = new List<int>();
        /// <summary>
        /// The getter joins with ';', so [101, 205] becomes "101;205", and a null list gives "".
        /// The setter drops empty entries, so "101;;205;" gives [101, 205], and null or "" gives an
        /// empty list. A non-numeric entry makes int.Parse throw inside the setter, which fails the
        /// load of that row.
        /// </summary>
        public string NachbarnDb { get { return string.Join(";", nachbarn ?? new List<int>()); } set { nachbarn = (value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(); } }
        public int Blnr { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Plz { get; set; }
        // the name as the search normalises its query (FavoritenView.EntrySearch_TextChanged)
        [Ignore]
        public string searchModifiedOrtname { get { return (Name ?? "").ToLower().Replace("sankt ", "st. ").Replace("sankt", "st. ").Replace("st ", "st. ").Replace("ß", "ss").Replace("ä", "ae").Replace("ü", "ue").Replace("ö", "oe"); } }
    }

    /// <summary>
    /// A municipality's app configuration; as an itemBase it also carries Gnr, Bez and the other
    /// base columns.
    /// </summary>
    public class gemeindeKonfig : itemBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool IsShell { get; set; }
        public DateTime LastModifyDate { get; set; }
        public string Domain { get; set; }
        public double ReduceSize { get; set; }
        public bool HasApp { get; set; }
        public bool HasLogin { get; set; }
        public bool DisableBluecode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string LightTextColor { get; set; }
        public string DarkTextColor { get; set; }
        public string MobileName { get; set; }
        public string BorderColor { get; set; }
        /// <summary>
        /// An empty or null hex string gives Color.Transparent; otherwise the string goes through
        /// Color.FromHex.
        /// </summary>
        public Color GetBackgroundColor { get { return getColor(BackgroundColor); } }
        public Color GetBorderColor { get { return getColor(BorderColor); } }
        public bool HasBonusWelt { get; set; }
        public bool HasTalberexWelt { get; set; }
        public bool HasGemeindekarte { get; set; }
        public int NrOfHighlightEntries { get; set; }
        public string HeaderTitle { get; set; }
        [Ignore]
        public List<fotoinfoItem> StartseitenBilderList { get; set; } = new List<fotoinfoItem>();
        /// <summary>
        /// The getter serialises the list, so an empty list becomes "[]"; itemBase.Item is
        /// JsonIgnore, which keeps each photo's self-reference out of the JSON. In the setter, null
        /// becomes "", which Json.NET turns into null, and that is replaced by an empty list.
        /// Malformed JSON throws instead.
        /// </summary>
        public string StartseitenBilder { get { return JsonConvert.SerializeObject(StartseitenBilderList); } set { StartseitenBilderList = JsonConvert.DeserializeObject<List<fotoinfoItem>>(value ?? "") ?? new List<fotoinfoItem>(); } }
        public int StartseitenInterval { get; set; }
        public string StartImage { get; set; }
        public string PreviewHeader { get; set; }
        public string HandicappedBgFoto { get; set; }
        public bool EnableHandicappedScreenStartup { get; set; }
        public bool HasWikitude { get; set; }
        public int MobilePiwikId { get; set; }
        public string AmtsBezOffiziell { get; set; }
        public string BackgroundColor { get; set; }
        public bool HasNewsWelt { get; set; }
        public int GemeindeGnr { get; set; }
        public int RedirectGnr { get; set; }
        public bool HasGemeindekarteWelt { get; set; }
        public int GemeindeKarteGnr { get; set; }
        public bool isAnGemeinde { get; set; }
        public bool HasReminderNoNotifications { get; set; }
        public string MenuTextColor { get; set; }
        public bool HasStrassenPush { get; set; }
        public bool HasRole { get; set; }
        public bool HasBaseMap { get; set; }
        public bool HatBuergermeldung { get; set; }
        public bool AnfrageAdresseRequired { get; set; }
        public string back_item_content_background_even { get; set; }
        public string back_item_content_background_odd { get; set; }
        public string back_item_background_even { get; set; }
        public string back_item_background_odd { get; set; }
        public string back_iconfont_counter_background { get; set; }
        public string fore_iconfont { get; set; }
    }

    /// <summary>
    /// A municipality the user saved, with the time it was last used.
    /// </summary>
    public class gemeindeFavorite
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// Only a positive Gnr counts; 0, the int default for a new entry, means no municipality
        /// number.
        /// </summary>
        public bool HasGnr { get { return Gnr > 0; } }
        public int Gnr { get; set; }
        public string Name { get; set; }
        public bool HasApp { get; set; }
        public bool HasAmtswege { get; set; }
        public bool HasMapfinder { get; set; }
        public DateTime LastUsed { get; set; }
        public string FavImage { get; set; }
        [Ignore]
        public List<int> nachbarn { get; set; } = new List<int>();
        /// <summary>
        /// Uses the same ';' conversion as gemeindeListItem.NachbarnDb, with the same empty-entry
        /// and int.Parse rules.
        /// </summary>
        public string NachbarnDb { get { return string.Join(";", nachbarn ?? new List<int>()); } set { nachbarn = (value ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(); } }
        public double Width { get; set; }
        public bool IsPro { get; set; }
        /// <summary>
        /// True for a numbered municipality that has none of the three features; an entry with Gnr
        /// 0 is never light.
        /// </summary>
        public bool IsLight { get { return Gnr > 0 && !HasApp && !HasAmtswege && !HasMapfinder; } }
        public double CustomFontSize { get; set; }
    }

    /// <summary>
    /// Same columns as gemeindeKonfig, kept under its own type.
    /// </summary>
    public class gemeindeKonfigBonus : gemeindeKonfig
    {
    }
}
