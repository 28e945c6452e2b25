/*
 * Hosts a card render view that is created in LoadDetailData. When the card raises OnResetView,
 * this view switches to the pin view. The back button goes to the card first.
 */
using Xamarin.Forms;

namespace Gem2Go.views
{
    public class bluecodeCardView : ViewContainer
    {
        BluecodeCardRender cardView;

        /// <summary>
        /// This default is replaced by the value passed to the constructor.
        /// </summary>
        private double height = LayoutSettings.appContainerHeight;

        public bluecodeCardView(double height)
        {
            this.IsClippedToBounds = true;
            this.height = height;
        }

        public override string getPageTitle()
        {
            return AppResourceTexts.lblBluecode;
        }

        /// <summary>
        /// cardView is only assigned here, so OnBackButtonPressed relies on this having run first.
        /// </summary>
        public void LoadDetailData(gem2go.data.Gem2GoHttpConnection connection)
        {
            cardView = new BluecodeCardRender();

            cardView.BackgroundColor = Color.White;
            cardView.HeightRequest = height;

            cardView.OnResetView += CardView_OnResetView;

            this.Content = cardView;
        }

        private void CardView_OnResetView()
        {
            OnSwitchContent(this, new LoadContentEventArgs
            {
                Target = LoadContentEventArgs.SwitchTarget.BlueCodePinView
            });
        }


        public override bool OnBackButtonPressed()
        {
            // If the card handles the back press, the base handling is skipped.
            if (cardView.OnBackButtonPressed())
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }
    }
}
