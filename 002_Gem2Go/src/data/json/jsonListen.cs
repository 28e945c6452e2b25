/*
 * Declares the remaining payload records. Most are empty subclasses of jsonDataItem that exist
 * only as distinct types, with their content living in the inherited extension dictionary. Others
 * add a few typed fields or group a list of records with its filter lists, as for jobs, lost
 * property, the glossary, real estate and classifieds. SolnorenAnhaenge and the nested gemeinde do
 * not derive from jsonDataItem, so they drop keys they do not declare.
 */
using System;
using System.Collections.Generic;

namespace gem2go.data.json
{
    /// <summary>
    /// Empty subclasses like this one read only onr and onrgnr, and every other key goes to fields.
    /// Adding a property here moves that key out of the dictionary.
    /// </summary>
    public class jsonAbteilungListItem : jsonDataItem { }
    public class jsonAmtlicherTermin : jsonDataItem { }
    public class jsonAmtstafelSolnorenItem : jsonDataItem { }
    public class jsonAmtstafelSolnorenListItem : jsonDataItem { }
    public class jsonAnfrageListItem : jsonDataItem { }
    public class jsonArchivListItem : jsonDataItem { }
    public class jsonAusschreibungListItem : jsonDataItem { }
    public class jsonBarrierefreiheit : jsonDataItem { }
    /// <summary>
    /// Carries its own link pair rather than inheriting jsonHighlight.
    /// </summary>
    public class jsonBeacon : jsonDataItem
    {
        public int objektlink { get; set; }
        public string objekttyp { get; set; }

        /// <summary>
        /// Builds the same route as jsonHighlight plus a gnr taken from onrgnr, which therefore
        /// appears twice: onrgnr "7", objekttyp "poi" and objektlink 3 give
        /// detailview?gnr=7&amp;category=poi&amp;onr=3&amp;onrgnr=7.
        /// </summary>
        public string buildObjektlinkUrl()
        {
            // a beacon's link is opened as a deep link (gem2go://...), which names its municipality
            return "detailview?gnr=" + onrgnr + "&category=" + objekttyp + "&onr=" + objektlink + "&onrgnr=" + onrgnr;
        }
    }
    public class jsonFavoritObjekt : jsonDataItem { }
    public class jsonFoerderungListItem : jsonDataItem { }
    public class jsonGebuehrListItem : jsonDataItem { }
    public class jsonGlossar : jsonDataItem { }
    public class jsonHtmlLink : jsonDataItem { }
    public class jsonJobListItem : jsonDataItem { }
    public class jsonLebenslageListItem : jsonDataItem { }
    public class jsonLinkListItem : jsonDataItem { }
    public class jsonNotdienstListItem : jsonDataItem { }
    public class jsonNotrufListItem : jsonDataItem { }
    public class jsonPcardListItem : jsonDataItem { }
    public class jsonPersonListItem : jsonDataItem
    {
        public string foto { get; set; }
    }
    public class jsonRating : jsonDataItem { }
    public class jsonSitzungsprotokollListItem : jsonDataItem { }
    public class jsonTelevotingListItem : jsonDataItem { }
    public class jsonVideoItem : jsonDataItem { }
    public class jsonWahlListItem : jsonDataItem { }
    public class jsonZustaendigkeitListItem : jsonDataItem { }
    public class jsonFundamtListItem : jsonDataItem { }
    public class jsonQuiz : jsonDataItem { }

    /// <summary>
    /// Photo list for a municipality, each entry a jsonFotoInfo.
    /// </summary>
    public class jsonGemeindeFotos : jsonDataItem
    {
        public List<jsonFotoInfo> fotos { get; set; }
    }

    public class jsonUserAuthentification : jsonDataItem
    {
        /// <summary>
        /// Not a jsonDataItem, so it has no ids and no extension data, only gnr and bez.
        /// </summary>
        public class gemeinde
        {
            public int gnr { get; set; }
            public string bez { get; set; }
        }

        public List<jsonTyp> usertyps { get; set; }
        public List<jsonTyp> userages { get; set; }
        public List<gemeinde> gemeinden { get; set; }
    }

    public class jsonZusatzseiteListItem : jsonDataItem
    {
        public string typtext { get; set; }
    }

    public class jsonAward : jsonDataItem
    {
        public List<jsonAwardItem> awards { get; set; }
        public List<jsonAwardFilter> filter { get; set; }
    }

    public class jsonAwardItem : jsonDataItem { }

    public class jsonAwardFilter : jsonDataItem
    {
        public int routesonr { get; set; }
        public string bez { get; set; }
    }

    /// <summary>
    /// Groups the glossary entries with their filter choices, which reuse jsonTyp's bez and typid.
    /// </summary>
    public class jsonGlossarList : jsonDataItem
    {
        public List<jsonGlossar> glossar { get; set; }
        public List<jsonTyp> filter { get; set; }
    }

    public class jsonFundamt : jsonDataItem
    {
        public string meldungstext { get; set; }
        /// <summary>
        /// Items, types, radius choices and a message text arrive together in one object.
        /// </summary>
        public List<jsonFundamtListItem> fundamt { get; set; }
        public List<jsonFundamtTyp> filter { get; set; }
        public List<jsonFundamtUmkreis> umkreis { get; set; }
    }

    public class jsonFundamtTyp : jsonTyp
    {
        /// <summary>
        /// int.MinValue stays when the key is absent, so a missing predecessor can be told apart
        /// from an id of 0.
        /// </summary>
        public int vorgaengertypid { get; set; } = int.MinValue;
    }

    /// <summary>
    /// Radius options reuse jsonTyp unchanged, with only bez and typid.
    /// </summary>
    public class jsonFundamtUmkreis : jsonTyp { }

    public class jsonBeschluesseSolnorenItem : jsonDataItem { }

    public class jsonBeschluesseSolnorenListItem : jsonDataItem
    {
        public List<jsonBeschluesseSolnorenItem> beschluesse { get; set; }
        public List<jsonFilter> filterart { get; set; }
        public List<jsonFilter> filteryear { get; set; }
    }

    /// <summary>
    /// Plain class outside the jsonDataItem tree, with no ids and no extension data.
    /// </summary>
    public class SolnorenAnhaenge
    {
        public string Bezeichnung { get; set; }
        public string Datei { get; set; }
        public string DateiTyp { get; set; }
    }

    public class jsonImmobilien : jsonDataItem
    {
        /// <summary>
        /// Listings are bare jsonDataItem, so their details sit in each item's fields dictionary.
        /// </summary>
        public List<jsonDataItem> immobilien { get; set; }
        public List<jsonTyp> filterart { get; set; }
        public List<jsonTyp> filtertyp { get; set; }
    }

    public class jsonInserat : jsonDataItem
    {
        public List<jsonInseratListItem> inserate { get; set; }
        public List<jsonTypoListItem> filterkat { get; set; }
    }

    public class jsonInseratListItem : jsonDataItem
    {
        public string rubriktypbez { get; set; }
        public int rubriktypid { get; set; }
        public string inserattypbez { get; set; }
        public int inserattypid { get; set; }
    }

    public class jsonJobs : jsonDataItem
    {
        public List<jsonJobListItem> jobs { get; set; }
        public List<jsonTyp> filter { get; set; }
    }

    public class jsonJobProfil : jsonDataItem
    {
        public int typid { get; set; }
        public string typbez { get; set; }
        public int gsonr { get; set; }
        public string firma { get; set; }
    }

    public class jsonAmtswegeListItem : jsonDataItem
    {
        public int typoonr { get; set; }
        public string typobez { get; set; }
        public string providerlogo { get; set; }
        public string providerurl { get; set; }
    }

    public class jsonFormularListItem : jsonDataItem
    {
        public int typoonr { get; set; }
        public string typobez { get; set; }
    }

    public class jsonVerordnungListItem : jsonDataItem
    {
        public List<jsonTypoListItem> typolist { get; set; }
    }

    public class jsonDateiListItem : jsonDataItem
    {
        public string datei { get; set; }
        public string dateibez { get; set; }
        public string dateisize { get; set; }
        /// <summary>
        /// The property name is the JSON key. Newtonsoft matches it without regard to case but not
        /// to spelling, so renaming the property stops the value from being read.
        /// </summary>
        public string fileextenstion { get; set; }
    }

    public class jsonFuehrungsPersonListItem : jsonDataItem
    {
        public string foto { get; set; }
        public string funktion { get; set; }
        /// <summary>
        /// Nested person records, each with its own foto.
        /// </summary>
        public List<jsonPersonListItem> person { get; set; }
    }

    public class jsonGremiumItem : jsonDataItem
    {
        public string foto { get; set; }
        public bool showmitglieder { get; set; }
        public bool showmitgliederErsatz { get; set; }
        public bool showmitgliederBerater { get; set; }
        public int mitgliedertypid { get; set; }
        public int ersatzmitgliedertypid { get; set; }
        public int beratendemitgliedertypid { get; set; }
    }

    public class jsonGemeindeInfo : jsonDataItem
    {
        public string stdfoto { get; set; }
    }

    public class jsonWetterInfo : jsonDataItem
    {
        public string fontChar { get; set; }
        /// <summary>
        /// Temperatures stay strings as sent, and nothing here parses them.
        /// </summary>
        public string tempmaxc { get; set; }
        public string tempminc { get; set; }
        public string wettername { get; set; }
    }

    public class jsonHpcRegister : jsonDataItem
    {
        public string introhtml { get; set; }
        public string confirmdeliveryhtml { get; set; }
        public string confirmcorrecthtml { get; set; }
        public string submitbeginhtml { get; set; }
        public string submitendhtml { get; set; }
    }

    public class jsonSnRanking : jsonDataItem
    {
        public string nickname { get; set; }
        public string email { get; set; }
    }

    public class jsonBenutzer : jsonDataItem
    {
        /// <summary>
        /// Registriert is const, so BonusWeltUserStatuses.started must itself be a compile-time
        /// constant, and its value is copied in when this code is compiled.
        /// </summary>
        public static class UserStatusEnum { public const int Registriert = Gem2GoHttpConnection.BonusWeltUserStatuses.started; }

        public int anrede { get; set; }
        public string vtitel { get; set; }
        public string htitel { get; set; }
        public string vname { get; set; }
        public string nname { get; set; }
        public string plz { get; set; }
        public string ort { get; set; }
        public string strasse { get; set; }
        public string hnr { get; set; }
        public string tel { get; set; }
        public string mobil { get; set; }
        public string fax { get; set; }
        public string web { get; set; }
        public string promotionid { get; set; }
        public int werberpunkte { get; set; }
        public int geworbenpunkte { get; set; }
        public bool promoted { get; set; }
    }
}
