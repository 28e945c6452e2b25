using gem2go.data;
using gem2go.data.sql;
using System;
using Xamarin.Forms;

namespace Gem2Go
{
    public class LoadBottomInfoSheetEventArgs : EventArgs
    {
        public Status EStatus { get; set; }
        public enum Status
        {
            Green, Red, Lila
        }
        public bool AutoHide { get; set; }
        public string Meldung { get; set; }
        public string FAMeldungIcon { get; set; }

        public View Content { get; set; }
    }

    internal class LoadContentByUrlEventArgs : EventArgs
    {
        public string Url{ get; set; }


    }
    public class LoadContentEventArgs : EventArgs
    {
        public enum SwitchTarget
        {
            MenuView,
            GenericView,
            MapView,
            WikitudeView,
            FullscreenFotoView,
            Intro,
            HelpOverlay,
            GemeindeManage,
            QrScanner,
            MySettings,
            Gem2GoImpressum,
            SprachenVerwalten,
            RatingOverlay,
            KioskView,
            Settings,
            ListMap,
            BlueCodePinView,
            BlueCodeCardView,
            BarriereFreiheitsView,
            BarriereFreiheitsDokument,
            ReloadStatusBar,
            DoNothing, Back, Busy, LogIn, More, Bonus, Unternehmen, DefaultSettings, ClearAll, Welcome,
            Menu = MenuView, QRActionSheet = QrScanner
        }

        /// <summary>
        /// Tells the ContentPageManager, what view should be loaded
        /// </summary>
        public SwitchTarget Target { get; set; }
        /// <summary>
        /// The fields below are filled in only for the Target that needs them; each consumer reads
        /// just the ones relevant to its view.
        /// </summary>
        public itemBase SourceItemData { get; set; }
        public mapViewData MapData { get; set; }

        public Gem2GoHttpConnection.Gem2GoFunktion TargetFunktion { get; set; }
        public Gem2GoHttpConnection.Gem2GoFunktion RedirectFunktion { get; set; }

        public int KachelPosition { get; set; }

        ///Wird verwendet bei SwitchTargetSenderFiles.MenuView um zu wissen wie der Oberpunkt heisst (Neuigkeiten, Schauen,...)
        ///Und bei SwitchTargetSenderFiles.Map (ListMap für Adresssuche) um die dazugehörigen Typen zu kennen für die Suche, wenn noch keine Adresse gefunden wurde
        public int TypId { get; set; }

        /// <summary>
        /// A string holding several type ids, unlike the single TypId above.
        /// </summary>
        public string TypeIds { get; set; }

        public int LebenslageTypId { get; set; }
        public string LebenslagePageLk { get; set; }
        public string LebenslagePageContentId { get; set; }

        /// <summary>
        /// Wird für opencachedata verwendet (Wo ist was)....
        /// </summary>
        public Guid KachelGid { get; set; }

        /// <summary>
        /// Wird für opencachedata verwendet (Wo ist was)....
        /// </summary>
        public int KachelId { get; set; }

        public bool Schnitzeljagd { get; set; } = false;

        /// <summary>
        /// 0 geht immer vom Root aus, ansonsten kann man übergeben von welcher onr es aus ist
        /// </summary>
        public int SenderOnr { get; set; }

        public string InstanceId { get; set; }

        /// <summary>
        /// Forms viewobj onr, um filtervorschläge zu übergeben! -1 wenn nicht vorhanden
        /// </summary>
        public int HnrId { get; set; }
        public bool ShowAdditionalFilter { get; set; }
        public int ProviderId { get; set; }
        public string PCardId { get; set; }
        public itemBase SenderItem { get; set; }
        public string Value { get; set; }
        public int Id { get; set; }
        public bool ForceLoadNextTime { get; set; }
    }
}
