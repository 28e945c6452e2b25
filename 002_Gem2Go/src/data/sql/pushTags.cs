/*
 * Push notification data. notificationItem is a received message shown in the app and can take its
 * title, icon and function from a menu tile. The push items list the topics, interests, streets
 * and house numbers a user can subscribe to. pushTags is a stored subscription, and pushmsg and
 * pushMsgRead record the ids of received and read messages per municipality. The types with
 * [PrimaryKey, AutoIncrement] are those kept as SQLite rows.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    public class notificationItem : itemBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public Guid Kachelgid { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        public int Funktiontypid { get; set; }
        public bool Gelesen { get; set; }
        public int DataRecordId { get; set; }
        public Guid MsgId { get; set; }
        public bool ShowInSlider { get; set; }
        public string Header { get; set; }
        public string Bezeichnung { get; set; }
        /// <summary>
        /// Colors are not stored; code sets them after loading.
        /// </summary>
        [Ignore]
        public Color BackgroundColor { get; set; }
        [Ignore]
        public Color BorderColor { get; set; }
        public string HeaderInfo { get; set; }
        public string ExternalLink { get; set; }
        [Ignore]
        public bool UnGelesen { get { return !Gelesen; } }

        protected override string getTitle()
        {
            // Bez wins whenever it is not null, even when empty; Bezeichnung is used only for a
            // null Bez.
            return Bez ?? Bezeichnung;
        }

        /// <summary>
        /// Fills the notification from a tile. Setting Title fixes the title at the tile's current
        /// title, and Foto and FAImage take the tile's icon image and font character so Image shows
        /// them. Id is not copied, so the notification keeps its own key.
        /// </summary>
        public void loadMenuItem(newMenuItem item)
        {
            Gnr = item.Gnr;
            Title = item.Title;
            Bezeichnung = item.Text;
            Foto = item.IconImage;
            FAImage = item.FontChar;
            KachelFunktion = item.KachelFunktion;
            Kachelgid = item.KachelGid;
            ExternalLink = item.ExternalLink;
        }
    }

    public class pushItem : itemBase
    {
        [Ignore]
        public string bez { get { return Bez; } set { Bez = value; } }
        public int standardTypoOnr { get; set; }
        public Guid kachelGid { get; set; }
        public string gruppenName { get; set; }
        public int funktiontypid { get; set; }
    }

    public class pushStrassenSaveItem : itemBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string StrBezeichnung { get; set; }
        public string HnrOnr { get; set; }
        public string HnrBezeichnung { get; set; }
    }

    public class pushInteressenItem : itemBase
    {
        public bool IsStandard { get; set; }
        public string Bezeichnung { get; set; }
        public int GsOnr { get; set; }
        public string GSBezeichnung { get; set; }
    }

    public class pushStrassenHnr : itemBase
    {
        /// <summary>
        /// Alias that reads and writes Bez.
        /// </summary>
        public string Bezeichnung { get { return Bez; } set { Bez = value; } }
    }

    /// <summary>
    /// A stored subscription; not an itemBase, so it is not filled from json.
    /// </summary>
    public class pushTags
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Gnr { get; set; }
        public int Onr { get; set; }
        public int OnrGnr { get; set; }
        public int FunktionTypId { get; set; }
        public string Bez { get; set; }
        public int PushDelay { get; set; }
        public string HnrId { get; set; }
        public string TypoOnr { get; set; }
        public string StrassenName { get; set; }
        public string Hausnummer { get; set; }
        public DateTime ObjektAktionsDatum { get; set; }
        public Guid KachelGid { get; set; }
        public DateTime PushDate { get; set; }
        // The stored record's id, so a stored tag shows as switched on; 0 while not stored.
        public int DataRecordId { get { return Id; } }
    }

    public class pushmsg
    {
        /// <summary>
        /// One row per received message, keyed by its own id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public DateTime LastReceived { get; set; }
        public Guid MsgId { get; set; }
        public int Gnr { get; set; }
    }

    public class pushMsgRead
    {
        /// <summary>
        /// One row per message the user has read.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Gnr { get; set; }
        public DateTime ReadDate { get; set; }
        public Guid MsgId { get; set; }
        public int Onr { get; set; }
    }

    public class pushSettings
    {
        public enum PushSettingType { Filter, PushAskedDateTime }
    }
}
