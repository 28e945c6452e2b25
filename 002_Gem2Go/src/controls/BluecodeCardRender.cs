using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Bluecode card wallet; the platform renderer hosts the Bluecode SDK, may take the back
    /// button for its own pages, and raises OnResetView to go back to the PIN screen.
    /// </summary>
    public class BluecodeCardRender : View
    {
        public event Action OnResetView;

        public Func<bool> BackButtonHandler { get; set; }

        public void ResetView()
        {
            OnResetView?.Invoke();
        }

        public bool OnBackButtonPressed()
        {
            return BackButtonHandler != null && BackButtonHandler();
        }
    }
}
