/*
 * Defines the SQLite row for one stored setting and the enum of names a setting can be stored
 * under. A row is told apart by Gnr, Typ and Onr. Its value sits in Wert as text, so callers
 * convert it to and from the type they need. Several enum members are aliases that take another
 * member's value, which is how two names come to mean one setting.
 */
using SQLite;

namespace gem2go.data.sql
{
    /// <summary>One stored setting: key Typ (a SettingType name, or a push setting of object Onr) per municipality Gnr (0 = global).</summary>
    public class userSetting
    {
        /// <summary>
        /// Members without an explicit value are numbered from 0 in declaration order, each one
        /// more than the last. An alias copies its target's number, so TalberexAuthToken ==
        /// GsnrMobileApiClientToken is true and a switch cannot list both as cases.
        /// </summary>
        public enum SettingType
        {
            ApiUserInitialized, AppFontSizeFaktor, AppLanguage, AppUserEmail, AppUserNickName, BLUECODE_FIRST_START,
            BackgroungTask_Beacon, BlueCodeIntroShown, BluecodeDisabled, BonsWeltFilterGemeinde, BonusGewinnspielFilterGemeinde,
            BonusPromotion, BonusPromotionId, BonusQrPromo, BonusQrPromotionId, CalendarId, ConfigWorldGnr, Date1,
            DateTimeAppLogin, Daten_Aktualisierung_Letzten_Datenabgleich, DefaultFavoritenGemeinde, DefaultGemeindeFilterCode,
            DesignMode, DeviceId, DistanceConfirmAsked, EmergoMobilePCardMode, EnableCacheReviews, EventGemeindeNr,
            FavoritenFilterGemeinde, FavouritesLastChanged, FilterGemeinde, FilterGemeindeGnr, ForceGpsSearch,
            Gem2GoAppDeviceID, Gem2GoAppDeviceIDUpdated, GemCloudTeilnehmerId, GemCloudTeilnehmerName, GemeindeID,
            GemeindeNr, GemeindeProducts, GotItAR, GsnrMobileApiClientId, GsnrMobileApiClientRfid, GsnrMobileApiClientToken,
            GsnrMobileApiClientTokenExpiryDate, GsnrMobileApiDeviceId, GsnrMobileApiDeviceName, Handle, HomeGnr, InfosRatingCriterias_CriteriaIds,
            InfosRatingCriterias_CriteriaNames, InfosRatingCriterias_GroupIds, KalenderFilter, KioskGemeindeNummer,
            LastGemeindeFilter, LastSchnitzelJagdMpass, LastSchnitzelJagdMuser, LastTypoID, LastUsedActiveGemeindeFilter,
            LastUsedAnzeigeTypFilter, LastUsedCalendar, LastUsedGemeindeFilter, LastUsedGemeindeInList, LastUsedGnrForFav,
            LastUsedKategorieFilter, LastUsedParentGemeindeFilter, LastUsedRubrikFilter, LastUsedZeitungFilter, LetzteGemeindeFilter,
            ListGemeindeSelectedGnr, LocationNearestGemeinde, Map, MapStyleType, MapsAskForGpsPosition, MobileUpdateGemeindeList,
            MyGemeinden_LaskUsedGnr, NNotificationSetting, NaechsteGemeinde, NewMessage, NewsNotificationMaxIfVersion,
            OfflineMapDownload, OfflineMode, OverlayAnzeigen, OverlayListGemeindeSelectedGnr, OverlayRatingAnzeigen,
            PreloadCacheAll, ProperrtyChosen, PushEnabled, PushQuestionAsked, RatingOverlayAktionCount,
            RatingOverlayAutoShow, RatingOverlayResetCount, STEIDFORDETAILPUSH, SchnitzelJagdMaxEnd, SchnitzelJagdPunkte,
            SendeNotificationSetting, ShellGnr, ShowBluecode, StreetListHnrOnr, StreetListOnr,
            Text1, Text2, TrackingIOS144, TrakingFirstUse2401, UseCache, UserAuthAlter, UserAuthTyp, UserId,
            UserSettingLastMapDownload, UserSettingOnrCustomKiosk, VereinUrl, appRatingHistoryPageCounter,
            authSettingsAge, authSettingsGastTyp, authSettingsGender,
            /// <summary>
            /// eMail and email are two members with their own numbers that differ only in letter
            /// case, so a lookup that ignores case cannot tell them apart.
            /// </summary>
            authSettingsValidated, dtLastCleaningQuestion, eMail, email, fontSkale, functionVersion, gem2go_gnr, gemeindeFavoriteLastOpen,
            iDashDashboardOnrGnrWeather, initialGemeinde, isBeaconEnabled, kioskGnr, lastFundamtUmkreis,
            lastSelecteedNewsGemeinde, lastUsedGemeindeFilter, lastUsedGnr, lastVAFilter, letzteGemeindeIdFilter, letzteMitteilung,
            mapType, meineGemeindeNr, name, newsListOnrGnr, profilAT, profileAnschrift, profileEmail, profileVorname,
            ratingShowTimeStamp, selectedGemeinde, selectedKiosk, selectedUser, selectedUserSalt, token, ui_language,
            unicornGewinnspielComplete, userRated, gemeindeCustomBackground, gemeindeAdministratoren, gemeindebeauftragte,
            // The rating overlay's starts, "later" and "rate", and the theme of the app settings, are read under these names
            appRatingHistoryRun = RatingOverlayAktionCount, appRatingNextTimestamp = ratingShowTimeStamp, appRatingEnabled = userRated, Theme = DesignMode,
            // the kiosk player's number that setKioskPlayer answers is read as the custom kiosk's
            kioskStatus = UserSettingOnrCustomKiosk,
            // The Talberex sign-in is written under these names and read under the Gsnr/Emergo ones: one setting each
            TalberexAuthToken = GsnrMobileApiClientToken, Talberex_AuthToken = GsnrMobileApiClientToken, TalberexClientId = GsnrMobileApiClientId,
            /// <summary>
            /// When several names share a value, Enum.ToString returns one of them without saying
            /// which. So a Typ built from ToString() of an alias may carry the target's name
            /// instead.
            /// </summary>
            TalberexDeviceId = GsnrMobileApiDeviceId, TalberexDeviceName = GsnrMobileApiDeviceName, TalberexIsPCard = EmergoMobilePCardMode,
            TalberexRfId = GsnrMobileApiClientRfid, TalberexTokenExpiration = GsnrMobileApiClientTokenExpiryDate
        }

        /// <summary>
        /// Assigned by SQLite on insert; it identifies the row, not the setting.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        /// <summary>
        /// The index is not unique, so many rows may share a Gnr, and nothing here stops a Gnr, Typ
        /// and Onr combination from being stored twice. Callers must look a setting up before
        /// inserting it.
        /// </summary>
        [Indexed]
        public int Gnr { get; set; }
        public string Typ { get; set; }
        /// <summary>
        /// Stored as a string, unlike the int Gnr, so an object number must be turned into text the
        /// same way on write and on lookup.
        /// </summary>
        public string Onr { get; set; }
        /// <summary>
        /// Every value is kept as text, so numbers, flags and dates are parsed back by whoever
        /// reads them.
        /// </summary>
        public string Wert { get; set; }
    }
}
