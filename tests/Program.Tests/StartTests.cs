using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;

namespace Program.Tests
{
    public class StartTests : PhoneTest
    {
        // MainActivity.OnCreate loads the app; with no favourite yet the first screen offers to add one.
        [Fact]
        public void FirstStartShowsTheChoiceOfMunicipality()
        {
            AnswerGpsQuestion();
            Assert.Contains("gemeindeHinzufuegen", Screen());
        }

        // The municipality list comes from the server.
        [Fact]
        public void AddingAFavouriteListsTheMunicipalitiesOfTheServer()
        {
            AnswerGpsQuestion();
            Tap("gemeindeHinzufuegen");
            AnswerGpsQuestion();
            var screen = Screen();
            Assert.Contains("Musterdorf", screen);
            Assert.Contains("Beispielstadt", screen);
        }

        // Choosing a municipality loads it and shows its home screen, the favourites no longer.
        [Fact]
        public void ChoosingAMunicipalityShowsItsHomeScreen()
        {
            ChooseMusterdorf();
            var screen = Screen();
            Assert.Contains("Willkommen in Musterdorf", screen);
            Assert.Contains("-2°C / 3°C", screen);
            Assert.DoesNotContain("gemeindeHinzufuegen", screen);
        }

        // A favourite with the app shows the pro badge and not the lite one.
        [Fact]
        public void AFavouriteShowsOnlyItsOwnBadge()
        {
            ChooseMusterdorf();
            Phone.Back();
            var screen = Screen();
            Assert.Contains("[image] proSign.png", screen);
            Assert.DoesNotContain("liteSign.png", screen);
        }

        // A chosen municipality is still a favourite on the next start.
        [Fact]
        public void AChosenMunicipalityStaysAFavourite()
        {
            ChooseMusterdorf();
            var again = StartPhone();
            Assert.Contains("Musterdorf", again.ScreenText());
            Assert.True(again.Tap("Musterdorf"));
            Assert.Contains("Willkommen in Musterdorf", again.ScreenText());
        }

        // Swiping a favourite away and confirming removes it, also for the next start.
        [Fact]
        public void ASwipedAwayFavouriteIsRemoved()
        {
            ChooseMusterdorf();
            Phone.Back();
            Assert.True(Phone.Swipe("Musterdorf"), Screen());
            Assert.Contains("dlgRemoveFavorite", Screen());
            Tap("btnOk");
            Assert.DoesNotContain(Phone.Screen(), i => i.Text == "Musterdorf");
            Assert.DoesNotContain(StartPhone().Screen(), i => i.Text == "Musterdorf");
        }

        // The home screen shows the most-used tiles by name; a tile opens its list.
        [Fact]
        public void AHomeScreenTileOpensItsList()
        {
            ChooseMusterdorf();
            Tap("Veranstaltungen");
            Assert.Contains("Adventmarkt am Hauptplatz", Screen());
        }

        // A tile of the bonus world's funktion reloads the municipality in the bonus world.
        [Fact]
        public void ABonusWorldTileSwitchesTheWorld()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Zur Bonuswelt");
            Assert.Contains("lblBonusHierAnmelden", Screen());
        }

        // After the world switch the favourites stay below the world; back leads to them, and a link still opens its content.
        [Fact]
        public void AfterAWorldSwitchBackAndLinksWork()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Zur Bonuswelt");
            Phone.Back();
            Assert.Contains("gemeindeHinzufuegen", Screen());
            Phone.Open("gem2go12de://home?gnr=12345&category=GlossarListView");
            Assert.Contains("Meldezettel", Screen());
        }

        // A world's menu holds its own tiles; its tile back leads to the municipality's tiles again.
        [Fact]
        public void AWorldShowsItsOwnTilesAndATileLeadsBack()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Recyclinghof Info");
            Tap("[icon f0c9]");
            Assert.DoesNotContain("Glossar", Screen());
            Tap("Zur Gemeinde");
            Tap("[icon f0c9]");
            Assert.Contains("Glossar", Screen());
        }

        // A scanned link into another municipality keeps the favourites below; a later link opens.
        [Fact]
        public void AScannedLinkToAnotherMunicipalityKeepsLaterLinksWorking()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("lblHdrEinstellungen");
            Tap("lblQrScanner");
            Phone.Execute("scan " + QrImage("gem2go://home?gnr=12346&category=GlossarListView"));
            Phone.Open("gem2go12de://home?gnr=12345&category=VAList");
            Assert.Contains("Adventmarkt am Hauptplatz", Screen());
        }

        // Another municipality shows its own title and tiles, and a tile opens.
        [Fact]
        public void AnotherMunicipalityShowsItsOwnTiles()
        {
            AnswerGpsQuestion();
            Tap("gemeindeHinzufuegen");
            AnswerGpsQuestion();
            Tap("Beispielstadt");
            Assert.Contains("Willkommen in Beispielstadt", Screen());
            Tap("Stadtamt");
            Assert.Contains("Rathausplatz 3", Screen());
        }

        // The bar's menu icon opens the side menu; a tile opens its list, a row its detail.
        [Fact]
        public void AMenuTileOpensItsListAndARowItsDetail()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Assert.Contains("Rathaus & Politik", Screen());
            Tap("Glossar");
            Assert.Contains("Meldezettel", Screen());
            Tap("Bauhof");
            Assert.Contains("Betrieb der Gemeinde für Straßen und Grünflächen.", Screen());
        }

        // While a tile's list loads, the busy indicator shows over the page; it goes when the list is there.
        [Fact]
        public void TheBusyIndicatorShowsWhileAListLoads()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            // a slow network: every answer waits at the HttpClient until the test lets it through
            var answers = new ManualResetEventSlim();
            var held = new List<IDisposable>();
            using (DiagnosticListener.AllListeners.Subscribe(new Device.Observer<DiagnosticListener>(l =>
            {
                if (l.Name == "HttpHandlerDiagnosticListener")
                    held.Add(l.Subscribe(new Device.Observer<KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                            answers.Wait();
                    })));
            })))
            {
                Phone.WaitSeconds = 2;
                Tap("Glossar");
                Assert.Contains("lblWait", Screen());
                answers.Set();
                held.ForEach(h => h.Dispose());
            }
            Phone.WaitSeconds = 20;
            Phone.Wait();
            var screen = Screen();
            Assert.Contains("Meldezettel", screen);
            Assert.DoesNotContain("lblWait", screen);
        }

        // Back steps from the detail to its list, the home icon returns to the home screen.
        [Fact]
        public void BackAndHomeLeadBack()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Glossar");
            Tap("Bauhof");
            Phone.Back();
            Assert.Contains("Meldezettel", Screen());
            Tap("[icon f015]");
            var screen = Screen();
            Assert.Contains("Willkommen in Musterdorf", screen);
            Assert.DoesNotContain("Meldezettel", screen);
        }

        // The settings' "rate" opens the app's page in the store.
        [Fact]
        public void RatingOpensTheStore()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("lblHdrEinstellungen");
            Tap("lblBewerten");
            Assert.Contains("view: market://details?id=fensaren.droid", Phone.Printed);
        }

        // The settings page offers the languages; Italian reloads the municipality in Italian.
        [Fact]
        public void ChangingTheLanguageReloadsTheMunicipality()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("lblHdrEinstellungen");
            Assert.Contains("lblDatenschutz", Screen());
            Tap("lblSprachenVerw");
            Tap("Italiano");
            Assert.Contains("Benvenuti a Musterdorf", Screen());
        }

        // The chosen language is kept in the database: MainActivity started again on it still uses it.
        [Fact]
        public void TheChosenLanguageIsKeptAcrossARestart()
        {
            ChangingTheLanguageReloadsTheMunicipality();
            var again = StartPhone();
            Assert.True(again.Tap("Musterdorf"));
            Assert.Contains("Benvenuti a Musterdorf", again.ScreenText());
        }

        // An external link opens the municipality and the content it names.
        [Fact]
        public void AnExternalLinkOpensTheGlossary()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?gnr=12345&category=GlossarListView");
            var screen = Screen();
            Assert.Contains("Bauhof", screen);
            Assert.Contains("Meldezettel", screen);
        }

        // A search hit carries a gem2go link inside the app; tapping it opens the linked article.
        [Fact]
        public void ASearchHitOpensItsLinkedContent()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("Suche");
            Assert.True(Phone.Type("searchInList", "Spielplatz"));
            Tap("Neuer Spielplatz im Ortszentrum");
            Assert.Contains("Der Spielplatz beim Gemeindeamt ist ab sofort geöffnet.", Screen());
        }

        // A push is shown as a notification; its link opens the content.
        [Fact]
        public void APushIsNotifiedAndItsLinkOpensTheContent()
        {
            ChooseMusterdorf();
            Phone.Push(new Dictionary<string, string> { { "alert", "Neu im Glossar" }, { "link", "home?gnr=12345&category=GlossarListView" } });
            Assert.Contains(Phone.Printed, l => l.StartsWith("notification:") && l.Contains("Neu im Glossar"));
            Phone.Open("gem2go12de://home?gnr=12345&category=GlossarListView&startType=Push");
            Assert.Contains("Meldezettel", Screen());
        }

        // A second link while the first one's content shows opens its own content.
        [Fact]
        public void ASecondLinkOpensItsContentToo()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?gnr=12345&category=GlossarListView");
            Phone.Open("gem2go12de://home?gnr=12345&category=VAList");
            Assert.Contains("Adventmarkt am Hauptplatz", Screen());
        }

        // A link to a municipality the server does not know shows the connection error, then the first screen.
        [Fact]
        public void ALinkToAnUnknownMunicipalityShowsAnError()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?gnr=99999&category=GlossarListView");
            Assert.Contains("lblServerConnectionError", Screen());
            Tap("btnOk");
            Assert.Contains("gemeindeHinzufuegen", Screen());
        }
    

        // The settings' QR entry opens the scanner.
        [Fact]
        public void TheSettingsQrEntryOpensTheScanner()
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap("lblHdrEinstellungen");
            Tap("lblQrScanner");
            Phone.Execute("scan " + QrImage("https://musterdorf.example/abfall"));
            Assert.Contains("browser: https://musterdorf.example/abfall", Phone.Printed);
        }

        // A list-campaign link without gnr opens its content in the last favourite.
        [Fact]
        public void AListCampaignLinkWithoutGnrOpensInTheLastFavourite()
        {
            ChooseMusterdorf();
            Phone.Open("gem2go12de://home?islistcampain=true&category=GlossarListView");
            Assert.Contains("Meldezettel", Screen());
        }

        // After enough starts the rating overlay shows on the way back; "later" keeps it away.
        [Fact]
        public void TheRatingOverlayShowsOnceAndLaterKeepsItAway()
        {
            ChooseMusterdorf();
            for (int i = 0; i < 3; i++)
                StartPhone();
            var phone = StartPhone();
            phone.Tap("Musterdorf");
            for (int i = 0; i < 2; i++)
            {
                phone.Tap("Veranstaltungen");
                phone.Back();
            }
            Assert.True(phone.Tap("lblRatingLater"), phone.ScreenText());
            phone.Tap("Veranstaltungen");
            phone.Back();
            Assert.DoesNotContain("lblRatingLater", phone.ScreenText());
        }
    }
}
