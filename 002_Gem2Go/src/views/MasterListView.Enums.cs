/*
 * Declares the nested enums and delegate types of the abstract MasterListView: the kinds of
 * actions, the list image types and the item image kinds, plus two delegates that callers use to
 * supply a menu item or react to a list switch.
 */
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using ffSvgForms = FFImageLoading.Svg.Forms;
using FFImageLoading.Work;
using gem2go.data;
using gem2go.data.sql;
using Gem2Go.Api.TalberexMobileApi;
using Gem2Go.Contracts.Models;
using MvvmHelpers;
using Newtonsoft.Json;
using RedCorners.Forms;
using Sharpnado.Shadows;
using Syncfusion.SfComboBox.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Shimmer;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Internals;
using Xamarin.Forms.PancakeView;

namespace Gem2Go.views
{
    public abstract partial class MasterListView : ViewContainer
    {
        /// <summary>
        /// Each member has an explicit value, so reordering the members does not change the
        /// integers they convert to.
        /// </summary>
        public enum ActionType
        {
            ListAndMap = 0,
            List = 1,
            Map = 2,
            Filter = 3,
            Provider = 4,
            Info = 5,
            InfoSign = 6,
            GutscheinScannen = 7,
            BonusWeltInfo = 8,
            BonusWalletBelegList = 9,
            BonusWalletCouponList = 10,
            BonusAbo = 11,
            Reminder = 12
        }

        /// <summary>
        /// Lets a handler return the menu item that belongs to an image request.
        /// </summary>
        public delegate gem2go.data.sql.menuItem RequestCurrentMenuItem(object sender, DefaultImageRequestEventArgs e);
        public delegate void SwitchListDelegate(object sender, ListSwitchEventArgs e);

        public enum eListImageTyp
        {
            /// <summary>
            /// int.MinValue keeps None clear of the consecutive range 8500 to 8508 used by every
            /// other member.
            /// </summary>
            None = int.MinValue,
            Foto = 8500,
            Datum = 8501,
            Ranking = 8502,
            BackgroundSmall = 8503,
            Background = 8504,
            BackgroundMicro = 8505,
            BonusContent = 8506,
            List = 8507,
            ListSquare = 8508
        }

        /// <summary>
        /// Implicit values: BackgroundImage is 0, ContentImage is 1.
        /// </summary>
        public enum itemImageType
        {
            BackgroundImage,
            ContentImage
        }
    }
}
