using System;
using Xamarin.Forms;

namespace Gem2Go
{
    /// <summary>
    /// Bluecode PIN and payment screen; the platform renderer hosts the Bluecode SDK and raises
    /// OnSwitchCardView when the user opens the card wallet.
    /// </summary>
    public class BluecodePinRender : View
    {
        public event Action OnSwitchCardView;
        public event EventHandler ResetRequested;

        public void SwitchCardView()
        {
            OnSwitchCardView?.Invoke();
        }

        public void Reset()
        {
            ResetRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
