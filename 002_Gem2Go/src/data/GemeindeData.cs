using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using gem2go.data.sql;
using Gem2Go;
using Newtonsoft.Json;

namespace gem2go.data
{
    /// <summary>
    /// The municipality list and a municipality's configuration with its tiles, read from the
    /// server (gemeindeliste, gmdkonfig, gmdkacheln, gmdkachelgruppen, gmdkachelnneu, gmdkachelnbonus,
    /// gmdnachbarnbonus) and kept in SqlDatabase for offline use.
    /// </summary>
    public class GemeindeData
    {
        readonly int independentGnr;
        List<gemeindeListItem> serverList;

        public GemeindeData() : this(0) { }

        public GemeindeData(int independentGnr)
        {
            this.independentGnr = independentGnr;
        }

        Gem2GoHttpConnection connection(int gnr)
        {
            return new Gem2GoHttpConnection(gnr, (int)App.CurrentLanguage, null, false);
        }

        /// <summary>The stored list; it is loaded from the server when empty or forced, unless localOnly.</summary>
        public List<gemeindeListItem> GetGemeindeList(bool forceNewList = false, bool localOnly = false)
        {
            var list = SqlDatabase.gemeindeListItemGetList();
            if (!localOnly && (forceNewList || list.Count == 0))
                list = UpdateGemeindeList().Result ?? list;
            return list;
        }

        /// <summary>True when a reload was asked for (language change) or the server's list differs from the stored one.</summary>
        public async Task<bool> IsGemeindeListModified()
        {
            serverList = await connection(independentGnr).getDataList<gemeindeListItem>("gemeindeliste");
            if (serverList == null)
                return false;
            return SqlDatabase.getSetting(0, userSetting.SettingType.MobileUpdateGemeindeList, false)
                || JsonConvert.SerializeObject(serverList.OrderBy(x => x.Gnr)) != JsonConvert.SerializeObject(SqlDatabase.gemeindeListItemGetList().OrderBy(x => x.Gnr));
        }

        /// <summary>Loads the list from the server and stores it; null when the server does not answer.</summary>
        public async Task<List<gemeindeListItem>> UpdateGemeindeList()
        {
            var list = serverList ?? await connection(independentGnr).getDataList<gemeindeListItem>("gemeindeliste");
            serverList = null;
            if (list != null)
            {
                SqlDatabase.gemeindeListItemBulkUpdate(list);
                SqlDatabase.setSetting(0, userSetting.SettingType.MobileUpdateGemeindeList, false);
            }
            return list;
        }

        public void LoadGemeindeJsonDataFromServer(bool onlyWhenModified, bool store, bool forceNewList)
        {
            if (onlyWhenModified && !forceNewList && !IsGemeindeListModified().Result)
                return;
            if (store)
                UpdateGemeindeList().Wait();
            else
                serverList = connection(independentGnr).getDataList<gemeindeListItem>("gemeindeliste").Result;
        }

        /// <summary>
        /// The municipality's configuration. It is read from the server; when it changed (LastModifyDate)
        /// or reload is set, its tiles, groups, new tiles, bonus tiles and bonus neighbours are stored anew.
        /// Without an answer the stored configuration is returned.
        /// </summary>
        public async Task<gemeindeKonfig> GetGmdKonfig(int gnr, bool reload)
        {
            var stored = SqlDatabase.gemeindeKonfigGet(gnr);
            var con = connection(gnr);
            var konfig = (await con.getDataList<gemeindeKonfig>("gmdkonfig"))?.FirstOrDefault();
            if (konfig == null)
                return stored;
            konfig.Gnr = gnr;
            if (reload || stored == null || stored.LastModifyDate != konfig.LastModifyDate)
            {
                var kacheln = await con.getDataList<menuItem>("gmdkacheln");
                var gruppen = await con.getDataList<menuGroup>("gmdkachelgruppen");
                if (kacheln == null || gruppen == null)
                    return stored ?? konfig;
                kacheln.ForEach(x => x.Gnr = gnr);
                gruppen.ForEach(x => x.Gnr = gnr);
                SqlDatabase.replace(x => x.Gnr == gnr, kacheln);
                SqlDatabase.replace(x => x.Gnr == gnr, gruppen);
                var neu = await con.getDataList<newMenuItem>("gmdkachelnneu") ?? new List<newMenuItem>();
                neu.ForEach(x => x.Gnr = gnr);
                SqlDatabase.replace(x => x.Gnr == gnr, neu);
                var bonus = konfig.HasBonusWelt ? await con.getDataList<menuItemBonus>("gmdkachelnbonus") : null;
                bonus?.ForEach(x => x.Gnr = gnr);
                SqlDatabase.replace(x => x.Gnr == gnr, bonus ?? new List<menuItemBonus>());
                var nachbarn = konfig.HasBonusWelt ? await con.getDataList<neighboursBonus>("gmdnachbarnbonus") : null;
                nachbarn?.ForEach(x => x.Gnr = gnr);
                SqlDatabase.replace(x => x.Gnr == gnr, nachbarn ?? new List<neighboursBonus>());
            }
            SqlDatabase.gemeindeKonfigUpdate(konfig);
            return konfig;
        }

        /// <summary>The municipality as the legacy instance JSON describes it ("gemeinde").</summary>
        public class gemeinde
        {
            public int[] administratorArray { get; set; } = new int[0];
            public int[] gemeindebeauftragteArray { get; set; } = new int[0];
            public List<menuGroup> menuGroups { get; set; } = new List<menuGroup>();
        }
    }
}
