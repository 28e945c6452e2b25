using System.Linq;
using Xunit;

namespace Program.Tests
{
    public class PushTests : PhoneTest
    {
        void OpenMenuTile(string title)
        {
            ChooseMusterdorf();
            Tap("[icon f0c9]");
            Tap(title);
        }

        // After "yes" the standard push tags reach the server once the app has been in the background.
        [Fact]
        public void OptInSendsStandardPushesAfterSwitchingBack()
        {
            OpenMenuTile("Push aktivieren");
            Tap("btnYes");
            Assert.Equal("", ServerTable("setpush"));
            Phone.Switch();
            var stored = ServerTable("setpush");
            Assert.Contains("00000000-0000-4000-8000-000000000001", stored);
            Assert.Contains("00000000-0000-4000-8000-000000000005", stored);
        }

        // Declining subscribes to none of the tiles.
        [Fact]
        public void DecliningSendsNoPushTags()
        {
            OpenMenuTile("Push aktivieren");
            Tap("btnNo");
            Phone.Switch();
            Assert.DoesNotContain("00000000-0000-4000-8000-000000000001", ServerTable("setpush"));
        }

        // The settings' "manage pushes" lists the topics; a topic switched on reaches the server with the push tags.
        [Fact]
        public void ATopicSwitchedOnInThePushSettingsIsSent()
        {
            OpenMenuTile("[icon f39b]");
            Tap("lblPushVerwalten");
            var rows = Phone.Screen();
            Assert.Contains(rows, i => i.Text == "Sport");
            Assert.Contains(rows, i => i.Text == "Kultur");
            // a topic's switch stands right after its name
            Tap((rows.FindIndex(i => i.Text == "Aktuelles") + 2).ToString());
            Phone.Switch();
            var stored = ServerTable("setpush");
            Assert.Contains("00000000-0000-4000-8000-000000000001", stored);
            Assert.DoesNotContain("00000000-0000-4000-8000-000000000005", stored);
        }

        // A topic switched on shows as on when the push settings open again.
        [Fact]
        public void ATopicSwitchedOnStaysOnWhenReopened()
        {
            OpenMenuTile("[icon f39b]");
            Tap("lblPushVerwalten");
            Tap((Phone.Screen().FindIndex(i => i.Text == "Aktuelles") + 2).ToString());
            Phone.Back();
            Tap("lblPushVerwalten");
            var rows = Phone.Screen();
            Assert.Equal("[icon f14a]", rows[rows.FindIndex(i => i.Text == "Aktuelles") + 1].Text);
        }

        // A street picked in the street search shows in the push settings with its house numbers, and its push reaches the server with the chosen number.
        [Fact]
        public void AStreetPickedInTheSearchShowsAndIsSent()
        {
            OpenMenuTile("[icon f39b]");
            Tap("lblPushVerwalten");
            Tap("lblStrasseWaehlen");
            Assert.True(Phone.Type("searchInList", "Haupt"));
            Tap("Hauptplatz (Restmüll, Altpapier)");
            Assert.Contains("nachrichtendienstStrasse", Screen());
            // the house-number picker stands right after the street's name; opened, it lists the numbers
            int picker = Phone.Screen().FindIndex(i => i.Text == "Hauptplatz (Restmüll, Altpapier)") + 2;
            Tap(picker.ToString());
            Assert.Equal(new[] { "1", "3" }, Phone.Screen().Skip(picker).Take(2).Select(i => i.Text));
            Tap((picker + 2).ToString());
            Phone.Switch();
            Assert.Contains("\"HnrId\":\"1013\",\"TypoOnr\":\"\",\"StrassenName\":\"Hauptplatz\",\"Hausnummer\":\"3\"", ServerTable("setpush").Replace("\\", ""));
        }

        // The reminder switch of an event's date sets a reminder the day before (at the hour of now); it reaches the server with the push tags.
        [Fact]
        public void AnEventDateReminderIsSent()
        {
            OpenMenuTile("Veranstaltungen");
            Tap("Adventmarkt am Hauptplatz");
            Tap("[icon f073]");
            Tap("[icon f0c8]");
            Assert.Contains("lblReminder: lblPushDateOneDay", Screen());
            Phone.Switch();
            Assert.Contains("Adventmarkt am Hauptplatz", ServerTable("setpush"));
        }

        // The messages tile lists every message by its name.
        [Fact]
        public void MessagesAreListedByName()
        {
            OpenMenuTile("Mitteilungen");
            Assert.Contains("Christbaumsammlung", Screen());
        }

        // A message tapped in the list is marked read.
        [Fact]
        public void MessageCentreMarksAMessageRead()
        {
            OpenMenuTile("Nachrichtencenter");
            Tap("Wasserabschaltung am Montag");
            Assert.Contains("3c9a1d20-0000-4000-8000-000000000002", ServerTable("setpushgelesen"));
        }
    

        // After "yes" the tile leads on to the push settings.
        [Fact]
        public void OptInLeadsOnToThePushSettings()
        {
            OpenMenuTile("Push aktivieren");
            Tap("btnYes");
            Assert.Contains("lblPushVerwaltenHeader", Screen());
        }

        // The message centre's push bar opens the push settings; a notification opens with its text.
        [Fact]
        public void MessageCentrePushBarAndANotificationOpen()
        {
            OpenMenuTile("Nachrichtencenter");
            Tap("lblPushVerwalten");
            Assert.Contains("lblPushVerwaltenHeader", Screen());
            Tap("[icon f0c9]");
            Tap("Mitteilungen");
            Tap("Wasserabschaltung am Montag");
            Assert.Contains("Von 8 bis 12 Uhr gibt es kein Wasser.", Screen());
        }
    }
}
