using System.Threading.Tasks;
using Gem2Go.views;

namespace Gem2Go
{
    /// <summary>Sets up the area tags of the start view once it exists. The sources hold no area tag data, so there is nothing to load yet.</summary>
    public class AreaTagController
    {
        readonly MainPage mainPage;

        public AreaTagController(MainPage mainPage)
        {
            this.mainPage = mainPage;
        }

        public Task InitAsync()
        {
            return Task.CompletedTask;
        }
    }
}
