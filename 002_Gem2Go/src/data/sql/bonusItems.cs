/*
 * Declares data-holder classes for loyalty cards, bonus wallets, coupons, stamp passes, rankings,
 * transactions and login state. Most derive from itemBase and only add auto-properties. The
 * exception is transaktionen, which has one read-only passthrough. userLoging, transaktionen and
 * userBonus stand alone and declare their own auto-increment primary key. SQLite attributes decide
 * which properties become table columns.
 */
using System;
using System.Collections.Generic;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    /// <summary>
    /// Card record whose Fahrgast list holds further pcardItem instances, so one card can carry
    /// nested cards; this class sets no depth limit.
    /// </summary>
    public class pcardItem : itemBase
    {
        public PCardUser eUser { get; set; }
        /// <summary>
        /// Underlying values follow declaration order (BESITZER 0 through Organisation 3), so
        /// reordering members changes the meaning of any integer already stored.
        /// </summary>
        public enum PCardUser { BESITZER, Fahrgast, Gemeinde, Organisation }

        public List<transaktionen> Transaktion { get; set; }
        public List<pcardItem> Fahrgast { get; set; }
        public List<praemienItem> Praemien { get; set; }
        public int Geschlecht { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public bool Abgelaufen { get; set; }
        /// <summary>
        /// Abgelaufen and AblaufdatumLocalDate are independent setters; nothing here derives the
        /// flag from the date.
        /// </summary>
        public DateTime AblaufdatumLocalDate { get; set; }
        public DateTime Geburtsdatum { get; set; }
    }

    public class bonusWalletCouponItem : itemBase
    {
        public Color BonusAreaColor { get; set; }
    }

    public class bonusWalletBelegItem : itemBase
    {
        public string PunkteString { get; set; }
        public int Punkte { get; set; }
    }

    public class praemienItem : itemBase
    {
        public double Betrag { get; set; }
        public string Bezeichnung { get; set; }
        public bool SofortBuchen { get; set; }
        /// <summary>
        /// [Ignore] keeps Color out of the SQLite table, so after loading a row it is default and
        /// must be assigned again.
        /// </summary>
        [Ignore]
        public Color Color { get; set; }
    }

    public class bonusTicketEingeloestItem : itemBase
    {
        /// <summary>
        /// With AutoIncrement, Id stays 0 until insert, when SQLite assigns the next row id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// RedeemTicks, TimeLeft and TimeLeftString are stored separately; no code here keeps them
        /// consistent with each other.
        /// </summary>
        public long RedeemTicks { get; set; }
        public double TimeLeft { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        public string TimeLeftString { get; set; }
        public string Bezeichnung { get; set; }
    }

    public class bonusStempelpassItem : itemBase
    {
        /// <summary>
        /// AnzahlStempel and AnzahlGesammelt are plain ints; this class does not relate one to the
        /// other.
        /// </summary>
        public int AnzahlStempel { get; set; }
        public string Bezeichnung { get; set; }
        public List<gelbeseiteItem> GelbeSeiteList { get; set; }
        public bool DistanceAvailable { get; set; }
        public int AnzahlGesammelt { get; set; }
        public DateTime GueltigBis { get; set; }
        public bool IsStempelAktiv { get; set; }
        public bool CanBenutzerCashStempelpass { get; set; }
        public bool CanBenutzerInsertStempelpass { get; set; }
        public List<fotogalerieItem> Fotos { get; set; }
        public string Disclaimer { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public string GelbeseiteName { get; set; }
        public bool IsFavorit { get; set; }
    }

    public class bonusCouponItem : itemBase
    {
        public List<gelbeseiteItem> GelbeSeiteList { get; set; }
        public string GelbeseiteName { get; set; }
        public bool IsFavorit { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
    }

    public class bonusGewinnspielItem : itemBase
    {
        public bool IsFavorit { get; set; }
    }

    /// <summary>
    /// Adds no members; it exists only as a distinct type carrying snRankingItem's owner flag and
    /// colour.
    /// </summary>
    public class snGuthabenRankingItem : snRankingItem
    {
    }

    public class snRankingItem : itemBase
    {
        public Color OwnerTextColor { get; set; }
        public bool IsOwner { get; set; }
    }

    public class neighboursBonus : itemBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }

    public class neighboursBonusGemeinde : itemBase
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }

    /// <summary>
    /// Standalone row type, not derived from itemBase, holding one stored login session with its
    /// own generated key.
    /// </summary>
    public class userLoging
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int BonusStatusTypId { get; set; }
        public int Gnr { get; set; }
        public string SessionId { get; set; }
        public int BenutzerOnr { get; set; }
        public DateTime LastLoggedIn { get; set; }
        public string UserName { get; set; }
        public bool IsValidToEditBonussystem { get; set; }
    }

    public class transaktionen
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Transaktionsnummer { get; set; }
        public int UserOnr { get; set; }
        public int Gnr { get; set; }
        public int Praemie { get; set; }
        public string PraemieBez { get; set; }
        public DateTime Transaktionstarted { get; set; }
        public int FahrgastOnr { get; set; }
        /// <summary>
        /// Returns Transaktionstarted unchanged, with no time-zone conversion; [Ignore] stops it
        /// from becoming a second column.
        /// </summary>
        [Ignore]
        public DateTime TransaktionstartedLocalDate { get { return Transaktionstarted; } }
    }

    public class bonusWalletItem : itemBase
    {
    }

    public class SnGeraetItem : itemBase
    {
        public List<videoItem> SnVideos { get; set; }
    }

    /// <summary>
    /// Standalone row type holding a point balance per Gnr and BenutzerOnr pair; the key is
    /// generated, so nothing here prevents two rows for the same pair.
    /// </summary>
    public class userBonus
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int Gnr { get; set; }
        public int BenutzerOnr { get; set; }
        public int Punkte { get; set; }
    }

    public class BuchungsItem : itemBase
    {
        public int AGnr { get; set; }
    }

    public class ExtendedQrCodeItem : itemBase
    {
    }
}
