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

        protected Phone StartPhone(string home = null)
        {
            // a started process has the app's statics fresh: the world, the offline and the cache switch of an earlier phone are gone
            Gem2Go.Tools.eWorlds = Gem2Go.Tools.Worlds.Default;
            gem2go.data.HttpRequest.EnableOfflineMode = false;
            gem2go.data.HttpRequest.EnableCaching = true;
            var p = new Phone(ServerUrl, home ?? Home);
            p.Start();
            return p;
        }

        // Another phone, with files of its own, takes this one's place.
        protected void UseAnotherPhone() => phone = StartPhone(Path.Combine(Home, "another"));

        protected string Screen() => Phone.ScreenText();

        // What the server stored for a call; empty when it got none.
        protected string ServerTable(string name)
        {
            using (var client = new System.Net.Http.HttpClient())
            {
                var answer = client.GetAsync(ServerUrl + "/" + name).Result;
                return answer.IsSuccessStatusCode ? answer.Content.ReadAsStringAsync().Result : "";
            }
        }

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

        // What the camera sees: a QR code of the text as a binary PGM image.
        protected string QrImage(string text)
        {
            var matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 200, 200);
            var image = System.Text.Encoding.ASCII.GetBytes("P5\n" + matrix.Width + " " + matrix.Height + "\n255\n").ToList();
            for (int y = 0; y < matrix.Height; y++)
                for (int x = 0; x < matrix.Width; x++)
                    image.Add(matrix[x, y] ? (byte)0 : (byte)255);
            var file = Path.Combine(Home, "qr.pgm");
            File.WriteAllBytes(file, image.ToArray());
            return file;
        }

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
