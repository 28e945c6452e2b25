/*
 * Holds the bonus-system records. Coupons and stamp passes extend jsonHighlight with a validity
 * window and a list of linked businesses, prize games and user info carry plain counters, and the
 * wallet groups a user's coupons with receipts. Newtonsoft skips members marked JsonIgnore in both
 * directions, so they hold state the app fills in after loading, such as distance text, favourite
 * flags, the user's points and a colour.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace gem2go.data.json
{
    public class jsonBonusCouponlist : jsonHighlight
    {
        public DateTime gueltigAb { get; set; }
        public DateTime gueltigBis { get; set; }
        public int punkte { get; set; }
        public int anzahleingeloest { get; set; }
        public int anzahlprobenutzer { get; set; }
        public List<jsonGelbeSeiteListItem> gslist { get; set; }
        [JsonIgnore]
        public string GelbeseiteName { get; set; }
        [JsonIgnore]
        public int GelbeseiteOnr { get; set; }
        [JsonIgnore]
        public int GelbeseiteOnrGnr { get; set; }
        [JsonIgnore]
        public string Distance { get; set; }
        [JsonIgnore]
        public bool IsFavorit { get; set; }
        [JsonIgnore]
        public int UserPunkte { get; set; }
        [JsonIgnore]
        public bool IsCouponAktiv { get; set; }
        [JsonIgnore]
        public System.Drawing.Color BonusAreaColor { get; set; }
        /// <summary>
        /// Share of the required points the user holds, capped at 1: UserPunkte 30 of punkte 120
        /// gives 0.25, and 200 of 120 gives 1.0. The double cast keeps 30/120 from truncating to 0,
        /// and a coupon that needs no points counts as complete.
        /// </summary>
        [JsonIgnore]
        public double Progress { get { return punkte > 0 ? Math.Min(1.0, (double)UserPunkte / punkte) : 1.0; } }
        [JsonIgnore]
        public bool IsGelbeseiteFavorit { get; set; }
    }

    public class jsonBonusStempelpasslist : jsonHighlight
    {
        public DateTime gueltigAb { get; set; }
        public DateTime gueltigBis { get; set; }
        public int anzahlgesammelt { get; set; }
        public int anzahlstempel { get; set; }
        public List<jsonGelbeSeiteListItem> gslist { get; set; }
        [JsonIgnore]
        public string GelbeseiteName { get; set; }
        [JsonIgnore]
        public int GelbeseiteOnr { get; set; }
        [JsonIgnore]
        public int GelbeseiteOnrGnr { get; set; }
        [JsonIgnore]
        public string Distance { get; set; }
        [JsonIgnore]
        public bool IsFavorit { get; set; }
        [JsonIgnore]
        public bool IsGelbeseiteFavorit { get; set; }
        [JsonIgnore]
        public bool IsStempelAktiv { get; set; }
        /// <summary>
        /// Stamps collected over stamps needed, capped at 1, so 3 of 10 gives 0.3. Unlike the
        /// coupon, a pass that needs no stamps reads 0, not full.
        /// </summary>
        [JsonIgnore]
        public double Progress { get { return anzahlstempel > 0 ? Math.Min(1.0, (double)anzahlgesammelt / anzahlstempel) : 0; } }
    }

    public class jsonBonusGewinnspiellist : jsonDataItem
    {
        public string bez { get; set; }
        public DateTime gueltigAb { get; set; }
        public int anzahlgesammelt { get; set; }
        public int anzahlstempel { get; set; }
        [JsonIgnore]
        public bool IsFavorit { get; set; }
        [JsonIgnore]
        public bool IsGewinnspielAktiv { get; set; }
    }

    public class jsonBonusUserInfo : jsonDataItem
    {
        public int bonusStatusTypId { get; set; }
        public int punkte { get; set; }
    }

    public class jsonBonusWallet : jsonDataItem
    {
        public List<jsonBonusCouponlist> walletCoupon { get; set; }
        /// <summary>
        /// Receipts stay bare jsonDataItem, so apart from onr and onrgnr their keys land in the
        /// fields dictionary.
        /// </summary>
        public List<jsonDataItem> walletbeleg { get; set; }
    }
}
