using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Program.Tests
{
    public class PlatformTests : PhoneTest, System.IDisposable
    {
        // A tile of the side menu, tapped on Musterdorf's home screen.
        void OpenTile(string title)
        {
            ChooseMusterdorf();
            Tap("f0c9");
            Tap(title);
        }

        void SignInToTalberex(string rfid)
        {
            OpenTile("Recyclinghof Info");
            Tap("Manuelle Eingabe");
            Assert.True(Phone.Type("(Kundennummer)", "12"));
            Assert.True(Phone.Type("(RFID)", rfid));
            Tap("Registrieren");
        }

        // The recycling-centre world signs in with the card number and shows the card and the capacity.
        [Fact]
        public void TalberexSignInShowsCardAndCapacity()
        {
            SignInToTalberex("0815");
            var screen = Screen();
            Assert.Contains("Haushaltskarte Berger", screen);
            Assert.Contains("Recyclinghof Musterdorf", screen);
            Assert.Contains("(28 Plätze frei)", screen);
            // the opening hours of a site with days left out in the data
            TapFirst("[icon f05a]");
            Assert.Contains("Montag: 08:00-12:00", Screen());
        }

        // After sign-in the products can be searched; deliveries and the profile come from the API.
        [Fact]
        public void TalberexProductsTransactionsAndProfile()
        {
            SignInToTalberex("0815");
            Tap("f0c9");
            Tap("Produkte");
            Assert.Contains("Sperrmüll", Screen());
            Assert.True(Phone.Type("(Produktsuche", "Grün"));
            var screen = Screen();
            Assert.Contains("Grünschnitt", screen);
            Assert.DoesNotContain("Sperrmüll", screen);
            Tap("f0c9");
            Tap("Anlieferungen");
            // the deliveries since December 2026, the start chosen in the date dialog
            Tap("[date]");
            Assert.True(Phone.Type("[date]", "2026-12-01"));
            Tap("OK");
            Tap("Suchen");
            Assert.Contains("9001", Screen());
            Tap("f0c9");
            Tap("Profil");
            Assert.Contains("Hauptplatz 1", Screen());
        }

        // A card held to the phone fills in its tag's serial number; with the customer number it signs in.
        [Fact]
        public void TalberexSignsInWithTheTagOfACard()
        {
            OpenTile("Recyclinghof Info");
            Assert.True(Phone.Nfc("", 2864434397));
            Assert.True(Phone.Type("(Kundennummer)", "12"));
            Tap("Registrieren");
            Assert.Contains("Haushaltskarte Berger", Screen());
        }

        // A card that is not in the data is not signed in; the refusal's message shows.
        [Fact]
        public void TalberexRefusesAnUnknownCard()
        {
            SignInToTalberex("9999");
            var screen = Screen();
            Assert.Contains("Karte oder Kundennummer unbekannt", screen);
            Tap("[button] btnOk");
            screen = Screen();
            Assert.Contains("Registrieren", screen);
            Assert.DoesNotContain("Tagnummer:", screen);
        }

        // The sign-in is kept: after a restart the dashboard opens without asking for the card.
        [Fact]
        public void TalberexSignInIsKeptAcrossARestart()
        {
            SignInToTalberex("0815");
            EndProcess();
            var again = StartPhone();
            if (again.ScreenText().Contains("dlgTextGpsDistance"))
                again.Tap("btnCancel");
            Assert.True(again.Tap("Musterdorf"));
            Assert.True(again.Tap("f0c9"));
            Assert.True(again.Tap("Recyclinghof Info"));
            var screen = again.ScreenText();
            Assert.Contains("Haushaltskarte Berger", screen);
            Assert.DoesNotContain("Manuelle Eingabe", screen);
        }

        // The gift-card balance comes from the balance host.
        [Fact]
        public void GiftCardShowsTheBalance()
        {
            OpenTile("Einkaufsgutschein");
            Assert.True(Phone.Type("()", "5012345678"));
            Assert.True(Phone.Type("()", "1234"));
            Tap("lblGuthabenabfragen");
            Assert.Contains("€37,50", Screen());
        }

        // A wrong control number shows the card error instead of a balance.
        [Fact]
        public void GiftCardWithAWrongControlNumberShowsTheError()
        {
            OpenTile("Einkaufsgutschein");
            Assert.True(Phone.Type("()", "5012345678"));
            Assert.True(Phone.Type("()", "9999"));
            Tap("lblGuthabenabfragen");
            var screen = Screen();
            Assert.Contains("lblSteyrerCardErr", screen);
            Assert.DoesNotContain("€", screen);
        }

        // A scanned vCard is saved as a contact on the phone.
        [Fact]
        public void ScannedBusinessCardIsSavedAsContact()
        {
            OpenTile("QR-Scanner");
            Assert.Equal("", Phone.Execute("scan " + QrImage("BEGIN:VCARD\nVERSION:3.0\nN:Berger;Anna;;;\nTEL;TYPE=CELL:+43 660 1234567\nEND:VCARD")));
            Tap("btnYes");
            Tap("btnYes");
            Assert.Contains("contact saved: Anna Berger", Phone.Printed);
            Tap("f0c9");
            Tap("QR-Scanner");
            Assert.Equal("", Phone.Execute("scan " + QrImage("BEGIN:VCARD\nVERSION:3.0\nN:Müller;Jörg;;;\nEND:VCARD")));
            Tap("btnYes");
            Tap("btnYes");
            Assert.Contains("contact saved: Jörg Müller", Phone.Printed);
        }

        // A scanned event goes to the calendar, a scanned web address to the browser.
        [Fact]
        public void ScannedEventAndLinkUseCalendarAndBrowser()
        {
            OpenTile("QR-Scanner");
            Phone.Execute("scan " + QrImage("BEGIN:VEVENT\nSUMMARY:Flohmarkt\nDTSTART:20270110T090000\nDTEND:20270110T120000\nEND:VEVENT"));
            Tap("btnYes");
            Assert.Contains("calendar saved: Flohmarkt, 10.01.2027 09:00", Phone.Printed);
            Tap("f0c9");
            Tap("QR-Scanner");
            Phone.Execute("scan " + QrImage("https://musterdorf.example/abfall"));
            Assert.Contains("browser: https://musterdorf.example/abfall", Phone.Printed);
        }

        // The municipal office's phone number and e-mail address open the dialer and the mail app.
        [Fact]
        public void OfficeContactOpensDialerAndMail()
        {
            OpenTile("Gemeindeamt");
            Tap("contactBlockTelefon");
            Tap("contactBlockEMail");
            Assert.Contains("dialer: +4372001000", Phone.Printed);
            Assert.Contains("mail: gemeinde@musterdorf.example", Phone.Printed);
        }

        // A kiosk link registers the player; after the idle time the playlist's line shows, and a tap on it opens the exit tile.
        [Fact]
        public void KioskShowsItsPlaylistWhenIdleAndATapOpensTheExitTile()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?kioskgnr=12345&playerId=P1&bez=Halle");
            System.Threading.Thread.Sleep(20000);
            Phone.Wait();
            Assert.Contains("spielplatz.jpg", Screen());
            Tap("[tap] AbsoluteLayout");
            Assert.Contains("Winterdienst: Bitte Gehsteige räumen", Screen());
        }

        // A second kiosk player gets a number of its own, under which its heartbeat goes out.
        [Fact]
        public void ASecondKioskPlayerGetsItsOwnNumber()
        {
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?kioskgnr=12345&playerId=P1&bez=Halle");
            UseAnotherPhone();
            AnswerGpsQuestion();
            Phone.Open("gem2go12de://home?kioskgnr=12345&playerId=P2&bez=Foyer");
            Assert.Equal(2, gem2go.data.SqlDatabase.getSetting<int>(0, gem2go.data.sql.userSetting.SettingType.UserSettingOnrCustomKiosk, 0));
        }

        // The municipal-card world reads an NFC tag held to the phone and shows its text, once also after a tap on the NFC icon.
        [Fact]
        public void GemeindekarteShowsTheTextOfAnNfcTag()
        {
            OpenTile("Gemeindekarte");
            Assert.Contains("NFC aktiv", Screen());
            Tap("f8dd");
            Assert.Equal("", Phone.Execute("nfc \"Tür Bauhof offen\""));
            Assert.Contains("Tür Bauhof offen", Screen());
            Tap("btnOk");
            Assert.DoesNotContain("Tür Bauhof offen", Screen());
        }

        // A beacon in range opens the content it links to.
        [Fact]
        public void BeaconInRangeOpensItsLink()
        {
            OpenTile("Beacons");
            Tap("lblSnStart");
            Assert.Equal("", Phone.Execute("beacon 0a1b2c3d4e5f 2"));
            Assert.Contains("Neuer Spielplatz im Ortszentrum", Screen());
        }

        // The AR view shows the map's pins as markers; a picked one opens its content.
        [Fact]
        public void ArViewOpensThePickedPin()
        {
            OpenTile("Karte");
            Tap("btnCancel");
            Tap("f06e");
            Tap("[marker] Gemeindeamt");
            Assert.Contains("Gemeindeamt Musterdorf", Screen());
        }

        // A marker without a link does nothing; the AR view stays.
        [Fact]
        public void ArMarkerWithoutALinkKeepsTheView()
        {
            OpenTile("Karte");
            Tap("btnCancel");
            Tap("f06e");
            Tap("[marker] Recyclinghof");
            Assert.Contains("[marker] Gemeindeamt", Screen());
        }

        // The contest entry is sent and thanked for.
        [Fact]
        public void UnicornContestEntryIsSent()
        {
            OpenTile("Gewinnspiel");
            Assert.True(Phone.Scroll(false));
            Assert.True(Phone.Type("(max@mustermann.example)", "anna@musterdorf.example"));
            Tap("frmSend");
            Assert.Contains("Danke für deine Teilnahme", Screen());
        }

        // The accessibility statement comes from the server.
        [Fact]
        public void AccessibilityStatementIsShown()
        {
            OpenTile("Barrierefreiheit");
            Assert.Contains("Diese App ist teilweise barrierefrei.", Screen());
        }

        // The app's process ends: its views lose their renderers (so their tasks stop), and the next start finds the
        // default world and no dialog; the tests share one process.
        static void EndProcess()
        {
            if (Xamarin.Forms.Application.Current != null)
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.ContentPage();
            Gem2Go.Tools.eWorlds = Gem2Go.Tools.Worlds.Default;
            if (Gem2Go.App.taskBeaconScanner != null)
                Gem2Go.App.StopBeaconScannerTask();
            foreach (var dialog in Android.App.Dialog.Showing)
                dialog.Dismiss();
        }

        public new void Dispose()
        {
            EndProcess();
            base.Dispose();
        }
    

        // Dark mode chosen in the app settings is applied at the next start.
        [Fact]
        public void DarkModeIsKeptAcrossARestart()
        {
            ChooseMusterdorf();
            Phone.Open("gem2go12de://home?gnr=12345&category=Appsettings");
            Tap("lblDesignModeAutomatic");
            Tap("lblDesignModeDunkel");
            Gem2Go.ThemeColor.Instance.ChangeMode(Gem2Go.ThemeColor.ThemeMode.Light, true, false);
            StartPhone();
            Assert.Equal(Gem2Go.ThemeColor.ThemeMode.Dark, Gem2Go.ThemeColor.Instance.eThemeMode);
        }
    }
}
