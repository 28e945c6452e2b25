using System;
using System.Collections.Generic;
using System.Linq;
using gem2go.data.sql;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace gem2go.data
{
    public class debugMessage
    {
        public enum DebugCategory { Error }
    }

    /// <summary>A user of a municipality as the instance JSON lists it.</summary>
    public class userData
    {
        public int unr { get; set; }
        public string sessionid { get; set; }
    }

    /// <summary>The page part ("page") of the legacy instance JSON.</summary>
    public class fztPage
    {
        public List<userData> userListe { get; set; }
    }

    /// <summary>Reads the legacy instance JSON ({root}/instance) of a municipality.</summary>
    public static class GemeindeDataSource
    {
        public static JObject LoadFromJson(string json)
        {
            return JObject.Parse(json);
        }

        /// <summary>Splits the instance into municipality, portal settings and page; the returned view carries the signed-in user of gnr (or none).</summary>
        public static View fromDataSource(JObject source, out GemeindeData.gemeinde gemeinde, out JObject portalSettings, out fztPage page, int gnr)
        {
            gemeinde = source["gemeinde"]?.ToObject<GemeindeData.gemeinde>() ?? new GemeindeData.gemeinde();
            portalSettings = source["portalSettings"] as JObject;
            page = source["page"]?.ToObject<fztPage>();
            int unr = SqlDatabase._getLoggedInUser(gnr);
            return new ContentView { BindingContext = page?.userListe?.FirstOrDefault(u => u.unr == unr && unr > 0) };
        }
    }

    /// <summary>A series of local writes for one municipality; callers hold DBLock around it.</summary>
    public class Database : IDisposable
    {
        public static readonly object DBLock = new object();

        public void gemeindeCustomBackgroundSetToUse(bool use, int gnr)
        {
            SqlDatabase.setSetting(gnr, userSetting.SettingType.gemeindeCustomBackground, use);
        }

        public void gemeindeAdministrator_deleteExcept(int gnr, int[] keep)
        {
            SqlDatabase.setSetting(gnr, userSetting.SettingType.gemeindeAdministratoren, string.Join(",", keep ?? new int[0]));
        }

        public void gemeindebeauftragte_deleteExcept(int gnr, int[] keep)
        {
            SqlDatabase.setSetting(gnr, userSetting.SettingType.gemeindebeauftragte, string.Join(",", keep ?? new int[0]));
        }

        public int gemeindeLastloginGet(int gnr)
        {
            return SqlDatabase._getLoggedInUser(gnr);
        }

        public bool gemeindeUserExists(int gnr, int unr)
        {
            return SqlDatabase.userLoginGet(gnr)?.BenutzerOnr == unr;
        }

        public void Dispose()
        {
        }
    }
}
