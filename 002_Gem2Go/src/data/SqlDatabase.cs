/*
 * Keeps one shared SQLite connection behind a single lock: openDatabase opens or reopens it, and
 * every access goes through run, which fails while no connection is open and creates a type's
 * table on its first use after each open. Small generic helpers (list, first, del, add, put,
 * replace, delExact) build on run, and the typed public methods choose the key columns each kind
 * of row is matched by. Settings are text rows keyed by gnr, type name and onr, converted with the
 * invariant culture in both directions. put and replace delete and insert in one transaction, so a
 * failing insert rolls the delete back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using gem2go.data.sql;
using SQLite;

namespace gem2go.data
{
    /// <summary>
    /// The app's local state in SQLite: settings per municipality (gnr 0 = global), municipality
    /// config, favourites, menu tiles, push tags and messages, logins, bonus and treasure-hunt state.
    /// A table is created the first time its type is used.
    /// </summary>
    public static class SqlDatabase
    {
        /// <summary>
        /// Null until openDatabase has run; run throws while it is null.
        /// </summary>
        static SQLiteConnection db;
        /// <summary>
        /// Types whose table is known to exist on the current connection; it is cleared on each
        /// open so that a new file gets its tables created again.
        /// </summary>
        static readonly HashSet<Type> tables = new HashSet<Type>();
        /// <summary>
        /// Guards db and tables together; each read and write holds it for the whole call, so all
        /// access through run is serialized.
        /// </summary>
        static readonly object dbLock = new object();

        public static void openDatabase(string path, bool create)
        {
            lock (dbLock)
            {
                // The old connection is closed and the table cache emptied before the new one is
                // opened, so nothing refers to the previous file.
                db?.Close();
                tables.Clear();
                // Without the Create flag, SQLite refuses to open a file that does not exist yet.
                db = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex | (create ? SQLiteOpenFlags.Create : 0));
            }
        }

        public static bool IsInitialized()
        {
            return db != null;
        }

        /// <summary>
        /// T must be the table that action works on, because only T's table is created before the
        /// action runs.
        /// </summary>
        static R run<T, R>(Func<SQLiteConnection, R> action) where T : new()
        {
            lock (dbLock)
            {
                if (db == null)
                    throw new InvalidOperationException("database not open");
                // A type is added to the cache only after CreateTable returns, so a failed create
                // is tried again on the next access.
                if (!tables.Contains(typeof(T)))
                {
                    db.CreateTable<T>();
                    tables.Add(typeof(T));
                }
                return action(db);
            }
        }

        static List<T> list<T>(Expression<Func<T, bool>> where = null) where T : new()
        {
            // A null filter returns the whole table.
            return run<T, List<T>>(c => where == null ? c.Table<T>().ToList() : c.Table<T>().Where(where).ToList());
        }

        static T first<T>(Expression<Func<T, bool>> where) where T : new()
        {
            // Null when no row matches.
            return run<T, T>(c => c.Table<T>().Where(where).FirstOrDefault());
        }

        static void del<T>(Expression<Func<T, bool>> where) where T : new()
        {
            // Deletes every matching row; no match is not an error.
            run<T, int>(c => c.Table<T>().Delete(where));
        }

        static void add<T>(T item) where T : new()
        {
            run<T, int>(c => c.Insert(item, typeof(T)));
        }

        /// <summary>Replaces the rows matching key by item.</summary>
        static void put<T>(T item, Expression<Func<T, bool>> key) where T : new()
        {
            run<T, int>(c =>
            {
                // If the insert throws, the transaction rolls back the delete and the old row
                // stays. The key must describe the row that item itself forms, or the old row
                // survives beside the new one.
                c.RunInTransaction(() =>
                {
                    c.Table<T>().Delete(key);
                    c.Insert(item, typeof(T));
                });
                return 0;
            });
        }

        /// <summary>Replaces the rows matching where by items (the server's lists of a municipality).</summary>
        internal static void replace<T>(Expression<Func<T, bool>> where, IEnumerable<T> items) where T : new()
        {
            run<T, int>(c =>
            {
                // With an empty items list the matching rows are simply removed; GetGmdKonfig uses
                // this to clear bonus tiles and neighbours when a municipality has none.
                c.RunInTransaction(() =>
                {
                    c.Table<T>().Delete(where);
                    c.InsertAll(items, typeof(T));
                });
                return 0;
            });
        }

        /// <summary>Deletes the rows equal to item in every stored column.</summary>
        static void delExact<T>(T item) where T : new()
        {
            // A null item deletes nothing.
            if (item == null)
                return;
            run<T, int>(c =>
            {
                var map = c.GetMapping<T>();
                var cols = map.Columns.Where(x => !x.IsAutoInc).ToList();
                // Builds "delete from table where col1 is ? and col2 is ?" over every column
                // except the auto-increment one. "is" rather than "=" lets null match a stored
                // null, so an item with empty fields still finds its row. Every exact duplicate is
                // removed, not just one.
                return c.Execute("delete from \"" + map.TableName + "\" where " + string.Join(" and ", cols.Select(x => "\"" + x.Name + "\" is ?")), cols.Select(x => x.GetValue(item)).ToArray());
            });
        }

        #region settings

        static string toText(object value)
        {
            // DateTime is written in round-trip "o" format and everything else with the invariant
            // culture, so a value written under one device culture reads back the same under
            // another; null stays null.
            return value == null ? null : value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static T fromText<T>(string text, T defaultValue)
        {
            // No stored text, or a stored null, gives defaultValue.
            if (text == null)
                return defaultValue;
            // Text that cannot be converted, such as "abc" read as an int, falls back to
            // defaultValue instead of throwing.
            try
            {
                // A nullable target converts to its underlying type: for int? the text "5" becomes
                // 5.
                Type t = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                // RoundtripKind keeps the DateTimeKind that the "o" format wrote.
                if (t == typeof(DateTime))
                    return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                // Enums are written by name through Convert.ToString and parsed back by name.
                if (t.IsEnum)
                    return (T)Enum.Parse(t, text);
                return (T)Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        static T readSetting<T>(int gnr, string typ, string onr, T defaultValue)
        {
            var row = first<userSetting>(x => x.Gnr == gnr && x.Typ == typ && x.Onr == onr);
            // A missing row and an unreadable one both yield defaultValue.
            return row == null ? defaultValue : fromText(row.Wert, defaultValue);
        }

        static void writeSetting(int gnr, string typ, string onr, object value)
        {
            // gnr, typ and onr form the key, so writing the same setting again replaces its row
            // instead of adding another.
            put(new userSetting { Gnr = gnr, Typ = typ, Onr = onr, Wert = toText(value) }, x => x.Gnr == gnr && x.Typ == typ && x.Onr == onr);
        }

        /// <summary>
        /// The key is the enum member's name, so renaming a SettingType member leaves rows stored
        /// under the old name unread.
        /// </summary>
        public static T getSetting<T>(int gnr, userSetting.SettingType eDomain, T defaultValue = default(T))
        {
            return readSetting(gnr, eDomain.ToString(), null, defaultValue);
        }

        public static void setSetting<T>(int gnr, userSetting.SettingType eDomain, T value)
        {
            writeSetting(gnr, eDomain.ToString(), null, value);
        }

        /// <summary>
        /// Writes under gnr 0, the global scope.
        /// </summary>
        public static void setSetting<T>(userSetting.SettingType eDomain, T value)
        {
            setSetting(0, eDomain, value);
        }

        public static T getPushSetting<T>(int gnr, string onr, pushSettings.PushSettingType key, T defaultValue)
        {
            // Push settings share the settings table under the type "Push" plus the key's name,
            // and are told apart by onr.
            return readSetting(gnr, "Push" + key, onr, defaultValue);
        }

        public static void setPushSetting<T>(int gnr, string onr, pushSettings.PushSettingType key, T value)
        {
            writeSetting(gnr, "Push" + key, onr, value);
        }

        #endregion

        #region municipality

        public static gemeindeKonfig gemeindeKonfigGet(int gnr)
        {
            // One configuration row per gnr; gemeindeKonfigUpdate replaces it through put.
            return first<gemeindeKonfig>(x => x.Gnr == gnr);
        }

        public static void gemeindeKonfigUpdate(gemeindeKonfig item)
        {
            int gnr = item.Gnr;
            put(item, x => x.Gnr == gnr);
        }

        public static void gemeindeKonfigDel(gemeindeKonfig item)
        {
            int gnr = item.Gnr;
            del<gemeindeKonfig>(x => x.Gnr == gnr);
        }

        public static gemeindeKonfigBonus gemeindeKonfigBonusGet(int gnr)
        {
            return first<gemeindeKonfigBonus>(x => x.Gnr == gnr);
        }

        public static void gemeindeKonfigBonusDel(gemeindeKonfigBonus item)
        {
            int gnr = item.Gnr;
            del<gemeindeKonfigBonus>(x => x.Gnr == gnr);
        }

        public static List<gemeindeListItem> gemeindeListItemGetList()
        {
            return list<gemeindeListItem>();
        }

        public static void gemeindeListItemBulkUpdate(List<gemeindeListItem> items)
        {
            // A null list leaves the table untouched; otherwise the predicate x => true clears
            // every municipality before the new list is inserted, so entries the server no longer
            // lists disappear.
            if (items != null)
                replace(x => true, items);
        }

        public static List<gemeindeFavorite> gemeindeFavoriteGetList()
        {
            return list<gemeindeFavorite>();
        }

        public static void gemeindeFavoriteAddFavorite(gemeindeFavorite item)
        {
            // A plain insert: adding the same favourite twice stores two rows, while
            // gemeindeFavoriteDelFavorite removes all rows of that gnr.
            add(item);
        }

        public static void gemeindeFavoriteUpdate(gemeindeFavorite item)
        {
            int gnr = item.Gnr;
            put(item, x => x.Gnr == gnr);
        }

        public static void gemeindeFavoriteDelFavorite(gemeindeFavorite item)
        {
            int gnr = item.Gnr;
            del<gemeindeFavorite>(x => x.Gnr == gnr);
        }

        #endregion

        #region menu tiles and groups

        public static List<menuItem> gemeindeKachelGetList(int gnr)
        {
            return list<menuItem>(x => x.Gnr == gnr);
        }

        public static void gemeindeKachelUpdate(menuItem item)
        {
            int gnr = item.Gnr, id = item.KachelId;
            // A tile is keyed by gnr and KachelId; the municipality's other tiles are untouched.
            put(item, x => x.Gnr == gnr && x.KachelId == id);
        }

        public static void gemeindeKachelDel(menuItem item)
        {
            int gnr = item.Gnr, id = item.KachelId;
            del<menuItem>(x => x.Gnr == gnr && x.KachelId == id);
        }

        public static List<newMenuItem> gemeindeKachelGetListNew(int gnr)
        {
            return list<newMenuItem>(x => x.Gnr == gnr);
        }

        public static void gemeindeKachelDelNew(newMenuItem item)
        {
            int gnr = item.Gnr, id = item.KachelId;
            del<newMenuItem>(x => x.Gnr == gnr && x.KachelId == id);
        }

        public static List<menuGroup> gemeindeKachelGruppeGetList(int gnr)
        {
            return list<menuGroup>(x => x.Gnr == gnr);
        }

        public static List<menuItemBonus> gemeindeKachelBonusGetList(int gnr)
        {
            return list<menuItemBonus>(x => x.Gnr == gnr);
        }

        public static void gemeindeKachelBonusDel(menuItemBonus item)
        {
            int gnr = item.Gnr, id = item.KachelId;
            del<menuItemBonus>(x => x.Gnr == gnr && x.KachelId == id);
        }

        // The world lists are the tiles and groups the server marked for that world.
        public static IEnumerable<menuGroup> gemeindeKachelGruppeBonusGetList(int gnr)
        {
            // Bonus groups match any non-zero flag, while the Talberex and Gemeindekarte lists
            // require the flag to be exactly 1.
            return list<menuGroup>(x => x.Gnr == gnr && x.ShowInBonusWorld != 0);
        }

        public static IEnumerable<menuItem> gemeindeKachelTalberexGetList(int gnr)
        {
            return list<menuItem>(x => x.Gnr == gnr && x.ShowInTalberexWorld == 1);
        }

        public static IEnumerable<menuGroup> gemeindeKachelGruppeTalberexGetList(int gnr)
        {
            return list<menuGroup>(x => x.Gnr == gnr && x.ShowInTalberexWorld == 1);
        }

        public static IEnumerable<menuItem> gemeindeKachelGemeindekarteGetList(int gnr)
        {
            return list<menuItem>(x => x.Gnr == gnr && x.ShowInGemeindekartenWorld == 1);
        }

        public static IEnumerable<menuGroup> gemeindeKachelGruppeGemeindekarteGetList(int gnr)
        {
            return list<menuGroup>(x => x.Gnr == gnr && x.ShowInGemeindekartenWorld == 1);
        }

        #endregion

        #region push

        public static List<pushTags> gemeindePushList(int gnr)
        {
            return list<pushTags>(x => x.Gnr == gnr);
        }

        public static void gemeindePushTagAdd(pushTags item)
        {
            // Tags have no key here: they are inserted plainly and removed by full value through
            // delExact.
            add(item);
        }

        public static void gemeindePushTagDel(pushTags item)
        {
            delExact(item);
        }

        public static pushStrassenSaveItem gemeindeStrassenItemGet(int gnr)
        {
            return first<pushStrassenSaveItem>(x => x.Gnr == gnr);
        }

        public static void gemeindeStrassenItemSet(pushStrassenSaveItem item)
        {
            int gnr = item.Gnr;
            // One street entry per gnr; setting it again replaces it.
            put(item, x => x.Gnr == gnr);
        }

        public static void gemeindeStrassenItemDelete(pushStrassenSaveItem item)
        {
            int gnr = item.Gnr;
            del<pushStrassenSaveItem>(x => x.Gnr == gnr);
        }

        public static List<pushmsg> GetPushMsgList()
        {
            // Messages of all municipalities together.
            return list<pushmsg>();
        }

        public static void setPushMsgIds(pushmsg item)
        {
            Guid id = item.MsgId;
            // Messages are keyed by MsgId alone, across municipalities.
            put(item, x => x.MsgId == id);
        }

        public static void DelPushMsgList(pushmsg item)
        {
            Guid id = item.MsgId;
            del<pushmsg>(x => x.MsgId == id);
        }

        public static List<pushMsgRead> GetPushMsgRead(int gnr)
        {
            return list<pushMsgRead>(x => x.Gnr == gnr);
        }

        public static void pushMsgReadDel(pushMsgRead item)
        {
            delExact(item);
        }

        #endregion

        #region login and bonus

        public static userLoging userLoginGet(int gnr)
        {
            // At most one login per gnr is kept, because userLoginAdd replaces the row through
            // put.
            return first<userLoging>(x => x.Gnr == gnr);
        }

        public static void userLoginAdd(userLoging item)
        {
            int gnr = item.Gnr;
            put(item, x => x.Gnr == gnr);
        }

        public static void userLoginDel(int gnr)
        {
            del<userLoging>(x => x.Gnr == gnr);
        }

        public static int _getLoggedInUser(int gnr)
        {
            // 0 means nobody is signed in for gnr; fromDataSource picks no user in that case
            // through its unr > 0 test.
            return userLoginGet(gnr)?.BenutzerOnr ?? 0;
        }

        public static string _getLoggedInUserSessasionId(int gnr)
        {
            return userLoginGet(gnr)?.SessionId;
        }

        public static string gemeindeUserGetSessionid(int gnr, int unr)
        {
            var login = userLoginGet(gnr);
            // The session id is returned only when unr is the stored login's user; any other unr,
            // or no login, gives null.
            return login != null && login.BenutzerOnr == unr ? login.SessionId : null;
        }

        /// <summary>Drops the stored login of gnr when its user (unr) is not among the municipality's users.</summary>
        public static void InitializeUserInCurrentGemeinde(int gnr, System.Collections.IEnumerable userListe)
        {
            var login = userLoginGet(gnr);
            // Each entry is turned into a JObject and its "unr" read; an entry without unr reads
            // as null and never matches, so an empty list always drops the login.
            if (login != null && !userListe.Cast<object>().Any(u => (int?)Newtonsoft.Json.Linq.JObject.FromObject(u)["unr"] == login.BenutzerOnr))
                userLoginDel(gnr);
        }

        public static userBonus userBonusGet(int gnr, int userOnr)
        {
            // Bonus state is kept per municipality and user; userBonusAdd replaces it under the
            // same pair.
            return first<userBonus>(x => x.Gnr == gnr && x.BenutzerOnr == userOnr);
        }

        public static void userBonusAdd(userBonus item)
        {
            int gnr = item.Gnr, onr = item.BenutzerOnr;
            put(item, x => x.Gnr == gnr && x.BenutzerOnr == onr);
        }

        public static bonusTicketEingeloestItem ticketEingeloestGet(int gnr)
        {
            // One redeemed-ticket record per gnr.
            return first<bonusTicketEingeloestItem>(x => x.Gnr == gnr);
        }

        public static void ticketEingeloestAdd(bonusTicketEingeloestItem item)
        {
            int gnr = item.Gnr;
            put(item, x => x.Gnr == gnr);
        }

        public static void ticketEingeloestDel(int gnr)
        {
            del<bonusTicketEingeloestItem>(x => x.Gnr == gnr);
        }

        public static List<neighboursBonus> gemeindeNeighboursBonusGetList(int gnr)
        {
            // The rows GetGmdKonfig stored from gmdnachbarnbonus, or none when the municipality
            // has no bonus world.
            return list<neighboursBonus>(x => x.Gnr == gnr);
        }

        public static List<neighboursBonusGemeinde> neighboursBonusGemeindeGetList()
        {
            return list<neighboursBonusGemeinde>();
        }

        public static void neighboursBonusGemeindeAdd(neighboursBonusGemeinde item)
        {
            add(item);
        }

        public static void neighboursBonusGemeindeDel(neighboursBonusGemeinde item)
        {
            // Removed by full value, like the push tags.
            delExact(item);
        }

        public static favoritObjektCache favoritObjektGetList(int gnr)
        {
            var result = new favoritObjektCache();
            // Returns an empty cache, never null, when gnr has no stored objects.
            result.AddRange(list<favoritObjektItem>(x => x.Gnr == gnr));
            return result;
        }

        public static favoritObjektItem favoritObjektGet(string onr, string onrgnr, int gnr)
        {
            return first<favoritObjektItem>(x => x.onr == onr && x.onrgnr == onrgnr && x.Gnr == gnr);
        }

        public static void favoritObjektAddAll(List<favoritObjektItem> items)
        {
            // Adds the rows without first deleting matching ones, unlike replace.
            run<favoritObjektItem, int>(c => c.InsertAll(items, typeof(favoritObjektItem)));
        }

        public static void favoritObjektDel(string onr, string onrgnr, int gnr)
        {
            del<favoritObjektItem>(x => x.onr == onr && x.onrgnr == onrgnr && x.Gnr == gnr);
        }

        public static transaktionen transaktionGet(int gnr, int userOnr)
        {
            // Transactions are kept per municipality and user; transaktionAdd replaces that pair's
            // row.
            return first<transaktionen>(x => x.Gnr == gnr && x.UserOnr == userOnr);
        }

        public static void transaktionAdd(transaktionen item)
        {
            int gnr = item.Gnr, onr = item.UserOnr;
            put(item, x => x.Gnr == gnr && x.UserOnr == onr);
        }

        public static void transaktionDel(int gnr, int userOnr)
        {
            del<transaktionen>(x => x.Gnr == gnr && x.UserOnr == userOnr);
        }

        #endregion

        #region treasure hunt and awards

        /// <summary>The treasure-hunt progress of gnr stored for this participant (user, userId).</summary>
        public static List<schnitzeljagdUserPunkteItem> SchnitzelJagdList(int gnr, string user, string userId)
        {
            // A null user or userId is searched as the empty string, the same normalisation
            // SchnitzelJagdUpdate uses in its key.
            user = user ?? "";
            userId = userId ?? "";
            return list<schnitzeljagdUserPunkteItem>(x => x.Gnr == gnr && x.User == user && x.UserId == userId);
        }

        public static void SchnitzelJagdUpdate(schnitzeljagdUserPunkteItem item)
        {
            int gnr = item.Gnr, poi = item.poiOnr;
            string onr = item.onr, user = item.User ?? "", userId = item.UserId ?? "";
            // The key is municipality, object, point of interest and participant, so recording the
            // same point again replaces its row.
            put(item, x => x.Gnr == gnr && x.onr == onr && x.poiOnr == poi && x.User == user && x.UserId == userId);
        }

        public static void SchnitzelJagdDel(schnitzeljagdUserPunkteItem item)
        {
            // Matched by full value, so the item's fields must equal the stored row's.
            delExact(item);
        }

        public static List<awardItem> AwardList(int gnr)
        {
            return list<awardItem>(x => x.Gnr == gnr);
        }

        public static void AwardAdd(awardItem item)
        {
            string onr = item.onr;
            int gnr = item.Gnr;
            // One award row per municipality and onr; adding it again replaces it.
            put(item, x => x.Gnr == gnr && x.onr == onr);
        }

        #endregion
    }
}
