/*
 * Shows the user's bonus wallet as one list that switches between receipts and coupons.
 * loadListData fetches the wallet and reads only its first element. Each coupon is tagged with the
 * user's stored points, whether it matches the stored redeemed ticket, and a background colour
 * that encodes its state. On the main thread the code adds a header, the action bar and a
 * SwitchList handler that refills Items for the chosen list type, then loads receipts as the
 * starting content. DoSwitchContent opens the detail view for a tapped coupon or receipt, using
 * the coupon colour to decide whether a coupon opens.
 */
using System;
using System.Linq;
using gem2go.data;
using gem2go.data.json;
using static gem2go.data.Gem2GoHttpConnection;
using gem2go.data.sql;

namespace Gem2Go.views
{
    public class bonusweltGuthabenListView : MasterListView
    {
        /// <summary>
        /// The user's stored bonus points, truncated to an int. It keeps its previous value, 0 at
        /// first, when no record exists.
        /// </summary>
        private int userPunkte = 0;

        public bonusweltGuthabenListView() : base(true, false)
        {
        }

        protected override Gem2GoFunktion ItemTappedFunction()
        {
            return default(Gem2GoFunktion);
        }

        protected override void loadListData(Gem2GoHttpConnection connection, ListLoadingData data)
        {
            // Blocks on the request; a null or empty result leaves the view without header,
            // actions or items.
            var bonusWalletList = connection.getDataList<jsonBonusWallet>(data.Funktion.ToString()).Result;
            if (bonusWalletList != null && bonusWalletList.Any())
            {
                //get user bonuspunkte
                var userBonus = SqlDatabase.userBonusGet(connection.Gnr, connection.UserOnr);
                if (userBonus != null)
                    userPunkte = (int) userBonus.Punkte;

                //check einloesebons
                var bonusTicketEingeloest = SqlDatabase.ticketEingeloestGet(connection.Gnr);

                // Only the first wallet element is read here and in every list built below.
                if (bonusWalletList[0].walletCoupon != null)
                {
                    foreach (var bwc in bonusWalletList[0].walletCoupon)
                    {
                        bwc.UserPunkte = userPunkte;
                        bwc.IsCouponAktiv = bonusTicketEingeloest != null && bonusTicketEingeloest.onrAsInt == bwc.onrAsInt && bonusTicketEingeloest.onrGnrAsInt == bwc.onrGnrAsInt;

                        // Colour precedence runs as follows: the active ticket wins, then used-up
                        // or expired coupons, then fully collected ones, and everything else gets
                        // the used-up colour. For example, anzahleingeloest 3 with
                        // anzahlprobenutzer 3 is used up even when Progress is 1. A gueltigBis of
                        // DateTime.MinValue means no end date; any other value is converted to
                        // local time and compared with now.
                        if (bwc.IsCouponAktiv)
                            bwc.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponAktiv;
                        else if (bwc.anzahleingeloest >= bwc.anzahlprobenutzer || (bwc.gueltigBis != DateTime.MinValue && bwc.gueltigBis.ToLocalTime() < DateTime.Now))
                            bwc.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponEingeloest;
                        else if (bwc.Progress == 1)
                            bwc.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponEinloesbar;
                        else
                            bwc.BonusAreaColor = ThemeColor.Instance.ColorBonusWeltCouponEingeloest;
                    }
                }

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    //Title vor der Liste
                    Xamarin.Forms.StackLayout containerTitleView = new Xamarin.Forms.StackLayout()
                    {
                        Padding = new Xamarin.Forms.Thickness(LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingLeft), (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingTop), LayoutSettings.getLayoutWidth(LayoutSettings.LayoutWidth.ContentSpacingRight), (int) LayoutSettings.getLayoutHeight(LayoutSettings.LayoutHeight.DetailSpacingBot)),
                        Spacing = 0
                    };

                    TextLabel lblTitle = LayoutSettings.getLayoutLabel(LayoutSettings.LabelLayout.LabelListHeaderTitleBonus);

                    lblTitle.Text = AppResourceTexts.lblBonusWalletRechnungenHeader;
                    containerTitleView.Children.Add(lblTitle);

                    addViewBeforeList(containerTitleView);

                    // The receipt and coupon switch actions are offered only when the wallet
                    // contains receipts.
                    if (bonusWalletList[0].walletbeleg != null)
                    {
                        //Actions
                        addActionBarItem(ActionType.BonusWalletBelegList);
                        addActionBarItem(ActionType.BonusWalletCouponList);
                    }

                    addActionBarItem(ActionType.GutscheinScannen);
                    addActionBarItem(ActionType.BonusWeltInfo);
                    addActionBarItem(ActionType.BonusAbo);

                    addActionsGrid(false);

                    // Each switch clears Items, changes the header text, rebuilds from the cached
                    // wallet and then rebinds the list source.
                    SwitchList += (s, e) =>
                    {
                        if (e.eListType == ListSwitchEventArgs.ListType.CouponList)
                        {
                            Items.Clear();
                            lblTitle.Text = AppResourceTexts.lblBonusWalletCouponsHeader;

                            if (bonusWalletList[0].walletCoupon != null)
                            {
                                foreach (var coupon in bonusWalletList[0].walletCoupon)
                                {
                                    bonusWalletCouponItem item = new bonusWalletCouponItem();
                                    item.loadFromJson(connection.Gnr, true, coupon);
                                    Items.Add(item);
                                }
                            }

                            RebindListSource();
                        }
                        else if (e.eListType == ListSwitchEventArgs.ListType.RechnungList)
                        {
                            Items.Clear();
                            lblTitle.Text = AppResourceTexts.lblBonusWalletRechnungenHeader;

                            foreach (var r in bonusWalletList[0].walletbeleg)
                            {
                                bonusWalletBelegItem item = new bonusWalletBelegItem();
                                item.loadFromJson(connection.Gnr, true, r);
                                // Appends the singular label when Punkte is 1 and the plural label
                                // otherwise, so 1 gets the singular suffix and 5 the plural.
                                item.PunkteString = $"{item.PunkteString} {(item.Punkte == 1 ? AppResourceTexts.lblBonusWalletCoinGesammelt : AppResourceTexts.lblBonusWalletCoinsGesammelt)}";
                                Items.Add(item);
                            }

                            RebindListSource();
                        }
                    };

                    // Receipts form the starting content; unlike the switch handler, this initial
                    // fill calls no rebind.
                    if (bonusWalletList[0].walletbeleg != null)
                    {
                        foreach (var b in bonusWalletList[0].walletbeleg)
                        {
                            bonusWalletBelegItem item = new bonusWalletBelegItem();
                            item.loadFromJson(connection.Gnr, true, b);
                            item.PunkteString = $"{item.PunkteString} {(item.Punkte == 1 ? AppResourceTexts.lblBonusWalletCoinGesammelt : AppResourceTexts.lblBonusWalletCoinsGesammelt)}";
                            Items.Add(item);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Only ItemTapped events lead anywhere, and items whose onrAsInt is 0 or less are ignored.
        /// </summary>
        protected override void DoSwitchContent(object sender, EventArgs e)
        {
            if (e is Xamarin.Forms.ItemTappedEventArgs)
            {
                if (((Xamarin.Forms.ItemTappedEventArgs) e).Item is bonusWalletCouponItem)
                {
                    bonusWalletCouponItem item = ((bonusWalletCouponItem) ((Xamarin.Forms.ItemTappedEventArgs) e).Item);

                    // The coupon colour decides whether a coupon opens. Active and redeemable
                    // coupons open their detail. Used-up, expired and not yet fully collected
                    // coupons all share the used-up colour, so they do nothing.
                    if (item.onrAsInt > 0 && (item.BonusAreaColor != ThemeColor.Instance.ColorBonusWeltCouponEingeloest))
                    {
                        var args = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.eGetBonusWalletCouponDetail,
                            SourceItemData = item
                        };

                        OnSwitchContent(sender, args);
                    }
                }
                else if (((Xamarin.Forms.ItemTappedEventArgs) e).Item is bonusWalletBelegItem)
                {
                    bonusWalletBelegItem item = ((bonusWalletBelegItem) ((Xamarin.Forms.ItemTappedEventArgs) e).Item);

                    // A receipt only needs a positive onrAsInt to open its detail view.
                    if (item.onrAsInt > 0)
                    {
                        var args = new LoadContentEventArgs()
                        {
                            Target = LoadContentEventArgs.SwitchTarget.GenericView,
                            TargetFunktion = Gem2GoHttpConnection.Gem2GoFunktion.eGetBonusWalletBelegDetail,
                            SourceItemData = item
                        };

                        OnSwitchContent(sender, args);
                    }
                }
            }
        }
    }
}
