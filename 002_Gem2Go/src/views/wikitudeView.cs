/*
 * Hosts an augmented-reality renderer inside a container that clips its children to its bounds.
 * The page title comes from a resource text. LoadDetailData builds a fresh WikitudeRender with the
 * given pins and an optional click callback, then makes it the view's content.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using gem2go.data;
using Syncfusion.XForms.ComboBox;
using gem2go.data.json;
using Gem2Go.Contracts;

namespace Gem2Go.views
{
    public class wikitudeView : ViewContainer
    {
        #region Constructor(s)

        public wikitudeView()
        {
            IsClippedToBounds = true;
        }

        #endregion
        #region Overrides

        public override string getPageTitle()
        {
            return AppResourceTexts.lblAugmentedReality;
        }

        #endregion

        #region Public

        public void LoadDetailData(Gem2GoHttpConnection connection, List<mapViewDataPin> pins, WikitudeRender.PinClickCallback pinClick)
        {
            WikitudeRender wikitude = new WikitudeRender();
            // A null callback leaves the renderer's own PinClick value untouched.
            if (pinClick != null)
            {
                wikitude.PinClick = pinClick;
            }
            wikitude.pins = pins;
            Content = wikitude;
        }

        #endregion

    }
}
