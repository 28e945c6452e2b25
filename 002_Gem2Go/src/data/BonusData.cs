using gem2go.data.sql;
using Newtonsoft.Json;

namespace gem2go.data
{
    public static class BonusWeltService
    {
        /// <summary>Bonus world status ids as in Gem2GoHttpConnection.BonusweltUserStatus.</summary>
        public static class BonusUserStatus { public const int LoggedIn = Gem2GoHttpConnection.BonusWeltUserStatuses.started; }
    }

    /// <summary>Parts of the server's instance answer (instanceSettings, bulletinBoardInfo).</summary>
    public class BusinessData
    {
        public class GemeindeLogin
        {
            public int gnr { get; set; }
        }

        public class instanceSetting
        {
            public int gnr { get; set; }
        }
    }

    /// <summary>Option bits of a municipality configuration.</summary>
    public class GemeindeKonfigOptions
    {
    }

    public static class FavoriteAndDeviceHistory
    {
        /// <summary>The number of favourite objects stored for gnr.</summary>
        public static int LoadFavoritenCount(int gnr)
        {
            return SqlDatabase.favoritObjektGetList(gnr).Count;
        }
    }

    public static class Gem2ItemConverter
    {
        public static class Tools
        {
            /// <summary>The values a scanned QR code item is sent with: the item as JSON and the club url.</summary>
            public static string[] itemToQrCodeString(ExtendedQrCodeItem item, string vereinUrl)
            {
                return new[] { JsonConvert.SerializeObject(item), vereinUrl ?? "" };
            }
        }
    }
}
