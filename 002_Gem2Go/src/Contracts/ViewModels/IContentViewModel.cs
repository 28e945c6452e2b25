using System.Threading.Tasks;

namespace Gem2Go.Contracts.ViewModels.Base
{
    /// <summary>
    /// Binding context of a screen; the ViewContainer tells it when the screen comes and goes.
    /// </summary>
    public interface IContentViewModel
    {
        string Title { get; set; }

        Task OnViewAppeared();
        Task OnViewDisappeared();
    }
}
