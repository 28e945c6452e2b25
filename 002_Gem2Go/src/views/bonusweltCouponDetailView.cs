/*
 * Loads one bonus coupon from the server, adds the user's collected points from the local
 * database, and builds the coupon's detail page from both. loadDetailData blocks on the request,
 * keeps the first coupon returned, and fills UserPunkte and GelbeseiteName on it. It then hands
 * all view building to the main thread: the header, a block with validity, points and whether the
 * points suffice, and the coupon's HTML text when there is any.
 */
using System.Collections.Generic;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using gem2go.data.sql;
using Xamarin.Forms;

namespace Gem2Go.views
{
    /// <summary>
    /// Detail of one bonus coupon: picture and title, its shop, how long it is valid, the points it
    /// needs against the user's points, and its text.
    /// </summary>
    public class bonusweltCouponDetailView : MasterDetailView
    {
        private busyIndicatorView biv;
        private string userAgent;
        public TextLabel lblCouponTime;

        public bonusweltCouponDetailView(busyIndicatorView biv, string userAgent) : base()
        {
            this.biv = biv;
            this.userAgent = userAgent;
        }

        public override bool CanShare()
        {
            return true;
        }

        protected override void loadDetailData(Gem2GoHttpConnection connection, DetailLoadingData data)
        {
            // .Result waits for the request on the calling thread; the view code below runs later
            // on the main thread.
            List<jsonBonusCouponlist> coupons = connection.getDataList<jsonBonusCouponlist>(data.Funktion.ToString(),
                new KeyValuePair<string, string>("detailonr", data.DetailOnr.ToString()),
                new KeyValuePair<string, string>("onrgnr", data.DetailOnrGnr.ToString())).Result;
            // With no coupon nothing is added, so the page stays empty.
            if (coupons == null || coupons.Count == 0)
                return;

            jsonBonusCouponlist coupon = coupons[0];
            userBonus user = SqlDatabase.userBonusGet(connection.Gnr, connection.UserOnr);
            // Without a userBonus row, the user counts as having 0 points.
            coupon.UserPunkte = user != null ? user.Punkte : 0;
            coupon.GelbeseiteName = coupon.gslist?.FirstOrDefault()?.bez;

            Device.BeginInvokeOnMainThread(() =>
            {
                LoadStartElements(coupon.foto, coupon.bez, coupon.GelbeseiteName, false, false, true, false);

                StackLayout slInfo = new StackLayout();
                lblCouponTime = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewTextBold);
                // Date and time both come from the local-time value, so an end of 22:30 UTC shown
                // in a UTC+2 zone reads the following day at 00:30.
                lblCouponTime.Text = AppResourceTexts.lblBonusGueltigBis + " " + coupon.gueltigBis.ToLocalTime().ToString("dd.MM.yyyy") + " " + coupon.gueltigBis.ToLocalTime().ToString("HH:mm") + AppResourceTexts.lblClock;
                slInfo.Children.Add(lblCouponTime);

                TextLabel lblPunkte = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                lblPunkte.Text = AppResourceTexts.lblBonusPunkte + " " + coupon.punkte + " (" + coupon.UserPunkte + " " + AppResourceTexts.lblPunkteGesammelt + ")";
                slInfo.Children.Add(lblPunkte);

                TextLabel lblEinloesbar = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelDetailViewText);
                // Equal points are enough: for a coupon with punkte 50, 50 collected shows
                // redeemable and 49 shows not enough points.
                lblEinloesbar.Text = coupon.UserPunkte >= coupon.punkte ? AppResourceTexts.lblBonusEinloesbar : AppResourceTexts.lblBonusNichtGenuegendPunkte;
                slInfo.Children.Add(lblEinloesbar);
                addContainer(ContainerType.Content, slInfo);

                if (!string.IsNullOrEmpty(coupon.text))
                {
                    WebViewRender webView = new WebViewRender(false, false, true) { HtmlBodyContent = coupon.text };
                    addContainer(ContainerType.FullWidth, webView, null, null, null);
                }
            });
        }
    }
}
