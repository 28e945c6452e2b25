using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests
{
    public class ServiceTests : PhoneTest
    {
        void OpenTile(string funktion)
        {
            ChooseMusterdorf();
            Phone.Open("gem2go12de://home?gnr=12345&category=" + funktion);
        }

        // A request with photo and location is sent and then shows in the list of own requests.
        [Fact]
        public void SubmittedRequestShowsInOwnRequests()
        {
            OpenTile("AnfrageNeu");
            var photo = Path.Combine(Home, "foto.png");
            File.WriteAllBytes(photo, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAGCAIAAABxZ0isAAAAEUlEQVR4nGNocFDAihgGUgIAYUoqARogppwAAAAASUVORK5CYII="));
            Phone.Scroll(false);
            Assert.True(Phone.Type("(phName)", "Anna Berger"));
            Assert.True(Phone.Type("(phEmail)", "anna@example.org"));
            Phone.Scroll(false);
            Assert.True(Phone.Type("(frmBetreffPh)", "Schlagloch am Talweg"));
            Assert.True(Phone.Type("[editor]", "Tiefes Schlagloch vor Haus 3"));
            Phone.Scroll(false);
            Tap("btnCamera");
            Assert.Equal("", Phone.Execute("photo " + photo));
            Phone.Gps(48.21, 14.29);
            Tap("btnGetPosition");
            Phone.Scroll(false);
            Tap("frmSend");
            Tap("btnYes");
            var screen = Screen();
            Assert.Contains("Schlagloch am Talweg", screen);
            Assert.DoesNotContain("Straßenlaterne defekt", screen);
            Assert.Contains("photo requested: camera", Phone.Printed);
            Assert.Contains("\"latitude\":\"48.21\"", ServerTable("AnfrageView"));
        }

        // The actions of a detail reach the phone's dialer, mail, contacts and share.
        [Fact]
        public void DetailActionsReachThePhone()
        {
            OpenTile("GemeindeInfos");
            Tap("[icon f095]");
            Tap("[icon f0e0]");
            Tap("[icon f4fe]");
            Tap("btnYes");
            Tap("[icon f1e0]");
            Assert.Contains("dialer: +4372001000", Phone.Printed);
            Assert.Contains("mail: gemeinde@musterdorf.example", Phone.Printed);
            Assert.Contains(Phone.Printed, l => l.StartsWith("contact saved: Marktgemeindeamt"));
            Assert.Contains(Phone.Printed, l => l.StartsWith("share ") && l.EndsWith(" " + ServerUrl + "/app/GemeindeInfos/1/12345/1"));
        }

        // An issue of the newspaper opens as its file, a PDF in the app's viewer.
        [Fact]
        public void NewspaperIssueOpensItsFile()
        {
            OpenTile("ListBeitrag");
            Tap("Gemeindezeitung Dezember 2026");
            Tap("[button] btnOeffnen");
            Assert.Contains("PDF 1 / 1", Screen());
        }

        // A press release shows its text.
        [Fact]
        public void PressReleaseShowsItsText()
        {
            OpenTile("ListPresseAktuellesTxt");
            Tap("Bürgerservice länger geöffnet");
            Assert.Contains("Freitag nachmittags", Screen());
        }

        // A job offer shows its teaser and opens its web page.
        [Fact]
        public void JobOfferOpensItsWebPage()
        {
            OpenTile("ListJobs");
            Tap("Kindergartenpädagogin (m/w/d)");
            Assert.Contains("Teilzeit ab Februar.", Screen());
            Tap("[icon f0ac]");
            Assert.Contains(Phone.Printed, l => l.Contains("https://musterdorf.example/jobs/1"));
        }

        // The lost and found lists the offices of its first category.
        [Fact]
        public void LostAndFoundListsItsOffices()
        {
            OpenTile("ListFundamt");
            Assert.Contains("Fundbüro Gemeindeamt Musterdorf", Screen());
        }

        // "yes" reports the missing traffic info to the server once; a second report is refused.
        [Fact]
        public void TrafficInfoIsReportedOnce()
        {
            OpenTile("VerkehrNotAvailable");
            Tap("[icon f058]");
            Assert.Contains("dlgSucNotAvailable", Screen());
            Assert.Contains("\"gnr\":\"12345\"", ServerTable("setnotavailable"));
            Tap("btnOk");
            Tap("[icon f058]");
            Assert.Contains("dlgSucNotPossible", Screen());
        }

        // An election shows its results per list.
        [Fact]
        public void ElectionShowsItsResults()
        {
            OpenTile("ListWahlterminSOLNOREN");
            Tap("Gemeinderatswahl 2025");
            var screen = Screen();
            Assert.Contains("Liste Musterdorf", screen);
            Assert.Contains("700 (56,5)", screen);
        }

        // An election lists its polling districts by name; a district opens its own result.
        [Fact]
        public void ADistrictOpensItsResult()
        {
            OpenTile("ListWahlterminSOLNOREN");
            Tap("Gemeinderatswahl 2025");
            Tap("Sprengel 2 – Gemeindeamt");
            Phone.Scroll(false);
            Assert.Contains("320 (54,2)", Screen());
        }

        // A vote is sent to the server, then the results show it counted (3 of 4 votes with the stored ones).
        [Fact]
        public void VoteIsStoredThenResultsShow()
        {
            VoteForLindenplatz();
            var screen = Screen();
            Assert.Contains("Danke für Ihre Stimme.", screen);
            Assert.Contains("75%", screen);
            Assert.Contains("\"onrs\":\"11\"", ServerTable("settelevoting"));
        }

        void VoteForLindenplatz()
        {
            OpenTile("ListTelevoting");
            Tap("Wie soll der neue Dorfplatz heißen?");
            Phone.Scroll(false);
            Tap("Lindenplatz");
            Tap("lblTvVote");
        }

        // Each phone is a device of its own (its id kept with its files): another phone's vote counts beside the first one's (4 of 5).
        [Fact]
        public void AnotherPhonesVoteCountsBesideTheFirst()
        {
            VoteForLindenplatz();
            UseAnotherPhone();
            VoteForLindenplatz();
            Assert.Contains("80%", Screen());
        }

        // The municipality's info card and the weather forecast come from the server.
        [Fact]
        public void MunicipalityInfoShowsAddress()
        {
            OpenTile("GemeindeInfos");
            Assert.Contains("Hauptplatz 1", Screen());
        }

        [Fact]
        public void WeatherShowsForecast()
        {
            OpenTile("WetterView");
            var screen = Screen();
            Assert.Contains("Heute", screen);
            Assert.Contains("-4°", screen);
            Assert.Contains("10 km/h", screen);
            Assert.DoesNotContain("km/h km/h", screen);
        }

        // The message centre lists the municipality's messages.
        [Fact]
        public void MessageCentreListsMessages()
        {
            OpenTile("Nachrichtencenter");
            Assert.Contains("Die Sitzung beginnt am 18.12.2026 um 19 Uhr.", Screen());
        }

        // A chosen font size is kept across a restart.
        [Fact]
        public void FontSizeIsKeptAcrossRestart()
        {
            OpenTile("Appsettings");
            Tap("lblFontNormal");
            Tap("lblFontBig");
            var again = StartPhone();
            again.Open("gem2go12de://home?gnr=12345&category=Appsettings");
            Assert.Contains("lblFontBig", again.ScreenText());
        }

        // With the offline mode on, the next start says so.
        [Fact]
        public void OfflineModeIsAnnouncedAtNextStart()
        {
            OpenTile("Offline");
            TapFirst("[icon f0c8]");
            var again = StartPhone();
            Assert.Contains("lblOfflineModeEnabled", again.ScreenText());
            again.Tap("btnOk");
            // the next test's phone starts as a new process would, online
            gem2go.data.HttpRequest.EnableOfflineMode = false;
        }

        // The town-hall registration is sent with the birth date chosen in the phone's date dialog.
        [Fact]
        public void TownHallRegistrationIsSentWithTheBirthDate()
        {
            OpenTile("DigitalesRathausCheck");
            Phone.Scroll(false);
            foreach (var field in new[] { "frmVorname=Anna", "frmNachname=Berger", "lblKundennummer=4711", "frmEMail=anna@musterdorf.example", "frmPlz=4321", "frmOrt=Musterdorf", "frmStrasse=Hauptplatz", "frmHnr=1" })
                Assert.True(Phone.Type("(" + field.Split('=')[0] + ")", field.Split('=')[1]));
            Tap("(lblGeburtsdatum)");
            Assert.True(Phone.Type("[date]", "1980-05-17"));
            Tap("OK");
            // down the form: both confirmations ticked, the shown control number typed
            do
            {
                while (Phone.Tap("[icon f0c8]"))
                {
                }
                var shown = Phone.Screen();
                int code = shown.FindIndex(i => i.Text == "frmControlNumberInput") + 1;
                if (code > 0)
                    Phone.Type("(lblKontrollnummer)", shown[code].Text);
            } while (!Screen().Contains("frmSend") && Phone.Scroll(false));
            Tap("frmSend");
            Assert.Contains("\"gebdatum\":\"1980-05-17\"", ServerTable("registerhpc"));
        }

        // A list downloaded for offline use and its detail show from the cache when the server is gone.
        [Fact]
        public void DownloadedListShowsOfflineWithoutServer()
        {
            OpenTile("Offline");
            Tap("lblDownloadStart");
            Tap("btnOk");
            TapFirst("[icon f0c8]");
            gem2go.data.HttpRequest.EnableOfflineMode = false;
            var offline = new Device.Phone("http://127.0.0.1:9", Home);
            offline.Start();
            offline.Tap("btnOk");
            offline.Tap("Musterdorf");
            offline.Tap("[icon f0c9]");
            offline.Tap("Gemeindenews");
            Assert.Contains("Winterdienst: Bitte Gehsteige räumen", offline.ScreenText());
            offline.Tap("Neuer Spielplatz im Ortszentrum");
            Assert.Contains("Der Spielplatz beim Gemeindeamt ist ab sofort geöffnet.", offline.ScreenText());
            gem2go.data.HttpRequest.EnableOfflineMode = false;
        }

        // A list whose server answer fails shows no entries instead of failing.
        [Fact]
        public void ListWithoutServerDataShowsNoEntries()
        {
            OpenTile("ListMeinInserate");
            Assert.Contains("lblNoEntries", Screen());
        }

        // A request with the required fields empty is not sent.
        [Fact]
        public void IncompleteRequestIsNotSent()
        {
            OpenTile("AnfrageNeu");
            for (int i = 0; i < 4; i++)
                Phone.Scroll(false);
            Tap("frmSend");
            Assert.DoesNotContain("dlgSucAnfrageSentGetPush", Screen());
            Assert.DoesNotContain("sprachid", ServerTable("AnfrageView"));
        }
    

        // After a font-size change the busy indicator goes again.
        [Fact]
        public void TheBusyIndicatorGoesAfterAFontSizeChange()
        {
            OpenTile("Appsettings");
            Tap("lblFontNormal");
            Tap("lblFontBig");
            Assert.DoesNotContain("lblWait", Screen());
        }
    }
}
