/*
 * Declares the content records the app shows for news, events, calendars, forms, notice boards,
 * fees, council data and similar pages, nearly all deriving from itemBase. Most classes only add
 * auto-properties, often repeating the Datei, DateiSize, DateiBez and DateiExtension attachment
 * fields with differing casing. Three classes (highlightItem, newsItem, amtstafelItem) override
 * DictionaryValueText so that an explicitly set text wins and a text built by datumText from
 * SubTitleFormat and Datum is the fallback. awardItem maps lowercase properties onto inherited
 * ones instead of storing them twice.
 */
using System;
using System.Collections.Generic;
using gem2go.data.json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    /// <summary>
    /// Highlight tile record; KachelFunktion carries the tile's function value, and the Datei
    /// fields describe an optional attachment.
    /// </summary>
    public class highlightItem : itemBase
    {
        public Gem2GoHttpConnection.Gem2GoFunktion KachelFunktion { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public DateTime Datum { get; set; }
        public string SubTitleFormat { get; set; }
        public string ExternalLink { get; set; }
        [Ignore]
        public override string DictionaryValueText { get { return base.DictionaryValueText ?? datumText(SubTitleFormat, Datum); } set { base.DictionaryValueText = value; } }
    }

    public class veranstaltungItem : itemBase
    {
        /// <summary>
        /// Dates holds the event's date entries as VeranstaltungDatum objects; ShowTime is a
        /// separate flag alongside them.
        /// </summary>
        public List<VeranstaltungDatum> Dates { get; set; }
        public bool ShowTime { get; set; }
        public string Venue { get; set; }
        public string AdrStrasse { get; set; }
        public string AdrhNr { get; set; }
        public string AdrPlz { get; set; }
        public string AdrOrt { get; set; }
        /// <summary>
        /// Coordinates are plain doubles, so an event without a location keeps 0 and 0 unless it is
        /// assigned.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string mapIcon { get; set; }
        public string mapIconDesc { get; set; }
        public string VenueLink { get; set; }
        public string KonTel1 { get; set; }
        public string KonVorname { get; set; }
        public string KonNachname { get; set; }
        public string KonTitel { get; set; }
        public string KonhTitel { get; set; }
        public string KonTel2 { get; set; }
        public string KonEmail { get; set; }
        public string KonStrasse { get; set; }
        public string KonhNr { get; set; }
        public string KonPlz { get; set; }
        public string KonOrt { get; set; }
        public string KonLink { get; set; }
        public string ShopUrl { get; set; }
        public string AnmeldeUrl { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public string PlanungsStatus { get; set; }
        public string KonVeranstalter { get; set; }
        public string KonAnrede { get; set; }
        public string KonLinkBez { get; set; }
        public string Logo { get; set; }
        public string AdrTel1 { get; set; }
        public string AdrTel2 { get; set; }
        public string AdrEmail { get; set; }
        public string AdrLink { get; set; }
        public string AdrLinkBez { get; set; }
        public string VorHtml { get; set; }
    }

    public class newsItem : itemBase
    {
        public string ExternalLink { get; set; }
        public string VorschauText { get; set; }
        /// <summary>
        /// IsRss is an int rather than a bool, so any consumer must decide how nonzero values are
        /// read.
        /// </summary>
        public int IsRss { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public string BildUrl { get; set; }
        public string NewsText { get; set; }
        public int Extrapiwikid { get; set; }
        public string Objekttypbez { get; set; }
        public string Bezeichnung { get; set; }
        public string Piwikortname { get; set; }
        public string RssLink { get; set; }
        public DateTime Datum { get; set; }
        public string SubTitleFormat { get; set; }
        [Ignore]
        public override string DictionaryValueText { get { return base.DictionaryValueText ?? datumText(SubTitleFormat, Datum); } set { base.DictionaryValueText = value; } }
    }

    public class kalenderItem : itemBase
    {
        public string foto { get; set; }
        /// <summary>
        /// kalenderitems holds further kalenderItem instances, so a calendar entry can contain
        /// child entries of its own type.
        /// </summary>
        public List<kalenderItem> kalenderitems { get; set; }
        public List<VeranstaltungDatum> dates { get; set; }
        public bool showtime { get; set; }
        public string interneInfo { get; set; }
        public string text { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public string bez { get; set; }
        public string umweltprofislogo { get; set; }
        public string providerurl { get; set; }
        public int objektlink { get; set; }
        public int typid { get; set; }
    }

    public class formularItem : itemBase
    {
        /// <summary>
        /// formulare nests formularItem inside formularItem, letting a form entry act as a group of
        /// forms.
        /// </summary>
        public List<formularItem> formulare { get; set; }
        public string Bezeichnung { get; set; }
        public string Url { get; set; }
        public string Dateisize { get; set; }
        public string Dateiextension { get; set; }
        public string Datei { get; set; }
        public string DateiBez { get; set; }
        public string Externallink { get; set; }
        public int TypoOnr { get; set; }
    }

    public class amtstafelItem : itemBase
    {
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public string Bezeichnung { get; set; }
        /// <summary>
        /// Typolist is typed as List&lt;itemBase&gt;, so it can hold any derived item, not just
        /// amtstafel entries.
        /// </summary>
        public List<itemBase> Typolist { get; set; }
        public string KurzText { get; set; }
        public DateTime Datum { get; set; }
        public string SubTitleFormat { get; set; }
        [Ignore]
        public override string DictionaryValueText { get { return base.DictionaryValueText ?? datumText(SubTitleFormat, Datum); } set { base.DictionaryValueText = value; } }
    }

    public class gebuehrItem : itemBase
    {
        /// <summary>
        /// nurzustaendigkeit and zustaendigkeitOnr are stored side by side; the flag is not derived
        /// from the number here.
        /// </summary>
        public bool nurzustaendigkeit { get; set; }
        public int zustaendigkeitOnr { get; set; }
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        /// <summary>
        /// Amounts and their labels are kept as strings, so no numeric formatting or rounding
        /// happens in this class; shownachkomma is only a stored flag.
        /// </summary>
        public string euroexclusive { get; set; }
        public bool shownachkomma { get; set; }
        public string zusatzeuroexcl { get; set; }
        public string euroexclusiveText { get; set; }
        public string euroinclusive { get; set; }
        public string zusatzeuroincl { get; set; }
        public string euroinclusiveText { get; set; }
        public string text { get; set; }
        /// <summary>
        /// The only list in this file with an initializer, so personen is empty rather than null on
        /// a new instance and Add works without a null check.
        /// </summary>
        public List<personItem> personen { get; set; } = new List<personItem>();
    }

    public class dateiItem : itemBase
    {
        public string dateibez { get; set; }
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string fileextenstion { get; set; }
    }

    public class inseratItem : itemBase
    {
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public string Email { get; set; }
        public string Kontakt { get; set; }
        public string LinkBez { get; set; }
        public int InseratTypId { get; set; }
        public int RubrikTypId { get; set; }
        /// <summary>
        /// TypoOnrList is List&lt;itemBase&gt;, so entries of any derived type can be placed in it.
        /// </summary>
        public List<itemBase> TypoOnrList { get; set; }
    }

    public class amtlicherTerminItem : itemBase
    {
        public List<VeranstaltungDatum> Dates { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public bool ShowTime { get; set; }
        public string Ort { get; set; }
        /// <summary>
        /// GanztaegigAnzeigen and ShowTime are independent flags; nothing here resolves a conflict
        /// when both are set.
        /// </summary>
        public bool GanztaegigAnzeigen { get; set; }
    }

    public class anfrageItem : itemBase
    {
        public string datei { get; set; }
        public string dateiExtension { get; set; }
        public string typobez { get; set; }
        public string text { get; set; }
        public double latitude { get; set; }
        public double longitude { get; set; }
        public string bez { get; set; }
        public List<dateiItem> dateien { get; set; }
        /// <summary>
        /// antworten holds entries of the nested anfrageAntwortItem type declared below.
        /// </summary>
        public List<anfrageAntwortItem> antworten { get; set; }

        /// <summary>
        /// Nested type, so code outside refers to it as anfrageItem.anfrageAntwortItem; each answer
        /// has a date and a text.
        /// </summary>
        public class anfrageAntwortItem : itemBase
        {
            public DateTime datum { get; set; }
            public string text { get; set; }
        }
        public int typoonr { get; set; }
        public string absender { get; set; }
        public string tel { get; set; }
        public string email { get; set; }
    }

    /// <summary>
    /// Has the same fields as AmtstafelSolnorenItem plus Datum; all dates here, including DatumVon
    /// and DatumBis, are strings, so this class does no date parsing or comparison.
    /// </summary>
    public class BeschluesseSolnorenItem : itemBase
    {
        public string DokumentId { get; set; }
        public string Datei { get; set; }
        public string DateiTyp { get; set; }
        public string Bezeichnung { get; set; }
        public int Nr { get; set; }
        public string DatumVon { get; set; }
        public string DatumBis { get; set; }
        public string Abteilung { get; set; }
        public List<SolnorenAnhaenge> Anhaenge { get; set; }
        public string Datum { get; set; }
    }

    public class glossarItem : itemBase
    {
        public int DatenquelleId { get; set; }
    }

    /// <summary>
    /// Groups AmtstafelSolnorenItem entries under a TypId that is a string, not an int.
    /// </summary>
    public class AmtstafelSolnorenListItem : itemBase
    {
        public string TypId { get; set; }
        public List<AmtstafelSolnorenItem> Amtstafeln { get; set; }
    }

    public class AmtstafelSolnorenItem : itemBase
    {
        public string DokumentId { get; set; }
        public string Datei { get; set; }
        public string DateiTyp { get; set; }
        public string Bezeichnung { get; set; }
        public int Nr { get; set; }
        public string DatumVon { get; set; }
        public string DatumBis { get; set; }
        public string Abteilung { get; set; }
        public List<SolnorenAnhaenge> Anhaenge { get; set; }
    }

    public class amtswegeItem : itemBase
    {
        public int TypoOnr { get; set; }
        public string Externallink { get; set; }
    }

    public class sitzungsprotokollItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        /// <summary>
        /// sitzungsprotokollItem keeps datum and jahr as DateTime, while verordnungItem and
        /// presseinfoItem store datum as a string.
        /// </summary>
        public DateTime datum { get; set; }
        public string text { get; set; }
        public DateTime jahr { get; set; }
    }

    public class verordnungItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        public string datum { get; set; }
        public string text { get; set; }
    }

    public class faqItem : itemBase
    {
        public string Bezeichnung { get; set; }
    }

    public class lebenlageItem : itemBase
    {
        public string text { get; set; }
    }

    public class foerderungItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        public string text { get; set; }
        public List<personItem> personen { get; set; }
        public List<formularItem> formulare { get; set; }
    }

    public class gremiumItem : itemBase
    {
        public string foto { get; set; }
        public string text { get; set; }
        /// <summary>
        /// Role lists hold personItem entries; each show flag is paired with its own label string.
        /// </summary>
        public List<personItem> obmann { get; set; }
        public List<personItem> obmannStv { get; set; }
        public List<personItem> schriftfuehrer { get; set; }
        public bool showMitglieder { get; set; }
        public string mitgliederbez { get; set; }
        public bool showMitgliederErsatz { get; set; }
        public string mitgliederErsatzbez { get; set; }
        public bool showMitgliederBeratung { get; set; }
        public string beratendemitgliederbez { get; set; }
    }

    public class archivItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        public string text { get; set; }
    }

    public class ausschreibungItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        public string text { get; set; }
    }

    public class notrufItem : itemBase
    {
        public string tel { get; set; }
        public string web { get; set; }
        public string text { get; set; }
    }

    public class presseinfoItem : itemBase
    {
        public string datei { get; set; }
        public string dateisize { get; set; }
        public string dateibez { get; set; }
        public string dateiExtension { get; set; }
        public string datum { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Adds no members; it is a distinct type with only the inherited itemBase data.
    /// </summary>
    public class barrierefreiheitItem : itemBase
    {
    }

    public class awardItem : itemBase
    {
        /// <summary>
        /// reached, routesonr and punkte are stored directly; the wrappers below add no columns of
        /// their own.
        /// </summary>
        public bool reached { get; set; }
        // foto, text and bez are the base's Foto, Text and Bez (SQLite names are case-insensitive)
        [Ignore]
        public string foto { get { return Foto; } set { Foto = value; } }
        [Ignore]
        public string text { get { return Text; } set { Text = value; } }
        public string info { get; set; }
        public int routesonr { get; set; }
        public int punkte { get; set; }
        [Ignore]
        public string bez { get { return Bez; } set { Bez = value; } }
    }

    /// <summary>
    /// ZusatzseiteText holds the page body text.
    /// </summary>
    public class zusatzseiteItem : itemBase
    {
        public string ZusatzseiteText { get; set; }
    }

    /// <summary>
    /// Adds no members; it is a distinct type with only the inherited itemBase data.
    /// </summary>
    public class zeitungItem : itemBase
    {
    }
}
