using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Program.Tests
{
    public class BonusTests : PhoneTest
    {
        // A new process starts in the municipality's own world; the app keeps the world in a static field.
        public BonusTests()
        {
            Gem2Go.Tools.eWorlds = Gem2Go.Tools.Worlds.Default;
        }

        // Opens a tile of the sample municipality from the side menu.
        void OpenTile(string tile)
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap(tile);
        }

        // Scrolls down until the text shows.
        void ScrollTo(string text)
        {
            while (!Screen().Contains(text) && Phone.Scroll(false))
            {
            }
            Assert.Contains(text, Screen());
        }

        void LogIn(string user, string password)
        {
            OpenTile("Mein Konto");
            ScrollTo("BTN_LOGIN");
            Assert.True(Phone.Type("(frmUserName)", user));
            Assert.True(Phone.Type("(frmPassword)", password));
            Tap("BTN_LOGIN");
        }

        // Job 61: a user of the data signs in; the account page then offers the user's data and the log-out.
        [Fact]
        public void AUserOfTheDataSignsInAndOut()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            ScrollTo("BTN_LOGOUT");
            Assert.DoesNotContain("BTN_LOGIN", Screen());
            Tap("BTN_LOGOUT");
            Tap("LBLJA");
            Assert.Contains("LBLLOGOUTCONFIRM", Screen());
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            ScrollTo("BTN_LOGIN");
        }

        // Job 61: a wrong password is refused and the form stays.
        [Fact]
        public void AWrongPasswordIsRefused()
        {
            LogIn("anna", "falsch");
            var screen = Screen();
            Assert.Contains("FRMLOGGEDINERROR", screen);
        }

        // Job 57: the treasure hunt lists its route with the points still to win.
        [Fact]
        public void TheTreasureHuntListsItsRoute()
        {
            OpenTile("Schnitzeljagd");
            var screen = Screen();
            Assert.Contains("Dorfrallye", screen);
            Assert.Contains("0/30", screen);
        }

        // Job 58: the awards page shows the route's awards; one worth no points is won at once.
        [Fact]
        public void TheAwardsShowWhatIsWon()
        {
            OpenTile("Auszeichnungen");
            var screen = Screen();
            Assert.Contains("Rallyeprofi", screen);
            Assert.Contains("lblGewonnen", screen);
            Assert.Contains("Dorfentdecker", screen);
        }

        // Job 62: the town hall registration shows the municipality's intro and its form.
        [Fact]
        public void TheTownHallRegistrationShowsItsForm()
        {
            OpenTile("Digitales Rathaus");
            Assert.Contains("Registrieren Sie sich für das digitale Rathaus.", Screen());
            ScrollTo("(lblKundennummer)");
        }

        // Job 63: choosing age and gender leads back to the home screen.
        [Fact]
        public void AProfileByAgeAndGenderIsChosen()
        {
            OpenTile("Profil wählen");
            Tap("ab 18");
            Tap("Frau");
            Tap("[button] frmLogin");
            var screen = Screen();
            Assert.DoesNotContain("lblGastTyp", screen);
            Assert.Contains("[icon f0c9]", screen);
        }

        // Job 64: the bonus coupons of the partners are listed; a coupon opens its detail with the points it needs.
        [Fact]
        public void TheBonusCouponsAreListedAndOpen()
        {
            OpenTile("Gutscheine");
            Tap("5 € Gutschein Bäckerei Kornblume");
            var screen = Screen();
            Assert.Contains("lblBonusPunkte 50 (0 lblPunkteGesammelt)", screen);
            Assert.Contains("lblBonusNichtGenuegendPunkte", screen);
            Assert.Contains("[web] Ab 20 € Einkauf.", screen);
        }

        // Job 65: without a session the wallet shows nobody's receipts.
        [Fact]
        public void TheWalletIsEmptyWithoutSignIn()
        {
            OpenTile("Guthaben");
            var screen = Screen();
            Assert.DoesNotContain("Einkauf 12.12.2026", screen);
        }

        // Job 66: the partner companies are listed.
        [Fact]
        public void ThePartnerCompaniesAreListed()
        {
            OpenTile("Partnerbetriebe");
            Assert.Contains("Bäckerei Kornblume", Screen());
        }

        // Job 67: in the bonus world a stamp card opens with its text and its stamps.
        [Fact]
        public void AStampCardOpens()
        {
            OpenTile("Zur Bonuswelt");
            Tap("[icon f0c9]");
            Tap("Stempelpässe");
            Tap("Kaffee-Stempelpass");
            Assert.Contains("Jeder 10. Kaffee gratis.", Screen());
        }

        // The stamps of the shown card in the colour of collected ones.
        int CollectedStamps() => Phone.Screen().Count(i => i.Text == "[icon f5bf]" && i.Element is Xamarin.Forms.Label l
            && l.TextColor == Gem2Go.ThemeColor.Instance.ColorBonusWeltMainDetailTextColor && l.Parent is Xamarin.Forms.Frame);

        // Job 61: the signed-in user opens the own data, changes the phone number and saves it.
        [Fact]
        public void TheUserEditsTheOwnData()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            ScrollTo("lblUserDataClickHint");
            Tap("lblUserDataClickHint");
            ScrollTo("+43 7200 1001");
            Assert.True(Phone.Type("+43 7200 1001", "+43 7200 2002"));
            ScrollTo("frmSave");
            Tap("frmSave");
            Assert.Contains("BENUTZERDATEN WURDEN ERFOLGREICH GEÄNDERT", Screen());
        }

        // Job 57: tapping the route opens its description.
        [Fact]
        public void TheTreasureHuntRouteOpens()
        {
            OpenTile("Schnitzeljagd");
            Tap("Dorfrallye");
            Assert.Contains("Finde alle Stationen rund um den Hauptplatz.", Screen());
        }

        // Job 66: tapping a partner company opens its page with its own news, not the municipality's.
        [Fact]
        public void APartnerCompanyOpens()
        {
            OpenTile("Partnerbetriebe");
            Tap("Bäckerei Kornblume");
            var screen = Screen();
            Assert.Contains("lblBonusBeschreibung", screen);
            Assert.Contains("Bäckerei Kornblume: Weihnachtsstollen sind da", screen);
            Assert.DoesNotContain("Neuer Spielplatz im Ortszentrum", screen);
        }

        // Job 67: in the bonus world a signed-in member scans a stamp's QR code and collects it.
        [Fact]
        public void AStampIsCollected()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Bonuswelt");
            Tap("[icon f0c9]");
            Tap("Stempelpässe");
            Tap("Kaffee-Stempelpass");
            Tap("lblBonusStempelpassSammeln");
            Assert.Equal("", Phone.Execute("scan " + QrImage("https://musterdorf.example/qr/7")));
            Assert.Contains("STEMPEL GESAMMELT", Screen());
            Tap("[icon f0c9]");
            Tap("Stempelpässe");
            Tap("Kaffee-Stempelpass");
            Assert.Equal(4, CollectedStamps());
        }

        // Job 68: the bonus info lists its questions.
        [Fact]
        public void TheBonusInfoListsItsQuestions()
        {
            OpenTile("Bonus-Info");
            Assert.Contains("Wie sammle ich Bonuspunkte?", Screen());
        }

        // Job 69: the signed-in user's passenger card shows the passenger and the ride categories.
        [Fact]
        public void ThePassengerCardShowsItsCategories()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Meine Karte");
            var screen = Screen();
            Assert.Contains("Lena Berger", screen);
            Assert.Contains("Einzelfahrt", screen);
        }
    }
}
