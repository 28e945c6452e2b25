/*
 * Data shapes for server list types: photo galleries, kiosk entries, languages, texts, links,
 * elections with results and districts, privacy entries, beacons, videos, search hits with map
 * icons, weather, and televoting. Most derive from itemBase, so loadFromJson fills them by
 * case-insensitive name matching. Nested List members of itemBase types are built item by item
 * when the server sends json records. datenschutzItem is the only one here that overrides title
 * and subtitle, and localImageItem stands alone outside that loading path.
 */
using System;
using System.Collections.Generic;
using gem2go.data.json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    public class fotogalerieItem : itemBase
    {
        public string GalleryBez { get; set; }
        public string GalleryText { get; set; }
        public string Thumbnail { get; set; }
        public string AltBez { get; set; }
        public string Bezeichnung { get; set; }
    }

    /// <summary>
    /// Adds nothing to itemBase.
    /// </summary>
    public class notAvailable : itemBase
    {
    }

    public class kioskItem : itemBase
    {
        public string Videourl { get; set; }
        public string AltBez { get; set; }
        public string Funktion { get; set; }
        public string StrippedDateString { get; set; }
        public string Bezeichnung { get; set; }
        public string VorschauText { get; set; }
        public string Datei { get; set; }
        public string DateiExtension { get; set; }
    }

    public class languageItem : itemBase
    {
        /// <summary>
        /// Filled through convert: a name, case ignored, or a number (0 to 2 are the defined
        /// values).
        /// </summary>
        public LanguageCode LangId { get; set; }
        public string Language { get; set; }
        public bool IsActive { get; set; }
    }

    public class textItem : itemBase
    {
        public string GnrAnzeigen { get; set; }
        public string Headline { get; set; }
        public string Info { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Logo { get; set; }
        public string NoData { get; set; }
    }

    public class htmlLinkItem : itemBase
    {
        public string Url { get; set; }
    }

    public class wahlItem : itemBase
    {
        /// <summary>
        /// Nested elections use the same recursive list conversion as any other itemBase list.
        /// </summary>
        public List<wahlItem> Refwahl { get; set; }
        public bool ShowFremdWahlkarten { get; set; }
        public DateTime Datum { get; set; }
        public int Berechtigt { get; set; }
        public int Abgegeben { get; set; }
        public int Gueltig { get; set; }
        public int Ungueltig { get; set; }
        public int FremdWahlkarten { get; set; }
        public int Wahlkarten { get; set; }
        public List<wahlErgebnissItem> Ergebniss { get; set; }
        public List<sprengelItem> Sprengeln { get; set; }
    }

    public class datenschutzItem : itemBase
    {
        public string Bezeichnung { get; set; }
        public bool HasApp { get; set; }

        /// <summary>
        /// Title shows Bezeichnung unless set explicitly.
        /// </summary>
        protected override string getTitle()
        {
            return Bezeichnung;
        }

        /// <summary>
        /// SubTitle shows Text, so SubTitleVisible follows whether Text is empty.
        /// </summary>
        protected override string getSubTitle()
        {
            return Text;
        }
    }

    /// <summary>
    /// Not an itemBase, so it is not filled from json; code sets its image source and height
    /// directly.
    /// </summary>
    public class localImageItem
    {
        public ImageSource Source { get; set; }
        public double Height { get; set; }
        public string bez { get; set; }
    }

    public class beaconItem : itemBase
    {
        public string InstanceId { get; set; }
        public string Bezeichnung { get; set; }
        /// <summary>
        /// Hides the base string Distance with a double. itemBase.SubVisible still reads the base
        /// string, so setting this value does not affect it.
        /// </summary>
        public new double Distance { get; set; }
        public string ExternalLink { get; set; }
    }

    public class videoItem : itemBase
    {
        public string videourl { get; set; }
        public string text { get; set; }
    }

    public class sucheItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public int KachelId { get; set; }
    }

    public class wetterItem : itemBase
    {
        public string Dayname { get; set; }
        public string Datum { get; set; }
        public bool IsNow { get; set; }
        public string Daytimetext { get; set; }
        public string Tempmaxc { get; set; }
        public string Tempminc { get; set; }
        public string FontChar { get; set; }
        public string Wettername { get; set; }
        public string Wind { get; set; }
        public string Winddirectionname { get; set; }
        public int Winddirection { get; set; }
        public string Precipitation { get; set; }
        public string Precipitationtext { get; set; }
    }

    /// <summary>
    /// A photo entry for galleries and the configuration's start-page images.
    /// </summary>
    public class fotoinfoItem : itemBase
    {
        /// <summary>
        /// The case-insensitive copy writes a "foto" value into both this and itemBase.Foto, so
        /// Image shows it.
        /// </summary>
        public string foto { get; set; }
    }

    public class linkItem : itemBase
    {
        public string Url { get; set; }
    }

    public class televotingItemWert : itemBase
    {
        public string Bezeichnung { get; set; }
        /// <summary>
        /// A numeric or invariant-culture text count converts into this double.
        /// </summary>
        public double Anzahl { get; set; }
        public string Farbe { get; set; }
    }

    public class televotingItem : itemBase
    {
        public string datum { get; set; }
        public string textvotesuccess { get; set; }
        public string text { get; set; }
        public int sicherheitsstufe { get; set; }
        public bool canvote { get; set; }
        public bool abgelaufen { get; set; }
        public List<televotingItemWert> Werte { get; set; }
        public int votingtyp { get; set; }
        public bool showergebnis { get; set; }
        public string textalreadyvoted { get; set; }
    }

    /// <summary>
    /// Bezeichnung has no setter, so copyFrom never writes it; only bez fills the name.
    /// </summary>
    public class sprengelItem : itemBase
    {
        public int WahlOnr { get; set; }
        // the district's name (bez), which the election's district rows bind to
        public string Bezeichnung { get { return Bez; } }
    }

    public class wahlErgebnissItem : itemBase
    {
        public int Mandate { get; set; }
        public int RefMandate { get; set; }
        public int Stimmen { get; set; }
        /// <summary>
        /// Percentages arrive as text and are shown as sent.
        /// </summary>
        public string sProzent { get; set; }
        public string Bezeichnung { get; set; }
        public int RefStimmen { get; set; }
        public string sRefProzent { get; set; }
        public string sDiffProzent { get; set; }
    }

    public class gemeindefotoItem : itemBase
    {
        public List<fotoinfoItem> fotos { get; set; }
        public string bez { get; set; }
    }

    /// <summary>
    /// Declared without values, so they number 0, 1 and 2 in this order.
    /// </summary>
    public enum LanguageCode { GermanDE, EnglishUS, ItalianIT }
}
