using System;
using System.IO;
using System.Linq;
using Device;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    // Each test starts the program as Android does, on a phone of its own, against the server stand-in with the test data.
    public abstract class PhoneTest : IDisposable
    {
        protected readonly string Home = Path.Combine(Path.GetTempPath(), "gem2go-test-" + Guid.NewGuid().ToString("N"));
        protected readonly string ServerUrl = Server.StubServer.Start(Path.Combine(AppContext.BaseDirectory, "testdata"));
        Phone phone;

        protected Phone Phone => phone ??= StartPhone();

        protected Phone StartPhone()
        {
            // a started process has the app's statics fresh: the world and the offline switch of an earlier phone are gone
            Gem2Go.Tools.eWorlds = Gem2Go.Tools.Worlds.Default;
            gem2go.data.HttpRequest.EnableOfflineMode = false;
            var p = new Phone(ServerUrl, Home);
            p.Start();
            return p;
        }

        protected string Screen() => Phone.ScreenText();

        // The first start may ask whether to add the nearest municipality by GPS; the tests answer no.
        protected void AnswerGpsQuestion()
        {
            if (Screen().Contains("dlgTextGpsDistance"))
                Tap("btnCancel");
        }

        // Chooses the sample municipality on the first screen, as a person does: its home screen shows.
        protected void ChooseMusterdorf()
        {
            AnswerGpsQuestion();
            Tap("gemeindeHinzufuegen");
            AnswerGpsQuestion();
            Tap("Musterdorf");
        }

        // Where the same text stands more than once, a tap by text hits the one on top; this taps the first one.
        protected void TapFirst(string text) => Tap((Phone.Screen().FindIndex(i => i.Text == text) + 1).ToString());

        protected void Tap(string text) => Assert.True(Phone.Tap(text), "nothing to tap: " + text + "\n" + Screen());

        public void Dispose()
        {
            try
            {
                Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
