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

        // Scrolls down (or up) until the text shows.
        void ScrollTo(string text, bool up = false)
        {
            while (!Screen().Contains(text) && Phone.Scroll(up))
            {
            }
            Assert.Contains(text, Screen());
        }

        void LogIn(string user, string password)
        {
            OpenTile("Mein Konto");
            SignIn(user, password);
        }

        // Signs in on the open account page.
        void SignIn(string user, string password)
        {
            ScrollTo("BTN_LOGIN");
            Assert.True(Phone.Type("(frmUserName)", user));
            Assert.True(Phone.Type("(frmPassword)", password));
            Tap("BTN_LOGIN");
        }

        // Signs out on the account page and signs in again.
        void SignOutAndIn(string user, string password)
        {
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            ScrollTo("BTN_LOGOUT");
            Tap("BTN_LOGOUT");
            Tap("LBLJA");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            SignIn(user, password);
        }

        // Ticks the terms on the account page and joins the bonus programme.
        void Join()
        {
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            Tap("[icon f0c8]");
            Tap("frmBonusAcceptAndParticipate");
        }

        // Fills the new-user form of the open account page and sends it.
        void Register(string user, string email)
        {
            ScrollTo("BTN_NEW_USER");
            Tap("BTN_NEW_USER");
            Assert.True(Phone.Type("(frmUserName)", user));
            Assert.True(Phone.Type("(frmPassword)", "Lena1234"));
            Assert.True(Phone.Type("(btnConfirmPassword)", "Lena1234"));
            ScrollTo("lblWeiter");
            Tap("lblWeiter");
            ScrollTo("(frmEMail)", true);
            Assert.True(Phone.Type("(frmEMail)", email));
            Assert.True(Phone.Type("(frmVorname)", "Lena"));
            Assert.True(Phone.Type("(frmNachname)", "Berger"));
            ScrollTo("frmSend");
            Tap("frmSend");
        }

        // "Forgot password" on the open account page, with the user name and the control number it shows.
        void AskForANewPassword(string user)
        {
            ScrollTo("BTN_PWD_FORGOTTEN");
            Tap("BTN_PWD_FORGOTTEN");
            Assert.True(Phone.Type("(lblUserNameOrEmail)", user));
            var items = Phone.Screen();
            Assert.True(Phone.Type("(lblKontrollnummer)", items[items.FindIndex(i => i.Text == "frmControlNumberInput") + 1].Text));
            ScrollTo("frmSend");
            Tap("frmSend");
        }

        // A user of the data signs in; the account page then offers the user's data and the log-out.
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
            Assert.DoesNotContain("BTN_LOGOUT", Screen());
        }

        // A wrong password is refused and the form stays.
        [Fact]
        public void AWrongPasswordIsRefused()
        {
            LogIn("anna", "falsch");
            var screen = Screen();
            Assert.Contains("FRMLOGGEDINERROR", screen);
        }

        // The treasure hunt lists its route with the points still to win.
        [Fact]
        public void TheTreasureHuntListsItsRoute()
        {
            OpenTile("Schnitzeljagd");
            var screen = Screen();
            Assert.Contains("Dorfrallye", screen);
            Assert.Contains("0/30", screen);
        }

        // The awards page shows the route's awards; one worth no points is won at once.
        [Fact]
        public void TheAwardsShowWhatIsWon()
        {
            OpenTile("Auszeichnungen");
            var screen = Screen();
            Assert.Contains("Rallyeprofi", screen);
            Assert.Contains("lblGewonnen", screen);
            Assert.Contains("Dorfentdecker", screen);
        }

        // The town hall registration shows the municipality's intro and its form.
        [Fact]
        public void TheTownHallRegistrationShowsItsForm()
        {
            OpenTile("Digitales Rathaus");
            Assert.Contains("Registrieren Sie sich für das digitale Rathaus.", Screen());
            ScrollTo("(lblKundennummer)");
        }

        // Choosing age and gender leads back to the home screen.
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

        // The bonus coupons of the partners are listed; a coupon opens its detail with the points it needs.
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

        // Without a session the wallet shows nobody's receipts.
        [Fact]
        public void TheWalletIsEmptyWithoutSignIn()
        {
            OpenTile("Guthaben");
            var screen = Screen();
            Assert.DoesNotContain("Einkauf 12.12.2026", screen);
        }

        // Signed in, the wallet lists the user's receipts.
        [Fact]
        public void TheWalletListsTheReceiptsWhenSignedIn()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Guthaben");
            Assert.Contains("Einkauf 12.12.2026", Screen());
        }

        // The partner companies are listed.
        [Fact]
        public void ThePartnerCompaniesAreListed()
        {
            OpenTile("Partnerbetriebe");
            Assert.Contains("Bäckerei Kornblume", Screen());
        }

        // In the bonus world a stamp card opens with its text and its stamps.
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

        // The signed-in user opens the own data, changes the phone number and saves it.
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

        // Tapping the route opens its description.
        [Fact]
        public void TheTreasureHuntRouteOpens()
        {
            OpenTile("Schnitzeljagd");
            Tap("Dorfrallye");
            Assert.Contains("Finde alle Stationen rund um den Hauptplatz.", Screen());
        }

        // Tapping a partner company opens its page with its own news, not the municipality's.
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

        // In the bonus world a signed-in member scans a stamp's QR code and collects it.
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

        // The bonus info lists its questions.
        [Fact]
        public void TheBonusInfoListsItsQuestions()
        {
            OpenTile("Bonus-Info");
            Assert.Contains("Wie sammle ich Bonuspunkte?", Screen());
        }

        // The signed-in user's passenger card shows the passenger and the ride categories.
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

        // A new user registers (a bad e-mail is refused first) and then signs in; the bonus world asks her to join,
        // and once joined, signed out and in again, she is a member with 0 points.
        [Fact]
        public void ANewUserRegistersAndSignsIn()
        {
            OpenTile("Mein Konto");
            Register("lena", "lena-at-example");
            Assert.Contains("FRMERROREMAIL", Screen());
            ScrollTo("lena-at-example", true);
            Assert.True(Phone.Type("lena-at-example", "lena@example.org"));
            ScrollTo("frmSend");
            Tap("frmSend");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            SignIn("lena", "Lena1234");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            ScrollTo("BTN_LOGOUT");
            Assert.DoesNotContain("BTN_LOGIN", Screen());
            Tap("[icon f0c9]");
            Tap("Zur Bonuswelt");
            Assert.Contains("lblBonusHierMitmachen", Screen());
            Join();
            Assert.Contains("LBLBONUSMITMACHENSUCCESS", Screen());
            SignOutAndIn("lena", "Lena1234");
            Assert.Contains("0 lblBonusCoinsGesammelt", Screen());
        }

        // "forgot password" sends the user name with the control number and says where the password went.
        [Fact]
        public void AForgottenPasswordIsSent()
        {
            OpenTile("Mein Konto");
            AskForANewPassword("anna");
            Assert.Contains("EIN NEUES PASSWORT WURDE AN ANNA@EXAMPLE.ORG GESENDET", Screen());
        }

        // A user registered on the phone can ask for a new password.
        [Fact]
        public void ARegisteredUserGetsANewPassword()
        {
            OpenTile("Mein Konto");
            Register("lena", "lena@example.org");
            Tap("[icon f0c9]");
            Tap("Mein Konto");
            AskForANewPassword("lena");
            Assert.Contains("EIN NEUES PASSWORT WURDE AN LENA@EXAMPLE.ORG GESENDET", Screen());
        }

        // A user name that is taken is refused.
        [Fact]
        public void ATakenUserNameIsRefused()
        {
            OpenTile("Mein Konto");
            Register("anna", "anna@example.org");
            Assert.Contains("ERRUSEREXISTS", Screen());
        }

        // A signed-in user who has not joined ticks the terms and joins the programme; signed out and in
        // again, the user is a member whom the bonus world no longer asks to join.
        [Fact]
        public void AUserJoinsWithTheTermsTicked()
        {
            LogIn("karl", "Talweg9");
            Join();
            Assert.Contains("LBLBONUSMITMACHENSUCCESS", Screen());
            SignOutAndIn("karl", "Talweg9");
            Tap("[icon f0c9]");
            Tap("Zur Bonuswelt");
            Assert.DoesNotContain("lblBonusHierMitmachen", Screen());
        }

        // In the bonus world a member sees the own promotion code and redeems a friend's code, which is then taken.
        [Fact]
        public void AMemberSeesThePromotionAndRedeemsACode()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Bonuswelt");
            foreach (var answer in new[] { "EINLADUNGSCODE EINGELÖST", "EINLADUNGSCODE UNGÜLTIG" })
            {
                Tap("[icon f0c9]");
                Tap("Mein Konto");
                ScrollTo("lblBonusFreundeWerben");
                Tap("lblBonusFreundeWerben");
                ScrollTo("lblPromotionCode/lblReferralCode: ANNA-7");
                Assert.True(Phone.Type("(lblBonusEinladungsCode)", "KARL-3"));
                Tap("lblBonusEinloesen");
                Assert.Contains(answer, Screen());
            }
        }

        // In the bonus world a member's points show in the status bar and the coupon detail.
        [Fact]
        public void AMembersPointsShow()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Bonuswelt");
            Assert.Contains("120 lblBonusCoinsGesammelt", Screen());
            Tap("[icon f0c9]");
            Tap("Gutscheine");
            Tap("5 € Gutschein Bäckerei Kornblume");
            Assert.Contains("lblBonusPunkte 50 (120 lblPunkteGesammelt)", Screen());
        }

        // A signed-in user stars a partner company; a note says it is a favourite. Starred off, it is
        // no favourite, also after signing out and in.
        [Fact]
        public void APartnerCompanyIsStarred()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Partnerbetriebe");
            Tap("Bäckerei Kornblume");
            Tap("[icon f005]");
            Assert.Contains("lblBonusFavoritCouponUnternehmen", Screen());
            Assert.Contains("\"onr\":\"1\"", ServerTable("bonusweltuserfavoriten?sessionid=s-anna"));
            Tap("btnOk");
            Tap("[icon f005]");
            Assert.Contains("lblBonusFavoritCouponUnternehmenEntfernt", Screen());
            Assert.Equal("[]", ServerTable("bonusweltuserfavoriten?sessionid=s-anna"));
            Tap("btnOk");
            SignOutAndIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Partnerbetriebe");
            Tap("Bäckerei Kornblume");
            Tap("[icon f005]");
            Assert.DoesNotContain("Entfernt", Screen());
        }

        // Signed out, a star is refused and no favourite note shows.
        [Fact]
        public void ASignedOutStarIsRefused()
        {
            OpenTile("Partnerbetriebe");
            Tap("Bäckerei Kornblume");
            Tap("[icon f005]");
            Assert.DoesNotContain("lblBonusFavoritCouponUnternehmen", Screen());
        }

        // A member's till receipt is credited once: it shows in the wallet and its euros are added as points.
        [Fact]
        public void ATillReceiptIsCreditedOnce()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Bonuswelt");
            Tap("[icon f0c9]");
            Tap("Rechnung scannen");
            var receipt = QrImage("_R1-AT1_KASSE-01_4711_2026-12-14T10:15:00_10,00_2,60_0,00_0,00_0,00_U1pFV0E=_5a1b2c_c2lnMA==_c2lnbmF0dXJl");
            Assert.Equal("", Phone.Execute("scan " + receipt));
            Assert.Contains("12 PUNKTE GUTGESCHRIEBEN", Screen());
            Assert.Equal("", Phone.Execute("scan " + receipt));
            Assert.Contains("KEIN KASSENBELEG ODER SCHON EINGEREICHT", Screen());
            Tap("[icon f0c9]");
            Tap("Guthaben");
            var screen = Screen();
            Assert.Contains("Einkauf 14.12.2026", screen);
            Assert.Contains("132 lblBonusCoinsGesammelt", screen);
        }

        // A ride started on the passenger card shows today as its start.
        [Fact]
        public void ARideShowsItsStart()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Meine Karte");
            Tap("Einzelfahrt");
            Tap("lblTransStart");
            Assert.Contains(System.DateTime.Now.ToString("dd.MM.yyyy"), Screen());
        }

        // Signing out of Talberex with "yes" leads back to the card registration.
        [Fact]
        public void TalberexSignsOut()
        {
            OpenTile("Recyclinghof Info");
            Tap("Manuelle Eingabe");
            Assert.True(Phone.Type("(Kundennummer)", "12"));
            Assert.True(Phone.Type("(RFID)", "0815"));
            Tap("Registrieren");
            Tap("[icon f0c9]");
            Tap("Profil");
            Tap("Logout");
            Tap("btnYes");
            Assert.Contains("Manuelle Eingabe", Screen());
        }

        // The treasure hunt's "?" shows its help, and a point of the route opens its page.
        [Fact]
        public void TheTreasureHuntHelpAndAPointOpen()
        {
            OpenTile("Schnitzeljagd");
            Tap("[icon f128]");
            Assert.Contains("jede Station bringt Punkte", Screen());
            Phone.Back();
            Tap("Dorfrallye");
            Phone.Scroll(false);
            Tap("Pfarrkirche");
            Assert.DoesNotContain("Dorfbrunnen", Screen());
        }

        // Waits for the hunt's notification number count (a station found) and opens its link, as a tap on it would.
        void OpenStationLink(int count)
        {
            for (int i = 0; i < 50 && Phone.Printed.Count(l => l.Contains("lblSnPush")) < count; i++)
                Phone.Wait();
            Phone.Open(Phone.Printed.Last(l => l.Contains("lblSnPush")).Split(" -> ")[1]);
        }

        // At a station of the started hunt a notification links to it; opened, its points count in the awards and the list.
        // With all stations found, the route's reset brings the awards and the list back to 0.
        [Fact]
        public void AStationFoundOnTheHuntCountsItsPoints()
        {
            OpenTile("Schnitzeljagd");
            Phone.Gps(48.2108, 14.2899);
            Tap("lblSnStart");
            OpenStationLink(1);
            Assert.Contains("Station 1 der Dorfrallye", Screen());
            Tap("[icon f0c9]");
            Tap("Auszeichnungen");
            Assert.Contains("10 lblPunkte", Screen());
            Tap("[icon f0c9]");
            Tap("Schnitzeljagd");
            Assert.Contains("10/30", Screen());
            Phone.Gps(48.2112, 14.2911);
            OpenStationLink(2);
            Tap("[icon f0c9]");
            Tap("Schnitzeljagd");
            Tap("Dorfrallye");
            Tap("[icon f0e2]");
            Tap("[icon f0c9]");
            Tap("Auszeichnungen");
            var items = Phone.Screen();
            Assert.Equal("0 lblPunkte", items[items.FindIndex(i => i.Text == "lblPunkteGesammelt") + 1].Text);
            Tap("[icon f0c9]");
            Tap("Schnitzeljagd");
            Assert.Contains(Phone.Screen(), i => i.Text == "0/30");
            Tap("lblSnStop");
        }

        // An award opens with its text.
        [Fact]
        public void AnAwardOpens()
        {
            OpenTile("Auszeichnungen");
            Tap("[icon f00d]");
            Tap("CachedImageFF");
            Assert.Contains("Erste Station gefunden.", Screen());
        }

        // With the beacon scanner on, coming back to the app offers the beacon list; "yes" opens it.
        [Fact]
        public void TheResumePromptOpensTheBeaconList()
        {
            OpenTile("Beacons");
            Tap("lblSnStart");
            Tap("[icon f015]");
            Phone.Switch();
            Tap("btnYes");
            Assert.Contains("lblSnStop", Screen());
            Tap("lblSnStop");
        }

        // A partner company's coupon and stamp card open, its bell the push settings.
        [Fact]
        public void APartnerCompanysCouponStampCardAndBellOpen()
        {
            OpenTile("Partnerbetriebe");
            Tap("Bäckerei Kornblume");
            Tap("5 € Gutschein Bäckerei Kornblume");
            Assert.Contains("lblBonusPunkte 50", Screen());
            Phone.Back();
            Tap("Kaffee-Stempelpass");
            Assert.Contains("Jeder 10. Kaffee gratis.", Screen());
            Phone.Back();
            Tap("[icon f0f3]");
            Assert.Contains("lblPushVerwaltenHeader", Screen());
        }

        // Redeeming a full stamp card reaches the server.
        [Fact]
        public void AFullStampCardIsRedeemed()
        {
            LogIn("anna", "Muster123");
            Tap("[icon f0c9]");
            Tap("Bonuswelt");
            Tap("[icon f0c9]");
            Tap("Stempelpässe");
            Tap("Brot-Stempelpass");
            Tap("lblBonusStempelpassEinloesen");
            Assert.Contains("\"onr\":\"3\"", ServerTable("setcashstempelpass?sessionid=s-anna"));
        }
    }
}
