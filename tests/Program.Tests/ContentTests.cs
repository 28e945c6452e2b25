using Xunit;

namespace Program.Tests
{
    // The municipality's content, opened from the side menu after choosing Musterdorf.
    public class ContentTests : PhoneTest
    {
        string OpenTile(string tile)
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap(tile);
            return Screen();
        }

        // The search view's 100 ms debounce timer keeps the phone from ever settling, so it waits less.
        void OpenSearch()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Phone.WaitSeconds = 3;
            Tap("Suche");
        }

        [Fact]
        public void SearchFindsNewsAndOpensIt()
        {
            OpenSearch();
            Assert.True(Phone.Type("searchInList", "Neuer Spielplatz"));
            Assert.DoesNotContain("Adventmarkt am Hauptplatz", Screen());
            Tap("Neuer Spielplatz im Ortszentrum");
            Assert.Contains("Der Spielplatz beim Gemeindeamt ist ab sofort geöffnet.", Screen());
            // leaving the search stops its timer, which would outlive this phone
            Phone.Back();
            Phone.Back();
        }

        // A hit whose link is a campaign web address opens the page inside the app.
        [Fact]
        public void SearchHitWithAWebLinkOpensThePage()
        {
            OpenSearch();
            Assert.True(Phone.Type("searchInList", "Gewinnspiel"));
            Tap("Gewinnspiel zum Ortsfest");
            Assert.Contains("[web] https://kundenprojekte-extra.campaign-host.example/kampagne/ortsfest/index.html", Screen());
            Phone.Back();
            Phone.Back();
        }

        [Fact]
        public void MapShowsThePlacesAroundMyPosition()
        {
            Phone.Gps(48.21, 14.29);
            OpenTile("Karte");
            Tap("btnOk");
            var screen = Screen();
            Assert.Contains("[pin] Gemeindeamt", screen);
            Assert.Contains("[pin] Recyclinghof", screen);
        }

        // A pin without a link stays on the map when tapped.
        [Fact]
        public void APinWithoutALinkKeepsTheMap()
        {
            Phone.Gps(48.21, 14.29);
            OpenTile("Karte");
            Tap("btnCancel");
            Tap("[pin] Recyclinghof");
            Assert.Contains("[pin] Gemeindeamt", Screen());
        }

        // The imprint tile shows the municipality's imprint, the settings' "about" the app's own.
        [Fact]
        public void ImprintAndAboutAreShown()
        {
            Assert.Contains("Marktgemeinde Musterdorf, Hauptplatz 1", OpenTile("Impressum"));
            Tap("[icon f0c9]");
            Tap("lblHdrEinstellungen");
            Tap("lblAbout");
            Assert.Contains("[web] txtImpressum", Screen());
        }

        [Fact]
        public void FaqImageCreditsAndPrivacyTextAreShown()
        {
            OpenTile("Häufige Fragen");
            Tap("Wann hat das Gemeindeamt geöffnet?");
            Assert.Contains("Montag bis Freitag von 8 bis 12 Uhr.", Screen());
            Tap("[icon f0c9]");
            Tap("Bildnachweis");
            Assert.Contains("Hauptplatz im Winter", Screen());
            Tap("[icon f0c9]");
            Tap("Datenschutz");
            Tap("Musterdorf");
            Assert.Contains("Datenschutz: Die Marktgemeinde Musterdorf verarbeitet", Screen());
        }

        // The privacy page of a favourite that has no privacy text opens empty.
        [Fact]
        public void PrivacyPageOfAMunicipalityWithoutTextOpens()
        {
            AnswerGpsQuestion();
            Tap("gemeindeHinzufuegen");
            AnswerGpsQuestion();
            Tap("Beispielstadt");
            Phone.Back();
            OpenTile("Datenschutz");
            Tap("Beispielstadt");
            var screen = Screen();
            Assert.Contains("Datenschutz", screen);
            Assert.DoesNotContain("Beispielstadt", screen);
        }

        // A row shows when the article was published; the article shows its text.
        [Fact]
        public void NewsArticleShowsItsText()
        {
            Assert.Contains("lblNewsPublished 05.12.2026", OpenTile("Aktuelles"));
            Tap("Winterdienst: Bitte Gehsteige räumen");
            Assert.Contains("Anrainer räumen Gehsteige zwischen 6 und 22 Uhr.", Screen());
        }

        // A shared article is a link to the server's page, which opens the article in the app again.
        [Fact]
        public void ASharedArticleLinkOpensTheArticle()
        {
            OpenTile("Aktuelles");
            Tap("Winterdienst: Bitte Gehsteige räumen");
            Tap("[icon f1e0]");
            var link = Phone.Printed.FindLast(l => l.StartsWith("share "));
            link = link.Substring(link.LastIndexOf(' ') + 1);
            Assert.StartsWith(ServerUrl + "/app/", link);
            Phone.Back();
            Phone.Back();
            Phone.Open(link);
            Assert.Contains("Anrainer räumen Gehsteige zwischen 6 und 22 Uhr.", Screen());
        }

        [Fact]
        public void EventOpensItsDetail()
        {
            OpenTile("Veranstaltungen");
            Tap("Adventmarkt am Hauptplatz");
            Assert.Contains("Punsch, Kekse und Musik.", Screen());
        }

        [Fact]
        public void WasteCalendarShowsTheNextPickup()
        {
            OpenTile("Müllkalender");
            Tap("Restmüll");
            var screen = Screen();
            Assert.Contains("08.01.2027", screen);
            Assert.Contains("Tonnen bis 6 Uhr bereitstellen.", screen);
        }

        // The calendar icon of an event and of a waste pickup saves the date in the phone's calendar.
        [Fact]
        public void EventAndPickupAreSavedInTheCalendar()
        {
            OpenTile("Veranstaltungen");
            Tap("Adventmarkt am Hauptplatz");
            Tap("[icon f073]");
            Tap("[icon f271]");
            Tap("btnOk");
            Tap("[icon f0c9]");
            Tap("Müllkalender");
            Tap("Restmüll");
            Tap("[icon f271]");
            Tap("btnOk");
            Assert.Contains("calendar saved: Adventmarkt am Hauptplatz, 19.12.2026 14:00", Phone.Printed);
            Assert.Contains("calendar saved: Restmüll, 08.01.2027", Phone.Printed);
        }

        // On the phone a list screen and its detail show the title and text of records from the server.
        [Fact]
        public void GlossaryListAndDetailFromTheDeepLink()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?gnr=12345&category=GlossarListView");
            var screen = Screen();
            Assert.Contains("Bauhof", screen);
            Assert.Contains("Meldezettel", screen);
            Tap("Bauhof");
            Assert.Contains("Betrieb der Gemeinde für Straßen und Grünflächen.", Screen());
        }

        [Fact]
        public void WebPageTileShowsTheMunicipalitysPage() => Assert.Contains("[web] https://musterdorf.example", OpenTile("Webseite"));

        // The search sends the typed text to the server, which answers only matching records.
        [Fact]
        public void SearchWithoutMatchListsNothing()
        {
            OpenSearch();
            Assert.True(Phone.Type("searchInList", "Schwimmbad"));
            var screen = Screen();
            Assert.DoesNotContain("Neuer Spielplatz im Ortszentrum", screen);
            Assert.DoesNotContain("Adventmarkt am Hauptplatz", screen);
            Phone.Back();
        }

        // The radius search keeps only the places near the phone's position.
        [Fact]
        public void RadiusSearchLeavesOutFarPlaces()
        {
            Phone.Gps(47.0, 10.0);
            OpenTile("Karte");
            Tap("btnOk");
            var screen = Screen();
            Assert.Contains("[pin] lblMyPosition", screen);
            Assert.DoesNotContain("[pin] Gemeindeamt", screen);
        }
    

        // The waste calendar's street choice offers the streets.
        [Fact]
        public void WasteCalendarOffersTheStreetChoice()
        {
            ChooseMusterdorf();
            Phone.Open("gem2go12de://home?gnr=12345&category=Muellkalender");
            var screen = Screen();
            Assert.Contains("lblStrasse", screen);
            Assert.Contains("Hauptplatz", screen);
        }
    }
}
