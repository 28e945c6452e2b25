namespace Gem2Go {
    using System.Reflection;
    
    
    /// <summary>
    ///   Stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResourceTexts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static bool SetResourceManager(string resourceKey)
        {
            var manager = new global::System.Resources.ResourceManager($"Gem2Go.{resourceKey}", typeof(AppResourceTexts).GetTypeInfo().Assembly);
            if (manager == null)
            {
                return false;
            }
            else
            {
                resourceMan = manager;
                Syncfusion.SfPicker.XForms.PickerResourceManager.Manager = new global::System.Resources.ResourceManager($"Gem2Go.{resourceKey}", typeof(AppResourceTexts).GetTypeInfo().Assembly);
                return true;
            }
          
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Gem2Go.AppResourcesText", typeof(AppResourceTexts).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string actionCalender {
            get {
                return ResourceManager.GetString("actionCalender", resourceCulture);
            }
        }
        
        public static string actionEventReminder {
            get {
                return ResourceManager.GetString("actionEventReminder", resourceCulture);
            }
        }
        
        public static string actionFile {
            get {
                return ResourceManager.GetString("actionFile", resourceCulture);
            }
        }
        
        public static string actionMail {
            get {
                return ResourceManager.GetString("actionMail", resourceCulture);
            }
        }
        
        public static string actionSaveContact {
            get {
                return ResourceManager.GetString("actionSaveContact", resourceCulture);
            }
        }
        
        public static string actionTelefon {
            get {
                return ResourceManager.GetString("actionTelefon", resourceCulture);
            }
        }
        
        public static string actionWeb {
            get {
                return ResourceManager.GetString("actionWeb", resourceCulture);
            }
        }
        
        public static string appTitle {
            get {
                return ResourceManager.GetString("appTitle", resourceCulture);
            }
        }
        
        public static string blockHdrAushaengezeitraum {
            get {
                return ResourceManager.GetString("blockHdrAushaengezeitraum", resourceCulture);
            }
        }
        
        public static string btnCamera {
            get {
                return ResourceManager.GetString("btnCamera", resourceCulture);
            }
        }
        
        public static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }
        
        public static string btnFotoFile {
            get {
                return ResourceManager.GetString("btnFotoFile", resourceCulture);
            }
        }
        
        public static string btnGetPosition {
            get {
                return ResourceManager.GetString("btnGetPosition", resourceCulture);
            }
        }
        
        public static string btnMap {
            get {
                return ResourceManager.GetString("btnMap", resourceCulture);
            }
        }
        
        public static string btnNo {
            get {
                return ResourceManager.GetString("btnNo", resourceCulture);
            }
        }
        
        public static string btnOk {
            get {
                return ResourceManager.GetString("btnOk", resourceCulture);
            }
        }
        
        public static string btnYes {
            get {
                return ResourceManager.GetString("btnYes", resourceCulture);
            }
        }
        
        public static string contactAdress {
            get {
                return ResourceManager.GetString("contactAdress", resourceCulture);
            }
        }
        
        public static string contactBlockEMail {
            get {
                return ResourceManager.GetString("contactBlockEMail", resourceCulture);
            }
        }
        
        public static string contactBlockEMailPrivat {
            get {
                return ResourceManager.GetString("contactBlockEMailPrivat", resourceCulture);
            }
        }
        
        public static string contactBlockFax {
            get {
                return ResourceManager.GetString("contactBlockFax", resourceCulture);
            }
        }
        
        public static string contactBlockTelefon {
            get {
                return ResourceManager.GetString("contactBlockTelefon", resourceCulture);
            }
        }
        
        public static string contactBlockTelefon1 {
            get {
                return ResourceManager.GetString("contactBlockTelefon1", resourceCulture);
            }
        }
        
        public static string contactBlockTelefon2 {
            get {
                return ResourceManager.GetString("contactBlockTelefon2", resourceCulture);
            }
        }
        
        public static string contactBlockWeb {
            get {
                return ResourceManager.GetString("contactBlockWeb", resourceCulture);
            }
        }
        
        public static string contactContact {
            get {
                return ResourceManager.GetString("contactContact", resourceCulture);
            }
        }
        
        public static string contactVeranstalter {
            get {
                return ResourceManager.GetString("contactVeranstalter", resourceCulture);
            }
        }
        
        public static string contactVeranstaltungsort {
            get {
                return ResourceManager.GetString("contactVeranstaltungsort", resourceCulture);
            }
        }
        
        public static string dlgButtonCancel {
            get {
                return ResourceManager.GetString("dlgButtonCancel", resourceCulture);
            }
        }
        
        public static string dlgButtonNo {
            get {
                return ResourceManager.GetString("dlgButtonNo", resourceCulture);
            }
        }

        public static string dlgButtonOk {
            get {
                return ResourceManager.GetString("dlgButtonOk", resourceCulture);
            }
        }
        
        public static string dlgButtonYes {
            get {
                return ResourceManager.GetString("dlgButtonYes", resourceCulture);
            }
        }

        public static string dlgCouldNotLoadGemeinde {
            get {
                return ResourceManager.GetString("dlgCouldNotLoadGemeinde", resourceCulture);
            }
        }

        public static string dlgCautionGPSnotFound {
            get {
                return ResourceManager.GetString("dlgCautionGPSnotFound", resourceCulture);
            }
        }
        
        public static string dlgErrCouldNotLoadData {
            get {
                return ResourceManager.GetString("dlgErrCouldNotLoadData", resourceCulture);
            }
        }

        public static string dlgErrCouldNotSaveAnfrage {
            get {
                return ResourceManager.GetString("dlgErrCouldNotSaveAnfrage", resourceCulture);
            }
        }
        
        public static string dlgErrCouldNotSaveAppointment {
            get {
                return ResourceManager.GetString("dlgErrCouldNotSaveAppointment", resourceCulture);
            }
        }

        public static string dlgErrCouldNotSaveContact {
            get {
                return ResourceManager.GetString("dlgErrCouldNotSaveContact", resourceCulture);
            }
        }
        
        public static string dlgErrCouldNotSaveTv {
            get {
                return ResourceManager.GetString("dlgErrCouldNotSaveTv", resourceCulture);
            }
        }

        public static string dlgErrCouldNotStartDialer {
            get {
                return ResourceManager.GetString("dlgErrCouldNotStartDialer", resourceCulture);
            }
        }

        public static string dlgErrCouldNotStartEmail {
            get {
                return ResourceManager.GetString("dlgErrCouldNotStartEmail", resourceCulture);
            }
        }
        
        public static string dlgErrCouldNotStartUri {
            get {
                return ResourceManager.GetString("dlgErrCouldNotStartUri", resourceCulture);
            }
        }
        
        public static string dlgErrMaxFotos {
            get {
                return ResourceManager.GetString("dlgErrMaxFotos", resourceCulture);
            }
        }
        
        public static string dlgGpsError {
            get {
                return ResourceManager.GetString("dlgGpsError", resourceCulture);
            }
        }
        
        public static string dlgNotSupportedMultipleAppointments {
            get {
                return ResourceManager.GetString("dlgNotSupportedMultipleAppointments", resourceCulture);
            }
        }

        public static string dlgRemoveFavorite {
            get {
                return ResourceManager.GetString("dlgRemoveFavorite", resourceCulture);
            }
        }
        
        public static string dlgSucAnfrageSent {
            get {
                return ResourceManager.GetString("dlgSucAnfrageSent", resourceCulture);
            }
        }
        
        public static string dlgTextGpsDistance {
            get {
                return ResourceManager.GetString("dlgTextGpsDistance", resourceCulture);
            }
        }
        
        public static string dlgTitleError {
            get {
                return ResourceManager.GetString("dlgTitleError", resourceCulture);
            }
        }
        
        public static string dlgTitleFavorite {
            get {
                return ResourceManager.GetString("dlgTitleFavorite", resourceCulture);
            }
        }

        public static string dlgTitleGps {
            get {
                return ResourceManager.GetString("dlgTitleGps", resourceCulture);
            }
        }
        
        public static string dlgTitleNote {
            get {
                return ResourceManager.GetString("dlgTitleNote", resourceCulture);
            }
        }
        
        public static string frmAnfrage {
            get {
                return ResourceManager.GetString("frmAnfrage", resourceCulture);
            }
        }
        
        public static string frmAnschrift {
            get {
                return ResourceManager.GetString("frmAnschrift", resourceCulture);
            }
        }
        
        public static string frmBetreff {
            get {
                return ResourceManager.GetString("frmBetreff", resourceCulture);
            }
        }
        
        public static string frmEMail {
            get {
                return ResourceManager.GetString("frmEMail", resourceCulture);
            }
        }
        
        public static string frmName {
            get {
                return ResourceManager.GetString("frmName", resourceCulture);
            }
        }
        
        public static string frmSend {
            get {
                return ResourceManager.GetString("frmSend", resourceCulture);
            }
        }

        public static string frmTelefon {
            get {
                return ResourceManager.GetString("frmTelefon", resourceCulture);
            }
        }

        public static string gemeindeHinzufuegen {
            get {
                return ResourceManager.GetString("gemeindeHinzufuegen", resourceCulture);
            }
        }

        public static string gemeindeSuche {
            get {
                return ResourceManager.GetString("gemeindeSuche", resourceCulture);
            }
        }
        
        public static string lblAbout {
            get {
                return ResourceManager.GetString("lblAbout", resourceCulture);
            }
        }
        
        public static string lblAnlagen {
            get {
                return ResourceManager.GetString("lblAnlagen", resourceCulture);
            }
        }
        
        public static string lblDistance {
            get {
                return ResourceManager.GetString("lblDistance", resourceCulture);
            }
        }
        
        public static string lblSprachenVerw {
            get {
                return ResourceManager.GetString("lblSprachenVerw", resourceCulture);
            }
        }
        
        public static string lblTermine {
            get {
                return ResourceManager.GetString("lblTermine", resourceCulture);
            }
        }
        
        public static string lblKalenderTermine {
            get {
                return ResourceManager.GetString("lblKalenderTermine", resourceCulture);
            }
        }

        public static string lblVeranstaltungsTermine {
            get {
                return ResourceManager.GetString("lblVeranstaltungTermine", resourceCulture);
            }
        }

        public static string lblAllDay {
            get {
                return ResourceManager.GetString("lblAllDay", resourceCulture);
            }
        }
        
        public static string lblAllgemein {
            get {
                return ResourceManager.GetString("lblAllgemein", resourceCulture);
            }
        }
        
        public static string lblAmtstafelAushangVom {
            get {
                return ResourceManager.GetString("lblAmtstafelAushangVom", resourceCulture);
            }
        }
        
        public static string lblAnfrageEinleitungstext {
            get {
                return ResourceManager.GetString("lblAnfrageEinleitungstext", resourceCulture);
            }
        }
        
        public static string lblAushaengedatum {
            get {
                return ResourceManager.GetString("lblAushaengedatum", resourceCulture);
            }
        }
        
        public static string lblBeratendeMitglieder {
            get {
                return ResourceManager.GetString("lblBeratendeMitglieder", resourceCulture);
            }
        }
        
        public static string lblClearMarker {
            get {
                return ResourceManager.GetString("lblClearMarker", resourceCulture);
            }
        }
        
        public static string lblClock {
            get {
                return ResourceManager.GetString("lblClock", resourceCulture);
            }
        }
        
        public static string lblContactData {
            get {
                return ResourceManager.GetString("lblContactData", resourceCulture);
            }
        }
        
        public static string lblDatum {
            get {
                return ResourceManager.GetString("lblDatum", resourceCulture);
            }
        }
        
        public static string lblDetails {
            get {
                return ResourceManager.GetString("lblDetails", resourceCulture);
            }
        }
        
        public static string lblDienstort {
            get {
                return ResourceManager.GetString("lblDienstort", resourceCulture);
            }
        }
        
        public static string lblErsatzmitglieder {
            get {
                return ResourceManager.GetString("lblErsatzmitglieder", resourceCulture);
            }
        }
        
        public static string lblFaq {
            get {
                return ResourceManager.GetString("lblFaq", resourceCulture);
            }
        }
        
        public static string lblFoerderungen {
            get {
                return ResourceManager.GetString("lblFoerderungen", resourceCulture);
            }
        }
        
        public static string lblGmdVerwalten {
            get {
                return ResourceManager.GetString("lblGmdVerwalten", resourceCulture);
            }
        }
        
        public static string lblGps {
            get {
                return ResourceManager.GetString("lblGPS", resourceCulture);
            }
        }

        public static string lblHdrEinstellungen {
            get {
                return ResourceManager.GetString("lblHdrEinstellungen", resourceCulture);
            }
        }
        
        public static string lblImmoAnbieter {
            get {
                return ResourceManager.GetString("lblImmoAnbieter", resourceCulture);
            }
        }
        
        public static string lblImmoArt {
            get {
                return ResourceManager.GetString("lblImmoArt", resourceCulture);
            }
        }
        
        public static string lblImmoDetaillink {
            get {
                return ResourceManager.GetString("lblImmoDetaillink", resourceCulture);
            }
        }
        
        public static string lblImmoFlaeche {
            get {
                return ResourceManager.GetString("lblImmoFlaeche", resourceCulture);
            }
        }
        
        public static string lblImmoKaufpreis {
            get {
                return ResourceManager.GetString("lblImmoKaufpreis", resourceCulture);
            }
        }
        
        public static string lblImmoKaufpreisQm {
            get {
                return ResourceManager.GetString("lblImmoKaufpreisQm", resourceCulture);
            }
        }
        
        public static string lblImmoMiete {
            get {
                return ResourceManager.GetString("lblImmoMiete", resourceCulture);
            }
        }
        
        public static string lblImmoObjektadresse {
            get {
                return ResourceManager.GetString("lblImmoObjektadresse", resourceCulture);
            }
        }
        
        public static string lblImmoObjektart {
            get {
                return ResourceManager.GetString("lblImmoObjektart", resourceCulture);
            }
        }
        
        public static string lblImmoTyp {
            get {
                return ResourceManager.GetString("lblImmoTyp", resourceCulture);
            }
        }
        
        public static string lblImmoWeb {
            get {
                return ResourceManager.GetString("lblImmoWeb", resourceCulture);
            }
        }
        
        public static string lblImmoZimmer {
            get {
                return ResourceManager.GetString("lblImmoZimmer", resourceCulture);
            }
        }
        
        public static string lblImprint {
            get {
                return ResourceManager.GetString("lblImprint", resourceCulture);
            }
        }
        
        public static string lblJa {
            get {
                return ResourceManager.GetString("lblJa", resourceCulture);
            }
        }
        
        public static string lblKommision {
            get {
                return ResourceManager.GetString("lblKommision", resourceCulture);
            }
        }
        
        public static string lblLastpush {
            get {
                return ResourceManager.GetString("lblLastpush", resourceCulture);
            }
        }
        
        public static string lblMarker {
            get {
                return ResourceManager.GetString("lblMarker", resourceCulture);
            }
        }
        
        public static string lblMenu {
            get {
                return ResourceManager.GetString("lblMenu", resourceCulture);
            }
        }
        
        public static string lblMitarbeiter {
            get {
                return ResourceManager.GetString("lblMitarbeiter", resourceCulture);
            }
        }
        
        public static string lblMitglieder {
            get {
                return ResourceManager.GetString("lblMitglieder", resourceCulture);
            }
        }
        
        public static string lblNein {
            get {
                return ResourceManager.GetString("lblNein", resourceCulture);
            }
        }
        
        public static string lblNummer {
            get {
                return ResourceManager.GetString("lblNummer", resourceCulture);
            }
        }
        
        public static string lblNoEntries {
            get {
                return ResourceManager.GetString("lblNoEntries", resourceCulture);
            }
        }
        
        public static string lblNotdienstZeiten {
            get {
                return ResourceManager.GetString("lblNotdienstZeiten", resourceCulture);
            }
        }

        public static string lblOpenTimes {
            get {
                return ResourceManager.GetString("lblOpenTimes", resourceCulture);
            }
        }
        public static string lblNowOpen {
            get {
                return ResourceManager.GetString("lblNowOpen", resourceCulture);
            }
        }
        public static string lblNowClosed {
            get {
                return ResourceManager.GetString("lblNowClosed", resourceCulture);
            }
        }

        public static string lblOrt {
            get {
                return ResourceManager.GetString("lblOrt", resourceCulture);
            }
        }
        
        public static string lblPartei {
            get {
                return ResourceManager.GetString("lblPartei", resourceCulture);
            }
        }
        
        public static string lblPois {
            get {
                return ResourceManager.GetString("lblPois", resourceCulture);
            }
        }

        public static string lblProducts {
            get {
                return ResourceManager.GetString("lblProducts", resourceCulture);
            }
        }

        public static string lblPushDate {
            get {
                return ResourceManager.GetString("lblPushDate", resourceCulture);
            }
        }
        
        public static string lblPushDateCurrent {
            get {
                return ResourceManager.GetString("lblPushDateCurrent", resourceCulture);
            }
        }
        
        public static string lblPushDateFiveDay {
            get {
                return ResourceManager.GetString("lblPushDateFiveDay", resourceCulture);
            }
        }
        
        public static string lblPushDateOneDay {
            get {
                return ResourceManager.GetString("lblPushDateOneDay", resourceCulture);
            }
        }
        
        public static string lblPushDateTwoDay {
            get {
                return ResourceManager.GetString("lblPushDateTwoDay", resourceCulture);
            }
        }
        
        public static string lblPushDateWeek {
            get {
                return ResourceManager.GetString("lblPushDateWeek", resourceCulture);
            }
        }

        public static string lblPushGenericInfo {
            get {
                return ResourceManager.GetString("lblPushGenericInfo", resourceCulture);
            }
        }
        
        public static string lblPushInfoObjekt {
            get {
                return ResourceManager.GetString("lblPushInfoObjekt", resourceCulture);
            }
        }

        public static string lblPushVerwalten {
            get {
                return ResourceManager.GetString("lblPushVerwalten", resourceCulture);
            }
        }

        public static string lblRaum {
            get {
                return ResourceManager.GetString("lblRaum", resourceCulture);
            }
        }

        public static string lblReminder {
            get {
                return ResourceManager.GetString("lblReminder", resourceCulture);
            }
        }
        
        public static string lblReminderDay {
            get {
                return ResourceManager.GetString("lblReminderDay", resourceCulture);
            }
        }
        
        public static string lblReminderNone {
            get {
                return ResourceManager.GetString("lblReminderNone", resourceCulture);
            }
        }
        
        public static string lblReminderWeek {
            get {
                return ResourceManager.GetString("lblReminderWeek", resourceCulture);
            }
        }
        
        public static string lblRouteAsphalt {
            get {
                return ResourceManager.GetString("lblRouteAsphalt", resourceCulture);
            }
        }
        
        public static string lblRouteBeschildert {
            get {
                return ResourceManager.GetString("lblRouteBeschildert", resourceCulture);
            }
        }
        
        public static string lblRouteDauer {
            get {
                return ResourceManager.GetString("lblRouteDauer", resourceCulture);
            }
        }
        
        public static string lblRouteEnde {
            get {
                return ResourceManager.GetString("lblRouteEnde", resourceCulture);
            }
        }
        
        public static string lblRouteFamilientauglich {
            get {
                return ResourceManager.GetString("lblRouteFamilientauglich", resourceCulture);
            }
        }
        
        public static string lblRouteHoechsterPunkt {
            get {
                return ResourceManager.GetString("lblRouteHoechsterPunkt", resourceCulture);
            }
        }
        
        public static string lblRouteKinderwagentauglich {
            get {
                return ResourceManager.GetString("lblRouteKinderwagentauglich", resourceCulture);
            }
        }
        
        public static string lblRouteLaenge {
            get {
                return ResourceManager.GetString("lblRouteLaenge", resourceCulture);
            }
        }
        
        public static string lblRouteNiedrigsterPunkt {
            get {
                return ResourceManager.GetString("lblRouteNiedrigsterPunkt", resourceCulture);
            }
        }
        
        public static string lblRouteSchotter {
            get {
                return ResourceManager.GetString("lblRouteSchotter", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitLeicht {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitLeicht", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitMittel {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitMittel", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitSchwer {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitSchwer", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitSehrLeicht {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitSehrLeicht", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitSehrSchwer {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitSehrSchwer", resourceCulture);
            }
        }
        
        public static string lblRouteSchwierigkeitsgrad {
            get {
                return ResourceManager.GetString("lblRouteSchwierigkeitsgrad", resourceCulture);
            }
        }
        
        public static string lblRouteStart {
            get {
                return ResourceManager.GetString("lblRouteStart", resourceCulture);
            }
        }
        
        public static string lblRouteWaldWiesenweg {
            get {
                return ResourceManager.GetString("lblRouteWaldWiesenweg", resourceCulture);
            }
        }
        
        public static string lblTerminserie {
            get {
                return ResourceManager.GetString("lblTerminserie", resourceCulture);
            }
        }
        
        public static string lblTimeFrom {
            get {
                return ResourceManager.GetString("lblTimeFrom", resourceCulture);
            }
        }
        
        public static string lblTvErgebnis {
            get {
                return ResourceManager.GetString("lblTvErgebnis", resourceCulture);
            }
        }
        
        public static string lblTvShowResult {
            get {
                return ResourceManager.GetString("lblTvShowResult", resourceCulture);
            }
        }
        
        public static string lblTvTotal {
            get {
                return ResourceManager.GetString("lblTvTotal", resourceCulture);
            }
        }
        
        public static string lblTvVote {
            get {
                return ResourceManager.GetString("lblTvVote", resourceCulture);
            }
        }

        public static string lblUnknown {
            get {
                return ResourceManager.GetString("lblUnknown", resourceCulture);
            }
        }
        
        public static string lblWait {
            get {
                return ResourceManager.GetString("lblWait", resourceCulture);
            }
        }
        
        public static string lblWeitereInformationen {
            get {
                return ResourceManager.GetString("lblWeitereInformationen", resourceCulture);
            }
        }
        
        public static string lblZeiten {
            get {
                return ResourceManager.GetString("lblZeiten", resourceCulture);
            }
        }
        
        public static string menuAll {
            get {
                return ResourceManager.GetString("menuAll", resourceCulture);
            }
        }
        
        public static string menuMostUsed {
            get {
                return ResourceManager.GetString("menuMostUsed", resourceCulture);
            }
        }
        
        public static string pushLanguageChangeGer {
            get {
                return ResourceManager.GetString("pushLanguageChangeGer", resourceCulture);
            }
        }
        
        public static string pushLanguageChangeItal {
            get {
                return ResourceManager.GetString("pushLanguageChangeItal", resourceCulture);
            }
        }
        
        public static string pushMsgBoxTitle {
            get {
                return ResourceManager.GetString("pushMsgBoxTitle", resourceCulture);
            }
        }

        public static string pushRegistrationError {
            get {
                return ResourceManager.GetString("pushRegistrationError", resourceCulture);
            }
        }

        public static string pushAchtung {
            get {
                return ResourceManager.GetString("pushAchtung", resourceCulture);
            }
        }

        public static string pushSvcGemeinde {
            get {
                return ResourceManager.GetString("pushSvcGemeinde", resourceCulture);
            }
        }

        public static string pushSchnitzeljagdStart {
            get {
                return ResourceManager.GetString("pushSchnitzeljagdStart", resourceCulture);
            }
        }
        public static string pushSchnitzeljagdStartWinP {
            get {
                return ResourceManager.GetString("pushSchnitzeljagdStartWinP", resourceCulture);
            }
        }

        public static string searchInList {
            get {
                return ResourceManager.GetString("searchInList", resourceCulture);
            }
        }
        
        public static string statusContactSaveErr {
            get {
                return ResourceManager.GetString("statusContactSaveErr", resourceCulture);
            }
        }
        
        public static string statusContactSaveOk {
            get {
                return ResourceManager.GetString("statusContactSaveOk", resourceCulture);
            }
        }
        
        public static string statusEventSaveErr {
            get {
                return ResourceManager.GetString("statusEventSaveErr", resourceCulture);
            }
        }

        public static string statusEventSaveOk {
            get {
                return ResourceManager.GetString("statusEventSaveOk", resourceCulture);
            }
        }
        
        public static string statusEventsSaveOk {
            get {
                return ResourceManager.GetString("statusEventsSaveOk", resourceCulture);
            }
        }
        
        public static string statusEventsUpdateOk {
            get {
                return ResourceManager.GetString("statusEventsUpdateOk", resourceCulture);
            }
        }
        public static string statusEventUpdateOk {
            get {
                return ResourceManager.GetString("statusEventUpdateOk", resourceCulture);
            }
        }
        
        public static string txtImpressum {
            get {
                return ResourceManager.GetString("txtImpressum", resourceCulture);
            }
        }

        public static string lblSearchIn
        {
            get
            {
                return ResourceManager.GetString("lblSearchIn", resourceCulture);
            }
        }

        public static string lblStandort
        {
            get
            {
                return ResourceManager.GetString("lblStandort", resourceCulture);
            }
        }

        public static string lblToSearchFilter
        {
            get
            {
                return ResourceManager.GetString("lblToSearchFilter", resourceCulture);
            }
        }

        public static string suchenNach
        {
            get
            {
                return ResourceManager.GetString("suchenNach", resourceCulture);
            }
        }

        public static string btnKontaktformular
        {
            get
            {
                return ResourceManager.GetString("btnKontaktformular", resourceCulture);
            }
        }

        public static string lblQrScanner
        {
            get
            {
                return ResourceManager.GetString("lblQrScanner", resourceCulture);
            }
        }

        public static string lblEinstellungen
        {
            get
            {
                return ResourceManager.GetString("lblEinstellungen", resourceCulture);
            }
        }

        public static string lblStrasse
        {
            get
            {
                return ResourceManager.GetString("lblStrasse", resourceCulture);
            }
        }
        public static string lblHausnummer
        {
            get
            {
                return ResourceManager.GetString("lblHausnummer", resourceCulture);
            }
        }

        public static string lblTeminAndFurther
        {
            get
            {
                return ResourceManager.GetString("lblTeminAndFurther", resourceCulture);
            }
        }

        public static string lblTermin
        {
            get
            {
                return ResourceManager.GetString("lblTermin", resourceCulture);
            }
        }

        public static string actionTermine
        {
            get
            {
                return ResourceManager.GetString("actionTermine", resourceCulture);
            }
        }

        public static string lblTerminNext
        {
            get
            {
                return ResourceManager.GetString("lblTerminNext", resourceCulture);
            }
        }

        public static string dlgSucNotAvailable
        {
            get
            {
                return ResourceManager.GetString("dlgSucNotAvailable", resourceCulture);
            }
        }

        public static string dlgSucNotPossible
        {
            get
            {
                return ResourceManager.GetString("dlgSucNotPossible", resourceCulture);
            }
        }

        public static string lblNotAvailableTextHdr
        {
            get
            {
                return ResourceManager.GetString("lblNotAvailableTextHdr", resourceCulture);
            }
        }

        public static string lblNotAvailableTextTxt
        {
            get
            {
                return ResourceManager.GetString("lblNotAvailableTextTxt", resourceCulture);
            }
        }

        public static string dlgSucAnfrageSentGetPush
        {
            get
            {
                return ResourceManager.GetString("dlgSucAnfrageSentGetPush", resourceCulture);
            }
        }

        public static string btnAntworten
        {
            get
            {
                return ResourceManager.GetString("btnAntworten", resourceCulture);
            }
        }

        public static string btnMeineAnfragen
        {
            get
            {
                return ResourceManager.GetString("btnMeineAnfragen", resourceCulture);
            }
        }

        public static string dlgErrEnableGps
        {
            get
            {
                return ResourceManager.GetString("dlgErrEnableGps", resourceCulture);
            }
        }

        public static string dlgTextShowUmkreis
        {
            get
            {
                return ResourceManager.GetString("dlgTextShowUmkreis", resourceCulture);
            }
        }

        public static string lblMyPosition
        {
            get
            {
                return ResourceManager.GetString("lblMyPosition", resourceCulture);
            }
        }
        public static string frmBetreffPh
        {
            get
            {
                return ResourceManager.GetString("frmBetreffPh", resourceCulture);
            }
        }

        public static string lblBerufsfelder
        {
            get
            {
                return ResourceManager.GetString("lblBerufsfelder", resourceCulture);
            }
        }

        public static string lblServiceVon
        {
            get
            {
                return ResourceManager.GetString("lblServiceVon", resourceCulture);
            }
        }

        public static string lblBerufsfeldFilter
        {
            get
            {
                return ResourceManager.GetString("lblBerufsfeldFilter", resourceCulture);
            }
        }

        public static string lblImmobilienAnzeigeStatus
        {
            get
            {
                return ResourceManager.GetString("lblImmobilienAnzeigeStatus", resourceCulture);
            }
        }

        public static string lblImmobilienArt
        {
            get
            {
                return ResourceManager.GetString("lblImmobilienArt", resourceCulture);
            }
        }

        public static string lblImmobilienTyp
        {
            get
            {
                return ResourceManager.GetString("lblImmobilienTyp", resourceCulture);
            }
        }

        public static string lblAlleBerufsfelder
        {
            get
            {
                return ResourceManager.GetString("lblAlleBerufsfelder", resourceCulture);
            }
        }

        public static string lblAllDate
        {
            get
            {
                return ResourceManager.GetString("lblAllDate", resourceCulture);
            }
        }

        public static string lblReminderAllgemein
        {
            get
            {
                return ResourceManager.GetString("lblReminderAllgemein", resourceCulture);
            }
        }

        public static string lblReminderDetail
        {
            get
            {
                return ResourceManager.GetString("lblReminderDetail", resourceCulture);
            }
        }

        public static string lblStatus
        {
            get
            {
                return ResourceManager.GetString("lblStatus", resourceCulture);
            }
        }

        public static string lblNewsPublished
        {
            get
            {
                return ResourceManager.GetString("lblNewsPublished", resourceCulture);
            }
        }

        public static string lblFile
        {
            get
            {
                return ResourceManager.GetString("lblFile", resourceCulture);
            }
        }

        public static string dlgDownload
        {
            get
            {
                return ResourceManager.GetString("dlgDownload", resourceCulture);
            }
        }

        public static string dlgTitleDownload
        {
            get
            {
                return ResourceManager.GetString("dlgTitleDownload", resourceCulture);
            }
        }

        public static string lblAlle
        {
            get
            {
                return ResourceManager.GetString("lblAlle", resourceCulture);
            }
        }

        public static string lblAdressBlock
        {
            get
            {
                return ResourceManager.GetString("lblAdressBlock", resourceCulture);
            }
        }

        public static string lblPushReminder
        {
            get
            {
                return ResourceManager.GetString("lblPushReminder", resourceCulture);
            }
        }

        public static string permissionKamera
        {
            get
            {
                return ResourceManager.GetString("permissionKamera", resourceCulture);
            }
        }
        public static string permissionSpeicher
        {
            get
            {
                return ResourceManager.GetString("permissionSpeicher", resourceCulture);
            }
        }

        public static string permissionStandort
        {
            get
            {
                return ResourceManager.GetString("permissionStandort", resourceCulture);
            }
        }

        public static string lblShowAllDates
        {
            get
            {
                return ResourceManager.GetString("lblShowAllDates", resourceCulture);
            }
        }

        public static string lblHilfe
        {
            get
            {
                return ResourceManager.GetString("lblHilfe", resourceCulture);
            }
        }

        public static string lblPunkte
        {
            get
            {
                return ResourceManager.GetString("lblPunkte", resourceCulture);
            }
        }

        public static string lblTotalPoints
        {
            get
            {
                return ResourceManager.GetString("lblTotalPoints", resourceCulture);
            }
        }

        public static string lblPunkt
        {
            get
            {
                return ResourceManager.GetString("lblPunkt", resourceCulture);
            }
        }

        public static string lblAwards
        {
            get
            {
                return ResourceManager.GetString("lblAwards", resourceCulture);
            }
        }

        public static string lblPunkteGesammelt
        {
            get
            {
                return ResourceManager.GetString("lblPunkteGesammelt", resourceCulture);
            }
        }

        public static string lblSnStart
        {
            get
            {
                return ResourceManager.GetString("lblSnStart", resourceCulture);
            }
        }

        public static string lblSnStop
        {
            get
            {
                return ResourceManager.GetString("lblSnStop", resourceCulture);
            }
        }

        public static string lblSnPush
        {
            get
            {
                return ResourceManager.GetString("lblSnPush", resourceCulture);
            }
        }

        public static string lblGratulation
        {
            get
            {
                return ResourceManager.GetString("lblGratulation", resourceCulture);
            }
        }

        public static string lblGemeinde
        {
            get
            {
                return ResourceManager.GetString("lblGemeinde", resourceCulture);
            }
        }

        public static string lblGewonnen
        {
            get
            {
                return ResourceManager.GetString("lblGewonnen", resourceCulture);
            }
        }

        public static string lblGemeindeListeAktualisieren
        {
            get
            {
                return ResourceManager.GetString("lblGemeindeListeAktualisieren", resourceCulture);
            }
        }

        public static string lblGemeindeListeAktSuccess
        {
            get
            {
                return ResourceManager.GetString("lblGemeindeListeAktSuccess", resourceCulture);
            }
        }

        public static string lblGemeindeListeAktNotSuccess
        {
            get
            {
                return ResourceManager.GetString("lblGemeindeListeAktNotSuccess", resourceCulture);
            }
        }

        public static string permissionContacts
        {
            get
            {
                return ResourceManager.GetString("permissionContacts", resourceCulture);
            }
        }

        public static string permissionCalendar
        {
            get
            {
                return ResourceManager.GetString("permissionCalendar", resourceCulture);
            }
        }

        public static string lblCardNr
        {
            get
            {
                return ResourceManager.GetString("lblCardNr", resourceCulture);
            }
        }
        public static string lblCardKontrollNr
        {
            get
            {
                return ResourceManager.GetString("lblCardKontrollNr", resourceCulture);
            }
        }

        public static string lblBarcodeScannen
        {
            get
            {
                return ResourceManager.GetString("lblBarcodeScannen", resourceCulture);
            }
        }

        public static string lblGuthabenabfragen
        {
            get
            {
                return ResourceManager.GetString("lblGuthabenabfragen", resourceCulture);
            }
        }

        public static string lblCheckInput
        {
            get
            {
                return ResourceManager.GetString("lblCheckInput", resourceCulture);
            }
        }

        public static string lblSteyrerCardErr
        {
            get
            {
                return ResourceManager.GetString("lblSteyrerCardErr", resourceCulture);
            }
        }

        public static string lblHasGpsQr
        {
            get
            {
                return ResourceManager.GetString("lblHasGpsQr", resourceCulture);
            }
        }

        public static string lblHasGps
        {
            get
            {
                return ResourceManager.GetString("lblHasGps", resourceCulture);
            }
        }

        public static string lblHasQr
        {
            get
            {
                return ResourceManager.GetString("lblHasQr", resourceCulture);
            }
        }


        public static string lblRegion
        {
            get
            {
                return ResourceManager.GetString("lblRegion", resourceCulture);
            }
        }

        public static string lblStrassenPushHeader
        {
            get
            {
                return ResourceManager.GetString("lblStrassenPushHeader", resourceCulture);
            }
        }

        public static string lblPushStrasseHeader
        {
            get
            {
                return ResourceManager.GetString("lblPushStrasseHeader", resourceCulture);
            }
        }

        public static string lblPushStrasseAllgemein
        {
            get
            {
                return ResourceManager.GetString("lblPushStrasseAllgemein", resourceCulture);
            }
        }


        public static string lblStrasseWaehlen
        {
            get
            {
                return ResourceManager.GetString("lblStrasseWaehlen", resourceCulture);
            }
        }

        public static string lblStrassenSucheHinweis
        {
            get
            {
                return ResourceManager.GetString("lblStrassenSucheHinweis", resourceCulture);
            }
        }


        public static string lblYear
        {
            get
            {
                return ResourceManager.GetString("lblYear", resourceCulture);
            }
        }

        public static string lblMontag
        {
            get
            {
                return ResourceManager.GetString("lblMontag", resourceCulture);
            }
        }

        public static string lblDienstag
        {
            get
            {
                return ResourceManager.GetString("lblDienstag", resourceCulture);
            }
        }

        public static string lblMittwoch
        {
            get
            {
                return ResourceManager.GetString("lblMittwoch", resourceCulture);
            }
        }

        public static string lblDonnerstag
        {
            get
            {
                return ResourceManager.GetString("lblDonnerstag", resourceCulture);
            }
        }

        public static string lblFreitag
        {
            get
            {
                return ResourceManager.GetString("lblFreitag", resourceCulture);
            }
        }

        public static string lblSamstag
        {
            get
            {
                return ResourceManager.GetString("lblSamstag", resourceCulture);
            }
        }

        public static string lblSonntag
        {
            get
            {
                return ResourceManager.GetString("lblSonntag", resourceCulture);
            }
        }

        public static string lblKalenderChoose
        {
            get
            {
                return ResourceManager.GetString("lblKalenderChoose", resourceCulture);
            }
        }

        public static string lblSaveTermin
        {
            get
            {
                return ResourceManager.GetString("lblSaveTermin", resourceCulture);
            }
        }

        public static string lblBildnachweis
        {
            get
            {
                return ResourceManager.GetString("lblBildnachweis", resourceCulture);
            }
        }

        public static string lblHeute
        {
            get
            {
                return ResourceManager.GetString("lblHeute", resourceCulture);
            }
        }

        public static string lbl2Tage
        {
            get
            {
                return ResourceManager.GetString("lbl2Tage", resourceCulture);
            }
        }

        public static string lblWochenende
        {
            get
            {
                return ResourceManager.GetString("lblWochenende", resourceCulture);
            }
        }

        public static string lblAlleFilter
        {
            get
            {
                return ResourceManager.GetString("lblAlleFilter", resourceCulture);
            }
        }

        public static string lblAlleAuswaehlen
        {
            get
            {
                return ResourceManager.GetString("lblAlleAuswaehlen", resourceCulture);
            }
        }

        public static string lblZurueckZurKarte
        {
            get
            {
                return ResourceManager.GetString("lblZurueckZurKarte", resourceCulture);
            }
        }

        public static string lblFormulare
        {
            get
            {
                return ResourceManager.GetString("lblFormulare", resourceCulture);
            }
        }

        public static string lblEntdecken
        {
            get
            {
                return ResourceManager.GetString("lblEntdecken", resourceCulture);
            }
        }

        public static string lblKategorie
        {
            get
            {
                return ResourceManager.GetString("lblKategorie", resourceCulture);
            }
        }

        public static string permissionInfo
        {
            get
            {
                return ResourceManager.GetString("permissionInfo", resourceCulture);
            }
        }

        public static string basemapUrl
        {
            get
            {
                return ResourceManager.GetString("basemapUrl", resourceCulture);
            }
        }

        public static string lblPushVerwaltenHeader
        {
            get
            {
                return ResourceManager.GetString("lblPushVerwaltenHeader", resourceCulture);
            }
        }

        public static string lblZimmer
        {
            get
            {
                return ResourceManager.GetString("lblZimmer", resourceCulture);
            }
        }

        public static string lblMehr
        {
            get
            {
                return ResourceManager.GetString("lblMehr", resourceCulture);
            }
        }

        public static string lblUnterkategorie
        {
            get
            {
                return ResourceManager.GetString("lblUnterkategorie", resourceCulture);
            }
        }

        public static string frmLogin
        {
            get
            {
                return ResourceManager.GetString("frmLogin", resourceCulture);
            }
        }

        public static string frmPassword
        {
            get
            {
                return ResourceManager.GetString("frmPassword", resourceCulture);
            }
        }

        public static string frmLoggedIn
        {
            get
            {
                return ResourceManager.GetString("frmLoggedIn", resourceCulture);
            }
        }

        public static string frmLoggedInError
        {
            get
            {
                return ResourceManager.GetString("frmLoggedInError", resourceCulture);
            }
        }

        public static string frmLogout
        {
            get
            {
                return ResourceManager.GetString("frmLogout", resourceCulture);
            }
        }

        public static string frmUserName
        {
            get
            {
                return ResourceManager.GetString("frmUserName", resourceCulture);
            }
        }

        public static string lblfullarticle
        {
            get
            {
                return ResourceManager.GetString("lblfullarticle", resourceCulture);
            }
        }

        public static string lblFundamtUmkreis
        {
            get
            {
                return ResourceManager.GetString("lblFundamtUmkreis", resourceCulture);
            }
        }

        public static string lblAppEinstellung
        {
            get
            {
                return ResourceManager.GetString("lblAppEinstellung", resourceCulture);
            }
        }

        public static string dlgPushTestError
        {
            get
            {
                return ResourceManager.GetString("dlgPushTestError", resourceCulture);
            }
        }

        public static string dlgPushTestSuccess
        {
            get
            {
                return ResourceManager.GetString("dlgPushTestSuccess", resourceCulture);
            }
        }

        public static string lblPushTesten
        {
            get
            {
                return ResourceManager.GetString("lblPushTesten", resourceCulture);
            }
        }

        public static string lblFontBig
        {
            get
            {
                return ResourceManager.GetString("lblFontBig", resourceCulture);
            }
        }

        public static string lblFontBigger
        {
            get
            {
                return ResourceManager.GetString("lblFontBigger", resourceCulture);
            }
        }

        public static string lblFontNormal
        {
            get
            {
                return ResourceManager.GetString("lblFontNormal", resourceCulture);
            }
        }

        public static string lblFontSize
        {
            get
            {
                return ResourceManager.GetString("lblFontSize", resourceCulture);
            }
        }

        public static string lblFontSmall
        {
            get
            {
                return ResourceManager.GetString("lblFontSmall", resourceCulture);
            }
        }

        public static string dlgFontSizeRefresh
        {
            get
            {
                return ResourceManager.GetString("dlgFontSizeRefresh", resourceCulture);
            }
        }

        public static string dlgTitelHinweis
        {
            get
            {
                return ResourceManager.GetString("dlgTitelHinweis", resourceCulture);
            }
        }
        public static string lblFunkion
        {
            get
            {
                return ResourceManager.GetString("lblFunkion", resourceCulture);
            }
        }

        public static string lblUdate
        {
            get
            {
                return ResourceManager.GetString("lblUdate", resourceCulture);
            }
        }

        public static string lblNachrichten
        {
            get
            {
                return ResourceManager.GetString("lblNachrichten", resourceCulture);
            }
        }

        public static string nachrichtendienstBenachrichtigungen
        {
            get
            {
                return ResourceManager.GetString("nachrichtendienstBenachrichtigungen", resourceCulture);
            }
        }

        public static string nachrichtendienstStrasse
        {
            get
            {
                return ResourceManager.GetString("nachrichtendienstStrasse", resourceCulture);
            }
        }

        public static string nachrichtendienstInteressen
        {
            get
            {
                return ResourceManager.GetString("nachrichtendienstInteressen", resourceCulture);
            }
        }

        public static string nachrichtendienstArchiv
        {
            get
            {
                return ResourceManager.GetString("nachrichtendienstArchiv", resourceCulture);
            }
        }

        public static string sprnachuntenscrollen
        {
            get
            {
                return ResourceManager.GetString("sprnachuntenscrollen", resourceCulture);
            }
        }

        public static string sprback
        {
            get
            {
                return ResourceManager.GetString("sprback", resourceCulture);
            }
        }

        public static string spropensettings
        {
            get
            {
                return ResourceManager.GetString("spropensettings", resourceCulture);
            }
        }

        public static string sprclosesettings
        {
            get
            {
                return ResourceManager.GetString("sprclosesettings", resourceCulture);
            }
        }

        public static string sprshowmap
        {
            get
            {
                return ResourceManager.GetString("sprshowmap", resourceCulture);
            }
        }

        public static string sprclosemap
        {
            get
            {
                return ResourceManager.GetString("sprclosemap", resourceCulture);
            }
        }

        public static string sprshowsearch
        {
            get
            {
                return ResourceManager.GetString("sprshowsearch", resourceCulture);
            }
        }

        public static string sprclosesearch
        {
            get
            {
                return ResourceManager.GetString("sprclosesearch", resourceCulture);
            }
        }

        public static string sprshowerinnerung
        {
            get
            {
                return ResourceManager.GetString("sprshowerinnerung", resourceCulture);
            }
        }

        public static string sprshownachrichtencenter
        {
            get
            {
                return ResourceManager.GetString("sprshownachrichtencenter", resourceCulture);
            }
        }

        public static string sprlangchange
        {
            get
            {
                return ResourceManager.GetString("sprlangchange", resourceCulture);
            }
        }

        public static string sprshowmenu
        {
            get
            {
                return ResourceManager.GetString("sprshowmenu", resourceCulture);
            }
        }

        public static string sprclosemenu
        {
            get
            {
                return ResourceManager.GetString("sprclosemenu", resourceCulture);
            }
        }

        public static string sprsavetermin
        {
            get
            {
                return ResourceManager.GetString("sprsavetermin", resourceCulture);
            }
        }

        public static string sprshowfavorit
        {
            get
            {
                return ResourceManager.GetString("sprshowfavorit", resourceCulture);
            }
        }

        public static string sprshowstartseite
        {
            get
            {
                return ResourceManager.GetString("sprshowstartseite", resourceCulture);
            }
        }

        public static string sprshowwikitude
        {
            get
            {
                return ResourceManager.GetString("sprshowwikitude", resourceCulture);
            }
        }

        public static string sprshowmyposition
        {
            get
            {
                return ResourceManager.GetString("sprshowmyposition", resourceCulture);
            }
        }

        public static string sprshowmaptypes
        {
            get
            {
                return ResourceManager.GetString("sprshowmaptypes", resourceCulture);
            }
        }

        public static string sprclosemaptypes
        {
            get
            {
                return ResourceManager.GetString("sprclosemaptypes", resourceCulture);
            }
        }

        public static string sprmapstandard
        {
            get
            {
                return ResourceManager.GetString("sprmapstandard", resourceCulture);
            }
        }

        public static string sprmapsatellit
        {
            get
            {
                return ResourceManager.GetString("sprmapsatellit", resourceCulture);
            }
        }

        public static string sprmapbase
        {
            get
            {
                return ResourceManager.GetString("sprmapbase", resourceCulture);
            }
        }

        public static string sprcentermapto
        {
            get
            {
                return ResourceManager.GetString("sprcentermapto", resourceCulture);
            }
        }

        public static string sprcentermap
        {
            get
            {
                return ResourceManager.GetString("sprcentermap", resourceCulture);
            }
        }

        public static string sprnogps
        {
            get
            {
                return ResourceManager.GetString("sprnogps", resourceCulture);
            }
        }

        public static string sprweekgps
        {
            get
            {
                return ResourceManager.GetString("sprweekgps", resourceCulture);
            }
        }

        public static string sprmediumgps
        {
            get
            {
                return ResourceManager.GetString("sprmediumgps", resourceCulture);
            }
        }

        public static string sprgoodgps
        {
            get
            {
                return ResourceManager.GetString("sprgoodgps", resourceCulture);
            }
        }

        public static string sprsearchfilter
        {
            get
            {
                return ResourceManager.GetString("sprsearchfilter", resourceCulture);
            }
        }

        public static string spraktivieren
        {
            get
            {
                return ResourceManager.GetString("spraktivieren", resourceCulture);
            }
        }

        public static string sprdeaktivieren
        {
            get
            {
                return ResourceManager.GetString("sprdeaktivieren", resourceCulture);
            }
        }

        public static string sprscloseintro
        {
            get
            {
                return ResourceManager.GetString("sprscloseintro", resourceCulture);
            }
        }

        public static string sproverlayclose
        {
            get
            {
                return ResourceManager.GetString("sproverlayclose", resourceCulture);
            }
        }

        public static string sprbild
        {
            get
            {
                return ResourceManager.GetString("sprbild", resourceCulture);
            }
        }

        public static string sprbildfor
        {
            get
            {
                return ResourceManager.GetString("sprbildfor", resourceCulture);
            }
        }

        public static string spradd
        {
            get
            {
                return ResourceManager.GetString("spradd", resourceCulture);
            }
        }

        public static string sprrempve
        {
            get
            {
                return ResourceManager.GetString("sprrempve", resourceCulture);
            }
        }

        public static string spricon
        {
            get
            {
                return ResourceManager.GetString("spricon", resourceCulture);
            }
        }

        public static string spriconfor
        {
            get
            {
                return ResourceManager.GetString("spriconfor", resourceCulture);
            }
        }

        public static string spraddfavorit
        {
            get
            {
                return ResourceManager.GetString("spraddfavorit", resourceCulture);
            }
        }

        public static string sprremovefavorit
        {
            get
            {
                return ResourceManager.GetString("sprremovefavorit", resourceCulture);
            }
        }

        public static string sprclosefullscreen
        {
            get
            {
                return ResourceManager.GetString("sprclosefullscreen", resourceCulture);
            }
        }

        public static string sprclicktoopen
        {
            get
            {
                return ResourceManager.GetString("sprclicktoopen", resourceCulture);
            }
        }

        public static string sprlogo
        {
            get
            {
                return ResourceManager.GetString("sprlogo", resourceCulture);
            }
        }

        public static string sprclickforselect
        {
            get
            {
                return ResourceManager.GetString("sprclickforselect", resourceCulture);
            }
        }

        public static string sprjetztentdecken
        {
            get
            {
                return ResourceManager.GetString("sprjetztentdecken", resourceCulture);
            }
        }

        public static string sprbtnmehr
        {
            get
            {
                return ResourceManager.GetString("sprbtnmehr", resourceCulture);
            }
        }

        public static string sprpush
        {
            get
            {
                return ResourceManager.GetString("sprpush", resourceCulture);
            }
        }

        public static string sprloading
        {
            get
            {
                return ResourceManager.GetString("sprloading", resourceCulture);
            }
        }

        public static string sprremindsetting
        {
            get
            {
                return ResourceManager.GetString("sprremindsetting", resourceCulture);
            }
        }

        public static string sprremindtime
        {
            get
            {
                return ResourceManager.GetString("sprremindtime", resourceCulture);
            }
        }

        public static string sprremindhour
        {
            get
            {
                return ResourceManager.GetString("sprremindhour", resourceCulture);
            }
        }

        public static string sprremindminute
        {
            get
            {
                return ResourceManager.GetString("sprremindminute", resourceCulture);
            }
        }

        public static string sprclosewindow
        {
            get
            {
                return ResourceManager.GetString("sprclosewindow", resourceCulture);
            }
        }

        public static string sprcleartextfield
        {
            get
            {
                return ResourceManager.GetString("sprcleartextfield", resourceCulture);
            }
        }

        public static string sprsend
        {
            get
            {
                return ResourceManager.GetString("sprsend", resourceCulture);
            }
        }

        public static string sprabort
        {
            get
            {
                return ResourceManager.GetString("sprabort", resourceCulture);
            }
        }

        public static string sprshowhelp
        {
            get
            {
                return ResourceManager.GetString("sprshowhelp", resourceCulture);
            }
        }

        public static string sprclicktoopenpic
        {
            get
            {
                return ResourceManager.GetString("sprclicktoopenpic", resourceCulture);
            }
        }

        public static string sprwappen
        {
            get
            {
                return ResourceManager.GetString("sprwappen", resourceCulture);
            }
        }

        public static string sprstartpicfor
        {
            get
            {
                return ResourceManager.GetString("sprstartpicfor", resourceCulture);
            }
        }

        public static string lblopenexternalinfo
        {
            get
            {
                return ResourceManager.GetString("lblopenexternalinfo", resourceCulture);
            }
        }

        public static string dlgPushTestSuccessIos
        {
            get
            {
                return ResourceManager.GetString("dlgPushTestSuccessIos", resourceCulture);
            }
        }

        public static string lblBeaconScanner
        {
            get
            {
                return ResourceManager.GetString("lblBeaconScanner", resourceCulture);
            }
        }

        public static string lblBeaconScannerDisable
        {
            get
            {
                return ResourceManager.GetString("lblBeaconScannerDisable", resourceCulture);
            }
        }

        public static string lblGefunden
        {
            get
            {
                return ResourceManager.GetString("lblGefunden", resourceCulture);
            }
        }

        public static string lblBeaconscanneraktiviert
        {
            get
            {
                return ResourceManager.GetString("lblBeaconscanneraktiviert", resourceCulture);
            }
        }

        public static string lblAugmentedReality
        {
            get
            {
                return ResourceManager.GetString("lblAugmentedReality", resourceCulture);
            }
        }

        public static string lblAugmentedRealityText
        {
            get
            {
                return ResourceManager.GetString("lblAugmentedRealityText", resourceCulture);
            }
        }
        public static string lblSaveKontakt
        {
            get
            {
                return ResourceManager.GetString("lblSaveKontakt", resourceCulture);
            }
        }
        public static string lblDatenschutz
        {
            get
            {
                return ResourceManager.GetString("lblDatenschutz", resourceCulture);
            }
        }

        public static string txtDatenschutzInfo
        {
            get
            {
                return ResourceManager.GetString("txtDatenschutzInfo", resourceCulture);
            }
        }

        public static string lblGastTyp
        {
            get
            {
                return ResourceManager.GetString("lblGastTyp", resourceCulture);
            }
        }

        public static string lblKeineAuswahl
        {
            get
            {
                return ResourceManager.GetString("lblKeineAuswahl", resourceCulture);
            }
        }

        public static string lblAlter
        {
            get
            {
                return ResourceManager.GetString("lblAlter", resourceCulture);
            }
        }

        public static string lblGeschlecht
        {
            get
            {
                return ResourceManager.GetString("lblGeschlecht", resourceCulture);
            }
        }

        public static string lblMaennlich
        {
            get
            {
                return ResourceManager.GetString("lblMaennlich", resourceCulture);
            }
        }


        public static string lblWeiblich
        {
            get
            {
                return ResourceManager.GetString("lblWeiblich", resourceCulture);
            }
        }
        public static string lblThema
        {
            get
            {
                return ResourceManager.GetString("lblThema", resourceCulture);
            }
        }

        public static string lblPoi
        {
            get
            {
                return ResourceManager.GetString("lblPoi", resourceCulture);
            }
        }
        public static string lblRoute
        {
            get
            {
                return ResourceManager.GetString("lblRoute", resourceCulture);
            }
        }

        public static string lblTyp
        {
            get
            {
                return ResourceManager.GetString("lblTyp", resourceCulture);
            }
        }


        public static string frmDeleteBewerten
        {
            get
            {
                return ResourceManager.GetString("frmDeleteBewerten", resourceCulture);
            }
        }

        public static string frmDeleteBewertenConfirmed
        {
            get
            {
                return ResourceManager.GetString("frmDeleteBewertenConfirmed", resourceCulture);
            }
        }

        public static string frmDeleteBewertungErr
        {
            get
            {
                return ResourceManager.GetString("frmDeleteBewertungErr", resourceCulture);
            }
        }

        public static string frmSubmitBewerten
        {
            get
            {
                return ResourceManager.GetString("frmSubmitBewerten", resourceCulture);
            }
        }

        public static string frmSubmitBewertenConfirmed
        {
            get
            {
                return ResourceManager.GetString("frmSubmitBewertenConfirmed", resourceCulture);
            }
        }

        public static string frmSubmitBewertungErr
        {
            get
            {
                return ResourceManager.GetString("frmSubmitBewertungErr", resourceCulture);
            }
        }


        public static string lblBewerten
        {
            get
            {
                return ResourceManager.GetString("lblBewerten", resourceCulture);
            }
        }

        public static string lblRatingBewerten
        {
            get
            {
                return ResourceManager.GetString("lblRatingBewerten", resourceCulture);
            }
        }

        public static string lblRatingDenied
        {
            get
            {
                return ResourceManager.GetString("lblRatingDenied", resourceCulture);
            }
        }

        public static string lblRatingLater
        {
            get
            {
                return ResourceManager.GetString("lblRatingLater", resourceCulture);
            }
        }

        public static string lblRatingText
        {
            get
            {
                return ResourceManager.GetString("lblRatingText", resourceCulture);
            }
        }

        public static string lblRatingHeader
        {
            get
            {
                return ResourceManager.GetString("lblRatingHeader", resourceCulture);
            }
        }

        public static string btnRetry
        {
            get
            {
                return ResourceManager.GetString("btnRetry", resourceCulture);
            }
        }

        public static string lblCacheAktivieren
        {
            get
            {
                return ResourceManager.GetString("lblCacheAktivieren", resourceCulture);
            }
        }

        public static string contactBlockPEC
        {
            get
            {
                return ResourceManager.GetString("contactBlockPEC", resourceCulture);
            }
        }


        public static string lblBeaconHint
        {
            get
            {
                return ResourceManager.GetString("lblBeaconHint", resourceCulture);
            }
        }

        public static string lblBeaconIntro
        {
            get
            {
                return ResourceManager.GetString("lblBeaconIntro", resourceCulture);
            }
        }

        public static string userLoginIntro
        {
            get
            {
                return ResourceManager.GetString("userLoginIntro", resourceCulture);
            }
        }
        public static string lblNachrichtencenterMehr
        {
            get
            {
                return ResourceManager.GetString("lblNachrichtencenterMehr", resourceCulture);
            }
        }

        public static string btnFacebook
        {
            get
            {
                return ResourceManager.GetString("btnFacebook", resourceCulture);
            }
        }

        public static string dlgDatei
        {
            get
            {
                return ResourceManager.GetString("dlgDatei", resourceCulture);
            }
        }

        public static string dlgDownloadOpen
        {
            get
            {
                return ResourceManager.GetString("dlgDownloadOpen", resourceCulture);
            }
        }

        public static string btnDownload
        {
            get
            {
                return ResourceManager.GetString("btnDownload", resourceCulture);
            }
        }

        public static string btnOeffnen
        {
            get
            {
                return ResourceManager.GetString("btnOeffnen", resourceCulture);
            }
        }

        public static string lblVersion
        {
            get
            {
                return ResourceManager.GetString("lblVersion", resourceCulture);
            }
        }

        public static string lblDevice
        {
            get
            {
                return ResourceManager.GetString("lblDevice", resourceCulture);
            }
        }

        public static string lblBatteryOptimization
        {
            get
            {
                return ResourceManager.GetString("lblBatteryOptimization", resourceCulture);
            }
        }

        public static string btnBatterieOptimierung
        {
            get
            {
                return ResourceManager.GetString("btnBatterieOptimierung", resourceCulture);
            }
        }

        public static string lblHasBeacon
        {
            get
            {
                return ResourceManager.GetString("lblHasBeacon", resourceCulture);
            }
        }

        public static string lblHasGpsBeacon
        {
            get
            {
                return ResourceManager.GetString("lblHasGpsBeacon", resourceCulture);
            }
        }

        public static string lblHasGpsQrBeacon
        {
            get
            {
                return ResourceManager.GetString("lblHasGpsQrBeacon", resourceCulture);
            }
        }

        public static string lblHasQrBeacon
        {
            get
            {
                return ResourceManager.GetString("lblHasQrBeacon", resourceCulture);
            }
        }

        public static string lblProfil
        {
            get
            {
                return ResourceManager.GetString("lblProfil", resourceCulture);
            }
        }

        public static string lblneustarten
        {
            get
            {
                return ResourceManager.GetString("lblneustarten", resourceCulture);
            }
        }

        public static string txtschnitzeljagdrestart
        {
            get
            {
                return ResourceManager.GetString("txtschnitzeljagdrestart", resourceCulture);
            }
        }

        public static string lblFinishedQuiz
        {
            get
            {
                return ResourceManager.GetString("lblFinishedQuiz", resourceCulture);
            }
        }

        public static string lblNextPoint
        {
            get
            {
                return ResourceManager.GetString("lblNextPoint", resourceCulture);
            }
        }

        public static string lblZumQuiz
        {
            get
            {
                return ResourceManager.GetString("lblZumQuiz", resourceCulture);
            }
        }

        public static string lblQuizError
        {
            get
            {
                return ResourceManager.GetString("lblQuizError", resourceCulture);
            }
        }

        public static string lblSnQuizJagd
        {
            get
            {
                return ResourceManager.GetString("lblSnQuizJagd", resourceCulture);
            }
        }

        public static string lblWeiter
        {
            get
            {
                return ResourceManager.GetString("lblWeiter", resourceCulture);
            }
        }

        public static string lblBestenliste
        {
            get
            {
                return ResourceManager.GetString("lblBestenliste", resourceCulture);
            }
        }

        public static string txtCreateSNProfil
        {
            get
            {
                return ResourceManager.GetString("txtCreateSNProfil", resourceCulture);
            }
        }

        public static string errSelectKategorie
        {
            get
            {
                return ResourceManager.GetString("errSelectKategorie", resourceCulture);
            }
        }

        public static string lblAbgelaufen
        {
            get
            {
                return ResourceManager.GetString("lblAbgelaufen", resourceCulture);
            }
        }

        public static string lblAblaufdatum
        {
            get
            {
                return ResourceManager.GetString("lblAblaufdatum", resourceCulture);
            }
        }

        public static string lblBenutzer
        {
            get
            {
                return ResourceManager.GetString("lblBenutzer", resourceCulture);
            }
        }

        public static string lblScanQrCode
        {
            get
            {
                return ResourceManager.GetString("lblScanQrCode", resourceCulture);
            }
        }

        public static string lblSelectdKategorie
        {
            get
            {
                return ResourceManager.GetString("lblSelectdKategorie", resourceCulture);
            }
        }

        public static string lblStartzeit
        {
            get
            {
                return ResourceManager.GetString("lblStartzeit", resourceCulture);
            }
        }

        public static string lblTransCancel
        {
            get
            {
                return ResourceManager.GetString("lblTransCancel", resourceCulture);
            }
        }

        public static string lblTransStart
        {
            get
            {
                return ResourceManager.GetString("lblTransStart", resourceCulture);
            }
        }

        public static string lblTransStop
        {
            get
            {
                return ResourceManager.GetString("lblTransStop", resourceCulture);
            }
        }

        public static string errorNoConnection
        {
            get
            {
                return ResourceManager.GetString("errorNoConnection", resourceCulture);
            }
        }

        public static string lblRegister
        {
            get
            {
                return ResourceManager.GetString("lblRegister", resourceCulture);
            }
        }

        public static string lblHoehe
        {
            get
            {
                return ResourceManager.GetString("lblHoehe", resourceCulture);
            }
        }

        public static string lblQuelle
        {
            get
            {
                return ResourceManager.GetString("lblQuelle", resourceCulture);
            }
        }

        public static string lblAppOfflineVerwenden
        {
            get
            {
                return ResourceManager.GetString("lblAppOfflineVerwenden", resourceCulture);
            }
        }
        
        public static string lblAppOfflineVerwendenDescription
        {
            get
            {
                return ResourceManager.GetString("lblAppOfflineVerwendenDescription", resourceCulture);
            }
        }

        public static string lblDownloadMapdata
        {
            get
            {
                return ResourceManager.GetString("lblDownloadMapdata", resourceCulture);
            }
        }

        public static string lblSettingsOfflineMode
        {
            get
            {
                return ResourceManager.GetString("lblSettingsOfflineMode", resourceCulture);
            }
        }

        public static string lblKartenDownloadAbort
        {
            get
            {
                return ResourceManager.GetString("lblKartenDownloadAbort", resourceCulture);
            }
        }
        
        public static string lblDownloadStart
        {
            get
            {
                return ResourceManager.GetString("lblDownloadStart", resourceCulture);
            }
        }
        public static string lblLast
        {
            get
            {
                return ResourceManager.GetString("lblLast", resourceCulture);
            }
        }
        
        public static string lblDownloadFinished
        {
            get
            {
                return ResourceManager.GetString("lblDownloadFinished", resourceCulture);
            }
        }

        public static string lblOfflineFotosDownload
        {
            get
            {
                return ResourceManager.GetString("lblOfflineFotosDownload", resourceCulture);
            }
        }

        public static string lblOfflineModeEnabled
        {
            get
            {
                return ResourceManager.GetString("lblOfflineModeEnabled", resourceCulture);
            }
        }

        public static string lblDarkMode
        {
            get
            {
                return ResourceManager.GetString("lblDarkMode", resourceCulture);
            }
        }
        public static string lblZustaendigFuer {
            get {
                return ResourceManager.GetString("lblZustaendigFuer", resourceCulture);
            }
        }

        public static string lblInseratTyp
        {
            get
            {
                return ResourceManager.GetString("lblInseratTyp", resourceCulture);
            }
        }

        public static string lblKontakt {
            get {
                return ResourceManager.GetString("lblKontakt", resourceCulture);
            }
        }

        public static string lblRubrik
        {
            get
            {
                return ResourceManager.GetString("lblRubrik", resourceCulture);
            }
        }

        public static string lblVorstand
        {
            get
            {
                return ResourceManager.GetString("lblVorstand", resourceCulture);
            }
        }

        public static string lblNotavailableStartseite {
            get {
                return ResourceManager.GetString("lblNotavailableStartseite", resourceCulture);
            }
        }
        public static string lblUmkreissuche {
            get {
                return ResourceManager.GetString("lblUmkreissuche", resourceCulture);
            }
        }

        public static string lblPlaceholderAnfrageText {
            get {
                return ResourceManager.GetString("lblPlaceholderAnfrageText", resourceCulture);
            }
        }
        public static string lblWetter
        {
            get
            {
                return ResourceManager.GetString("lblWetter", resourceCulture);
            }
        }

        public static string lblDegreesCelcius
        {
            get
            {
                return ResourceManager.GetString("lblDegreesCelcius", resourceCulture);
            }
        }

        public static string lblMaxTemp
        {
            get
            {
                return ResourceManager.GetString("lblMaxTemp", resourceCulture);
            }
        }

        public static string lblMinTemp
        {
            get
            {
                return ResourceManager.GetString("lblMinTemp", resourceCulture);
            }
        }

        public static string lblSuche
        {
            get
            {
                return ResourceManager.GetString("lblSuche", resourceCulture);
            }
        }

        public static string lblClickToClose {
            get {
                return ResourceManager.GetString("lblClickToClose", resourceCulture);
            }
        }

        public static string lblShowLegend {
            get {
                return ResourceManager.GetString("lblShowLegend", resourceCulture);
            }
        }

        public static string lblSortByDistance {
            get {
                return ResourceManager.GetString("lblSortByDistance", resourceCulture);
            }
        }

        public static string lblVerordnungen {
            get {
                return ResourceManager.GetString("lblVerordnungen", resourceCulture);
            }
        }

        public static string lblGebuehren {
            get {
                return ResourceManager.GetString("lblGebuehren", resourceCulture);
            }
        }

        public static string lblHighlightHeader {
            get {
                return ResourceManager.GetString("lblHighlightHeader", resourceCulture);
            }
        }

        public static string lblWeiterlesen {
            get {
                return ResourceManager.GetString("lblWeiterlesen", resourceCulture);
            }
        }

        public static string lblFilter {
            get {
                return ResourceManager.GetString("lblFilter", resourceCulture);
            }
        }

        public static string lblAnwenden
        {
            get
            {
                return ResourceManager.GetString("lblAnwenden", resourceCulture);
            }
        }
        public static string lblFilterLoeschen
        {
            get
            {
                return ResourceManager.GetString("lblFilterLoeschen", resourceCulture);
            }
        }

        public static string lblAllePushAbonnieren {
            get {
                return ResourceManager.GetString("lblAllePushAbonnieren", resourceCulture);
            }
        }

        public static string lblMinuten {
            get {
                return ResourceManager.GetString("lblMinuten", resourceCulture);
            }
        }

        public static string lblPushEinstellen {
            get {
                return ResourceManager.GetString("lblPushEinstellen", resourceCulture);
            }
        }

        public static string lblStunden {
            get {
                return ResourceManager.GetString("lblStunden", resourceCulture);
            }
        }

        public static string lblVorlauf {
            get {
                return ResourceManager.GetString("lblVorlauf", resourceCulture);
            }
        }

        public static string lblUm {
            get {
                return ResourceManager.GetString("lblUm", resourceCulture);
            }
        }

        public static string lblBluecodeForgotPin {
            get {
                return ResourceManager.GetString("lblBluecodeForgotPin", resourceCulture);
            }
        }
        public static string lblNoReminderSet {
            get {
                return ResourceManager.GetString("lblNoReminderSet", resourceCulture);
            }
        }
        public static string lblNoReminders {
            get {
                return ResourceManager.GetString("lblNoReminders", resourceCulture);
            }
        }

        public static string lblTeilen {
            get {
                return ResourceManager.GetString("lblTeilen", resourceCulture);
            }
        }

        public static string lblFirma {
            get {
                return ResourceManager.GetString("lblFirma", resourceCulture);
            }
        }

        public static string lblShowList {
            get {
                return ResourceManager.GetString("lblShowList", resourceCulture);
            }
        }
        
        public static string lblBluecode {
            get {
                return ResourceManager.GetString("lblBluecode", resourceCulture);
            }
        }

        public static string lblShareFooter {
            get {
                return ResourceManager.GetString("lblShareFooter", resourceCulture);
            }
        }

        public static string lblBluecodeIcon {
            get {
                return ResourceManager.GetString("lblBluecodeIcon", resourceCulture);
            }
        }

        public static string lblStreetPushMuell {
            get {
                return ResourceManager.GetString("lblStreetPushMuell", resourceCulture);
            }
        }

        public static string lblNoSearch {
            get {
                return ResourceManager.GetString("lblNoSearch", resourceCulture);
            }
        }

        public static string lblIntroHilfe {
            get {
                return ResourceManager.GetString("lblIntroHilfe", resourceCulture);
            }
        }

        public static string lblOpenKisokLinkIntro {
            get {
                return ResourceManager.GetString("lblOpenKisokLinkIntro", resourceCulture);
            }
        }

        public static string lblKioskLinkEmailSent {
            get {
                return ResourceManager.GetString("lblKioskLinkEmailSent", resourceCulture);
            }
        }

        public static string lblKioskLinkEmailNotSent {
            get {
                return ResourceManager.GetString("lblKioskLinkEmailNotSent", resourceCulture);
            }
        }

        public static string lblZurueck {
            get {
                return ResourceManager.GetString("lblZurueck", resourceCulture);
            }
        }

        public static string lblAnfahrt {
            get {
                return ResourceManager.GetString("lblAnfahrt", resourceCulture);
            }
        }
        public static string lblCouldNotOpenLinkKiosk {
            get {
                return ResourceManager.GetString("lblCouldNotOpenLinkKiosk", resourceCulture);
            }
        }

        public static string lblCouldNotOpenFile {
            get {
                return ResourceManager.GetString("lblCouldNotOpenFile", resourceCulture);
            }
        }

        public static string lblShowBluecode {
            get {
                return ResourceManager.GetString("lblShowBluecode", resourceCulture);
            }
        }

        public static string lblTransaktionBeendet {
            get {
                return ResourceManager.GetString("lblTransaktionBeendet", resourceCulture);
            }
        }
        public static string lblZumVerein {
            get {
                return ResourceManager.GetString("lblZumVerein", resourceCulture);
            }
        }

        public static string lblVereinsLogoInfo {
            get {
                return ResourceManager.GetString("lblVereinsLogoInfo", resourceCulture);
            }
        }

        public static string lblNews {
            get {
                return ResourceManager.GetString("lblNews", resourceCulture);
            }
        }

        public static string lblVeranstaltungen {
            get {
                return ResourceManager.GetString("lblVeranstaltungen", resourceCulture);
            }
        }

        public static string lblInteresse {
            get {
                return ResourceManager.GetString("lblInteresse", resourceCulture);
            }
        }

        public static string lblListBisDatum {
            get {
                return ResourceManager.GetString("lblListBisDatum", resourceCulture);
            }
        }

        public static string btnConfirmPassword
        {
            get
            {
                return ResourceManager.GetString("btnConfirmPassword", resourceCulture);
            }
        }

        public static string lblNewUser
        {
            get
            {
                return ResourceManager.GetString("lblNewUser", resourceCulture);
            }
        }

        public static string frmAnrede
        {
            get
            {
                return ResourceManager.GetString("frmAnrede", resourceCulture);
            }
        }

        public static string frmBenutzerName
        {
            get
            {
                return ResourceManager.GetString("frmBenutzerName", resourceCulture);
            }
        }

        public static string frmEmailExists
        {
            get
            {
                return ResourceManager.GetString("frmEmailExists", resourceCulture);
            }
        }

        public static string frmFax
        {
            get
            {
                return ResourceManager.GetString("frmFax", resourceCulture);
            }
        }

        public static string frmHnr
        {
            get
            {
                return ResourceManager.GetString("frmHnr", resourceCulture);
            }
        }

        public static string frmHTitel
        {
            get
            {
                return ResourceManager.GetString("frmHTitel", resourceCulture);
            }
        }

        public static string frmLoginTelefon
        {
            get
            {
                return ResourceManager.GetString("frmLoginTelefon", resourceCulture);
            }
        }

        public static string frmMobil
        {
            get
            {
                return ResourceManager.GetString("frmMobil", resourceCulture);
            }
        }

        public static string frmNachname
        {
            get
            {
                return ResourceManager.GetString("frmNachname", resourceCulture);
            }
        }

        public static string frmOrt
        {
            get
            {
                return ResourceManager.GetString("frmOrt", resourceCulture);
            }
        }

        public static string frmPasswordDifferent
        {
            get
            {
                return ResourceManager.GetString("frmPasswordDifferent", resourceCulture);
            }
        }

        public static string frmPasswordToShort
        {
            get
            {
                return ResourceManager.GetString("frmPasswordToShort", resourceCulture);
            }
        }

        public static string frmPlz
        {
            get
            {
                return ResourceManager.GetString("frmPlz", resourceCulture);
            }
        }

        public static string frmStrasse
        {
            get
            {
                return ResourceManager.GetString("frmStrasse", resourceCulture);
            }
        }

        public static string frmVorname
        {
            get
            {
                return ResourceManager.GetString("frmVorname", resourceCulture);
            }
        }

        public static string frmVTitel
        {
            get
            {
                return ResourceManager.GetString("frmVTitel", resourceCulture);
            }
        }

        public static string frmWeb
        {
            get
            {
                return ResourceManager.GetString("frmWeb", resourceCulture);
            }
        }

        public static string frmControlNumberWrong
        {
            get
            {
                return ResourceManager.GetString("frmControlNumberWrong", resourceCulture);
            }
        }
        public static string frmControlNumberInput
        {
            get
            {
                return ResourceManager.GetString("frmControlNumberInput", resourceCulture);
            }
        }

        public static string frmAnredeDamenHerren
        {
            get
            {
                return ResourceManager.GetString("frmAnredeDamenHerren", resourceCulture);
            }
        }

        public static string frmAnredeFamilie
        {
            get
            {
                return ResourceManager.GetString("frmAnredeFamilie", resourceCulture);
            }
        }

        public static string frmAnredeFirma
        {
            get
            {
                return ResourceManager.GetString("frmAnredeFirma", resourceCulture);
            }
        }

        public static string frmAnredeFrau
        {
            get
            {
                return ResourceManager.GetString("frmAnredeFrau", resourceCulture);
            }
        }

        public static string frmAnredeHerr
        {
            get
            {
                return ResourceManager.GetString("frmAnredeHerr", resourceCulture);
            }
        }

        public static string frmAnredeKeineAuswahl
        {
            get
            {
                return ResourceManager.GetString("frmAnredeKeineAuswahl", resourceCulture);
            }
        }

        public static string frmAnredeOrg
        {
            get
            {
                return ResourceManager.GetString("frmAnredeOrg", resourceCulture);
            }
        }

        public static string frmAnredeVerein
        {
            get
            {
                return ResourceManager.GetString("frmAnredeVerein", resourceCulture);
            }
        }

        public static string errUserExists
        {
            get
            {
                return ResourceManager.GetString("errUserExists", resourceCulture);
            }
        }

        public static string errEmailExists
        {
            get
            {
                return ResourceManager.GetString("errEmailExists", resourceCulture);
            }
        }

        public static string errRegisterError
        {
            get
            {
                return ResourceManager.GetString("errRegisterError", resourceCulture);
            }
        }

        public static string lblUberall
        {
            get
            {
                return ResourceManager.GetString("lblUberall", resourceCulture);
            }
        }

        public static string lblBranche
        {
            get
            {
                return ResourceManager.GetString("lblBranche", resourceCulture);
            }
        }

        public static string phName
        {
            get
            {
                return ResourceManager.GetString("phName", resourceCulture);
            }
        }

        public static string phAddress
        {
            get
            {
                return ResourceManager.GetString("phAddress", resourceCulture);
            }
        }

        public static string phTel
        {
            get
            {
                return ResourceManager.GetString("phTel", resourceCulture);
            }
        }

        public static string phEmail
        {
            get
            {
                return ResourceManager.GetString("phEmail", resourceCulture);
            }
        }

        public static string lblGebJahr
        {
            get
            {
                return ResourceManager.GetString("lblGebJahr", resourceCulture);
            }
        }


        public static string lblLoginHinweis
        {
            get
            {
                return ResourceManager.GetString("lblLoginHinweis", resourceCulture);
            }
        }

        public static string errPwdForgotten
        {
            get
            {
                return ResourceManager.GetString("errPwdForgotten", resourceCulture);
            }
        }

        public static string lblPwdForgotten
        {
            get
            {
                return ResourceManager.GetString("lblPwdForgotten", resourceCulture);
            }
        }

        public static string lblUserNameOrEmail
        {
            get
            {
                return ResourceManager.GetString("lblUserNameOrEmail", resourceCulture);
            }
        }

        public static string lblNextEntryKiosk
        {
            get
            {
                return ResourceManager.GetString("lblNextEntryKiosk", resourceCulture);
            }
        }

        public static string lblNimmMichMit
        {
            get
            {
                return ResourceManager.GetString("lblNimmMichMit", resourceCulture);
            }
        }

        public static string lblBarriereFreiheitMode
        {
            get
            {
                return ResourceManager.GetString("lblBarriereFreiheitMode", resourceCulture);
            }
        }

        public static string txtImpressumKiosk
        {
            get
            {
                return ResourceManager.GetString("txtImpressumKiosk", resourceCulture);
            }
        }

        public static string lblKundennummer
        {
            get
            {
                return ResourceManager.GetString("lblKundennummer", resourceCulture);
            }
        }

        public static string lblGeburtsdatum
        {
            get
            {
                return ResourceManager.GetString("lblGeburtsdatum", resourceCulture);
            }
        }

        public static string lblUeberschrift
        {
            get
            {
                return ResourceManager.GetString("lblUeberschrift", resourceCulture);
            }
        }

        public static string lblSeite
        {
            get
            {
                return ResourceManager.GetString("lblSeite", resourceCulture);
            }
        }

        public static string dlgHinweisVereinPush
        {
            get
            {
                return ResourceManager.GetString("dlgHinweisVereinPush", resourceCulture);
            }
        }

        public static string lblHinweisGsVereinFilter
        {
            get
            {
                return ResourceManager.GetString("lblHinweisGsVereinFilter", resourceCulture);
            }
        }

        public static string lblHinweisLogoutConfirm
        {
            get
            {
                return ResourceManager.GetString("lblHinweisLogoutConfirm", resourceCulture);
            }
        }

        public static string lblBarrierefreiheitserklärung
        {
            get
            {
                return ResourceManager.GetString("lblBarrierefreiheitserklärung", resourceCulture);
            }
        }

        public static string lblIntroHilfe1
        {
            get
            {
                return ResourceManager.GetString("lblIntroHilfe1", resourceCulture);
            }
        }

        public static string lblIntroHilfe2
        {
            get
            {
                return ResourceManager.GetString("lblIntroHilfe2", resourceCulture);
            }
        }
        public static string lblIntroHilfe3
        {
            get
            {
                return ResourceManager.GetString("lblIntroHilfe3", resourceCulture);
            }
        }
        public static string lblIntroHilfe4
        {
            get
            {
                return ResourceManager.GetString("lblIntroHilfe4", resourceCulture);
            }
        }
        public static string lblIntroHilfe5
        {
            get
            {
                return ResourceManager.GetString("lblIntroHilfe5", resourceCulture);
            }
        }

        public static string lblDesignModeHell
        {
            get
            {
                return ResourceManager.GetString("lblDesignModeHell", resourceCulture);
            }
        }

        public static string lblDesignModeDunkel
        {
            get
            {
                return ResourceManager.GetString("lblDesignModeDunkel", resourceCulture);
            }
        }

        public static string lblDesignModeAutomatic
        {
            get
            {
                return ResourceManager.GetString("lblDesignModeAutomatic", resourceCulture);
            }
        }

        public static string lblDesign
        {
            get
            {
                return ResourceManager.GetString("lblDesign", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuFavoritenAnzeigen
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuFavoritenAnzeigen", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuZurueckZurGemeinde
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuZurueckZurGemeinde", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuBonuswelt
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuBonuswelt", resourceCulture);
            }
        }

        public static string lblCoupons
        {
            get
            {
                return ResourceManager.GetString("lblCoupons", resourceCulture);
            }
        }

        public static string lblBonusCoinsGesammelt
        {
            get
            {
                return ResourceManager.GetString("lblBonusCoinsGesammelt", resourceCulture);
            }
        }

        public static string lblBonusHierAnmelden
        {
            get
            {
                return ResourceManager.GetString("lblBonusHierAnmelden", resourceCulture);
            }
        }

        public static string lblBonusWelcomeStart
        {
            get
            {
                return ResourceManager.GetString("lblBonusWelcomeStart", resourceCulture);
            }
        }

        public static string lblBonusScanCode
        {
            get
            {
                return ResourceManager.GetString("lblBonusScanCode", resourceCulture);
            }
        }

        public static string lblBonusFilterFavoriten
        {
            get
            {
                return ResourceManager.GetString("lblBonusFilterFavoriten", resourceCulture);
            }
        }

        public static string lblBonusInfoUndHIlfe
        {
            get
            {
                return ResourceManager.GetString("lblBonusInfoUndHIlfe", resourceCulture);
            }
        }

        public static string lblFavoriteGemeindeText
        {
            get
            {
                return ResourceManager.GetString("lblFavoriteGemeindeText", resourceCulture);
            }
        }

        public static string lblFavoriteBonusWorldText
        {
            get
            {
                return ResourceManager.GetString("lblFavoriteBonusWorldText", resourceCulture);
            }
        }


        public static string lblBonusVerfügbareCoupons
        {
            get
            {
                return ResourceManager.GetString("lblBonusVerfügbareCoupons", resourceCulture);
            }
        }

        public static string lblBonusBeschreibung
        {
            get
            {
                return ResourceManager.GetString("lblBonusBeschreibung", resourceCulture);
            }
        }

        public static string lblBonusDisclaimer
        {
            get
            {
                return ResourceManager.GetString("lblBonusDisclaimer", resourceCulture);
            }
        }

        public static string lblBonusAbgelaufen
        {
            get
            {
                return ResourceManager.GetString("lblBonusAbgelaufen", resourceCulture);
            }
        }

        public static string lblBonusDetailCoupon
        {
            get
            {
                return ResourceManager.GetString("lblBonusDetailCoupon", resourceCulture);
            }
        }

        public static string lblBonusDetailCoupons
        {
            get
            {
                return ResourceManager.GetString("lblBonusDetailCoupons", resourceCulture);
            }
        }

        public static string lblBonusGueltigBis
        {
            get
            {
                return ResourceManager.GetString("lblBonusGueltigBis", resourceCulture);
            }
        }

        public static string lblBonusNochVerfuegbar
        {
            get
            {
                return ResourceManager.GetString("lblBonusNochVerfuegbar", resourceCulture);
            }
        }

        public static string lblBonusEinloesbar
        {
            get
            {
                return ResourceManager.GetString("lblBonusEinloesbar", resourceCulture);
            }
        }

        public static string lblBonusAngebote
        {
            get
            {
                return ResourceManager.GetString("lblBonusAngebote", resourceCulture);
            }
        }

        public static string lblBonusPunkte
        {
            get
            {
                return ResourceManager.GetString("lblBonusPunkte", resourceCulture);
            }
        }

        public static string lblBonusRechnungen
        {
            get
            {
                return ResourceManager.GetString("lblBonusRechnungen", resourceCulture);
            }
        }

        public static string lblBonusFlashLightEin
        {
            get
            {
                return ResourceManager.GetString("lblBonusFlashLightEin", resourceCulture);
            }
        }

        public static string lblBonusFlashLightAus
        {
            get
            {
                return ResourceManager.GetString("lblBonusFlashLightAus", resourceCulture);
            }
        }

        public static string lblBonusQrScanFailed
        {
            get
            {
                return ResourceManager.GetString("lblBonusQrScanFailed", resourceCulture);
            }
        }

        public static string lblBonusAktuelleCouponsZeigen
        {
            get
            {
                return ResourceManager.GetString("lblBonusAktuelleCouponsZeigen", resourceCulture);
            }
        }

        public static string lblBonusFavoritCouponHinzugefuegtGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponHinzugefuegtGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusFavoritCouponHinzugefuegtOhneGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponHinzugefuegtOhneGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusCodeScanSuccess
        {
            get
            {
                return ResourceManager.GetString("lblBonusCodeScanSuccess", resourceCulture);
            }
        }

        public static string lblBonusActionSheetBestaetigen
        {
            get
            {
                return ResourceManager.GetString("lblBonusActionSheetBestaetigen", resourceCulture);
            }
        }

        public static string lblBonusActionSheetEinstellungVerwalten
        {
            get
            {
                return ResourceManager.GetString("lblBonusActionSheetEinstellungVerwalten", resourceCulture);
            }
        }

        public static string lblBonusActionSheetPushAktivieren
        {
            get
            {
                return ResourceManager.GetString("lblBonusActionSheetPushAktivieren", resourceCulture);
            }
        }

        public static string lblBonusActionSheetPushInfoConfirmUnternehmen
        {
            get
            {
                return ResourceManager.GetString("lblBonusActionSheetPushInfoConfirmUnternehmen", resourceCulture);
            }
        }

        public static string lblBonusActionSheetPushInfoUnternehmen
        {
            get
            {
                return ResourceManager.GetString("lblBonusActionSheetPushInfoUnternehmen", resourceCulture);
            }
        }
        public static string lblBonusFavoritCouponUnternehmen
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponUnternehmen", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuFavoritenAnzeigenDetail
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuFavoritenAnzeigenDetail", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuBonusweltDetail
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuBonusweltDetail", resourceCulture);
            }
        }

        public static string lblBottomSheetMenuZurueckZurGemeindeDetail
        {
            get
            {
                return ResourceManager.GetString("lblBottomSheetMenuZurueckZurGemeindeDetail", resourceCulture);
            }
        }

        public static string lblBonusCouponEinloesen
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponEinloesen", resourceCulture);
            }
        }

        public static string lblBonusJetztEinloesen
        {
            get
            {
                return ResourceManager.GetString("lblBonusJetztEinloesen", resourceCulture);
            }
        }

        public static string lblBonusCouponTimeInfo
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponTimeInfo", resourceCulture);
            }
        }

        public static string lblBonusCouponEingeloestDialog
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponEingeloestDialog", resourceCulture);
            }
        }

        public static string lblBonusHeroCoinsEingeloest
        {
            get
            {
                return ResourceManager.GetString("lblBonusHeroCoinsEingeloest", resourceCulture);
            }
        }

        public static string lblBonusGueltigFuer
        {
            get
            {
                return ResourceManager.GetString("lblBonusGueltigFuer", resourceCulture);
            }
        }
        public static string lblBonusRabattCode
        {
            get
            {
                return ResourceManager.GetString("lblBonusRabattCode", resourceCulture);
            }
        }

        public static string lblBonusCouponEinloesenShopHinweis
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponEinloesenShopHinweis", resourceCulture);
            }
        }

        public static string lblBonusCouponGueltigFuer
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponGueltigFuer", resourceCulture);
            }
        }

        public static string lblBonusWalletCouponHeader
        {
            get
            {
                return ResourceManager.GetString("lblBonusWalletCouponHeader", resourceCulture);
            }
        }

        public static string lblBonusCancelCoupon
        {
            get
            {
                return ResourceManager.GetString("lblBonusCancelCoupon", resourceCulture);
            }
        }

        public static string lblBonusCancelCouponMessage
        {
            get
            {
                return ResourceManager.GetString("lblBonusCancelCouponMessage", resourceCulture);
            }
        }

        public static string lblBonusweltPushHeader
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltPushHeader", resourceCulture);
            }
        }
        public static string lblVereinePushHeader
        {
            get
            {
                return ResourceManager.GetString("lblVereinePushHeader", resourceCulture);
            }
        }

        public static string lblPushCoupons
        {
            get
            {
                return ResourceManager.GetString("lblPushCoupons", resourceCulture);
            }
        }

        public static string lblPushNews
        {
            get
            {
                return ResourceManager.GetString("lblPushNews", resourceCulture);
            }
        }

        public static string lblPushVeranstaltungen
        {
            get
            {
                return ResourceManager.GetString("lblPushVeranstaltungen", resourceCulture);
            }
        }

        public static string lblPushZumUnternehmen
        {
            get
            {
                return ResourceManager.GetString("lblPushZumUnternehmen", resourceCulture);
            }
        }

        public static string lblBonusweltKachel
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltKachel", resourceCulture);
            }
        }

        public static string lblBonusWalletCoinsGesammelt
        {
            get
            {
                return ResourceManager.GetString("lblBonusWalletCoinsGesammelt", resourceCulture);
            }
        }

        public static string lblBonusWalletCouponsHeader
        {
            get
            {
                return ResourceManager.GetString("lblBonusWalletCouponsHeader", resourceCulture);
            }
        }

        public static string lblBonusWalletRechnungenHeader
        {
            get
            {
                return ResourceManager.GetString("lblBonusWalletRechnungenHeader", resourceCulture);
            }
        }
        public static string lblBonusWalletCoinGesammelt
        {
            get
            {
                return ResourceManager.GetString("lblBonusWalletCoinGesammelt", resourceCulture);
            }
        }

        public static string lblBonusFavoritCouponUnternehmenEntfernt
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponUnternehmenEntfernt", resourceCulture);
            }
        }

        public static string lblBonusFavoritCouponEntferntGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponEntferntGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusFavoritCouponEntferntOhneGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritCouponEntferntOhneGelbeseite", resourceCulture);
            }
        }
        public static string lblBonusHierMitmachen
        {
            get
            {
                return ResourceManager.GetString("lblBonusHierMitmachen", resourceCulture);
            }
        }

        public static string frmBonusTeilnahmebedingungError
        {
            get
            {
                return ResourceManager.GetString("frmBonusTeilnahmebedingungError", resourceCulture);
            }
        }

        public static string lblBonusJetztMitmachen
        {
            get
            {
                return ResourceManager.GetString("lblBonusJetztMitmachen", resourceCulture);
            }
        }

        public static string lblBonusMitmachenSuccess
        {
            get
            {
                return ResourceManager.GetString("lblBonusMitmachenSuccess", resourceCulture);
            }
        }

        public static string lblBonusZustimmungBonusInfo
        {
            get
            {
                return ResourceManager.GetString("lblBonusZustimmungBonusInfo", resourceCulture);
            }
        }

        public static string lblBonusZustimmungBonusProgramHeader
        {
            get
            {
                return ResourceManager.GetString("lblBonusZustimmungBonusProgramHeader", resourceCulture);
            }
        }

        public static string lblBonusZustimmungTeilnahme
        {
            get
            {
                return ResourceManager.GetString("lblBonusZustimmungTeilnahme", resourceCulture);
            }
        }

        public static string frmErrorEmail
        {
            get
            {
                return ResourceManager.GetString("frmErrorEmail", resourceCulture);
            }
        }

        public static string frmErrorRequiredField
        {
            get
            {
                return ResourceManager.GetString("frmErrorRequiredField", resourceCulture);
            }
        }

        public static string frmErrorTelNumber
        {
            get
            {
                return ResourceManager.GetString("frmErrorTelNumber", resourceCulture);
            }
        }

        public static string frmErrorWeb
        {
            get
            {
                return ResourceManager.GetString("frmErrorWeb", resourceCulture);
            }
        }

        public static string lblLogoutConfirm
        {
            get
            {
                return ResourceManager.GetString("lblLogoutConfirm", resourceCulture);
            }
        }

        public static string lblBonusBenutzerGesperrtMeldung
        {
            get
            {
                return ResourceManager.GetString("lblBonusBenutzerGesperrtMeldung", resourceCulture);
            }
        }

        public static string lblBonusSupportKontaktieren
        {
            get
            {
                return ResourceManager.GetString("lblBonusSupportKontaktieren", resourceCulture);
            }
        }

        public static string lblAb
        {
            get
            {
                return ResourceManager.GetString("lblAb", resourceCulture);
            }
        }

        public static string lblDatumWaehlen
        {
            get
            {
                return ResourceManager.GetString("lblDatumWaehlen", resourceCulture);
            }
        }

        public static string lblDay
        {
            get
            {
                return ResourceManager.GetString("lblDay", resourceCulture);
            }
        }

        public static string lblMonth
        {
            get
            {
                return ResourceManager.GetString("lblMonth", resourceCulture);
            }
        }

        public static string lblLoginGemeindeValvolioHinweis
        {
            get
            {
                return ResourceManager.GetString("lblLoginGemeindeValvolioHinweis", resourceCulture);
            }
        }

        public static string lblBonusCouponGuelitgDatum
        {
            get
            {
                return ResourceManager.GetString("lblBonusCouponGuelitgDatum", resourceCulture);
            }
        }

        public static string lblBonusweltUnternehmen
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltUnternehmen", resourceCulture);
            }
        }

        public static string lblBonusweltRegistrierkassaQRScanner
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltRegistrierkassaQRScanner", resourceCulture);
            }
        }

        public static string lblBonusweltRegistrierkassennummer
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltRegistrierkassennummer", resourceCulture);
            }
        }

        public static string lblBonusweltSchluessel
        {
            get
            {
                return ResourceManager.GetString("lblBonusweltSchluessel", resourceCulture);
            }
        }

        public static string lblDebugLogs
        {
            get
            {
                return ResourceManager.GetString("lblDebugLogs", resourceCulture);
            }
        }

        public static string lblRegisterBonuswelt
        {
            get
            {
                return ResourceManager.GetString("lblRegisterBonuswelt", resourceCulture);
            }
        }

        public static string lblBonusNichtEinloesbar
        {
            get
            {
                return ResourceManager.GetString("lblBonusNichtEinloesbar", resourceCulture);
            }
        }

        public static string lblBonusNichtGenuegendPunkte
        {
            get
            {
                return ResourceManager.GetString("lblBonusNichtGenuegendPunkte", resourceCulture);
            }
        }


        public static string lblBonusVerlassen
        {
            get
            {
                return ResourceManager.GetString("lblBonusVerlassen", resourceCulture);
            }
        }
        public static string lblBonusVerlassenConfirm
        {
            get
            {
                return ResourceManager.GetString("lblBonusVerlassenConfirm", resourceCulture);
            }
        }
        public static string lblBonusVerlassenHinweis
        {
            get
            {
                return ResourceManager.GetString("lblBonusVerlassenHinweis", resourceCulture);
            }
        }

        public static string lblKontrollnummer
        {
            get
            {
                return ResourceManager.GetString("lblKontrollnummer", resourceCulture);
            }
        }

        public static string lblTalberexWorldText
        {
            get
            {
                return ResourceManager.GetString("lblTalberexWorldText", resourceCulture);
            }
        }

        public static string lblSpeichern
        {
            get
            {
                return ResourceManager.GetString("lblSpeichern", resourceCulture);
            }
        }

        public static string lblBenutzerdatenAendern
        {
            get
            {
                return ResourceManager.GetString("lblBenutzerdatenAendern", resourceCulture);
            }
        }

        public static string lblChangePassword
        {
            get
            {
                return ResourceManager.GetString("lblChangePassword", resourceCulture);
            }
        }

        public static string lblPasswordChangeSuccess
        {
            get
            {
                return ResourceManager.GetString("lblPasswordChangeSuccess", resourceCulture);
            }
        }

        public static string lblPasswordChangeError
        {
            get
            {
                return ResourceManager.GetString("lblPasswordChangeError", resourceCulture);
            }
        }

        public static string lblPasswordChangeSuccessWithHint
        {
            get
            {
                return ResourceManager.GetString("lblPasswordChangeSuccessWithHint", resourceCulture);
            }
        }

        public static string lblBonusCodeScannen
        {
            get
            {
                return ResourceManager.GetString("lblBonusCodeScannen", resourceCulture);
            }
        }

        public static string lblBonusCopy
        {
            get
            {
                return ResourceManager.GetString("lblBonusCopy", resourceCulture);
            }
        }

        public static string lblBonusCopyClipboardText
        {
            get
            {
                return ResourceManager.GetString("lblBonusCopyClipboardText", resourceCulture);
            }
        }

        public static string lblBonusCopyClipboardTextCode
        {
            get
            {
                return ResourceManager.GetString("lblBonusCopyClipboardTextCode", resourceCulture);
            }
        }

        public static string lblBonusDeinEinladungsCode
        {
            get
            {
                return ResourceManager.GetString("lblBonusDeinEinladungsCode", resourceCulture);
            }
        }

        public static string lblBonusEinladungsCode
        {
            get
            {
                return ResourceManager.GetString("lblBonusEinladungsCode", resourceCulture);
            }
        }

        public static string lblBonusEinladungsCodeInfo
        {
            get
            {
                return ResourceManager.GetString("lblBonusEinladungsCodeInfo", resourceCulture);
            }
        }

        public static string lblBonusEinloesen
        {
            get
            {
                return ResourceManager.GetString("lblBonusEinloesen", resourceCulture);
            }
        }

        public static string lblBonusFreundeWerben
        {
            get
            {
                return ResourceManager.GetString("lblBonusFreundeWerben", resourceCulture);
            }
        }

        public static string lblBonusGetHeroPoints
        {
            get
            {
                return ResourceManager.GetString("lblBonusGetHeroPoints", resourceCulture);
            }
        }

        public static string lblBonusHinweisDeinFreund
        {
            get
            {
                return ResourceManager.GetString("lblBonusHinweisDeinFreund", resourceCulture);
            }
        }

        public static string lblBonusHinweisFreundWerben
        {
            get
            {
                return ResourceManager.GetString("lblBonusHinweisFreundWerben", resourceCulture);
            }
        }

        public static string lblBonusWirbDeineFreunde
        {
            get
            {
                return ResourceManager.GetString("lblBonusWirbDeineFreunde", resourceCulture);
            }
        }
        public static string actionTicket
        {
            get
            {
                return ResourceManager.GetString("actionTicket", resourceCulture);
            }
        }
        public static string lblGemeindeKarteWorld
        {
            get
            {
                return ResourceManager.GetString("lblGemeindeKarteWorld", resourceCulture);
            }
        }

        public static string lblAnmelden
        {
            get
            {
                return ResourceManager.GetString("lblAnmelden", resourceCulture);
            }
        }

        public static string lblBonusFavoritStempelpassEntferntGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritStempelpassEntferntGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusFavoritStempelpassEntferntOhneGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritStempelpassEntferntOhneGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusFavoritStempelpassHinzugefuegtGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritStempelpassHinzugefuegtGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusFavoritStempelpassHinzugefuegtOhneGelbeseite
        {
            get
            {
                return ResourceManager.GetString("lblBonusFavoritStempelpassHinzugefuegtOhneGelbeseite", resourceCulture);
            }
        }

        public static string lblBonusStempelpassSammeln
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassSammeln", resourceCulture);
            }
        }

        public static string lblBonusStempelpassEinloesen
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassEinloesen", resourceCulture);
            }
        }

        public static string lblBonusStempelGesammelt
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelGesammelt", resourceCulture);
            }
        }

        public static string lblBonusStempel
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempel", resourceCulture);
            }
        }

        public static string lblBonusStempelBenoetigt
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelBenoetigt", resourceCulture);
            }
        }

        public static string lblBonusStempelpassNichtEinloesbar
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassNichtEinloesbar", resourceCulture);
            }
        }

        public static string lblBonusStempelpassTimeInfo
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassTimeInfo", resourceCulture);
            }
        }

        public static string lblBonusStempelpassGueltigFuer
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassGueltigFuer", resourceCulture);
            }
        }

        public static string lblBonusCancelStempelpassMessage
        {
            get
            {
                return ResourceManager.GetString("lblBonusCancelStempelpassMessage", resourceCulture);
            }
        }

        public static string lblBonusStempelpassEingeloestDialog
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassEingeloestDialog", resourceCulture);
            }
        }

        public static string lblBonusStempelEingeloest
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelEingeloest", resourceCulture);
            }
        }

        public static string lblBonusStempelpassGuelitgDatum
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassGuelitgDatum", resourceCulture);
            }
        }

        public static string lblBonusStempelpassEinloesenShopHinweis
        {
            get
            {
                return ResourceManager.GetString("lblBonusStempelpassEinloesenShopHinweis", resourceCulture);
            }
        }

        public static string lblBonusCancelStempelpass
        {
            get
            {
                return ResourceManager.GetString("lblBonusCancelStempelpass", resourceCulture);
            }
        }

        public static string lblBonusAktuellePraemien
        {
            get
            {
                return ResourceManager.GetString("lblBonusAktuellePraemien", resourceCulture);
            }
        }

        public static string lblBonusScanQrAndCollectStamps
        {
            get
            {
                return ResourceManager.GetString("lblBonusScanQrAndCollectStamps", resourceCulture);
            }
        }

        public static string AntragKontaktperson {
            get {
                return ResourceManager.GetString("AntragKontaktperson", resourceCulture);
            }
        }
        
        public static string AntragKontaktpersonPlatzhalter {
            get {
                return ResourceManager.GetString("AntragKontaktpersonPlatzhalter", resourceCulture);
            }
        }
        
        public static string UserDataViewTitle {
            get {
                return ResourceManager.GetString("UserDataViewTitle", resourceCulture);
            }
        }
        
        public static string UserlogViewTitle {
            get {
                return ResourceManager.GetString("UserlogViewTitle", resourceCulture);
            }
        }
        
        public static string btnAnrede_2 {
            get {
                return ResourceManager.GetString("btnAnrede_2", resourceCulture);
            }
        }
        
        public static string btnAnrede_3 {
            get {
                return ResourceManager.GetString("btnAnrede_3", resourceCulture);
            }
        }
        
        public static string btnOpenBonusData {
            get {
                return ResourceManager.GetString("btnOpenBonusData", resourceCulture);
            }
        }
        
        public static string contactActionDialogMessage {
            get {
                return ResourceManager.GetString("contactActionDialogMessage", resourceCulture);
            }
        }
        
        public static string fileActionDialogMessage {
            get {
                return ResourceManager.GetString("fileActionDialogMessage", resourceCulture);
            }
        }
        
        public static string frmAlreadyRegisteredUserDataTitle {
            get {
                return ResourceManager.GetString("frmAlreadyRegisteredUserDataTitle", resourceCulture);
            }
        }
        
        public static string frmBonusAcceptAndParticipate {
            get {
                return ResourceManager.GetString("frmBonusAcceptAndParticipate", resourceCulture);
            }
        }
        
        public static string frmBonusJoinBonusWorld {
            get {
                return ResourceManager.GetString("frmBonusJoinBonusWorld", resourceCulture);
            }
        }
        
        public static string frmChangePwd {
            get {
                return ResourceManager.GetString("frmChangePwd", resourceCulture);
            }
        }
        
        public static string frmEnterPassword {
            get {
                return ResourceManager.GetString("frmEnterPassword", resourceCulture);
            }
        }
        
        public static string frmEnterUserName {
            get {
                return ResourceManager.GetString("frmEnterUserName", resourceCulture);
            }
        }
        
        public static string frmPasswordConfirm {
            get {
                return ResourceManager.GetString("frmPasswordConfirm", resourceCulture);
            }
        }
        
        public static string frmSave {
            get {
                return ResourceManager.GetString("frmSave", resourceCulture);
            }
        }
        
        public static string lblBonusDownloadWebbrowser {
            get {
                return ResourceManager.GetString("lblBonusDownloadWebbrowser", resourceCulture);
            }
        }
        
        public static string lblBonusDownloadWebbrowserLink {
            get {
                return ResourceManager.GetString("lblBonusDownloadWebbrowserLink", resourceCulture);
            }
        }
        
        public static string lblBuchungstornierungBestätigung {
            get {
                return ResourceManager.GetString("lblBuchungstornierungBestätigung", resourceCulture);
            }
        }
        
        public static string lblBuchungstornierungFehler {
            get {
                return ResourceManager.GetString("lblBuchungstornierungFehler", resourceCulture);
            }
        }
        
        public static string lblBuchungstornierungNo {
            get {
                return ResourceManager.GetString("lblBuchungstornierungNo", resourceCulture);
            }
        }
        
        public static string lblBuchungstornierungYes {
            get {
                return ResourceManager.GetString("lblBuchungstornierungYes", resourceCulture);
            }
        }
        
        public static string lblClear {
            get {
                return ResourceManager.GetString("lblClear", resourceCulture);
            }
        }
        
        public static string lblErrorNoNetworkText {
            get {
                return ResourceManager.GetString("lblErrorNoNetworkText", resourceCulture);
            }
        }
        
        public static string lblErrorNoNetworkTitle {
            get {
                return ResourceManager.GetString("lblErrorNoNetworkTitle", resourceCulture);
            }
        }
        
        public static string lblFax {
            get {
                return ResourceManager.GetString("lblFax", resourceCulture);
            }
        }
        
        public static string lblHnr {
            get {
                return ResourceManager.GetString("lblHnr", resourceCulture);
            }
        }
        
        public static string lblHtitel {
            get {
                return ResourceManager.GetString("lblHtitel", resourceCulture);
            }
        }
        
        public static string lblMobil {
            get {
                return ResourceManager.GetString("lblMobil", resourceCulture);
            }
        }
        
        public static string lblNFCDeaktiviert {
            get {
                return ResourceManager.GetString("lblNFCDeaktiviert", resourceCulture);
            }
        }
        
        public static string lblNname {
            get {
                return ResourceManager.GetString("lblNname", resourceCulture);
            }
        }
        
        public static string lblOk {
            get {
                return ResourceManager.GetString("lblOk", resourceCulture);
            }
        }
        
        public static string lblPassword {
            get {
                return ResourceManager.GetString("lblPassword", resourceCulture);
            }
        }
        
        public static string lblPlz {
            get {
                return ResourceManager.GetString("lblPlz", resourceCulture);
            }
        }
        
        public static string lblPromotionCode {
            get {
                return ResourceManager.GetString("lblPromotionCode", resourceCulture);
            }
        }
        
        public static string lblReferralCode {
            get {
                return ResourceManager.GetString("lblReferralCode", resourceCulture);
            }
        }
        
        public static string lblServerConnectionError {
            get {
                return ResourceManager.GetString("lblServerConnectionError", resourceCulture);
            }
        }
        
        public static string lblTel {
            get {
                return ResourceManager.GetString("lblTel", resourceCulture);
            }
        }
        
        public static string lblUserDataClickHint {
            get {
                return ResourceManager.GetString("lblUserDataClickHint", resourceCulture);
            }
        }
        
        public static string lblUserName {
            get {
                return ResourceManager.GetString("lblUserName", resourceCulture);
            }
        }
        
        public static string lblVname {
            get {
                return ResourceManager.GetString("lblVname", resourceCulture);
            }
        }
        
        public static string lblVtitel {
            get {
                return ResourceManager.GetString("lblVtitel", resourceCulture);
            }
        }
        
        public static string lblWeb {
            get {
                return ResourceManager.GetString("lblWeb", resourceCulture);
            }
        }
        
        public static string msgNFCDeaktiviert {
            get {
                return ResourceManager.GetString("msgNFCDeaktiviert", resourceCulture);
            }
        }
        
        public static string shareAttachmentHeader {
            get {
                return ResourceManager.GetString("shareAttachmentHeader", resourceCulture);
            }
        }
        
        public static string shareContactHeader {
            get {
                return ResourceManager.GetString("shareContactHeader", resourceCulture);
            }
        }
        
        public static string shareLinkButton {
            get {
                return ResourceManager.GetString("shareLinkButton", resourceCulture);
            }
        }
        
        public static string shareLinkSubject {
            get {
                return ResourceManager.GetString("shareLinkSubject", resourceCulture);
            }
        }
        
        public static string shareRealEstateHeader {
            get {
                return ResourceManager.GetString("shareRealEstateHeader", resourceCulture);
            }
        }
        
        public static string shareVehicleHeader {
            get {
                return ResourceManager.GetString("shareVehicleHeader", resourceCulture);
            }
        }
        
        public static string txtAblageDownload {
            get {
                return ResourceManager.GetString("txtAblageDownload", resourceCulture);
            }
        }
        
        public static string txtmorescreen {
            get {
                return ResourceManager.GetString("txtmorescreen", resourceCulture);
            }
        }
        
        public static string urlActionDialogMessage {
            get {
                return ResourceManager.GetString("urlActionDialogMessage", resourceCulture);
            }
        }
        
    }
}
