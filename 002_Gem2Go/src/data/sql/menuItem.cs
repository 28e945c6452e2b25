/*
 * Menu tiles and their grouping. menuItem is one tile: the function it opens, its position and
 * group order, icon, colours, and per-world and age-group visibility, stored through SQLite and
 * filled by itemBase's JSON copy. menuGroup holds a group's settings and its typo order per age
 * and gender, stored as JSON in one column. typoReihungItem tests an age and gender against an
 * order entry. groupItem is the observable collection grouped lists bind to, and KachelGruppeItem
 * turns a numeric function type id into the function enum.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    public class menuItem : itemBase
    {
        public static class TypValues
        {
            /// <summary>
            /// Compile-time alias for the municipality-info function.
            /// </summary>
            public const Gem2GoHttpConnection.Gem2GoFunktion Gemeinde = Gem2GoHttpConnection.Gem2GoFunktion.GemeindeInfos;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid KachelGid { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        public int DetailOnr { get; set; }
        public int Position { get; set; }
        public int KachelId { get; set; }
        public int TypoOnr { get; set; }
        public int TypId { get; set; }
        public int GelbeseiteTypId { get; set; }
        public int GruppeReihung { get; set; }
        public string FontChar { get; set; }
        public string IconImage { get; set; }
        /// <summary>
        /// True for any non-empty icon URL or font character respectively.
        /// </summary>
        public bool HasIconImage { get { return !string.IsNullOrEmpty(IconImage); } }
        public bool HasFontAwesomeIcon { get { return !string.IsNullOrEmpty(FontChar); } }
        public bool IsApp { get; set; }
        public bool IsHighlight { get; set; }
        public bool IsSimpleApp { get; set; }
        public string ExternalLink { get; set; }
        public bool OpenNativ { get; set; }
        public int ListImageTyp { get; set; }
        public bool AdditionalFilter { get; set; }
        public int LockForAltersgruppen { get; set; }
        public string Altersgruppen { get; set; }
        public bool HideInOtherWorlds { get; set; }
        public int ShowInBonusWorld { get; set; }
        public int ShowInTalberexWorld { get; set; }
        public int ShowInGemeindekartenWorld { get; set; }
        public string ExtMessage { get; set; }
        public int MenuId { get; set; }
        public string BackgroundColor { get; set; }
        public string BorderColor { get; set; }
        public string MenuTextColor { get; set; }
        public DateTime LastUsed { get; set; }
        public int UsedCounter { get; set; }
        public int FolderSource { get; set; }
        /// <summary>
        /// Read-only, so copyFrom never targets it; it is the enum's number.
        /// </summary>
        public int Function { get { return (int)KachelFunktion; } }

        // Altersgruppen holds the "alter:typ" pairs the tile is open to, ';'-separated; typ 0 = every gender.
        public bool IsValidForAuthData(int alter, int typ)
        {
            // With "3:0;5:2", age 3 passes for any typ, and age 5 passes only for typ 2. An entry
            // without ':', such as "4", passes age 4 for any typ. Matching is textual, so "03"
            // never matches 3. A null or empty string yields one empty entry, which matches no
            // age.
            return (Altersgruppen ?? "").Split(';').Select(s => s.Split(':')).Any(p => p[0] == alter.ToString() && (p.Length < 2 || p[1] == "0" || p[1] == typ.ToString()));
        }
    }

    /// <summary>
    /// A tile that also carries a data record id; notificationItem.loadMenuItem takes this type.
    /// </summary>
    public class newMenuItem : menuItem
    {
        public int DataRecordId { get; set; }
    }

    /// <summary>
    /// Same members as menuItem under its own type.
    /// </summary>
    public class menuItemBonus : menuItem
    {
    }

    /// <summary>
    /// A tile group; it is not an itemBase, so loadFromJson does not fill it.
    /// </summary>
    public class menuGroup
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Gnr { get; set; }
        public int MenuesId { get; set; }
        public string Bez { get; set; }
        public string gruppeName { get; set; }
        public string Category { get; set; } = "";
        public string KachelIds { get; set; }
        public int IsGoto { get; set; }
        public int Reihung { get; set; }
        public int GruppeReihung { get; set; }
        public bool HideInOtherWorlds { get; set; }
        public int ShowInBonusWorld { get; set; }
        public int ShowInTalberexWorld { get; set; }
        public int ShowInGemeindekartenWorld { get; set; }
        public string MenuTextColor { get; set; }
        [Ignore]
        public List<typoReihungItem> TypoReihungList { get; set; } = new List<typoReihungItem>();
        /// <summary>
        /// Same JSON round trip as gemeindeKonfig.StartseitenBilder: null gives an empty list, and
        /// malformed JSON throws.
        /// </summary>
        public string TypoReihung { get { return JsonConvert.SerializeObject(TypoReihungList); } set { TypoReihungList = JsonConvert.DeserializeObject<List<typoReihungItem>>(value ?? "") ?? new List<typoReihungItem>(); } }
        /// <summary>
        /// Not stored and has no default, so it stays null until code assigns the group's tiles.
        /// </summary>
        [Ignore]
        public List<menuItem> menuItems { get; set; }

        public Color getColor(string color)
        {
            return string.IsNullOrEmpty(color) ? Color.Transparent : Color.FromHex(color);
        }
    }

    public class typoReihungItem
    {
        public int AltersgruppenMin { get; set; }
        public int Geschlecht { get; set; }
        public int Reihung { get; set; }

        public bool isValidAltersgruppe(int alter)
        {
            // Only a lower bound: any age at or above AltersgruppenMin passes.
            return alter >= AltersgruppenMin;
        }

        public bool isValidGenderType(int typ)
        {
            // Geschlecht 0 accepts every typ; otherwise the typ must match exactly.
            return Geschlecht == 0 || Geschlecht == typ;
        }
    }

    /// <summary>
    /// Items added or removed raise collection-change events for grouped lists; Name,
    /// CustomFontSize and BackgroundColor raise no change notification of their own.
    /// </summary>
    public class groupItem : ObservableCollection<itemBase>
    {
        public groupItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public double CustomFontSize { get; set; }
        public Color BackgroundColor { get; set; }
    }

    public class KachelGruppeItem
    {
        public int funktiontypid { get; set; }
        /// <summary>
        /// An unchecked cast, so an id with no enum member gives an undefined enum value.
        /// </summary>
        public Gem2GoHttpConnection.Gem2GoFunktion getFunktion { get { return (Gem2GoHttpConnection.Gem2GoFunktion)funktiontypid; } }
    }
}
