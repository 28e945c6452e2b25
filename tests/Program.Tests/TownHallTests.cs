using Xunit;

namespace Program.Tests
{
    // The town-hall and tourism tiles, each opened by its deep link after choosing Musterdorf.
    public class TownHallTests : PhoneTest
    {
        string OpenTile(string funktion)
        {
            ChooseMusterdorf();
            Phone.Open("gem2go12de://home?gnr=12345&category=" + funktion);
            return Screen();
        }

        // Rates the viewpoint on its review page with two stars and a text.
        void RateTheViewpoint(string text)
        {
            OpenTile("POIFromSOLNOREN");
            Tap("Aussichtspunkte");
            Tap("Aussichtswarte Kogelberg");
            Tap("[icon f005]");
            TapFirst("☆");
            Assert.True(Phone.Type("[editor]", text));
            Tap("frmSend");
            Tap("btnYes");
            Tap("btnOk");
        }

        // Each notice with the day it was posted.
        [Fact]
        public void NoticeBoardListsTheNotices()
        {
            var screen = OpenTile("ListOffiziellTafel");
            Assert.Contains("Kundmachung Gemeinderatssitzung", screen);
            Assert.Contains("lblAmtstafelAushangVom 09.12.2026", screen);
        }

        [Fact]
        public void CommitteeDatesAreListed() => Assert.Contains("Sitzung des Gemeinderates", OpenTile("ListKategorieGremien"));

        [Fact]
        public void CouncilCommitteesAndOfficialsAreListed()
        {
            Assert.Contains("Gemeinderat", OpenTile("ListGremien"));
            Tap("[icon f0c9]");
            Tap("Gemeindeführung");
            Assert.Contains("Bürgermeisterin", Screen());
        }

        // The minutes show the day of their meeting.
        [Fact]
        public void MinutesShowTheirDate()
        {
            OpenTile("ListSitzungsprotokoll");
            Tap("Protokoll Gemeinderat November 2026");
            Assert.Contains("lblDatum: 26.11.2026", Screen());
        }

        [Fact]
        public void PersonCardCallsAndMails()
        {
            OpenTile("ListPersonen");
            Tap("Mag. Maria Leitner");
            Tap("[icon f095]");
            Tap("[icon f0e0]");
            Assert.Contains("dialer: +4372001000", Phone.Printed);
            Assert.Contains("mail: buergermeisterin@musterdorf.example", Phone.Printed);
        }

        [Fact]
        public void DepartmentsAreListed() => Assert.Contains("Bauamt", OpenTile("ListVeranstaltung"));

        [Fact]
        public void OfficeHoursAreShown() => Assert.Contains("Bürgerservice", OpenTile("Sprechzeiten"));

        [Fact]
        public void FeesAreListed() => Assert.Contains("Kanalbenützungsgebühr", OpenTile("ListGebuehren"));

        [Fact]
        public void RegulationsAreListed() => Assert.Contains("Hundehalteverordnung", OpenTile("ListVerordnungen"));

        [Fact]
        public void ProceduresAreListed() => Assert.Contains("Hauptwohnsitz anmelden", OpenTile("AmtswegeListeAll"));

        [Fact]
        public void EmergencyNumberIsCalled()
        {
            OpenTile("ListNotruf");
            Tap("Feuerwehr");
            Tap("[icon f095]");
            Assert.Contains("dialer: 122", Phone.Printed);
        }

        [Fact]
        public void DirectoryListsTheEntries() => Assert.Contains("Bäckerei Kornblume", OpenTile("GelbeSeiten"));

        [Fact]
        public void SightsAreListed() => Assert.Contains("Pfarrkirche St. Martin", OpenTile("ListSehenswuerdigkeiten"));

        [Fact]
        public void PhotoGalleriesAreListed() => Assert.Contains("Dorffest 2026", OpenTile("ListFotogalerie"));

        [Fact]
        public void FilesAreListed() => Assert.Contains("Abfuhrplan 2027", OpenTile("ListDateien"));

        // A committee date opens with its date and place.
        [Fact]
        public void CommitteeDateShowsItsDetails()
        {
            OpenTile("ListKategorieGremien");
            Tap("Sitzung des Gemeinderates");
            Assert.Contains("lblOrt: Sitzungssaal", Screen());
        }

        // A department and a municipal company open their pages; a company's opening times show once, after its
        // text or (display type 4200) before it.
        [Fact]
        public void DepartmentAndCompanyShowTheirPages()
        {
            OpenTile("ListVeranstaltung");
            Tap("Bauamt");
            Assert.Contains("Bauverfahren und Baubewilligungen", Screen());
            Phone.Open("gem2go12de://home?gnr=12345&category=ListStellenangeboteUnternehmen");
            Tap("Wasserwerk Musterdorf");
            Assert.Contains("Trinkwasserversorgung", Screen());
            Assert.Equal(1, ViewsShowing("[web] Mo-Fr 7-12 Uhr"));
            Phone.Back();
            Tap("Bauhof Musterdorf");
            Assert.Equal(1, ViewsShowing("[web] Mo-Do 7-15 Uhr"));
        }

        // How many views show the text, from here to the end of the page.
        int ViewsShowing(string text)
        {
            var views = new System.Collections.Generic.HashSet<object>();
            do
                views.UnionWith(Phone.Screen().FindAll(i => i.Text == text).ConvertAll(i => (object)i.Element));
            while (Phone.Scroll(false));
            return views.Count;
        }

        // A subsidy opens its description.
        [Fact]
        public void SubsidyShowsItsDescription()
        {
            OpenTile("ListFoerderung");
            Tap("Förderung Photovoltaik");
            Assert.Contains("Zuschuss 300 Euro je Anlage", Screen());
        }

        // A fee without contact persons opens its detail.
        [Fact]
        public void FeeWithoutPersonsShowsItsText()
        {
            OpenTile("ListGebuehren");
            Tap("Kanalbenützungsgebühr");
            Assert.Contains("[web] 2,10 Euro je Kubikmeter", Screen());
        }

        // A POI and a route open from their categories.
        [Fact]
        public void PoiAndRouteOpenFromTheirCategories()
        {
            OpenTile("POIFromSOLNOREN");
            Tap("Aussichtspunkte");
            Tap("Aussichtswarte Kogelberg");
            Assert.Contains("Rundblick über das Tal", Screen());
            Phone.Open("gem2go12de://home?gnr=12345&category=ListRoutenAll");
            Tap("Wanderwege");
            Tap("Rundweg Mühlbach");
            Assert.Contains("Leichte Wanderung am Bach", Screen());
        }

        // A theme category opens with its POIs, and a POI there opens its page.
        [Fact]
        public void ThemeCategoryOpensWithItsPois()
        {
            OpenTile("ListThemen");
            Tap("Familie & Freizeit");
            Tap("Spielplatz Ortszentrum");
            Assert.Contains("[web] Beim Gemeindeamt", Screen());
        }

        // A POI rating is stored by the server and shows with its date when the rating page is opened again; the form does not come back.
        [Fact]
        public void PoiRatingIsStoredAndShownAgain()
        {
            RateTheViewpoint("Schöner Ausblick");
            Phone.Back();
            Assert.DoesNotContain("Schöner Ausblick", Screen());
            Tap("[icon f005]");
            var screen = Screen();
            Assert.Contains("Schöner Ausblick", screen);
            Assert.Contains("[icon f005 f005]", screen);
            Assert.Contains("(" + System.DateTime.Now.ToString("dd.MM.yyyy") + ")", screen);
            Assert.DoesNotContain("frmSend", screen);
        }

        // Another phone sees the review; its own review, deleted, is gone and the form is back.
        [Fact]
        public void AReviewShowsOnAnotherPhoneAndADeletedOneIsGone()
        {
            RateTheViewpoint("Schöner Ausblick");
            UseAnotherPhone();
            RateTheViewpoint("Zu windig");
            Tap("[icon f057]");
            Tap("btnYes");
            Tap("btnOk");
            Phone.Back();
            Tap("[icon f005]");
            var screen = Screen();
            Assert.Contains("Schöner Ausblick", screen);
            Assert.Contains("frmSend", screen);
        }

        // A gallery photo opens full screen.
        [Fact]
        public void GalleryPhotoOpensFullScreen()
        {
            OpenTile("ListFotogalerie");
            Tap("Dorffest 2026");
            Tap("festzug_klein.jpg");
            Assert.Contains("bilder/festzug.jpg", Screen());
        }

        // A video opens with its player and its text.
        [Fact]
        public void AVideoOpensWithItsPlayer()
        {
            OpenTile("ListVideo");
            Tap("Rundflug über Musterdorf");
            var screen = Screen();
            Assert.Contains("[video] https://video.musterdorf.example/rundflug.mp4", screen);
            Assert.Contains("[web] Die Gemeinde von oben.", screen);
        }

        // A tile the server has no data for opens empty and the app stays usable.
        [Fact]
        public void TileWithoutServerDataOpensEmpty()
        {
            var screen = OpenTile("ListBeschluesseSOLNOREN");
            Assert.Contains("Willkommen in Musterdorf", screen);
            Assert.DoesNotContain("Kundmachung", screen);
        }
    

        // A committee member opens the person card.
        [Fact]
        public void ACommitteeMemberOpensThePersonCard()
        {
            OpenTile("ListGremien");
            Tap("Gemeinderat");
            Phone.Scroll(false);
            Tap("Maria Leitner");
            Assert.Contains("[icon f095]", Screen());
        }

        // A club's news opens, "more" lists them; the home screen's news and dates tiles open their lists.
        [Fact]
        public void AClubsNewsAndTheTeaserTilesOpen()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Betriebe & Vereine");
            Tap("Musikkapelle Musterdorf");
            Tap("btnNo");
            Tap("Probe für das Frühjahrskonzert");
            Assert.Contains("Die Musikkapelle probt jeden Freitag im Musikheim.", Screen());
            Phone.Back();
            Tap("lblMehr");
            Assert.Contains("lblNews", Screen());
            Assert.Contains("Ausflug nach Salzburg", Screen());
            Tap("[icon f0c9]");
            Tap("Nachrichten");
            Assert.Contains("Winterdienst: Bitte Gehsteige räumen", Screen());
            Tap("[icon f0c9]");
            Tap("Termine");
            Assert.Contains("Neujahrskonzert", Screen());
        }

        // A club's news with a photo shows it and opens (the photo's TwoWay binding once aborted the app).
        [Fact]
        public void AClubNewsWithAPhotoShowsItAndOpens()
        {
            OpenTile("GelbeSeiten");
            Tap("Musikkapelle Musterdorf");
            Tap("btnNo");
            Assert.Contains("bilder/dorffest.jpg", Screen());
            Tap("Konzert zum Dorffest");
            Assert.Contains("Beim Dorffest spielt die Musikkapelle am Hauptplatz.", Screen());
        }

        // Gastronomie lists only restaurants; an entry shows its address, the club's push section only its own topic, each club news its text.
        [Fact]
        public void DirectoryShowsRestaurantsAddressesTopicsAndClubNews()
        {
            var screen = OpenTile("ListGaststaetten");
            Assert.Contains("Gasthof Zur Linde", screen);
            Assert.DoesNotContain("Bäckerei Kornblume", screen);
            Phone.Open("gem2go12de://home?gnr=12345&category=GelbeSeiten");
            Tap("Musikkapelle Musterdorf");
            Tap("btnNo");
            Assert.Contains("Schulgasse 5", Screen());
            Tap("[icon f0f3]");
            Assert.Single(Phone.Screen(), i => i.Text == "Musik");
            Phone.Back();
            Tap("lblMehr");
            Tap("Ausflug nach Salzburg");
            Assert.Contains("Der Vereinsausflug führt heuer nach Salzburg.", Screen());
        }
    }
}
