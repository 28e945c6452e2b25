/*
 * Declares directory, real-estate, job, emergency-service, municipal-business, person, sight,
 * lost-and-found, department and office-info records, nearly all deriving from itemBase. Most are
 * plain auto-property holders. Three loadTypen methods map stored integer type ids to labels taken
 * from a json filter object, and must be called after those ids are set, because they read them
 * once and store the result. personItem overrides getTitle and getSubTitle to build display text
 * from its name parts and a chosen subtitle field. Two read-only properties, Spacing and
 * OnrAskInt, pass other values through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data.json;
using SQLite;
using Xamarin.Forms;

namespace gem2go.data.sql
{
    /// <summary>
    /// Directory entry with several contact blocks: Vor* fields, two Kon* groups (unsuffixed and
    /// suffix 2) and Adr* address fields, plus map position, photos and flags.
    /// </summary>
    public class gelbeseiteItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string TypId { get; set; }
        public string VorVorname { get; set; }
        public string VorNachname { get; set; }
        public string VorFunktion { get; set; }
        public string VorTitel { get; set; }
        public string VorHTitel { get; set; }
        public string VorPlz { get; set; }
        public string VorOrt { get; set; }
        public string VorHNr { get; set; }
        public string VorStrasse { get; set; }
        public string VorEmail { get; set; }
        public string VorTel1 { get; set; }
        public string KonVorname { get; set; }
        public string KonNachname { get; set; }
        public string KonFunktion { get; set; }
        public string KonTitel { get; set; }
        public string KonHTitel { get; set; }
        public string KonPlz { get; set; }
        public string KonOrt { get; set; }
        public string KonHNr { get; set; }
        public string KonStrasse { get; set; }
        public string KonEmail { get; set; }
        public string KonTel1 { get; set; }
        public string KonVorname2 { get; set; }
        public string KonNachname2 { get; set; }
        public string KonFunktion2 { get; set; }
        public string KonTitel2 { get; set; }
        public string KonHTitel2 { get; set; }
        public string KonPlz2 { get; set; }
        public string KonOrt2 { get; set; }
        public string KonHNr2 { get; set; }
        public string KonStrasse2 { get; set; }
        public string KonEmail2 { get; set; }
        public string KonTel2 { get; set; }
        public string AdrPlz { get; set; }
        public string AdrOrt { get; set; }
        public string AdrHNr { get; set; }
        public string AdrStrasse { get; set; }
        public string AdrEmail { get; set; }
        public string AdrLink { get; set; }
        public string AdrLinkBez { get; set; }
        public string AdrTel1 { get; set; }
        public string AdrTel2 { get; set; }
        public string Oeffnungszeiten { get; set; }
        public string Oeffnungszeitenue { get; set; }
        public string Zeiten { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public List<fotogalerieItem> Fotos { get; set; }
        public string Branchen { get; set; }
        public string BranchenUe { get; set; }
        public string Produkte { get; set; }
        public bool IsFavorit { get; set; }
        public int SpacingValue { get; set; }
        /// <summary>
        /// Read-only view of SpacingValue widened to double; for example, SpacingValue 8 gives 8.0.
        /// Setting SpacingValue is the only way to change it.
        /// </summary>
        public double Spacing { get { return SpacingValue; } }
        public bool IsVerein { get; set; }
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public bool IsBonusWeltObjekt { get; set; }
        public int Darstellungkontakttypid { get; set; }
        public string Logo { get; set; }
        public string Vorstand { get; set; }
        public bool ShowKalendar { get; set; }
        public string VorHtml { get; set; }
        public bool IsBonus { get; set; }
        public bool IsGmdbetrieb { get; set; }
        public int BranchenId { get; set; }
        public int IMenuAsInt { get; set; }
    }

    public class immobilieListItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string DetailUrl { get; set; }
        public string BildUrl { get; set; }
        public string Beschreibung { get; set; }
        public string FilterArtText { get; set; }
        public string FilterTypText { get; set; }
        public int AnzahlZimmer { get; set; }
        public string Flaeche { get; set; }
        /// <summary>
        /// KaufPreis is an int, while Kaufpreis_qm, MietPreis and Flaeche are strings, so only the
        /// purchase price can be compared numerically without parsing.
        /// </summary>
        public int KaufPreis { get; set; }
        public string Kaufpreis_qm { get; set; }
        public string MietPreis { get; set; }
        public string ObjektArt { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Strasse { get; set; }
        public string Hnr { get; set; }
        public string ProviderName { get; set; }
        public string ProviderUrl { get; set; }
        public string ProviderLogoUrl { get; set; }
        /// <summary>
        /// ArtTypId and TypTypId are the keys that loadTypen resolves into FilterArtText and
        /// FilterTypText.
        /// </summary>
        public int ArtTypId { get; set; }
        public int TypTypId { get; set; }

        /// <summary>
        /// Both texts are overwritten on every call. If typen or its list is null, or no entry
        /// matches, the result is null. When typids repeat, the first matching entry wins. Example:
        /// ArtTypId 3 with filterart entries typid 1 and 3 gives the bez of the typid 3 entry.
        /// </summary>
        public void loadTypen(jsonImmobilien typen)
        {
            FilterArtText = typen?.filterart?.FirstOrDefault(t => t.typid == ArtTypId)?.bez;
            FilterTypText = typen?.filtertyp?.FirstOrDefault(t => t.typid == TypTypId)?.bez;
        }
    }

    public class favoritObjektItem : itemBase
    {
        /// <summary>
        /// Read-only passthrough that exposes the inherited onrAsInt under this name; it has no
        /// setter.
        /// </summary>
        public int OnrAskInt { get { return onrAsInt; } }
        public int Funktiontypid { get; set; }
    }

    public class fuehrungspersonItem : itemBase
    {
        public string Funktion { get; set; }
        public List<personItem> Person { get; set; }
    }

    public class jobListItem : itemBase
    {
        public string DetailUrl { get; set; }
        public DateTime Datum { get; set; }
        public string Teaser { get; set; }
        /// <summary>
        /// TypIds are the job's type ids; loadTypen turns them into JobTyps pairs.
        /// </summary>
        public List<int> TypIds { get; set; }
        public List<KeyValuePair<int, string>> JobTyps { get; set; }
        public string Ortname { get; set; }
        public string FirmenName { get; set; }
        public string ProviderLogoUrl { get; set; }
        public int DatenquelleId { get; set; }

        public void loadTypen(jsonJobs typen)
        {
            // Walks the filter list in its own order and keeps entries whose typid is in TypIds,
            // so output order follows the filter, not TypIds. A duplicate typid in the filter
            // yields duplicate pairs. A null typen, filter or TypIds gives an empty list, never
            // null. Example: TypIds [5,2] and filter typids [2,7,5] give pairs for 2 then 5.
            JobTyps = (typen?.filter ?? new List<jsonTyp>()).Where(t => TypIds != null && TypIds.Contains(t.typid)).Select(t => new KeyValuePair<int, string>(t.typid, t.bez)).ToList();
        }
    }

    public class notdienstItem : itemBase
    {
        public int Typ { get; set; }
        /// <summary>
        /// Two format strings are stored per entry; this class only holds them and does no
        /// formatting itself.
        /// </summary>
        public string AllDayLongFormatString { get; set; }
        public string UntilEndOfDayFormatString { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// IsList is a stored flag only; nothing here changes other fields based on it.
        /// </summary>
        public bool IsList { get; set; }
        public string Vorname { get; set; }
        public string Name { get; set; }
        public string Titel { get; set; }
        public string Tel { get; set; }
        public string Strasse { get; set; }
        public string HNr { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Zeiten { get; set; }
        public string Info { get; set; }
        public string VorHtml { get; set; }
    }

    public class gemeindebetriebItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public string AdrTel1 { get; set; }
        public string AdrTel2 { get; set; }
        public string KonTel1 { get; set; }
        public string KonVorname { get; set; }
        public string KonNachname { get; set; }
        public string KonTitel { get; set; }
        public string KonHTitel { get; set; }
        public string AdrEmail { get; set; }
        public string KonEmail { get; set; }
        public string AdrStrasse { get; set; }
        public string AdrHNr { get; set; }
        public string AdrPlz { get; set; }
        public string AdrOrt { get; set; }
        public string AdrLink { get; set; }
        public string KonAdress { get; set; }
        public string AdrLinkBez { get; set; }
        public int Darstellungkontakttypid { get; set; }
        public string Zeiten { get; set; }
        /// <summary>
        /// Three single leadership slots are kept apart from the Mitarbeiter list; each slot can
        /// carry its own Funktion and several persons.
        /// </summary>
        public fuehrungspersonItem Person1 { get; set; }
        public fuehrungspersonItem Person2 { get; set; }
        public fuehrungspersonItem Person3 { get; set; }
        public List<fuehrungspersonItem> Mitarbeiter { get; set; }
        public string VorHtml { get; set; }
        public string Oeffnungszeiten { get; set; }
        public string Oeffnungszeitenue { get; set; }
    }

    public class personItem : itemBase
    {
        public string Funktion { get; set; }
        public string Tel { get; set; }
        public string Titel { get; set; }
        public string HTitel { get; set; }
        public string Nachname { get; set; }
        public string Vorname { get; set; }
        public string Email { get; set; }
        public string Mobil { get; set; }
        public string Strasse { get; set; }
        public string Ort { get; set; }
        public string Plz { get; set; }
        public string ParteiBez { get; set; }
        public string Amtsgebaeude { get; set; }
        public string AmtsgebaeudeUe { get; set; }
        public string Raum { get; set; }
        public string Zeiten { get; set; }
        public string EmailPrivat { get; set; }
        public string TelPrivat { get; set; }
        public List<zustaendigkeitItem> zustaendigkeiten { get; set; }
        /// <summary>
        /// Funktion is the first member, value 0, so a personItem whose SubTitleFormat is never set
        /// shows Funktion as its subtitle.
        /// </summary>
        public enum SubTitleFormatTyp { Funktion, Email, Tel }

        public SubTitleFormatTyp SubTitleFormat { get; set; }

        protected override string getTitle()
        {
            // Joins Titel, Vorname, Nachname and HTitel in that order with single spaces, skipping
            // null and "" parts so no doubled spaces appear; whitespace-only parts are kept.
            // Example: Titel "Dr.", Vorname "A", Nachname null, HTitel "MSc" gives "Dr. A MSc". If
            // every part is empty, the result is "".
            return string.Join(" ", new[] { Titel, Vorname, Nachname, HTitel }.Where(x => !string.IsNullOrEmpty(x)));
        }

        protected override string getSubTitle()
        {
            // Email and Tel select their own fields; every other value, including an out-of-range
            // cast, falls through to Funktion. The chosen field is returned as is, so it may be
            // null.
            return SubTitleFormat == SubTitleFormatTyp.Email ? Email : SubTitleFormat == SubTitleFormatTyp.Tel ? Tel : Funktion;
        }
    }

    /// <summary>
    /// Sight record with address (adr*), up to two contact blocks (Kon*1, Kon*2) and a Vor* block,
    /// plus opening times, map data and texts.
    /// </summary>
    public class sehenswuerdigkeitItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string foto { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public string adrtel1 { get; set; }
        public string adrvorname { get; set; }
        public string adrnachname { get; set; }
        public string adrtel2 { get; set; }
        public string KonTel1 { get; set; }
        public string KonVorname1 { get; set; }
        public string KonNachname1 { get; set; }
        public string KonTitel1 { get; set; }
        public string KonHTitel1 { get; set; }
        public string KonTel2 { get; set; }
        public string KonVorname2 { get; set; }
        public string KonNachname2 { get; set; }
        public string KonTitel2 { get; set; }
        public string KonHTitel2 { get; set; }
        public string VorTel1 { get; set; }
        public string VorVorname { get; set; }
        public string VorNachname { get; set; }
        public string VorTitel { get; set; }
        public string VorHTitel { get; set; }
        public string adremail { get; set; }
        public string KonEmail1 { get; set; }
        public string KonEmail2 { get; set; }
        public string VorEmail { get; set; }
        public string adrfirma { get; set; }
        public string konstrasse { get; set; }
        public string konhnr { get; set; }
        public string konplz { get; set; }
        public string konstadt { get; set; }
        public string KonAdress1 { get; set; }
        public string KonAdress2 { get; set; }
        public string text { get; set; }
        public string oeffnungszeiten { get; set; }
        public string Oeffnungszeitenue { get; set; }
        public string Zeiten { get; set; }
        public string adrplz { get; set; }
        public string adrort { get; set; }
        public string adrstrasse { get; set; }
        public string adrhnr { get; set; }
        public string adrlink { get; set; }
        public string adrlinkbez { get; set; }
        public string TypId { get; set; }
        public string VorFunktion { get; set; }
        public string VorPlz { get; set; }
        public string VorOrt { get; set; }
        public string VorHNr { get; set; }
        public string VorStrasse { get; set; }
        public string KonFunktion1 { get; set; }
        public string KonPlz1 { get; set; }
        public string KonOrt1 { get; set; }
        public string KonHNr1 { get; set; }
        public string KonStrasse1 { get; set; }
        public string KonFunktion2 { get; set; }
        public string KonPlz2 { get; set; }
        public string KonOrt2 { get; set; }
        public string KonHNr2 { get; set; }
        public string KonStrasse2 { get; set; }
        public string anfahrt { get; set; }
        public string produkte { get; set; }
        public string VorHtml { get; set; }
        public bool ShowKalendar { get; set; }
        public string kurztext { get; set; }
    }

    public class fundamtItem : itemBase
    {
        public string Meldungstext { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string Fundbuero { get; set; }
        public string Strasse { get; set; }
        public string Ort { get; set; }
        public string Oeffnungszeiten { get; set; }
        public string Fax { get; set; }
        public int TypId { get; set; }
        /// <summary>
        /// FundamtTyps is filled only by loadTypen, which copies just each matching filter entry's
        /// bez.
        /// </summary>
        public List<fundamtFilterItem> FundamtTyps { get; set; }
        public string ProviderLogoUrl { get; set; }
        public string Bezeichnung { get; set; }

        public void loadTypen(jsonFundamt typen)
        {
            // Meldungstext is overwritten every call and becomes null when typen is null.
            Meldungstext = typen?.meldungstext;
            // Keeps filter entries whose typid equals TypId or whose vorgaengertypid equals TypId.
            // Example: TypId 4 keeps entries (typid 4) and (typid 9, vorgaengertypid 4) and skips
            // (typid 7, vorgaengertypid 2). A null typen or filter gives an empty list.
            FundamtTyps = (typen?.filter ?? new List<jsonFundamtTyp>()).Where(t => t.typid == TypId || t.vorgaengertypid == TypId).Select(t => new fundamtFilterItem { Bezeichnung = t.bez }).ToList();
        }
    }

    public class abteilungItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string Strasse { get; set; }
        public string HNr { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string Zimmer { get; set; }
        public string Amtsgebaeude { get; set; }
        public string AmtsgebaeudeUe { get; set; }
        public string VorHtml { get; set; }
    }

    /// <summary>
    /// Links a responsibility to its funding entries, persons, objects and forms; all four lists
    /// start as null.
    /// </summary>
    public class zustaendigkeitItem : itemBase
    {
        public string Datei { get; set; }
        public string DateiSize { get; set; }
        public string DateiBez { get; set; }
        public string DateiExtension { get; set; }
        public List<foerderungItem> Foerderungen { get; set; }
        public List<personItem> Personen { get; set; }
        /// <summary>
        /// Objekts entries carry only an ObjektTyp string beyond the itemBase data.
        /// </summary>
        public List<zustaendigkeitObjectItem> Objekts { get; set; }
        public List<formularItem> Formulare { get; set; }
    }

    public class jobprofilItem : itemBase
    {
        public string SubTitleFormat { get; set; }
        public int GsOnr { get; set; }
        public int GsGnr { get; set; }
        public string VorschauText { get; set; }
        public string TypBez { get; set; }
        public string Ortname { get; set; }
        public string Firma { get; set; }
    }

    public class sprechzeitenItem : itemBase
    {
        public string zeiten { get; set; }
        public string headerzeiten { get; set; }
        /// <summary>
        /// personen holds Personal entries; the header strings are stored next to it for display.
        /// </summary>
        public List<Personal> personen { get; set; }
        public string sprechtageheader { get; set; }
    }

    public class gemeindeinfoItem : itemBase
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Ortname { get; set; }
        public string MapIcon { get; set; }
        public string MapIconDesc { get; set; }
        public string AmtsBez { get; set; }
        public string Bezeichnung { get; set; }
        public string Tel1 { get; set; }
        public string Tel2 { get; set; }
        public string Email { get; set; }
        public string Strasse { get; set; }
        public string Plz { get; set; }
        public string Ort { get; set; }
        public string ZertifizierteEmail { get; set; }
        public string Url { get; set; }
        public string Oeffnungszeiten { get; set; }
        public string Oeffnungszeitenue { get; set; }
        public string Zeiten { get; set; }
        public string VorHtml { get; set; }
        public string KontaktDaten { get; set; }
    }

    public class zustaendigkeitObjectItem : itemBase
    {
        public string ObjektTyp { get; set; }
    }

    /// <summary>
    /// Adds no members; it gives a list of favoritObjektItem its own named type.
    /// </summary>
    public class favoritObjektCache : List<favoritObjektItem>
    {
    }

    public class fundamtFilterItem : itemBase
    {
        public string Bezeichnung { get; set; }
    }

    public class branchenItem : itemBase
    {

    }

    /// <summary>
    /// Has a single member, so OekompassVollzeit is 0, the same as default(DatenQuellenTypen); an
    /// unset value therefore cannot be told apart from it.
    /// </summary>
    public enum DatenQuellenTypen { OekompassVollzeit }
}
