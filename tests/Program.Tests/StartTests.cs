using Xunit;

namespace Program.Tests
{
    public class StartTests : PhoneTest
    {
        // Job 1: MainActivity.OnCreate loads the app; with no favourite yet the first screen offers to add one.
        [Fact]
        public void FirstStartShowsTheChoiceOfMunicipality()
        {
            AnswerGpsQuestion();
            Assert.Contains("gemeindeHinzufuegen", Screen());
        }

        // Job 2: the municipality list comes from the server.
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
    }
}
