using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Essentials;
using zentero.data;
using zentero.translations;
using Syncfusion.XForms.ComboBox;
using zentero.data.json;
using ZenteRo.Contracts;

namespace ZenteRo.views
{
    public class wikitudeView : ViewContainer
    {
        #region Constructor(s)

        /// <summary>
        /// Clipping keeps the AR renderer from drawing outside this container.
        /// </summary>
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

        /// <summary>
        /// Builds a fresh renderer on each call and replaces Content, so earlier pins and callbacks
        /// are dropped.
        /// </summary>
        public void LoadDetailData(ZenteRoHttpConnection connection, List<mapViewDataPin> pins, WikitudeRender.PinClickCallback pinClick)
        {
            WikitudeRender wikitude = new WikitudeRender();
            // Only set when given, leaving the renderer's default click handling otherwise.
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
