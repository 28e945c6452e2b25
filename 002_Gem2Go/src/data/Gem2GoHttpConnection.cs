/*
 * Wraps every server call of the app in one class. Each constructor picks the root and, when the
 * local database holds a stored login for the municipality, takes over its session. A constructor
 * may also start one shared fetch of the interface code and token. Reads go through get, which
 * builds a query from baseArgs and can mirror answers to the native file cache or serve them from
 * it. Writes go through post, which adds gnr, sprachid, sessionid and deviceid to a form body.
 * Both end in send, and the parse helpers turn the answer text into lists, single objects, ints or
 * success flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using gem2go.data.json;
using gem2go.data.sql;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace gem2go.data
{
    /// <summary>
    /// One server session for a municipality (Gnr) and a language (SprachId).
    /// GET {root}/{funktion}?gnr=..&amp;sprachid=..&amp;.. reads lists, POST {root}/{method} sends data.
    /// The root is the municipality's Domain when given, else the environment variable GEM2GO_SERVER.
    /// Failures return null (or a negative number / false where the callers read one).
    /// </summary>
    public partial class Gem2GoHttpConnection
    {
        public enum Gem2GoActionResult { Success, Failed }
        public enum PushHub { SOLNOREN }
        public enum PushPlatform { FCM }
        public enum Gem2GoAppWebLogin { logout }
        public enum dataTypes { noMenu, welcomeMenu }
        public enum dataFormats { json }

        // Bonus world status ids of the server (BonusStatusTypId).
        public static class BonusweltUserStatusTyp { public const int nichtAngemeldet = 0, kundenkarteKey = BonusWeltUserStatuses.started; }
        public static class BonusWeltUserStatuses { public const int withPromotion = 3900, someone = 3901, started = 3902; }
        public static class BonusWeltUserStatus { public const int isBanned = 3903, isSuspended = 3904; }

        public class PromotionItem
        {
            public string Code2 { get; set; }
            public string FullName { get; set; }
        }

        public class MyPromotion
        {
            public List<PromotionItem> Promotion { get; set; } = new List<PromotionItem>();
        }

        public delegate void CreateConfigCallback(string json);
        public delegate void RenderEditImageCallback(string url);

        /// <summary>
        /// One client is shared by every instance and every static call; a request that takes
        /// longer than 30 seconds throws, and send turns that into a logged null.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>
        /// Shared by all connections, so at most one interface fetch runs at a time; the
        /// constructor starts a new one only after the last one has finished.
        /// </summary>
        static Task interfaceTask;
        /// <summary>
        /// Fixed per connection: the given domain without a trailing slash, or ServerRoot, which is
        /// null when the variable is unset.
        /// </summary>
        readonly string root;
        /// <summary>
        /// Pending postValuesAsync answers in call order; deleteFirst takes them first-in,
        /// first-out, and every Enqueue and Dequeue is done under a lock on this queue.
        /// </summary>
        readonly Queue<Task<string>> postResults = new Queue<Task<string>>();

        public static string PkgAppName { get; set; }
        public static string IfDevice { get; set; }
        public static PushHub AppPushHubId { get; set; }
        public static PushPlatform AppPushPlatform { get; set; }
        public static string AppDeviceId { get; set; }
        public static string AppUniqueDeviceId { get; set; }
        public static bool isPlayServiceAvailable { get; set; }
        public static bool IsHuaweiMobileServicesAvailable { get; set; }
        public static string manufactor { get; set; }
        public static int AndroidApi { get; set; }
        public static string IfCode { get; set; }
        public static string IfVersion { get; set; }
        public static int IfVersionId { get; set; }
        public static string PushGid { get; set; }
        public static DateTime TokenValidUntil { get; set; }
        /// <summary>
        /// Null when GEM2GO_SERVER is unset, so callers must check the result before use.
        /// </summary>
        public static Uri AppWebLoginUri { get { return ServerRoot == null ? null : new Uri(ServerRoot + "/weblogin/"); } }

        /// <summary>
        /// The variable is read on every access, so a change takes effect at once; a trailing slash
        /// is trimmed, e.g. "host/" becomes "host".
        /// </summary>
        internal static string ServerRoot { get { return Environment.GetEnvironmentVariable("GEM2GO_SERVER")?.TrimEnd('/'); } }

        public int Gnr { get; set; }
        public int SprachId { get; set; }
        /// <summary>
        /// int.MinValue marks a value that is not set; UserOnr below is filled by the constructor
        /// from a stored login.
        /// </summary>
        public int OnrGnr { get; set; } = int.MinValue;
        public string Gnrs { get; set; }
        public int UserOnr { get; set; } = int.MinValue;
        public string SessionId { get; set; }
        public int BonusStatusTypId { get; set; }
        public int BonusweltUserStatus { get { return BonusStatusTypId; } }
        public bool IsValidToEditBonussystem { get; set; }
        public bool ForceCaching { get; set; }
        public int PlayerOnr { get; set; }
        public CreateConfigCallback _createConfig { get; set; }
        public RenderEditImageCallback _renderEditImage { get; set; }
        public string Filter { get; set; }
        public dataTypes dataType { get; set; }
        public dataFormats dataFormat { get; set; }
        public int CurrentLoginUnr { get; set; }
        public string CurrentSessionId { get; set; }
        public bool hatCustomBackground { get; set; }
        /// <summary>
        /// Outcome of this connection's last get; true when an answer came from the server or from
        /// the cache.
        /// </summary>
        bool connected;

        /// <summary>
        /// gnr 0 and no domain: ServerRoot is used and no stored login is read.
        /// </summary>
        public Gem2GoHttpConnection() : this(0, 0, null) { }

        public Gem2GoHttpConnection(int gnr, int sprachId, string rootDomain) : this(gnr, sprachId, rootDomain, true) { }

        /// <param name="withInterface">false: the call needs no interface code (fire-and-forget calls).</param>
        public Gem2GoHttpConnection(int gnr, int sprachId, string rootDomain, bool withInterface)
        {
            Gnr = gnr;
            SprachId = sprachId;
            // Gnrs starts as this municipality's number alone, written as text.
            Gnrs = gnr.ToString();
            root = string.IsNullOrEmpty(rootDomain) ? ServerRoot : rootDomain.TrimEnd('/');
            // The database is asked only when gnr is positive and the database is initialized, so
            // the parameterless constructor never touches it.
            userLoging login = gnr > 0 && SqlDatabase.IsInitialized() ? SqlDatabase.userLoginGet(gnr) : null;
            // A stored login without a session id is ignored, so SessionId stays null and baseArgs
            // sends no sessionid.
            if (login != null && !string.IsNullOrEmpty(login.SessionId))
            {
                SessionId = login.SessionId;
                UserOnr = login.BenutzerOnr;
                BonusStatusTypId = login.BonusStatusTypId;
                IsValidToEditBonussystem = login.IsValidToEditBonussystem;
            }
            // A new fetch starts if none has run yet, or if the last one finished and either left
            // IfCode empty or its token has expired; a running fetch is never replaced. Example:
            // TokenValidUntil 10:00, now 10:05, last task done, so a new fetch starts.
            if (withInterface && ServerRoot != null && (interfaceTask == null || (interfaceTask.IsCompleted && (string.IsNullOrEmpty(IfCode) || DateTime.Now >= TokenValidUntil))))
                interfaceTask = getInterface();
        }

        /// <summary>Fetches the interface code, version and token of this app (POST {root}/interface).</summary>
        static async Task getInterface()
        {
            // Uses the static send with ServerRoot, since there is no instance root here; the
            // device id falls back to AppDeviceId when the unique one is null.
            var res = parseOne<JObject>(await send(ServerRoot + "/interface", new List<KeyValuePair<string, string>> {
                kv("appname", PkgAppName), kv("device", IfDevice), kv("deviceid", AppUniqueDeviceId ?? AppDeviceId), kv("pushhub", ((int)AppPushHubId).ToString()), kv("pushplatform", ((int)AppPushPlatform).ToString()) }));
            // A failed fetch leaves the static values as they were; if IfCode is still empty, the
            // next constructor call tries again.
            if (res == null)
                return;
            IfVersion = (string)res["ifversion"];
            IfVersionId = (int?)res["ifversionid"] ?? 0;
            PushGid = (string)res["pushgid"];
            // When the server gives no date, the token counts as valid for one hour from now.
            TokenValidUntil = (DateTime?)res["tokenvaliduntil"] ?? DateTime.Now.AddHours(1);
            IfCode = (string)res["ifcode"];
        }

        public static string getWebLoginUrl(Gem2GoAppWebLogin mode, string run = null)
        {
            // The enum name becomes the path segment, e.g. logout gives /weblogin/logout, with run
            // escaped as a query value.
            return ServerRoot + "/weblogin/" + mode + (run != null ? "?run=" + Uri.EscapeDataString(run) : "");
        }

        public string getRootDomain()
        {
            // The root with one trailing slash; when ServerRoot is unset and no domain was given,
            // this is just "/".
            return root + "/";
        }

        static KeyValuePair<string, string> kv(string key, object value)
        {
            // Values are formatted with the invariant culture, so a double such as lat 47.5 is
            // sent with a dot and not a comma; enums go out as their names, and null becomes an
            // empty string.
            return new KeyValuePair<string, string>(key, value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Returns a new list on each call, so callers can append to it without affecting other
        /// requests.
        /// </summary>
        List<KeyValuePair<string, string>> baseArgs()
        {
            // Every request carries gnr and sprachid; sessionid is added only when a stored login
            // supplied one.
            var args = new List<KeyValuePair<string, string>> { kv("gnr", Gnr), kv("sprachid", SprachId) };
            if (!string.IsNullOrEmpty(SessionId))
                args.Add(kv("sessionid", SessionId));
            return args;
        }

        /// <summary>GET (args == null) or POST (form body); returns the answer text or null.</summary>
        static async Task<string> send(string url, List<KeyValuePair<string, string>> args)
        {
            // A null url or one that starts with "/" means the root was null (ServerRoot unset),
            // so no request is made.
            if (url == null || url.StartsWith("/"))
                return null;
            try
            {
                // A null args selects GET; otherwise the pairs become a form-urlencoded POST body.
                using (var answer = args == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(args)))
                {
                    // A non-success status gives null just like an exception does, so callers see
                    // only the answer text or null.
                    return answer.IsSuccessStatusCode ? await answer.Content.ReadAsStringAsync() : null;
                }
            }
            catch (Exception e)
            {
                // Logger.Log may be unset; the conditional invoke then skips the logging.
                Logger.Log?.Invoke("http " + url + ": " + e.Message);
                return null;
            }
        }

        async Task<string> get(string funktion, IEnumerable<KeyValuePair<string, string>> args)
        {
            string url = root + "/" + funktion + "?" + string.Join("&", args.Select(a => a.Key + "=" + a.Value));
            // The cache is used when any of the three switches is on and the platform has set
            // NativeFile.
            bool useCache = (HttpRequest.EnableCaching || HttpRequest.EnableOfflineMode || ForceCaching) && FileInfo.NativeFile != null;
            // The file name hashes the url without the root, so the same request maps to one file
            // whatever the root; it is "json_" followed by the 40 upper-case hex digits of the
            // SHA-1.
            string cacheFile = useCache ? "json_" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url.Substring(root.Length)))) : null;
            // In offline mode the server is never asked, and the answer can come only from the
            // cache.
            string json = HttpRequest.EnableOfflineMode ? null : await send(url, null);
            // A fresh answer overwrites the cache file; SetLength(0) first drops any longer old
            // content.
            if (cacheFile != null && json != null)
            {
                using (var fs = FileInfo.NativeFile(FileInfo.StreamMode.Write, cacheFile, int.MinValue).FileStream)
                {
                    fs?.SetLength(0);
                    fs?.Write(Encoding.UTF8.GetBytes(json));
                }
            }
            else if (cacheFile != null)
            {
                // There is no fresh answer (offline or failed), so the cached copy is read, or
                // null results when the platform gives no stream.
                using (var fs = FileInfo.NativeFile(FileInfo.StreamMode.Read, cacheFile, int.MinValue).FileStream)
                {
                    json = fs == null ? null : new StreamReader(fs).ReadToEnd();
                }
            }
            // A cache hit also counts as connected, because only a null result clears the flag.
            connected = json != null;
            return json;
        }

        Task<string> post(string method, params object[] nameValues)
        {
            var args = baseArgs();
            // Every post also carries the device id, with the same fallback as the interface call.
            args.Add(kv("deviceid", AppUniqueDeviceId ?? AppDeviceId));
            // nameValues alternate between name and value; a trailing name without a value is
            // dropped, e.g. ("a", 1, "b") sends only a=1 next to the base arguments.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                args.Add(kv((string)nameValues[i], nameValues[i + 1]));
            return send(root + "/" + method, args);
        }

        static List<T> parseList<T>(string json)
        {
            try
            {
                JToken token = json == null ? null : JToken.Parse(json);
                // An array maps to the list and a single object becomes a one-item list; anything
                // else (no answer, a number, plain text) gives null.
                if (token is JArray)
                    return token.ToObject<List<T>>();
                return token is JObject ? new List<T> { token.ToObject<T>() } : null;
            }
            catch (Exception e)
            {
                // Bad JSON or a type mismatch is logged with the target type name and gives null.
                Logger.Log?.Invoke("json " + typeof(T).Name + ": " + e.Message);
                return null;
            }
        }

        static T parseOne<T>(string json)
        {
            var list = parseList<T>(json);
            // An empty array gives default(T), just as a failed parse does.
            return list != null ? list.FirstOrDefault() : default(T);
        }

        /// <summary>
        /// failed (by default -1) is returned for no answer, bad JSON, a missing field or a null
        /// value.
        /// </summary>
        static int parseInt(string json, int failed = -1)
        {
            try
            {
                JToken token = json == null ? null : JToken.Parse(json);
                // Only the first element of an array counts, and for an object its onr field, else
                // its status field; e.g. [{"onr":42}] gives 42, and {"status":null} gives failed.
                if (token is JArray)
                    token = token.FirstOrDefault();
                if (token is JObject)
                    token = token["onr"] ?? token["status"];
                return token != null && token.Type != JTokenType.Null ? token.ToObject<int>() : failed;
            }
            catch (Exception)
            {
                return failed;
            }
        }

        static bool parseSuccess(string json)
        {
            if (json == null)
                return false;
            var status = parseOne<jsonStatusResponse>(json);
            // An answer that parses into a status object counts as success when success is set or
            // status is positive; otherwise only the literal text true counts, e.g. "true" is not
            // an object, so parseOne gives null and the text check decides.
            return status != null ? status.success || status.status > 0 : json.Trim() == "true";
        }

        public async Task<List<T>> getDataList<T>(string funktion, params KeyValuePair<string, string>[] parameter)
        {
            var args = baseArgs();
            // Extra parameters are appended after gnr, sprachid and sessionid.
            if (parameter != null)
                args.AddRange(parameter);
            return parseList<T>(await get(funktion, args));
        }

        /// <summary>Downloads a file; relative urls are read from the root.</summary>
        public async Task<Stream> getStreamFromUrl(string url)
        {
            // A null or empty url gives null without any request.
            if (string.IsNullOrEmpty(url))
                return null;
            try
            {
                // Urls starting with "http" are fetched as they are; others are joined to the
                // root, e.g. "/img/a.png" becomes root + "/img/a.png".
                var answer = await client.GetAsync(url.StartsWith("http") ? url : root + "/" + url.TrimStart('/'));
                return answer.IsSuccessStatusCode ? await answer.Content.ReadAsStreamAsync() : null;
            }
            catch (Exception e)
            {
                Logger.Log?.Invoke("download " + url + ": " + e.Message);
                return null;
            }
        }

        /// <summary>Legacy municipality load: the instance JSON ({root}/instance).</summary>
        public string GetJSON()
        {
            // Waits synchronously for the async get; a null answer, from the server and the cache
            // alike, becomes an exception here instead of null.
            string json = get("instance", baseArgs().Append(kv("filter", Filter))).Result;
            if (json == null)
                throw new HttpRequestException("no answer from " + root);
            return json;
        }

        public bool CheckConnection()
        {
            // Reflects only this connection's most recent get; it is false before any get, and
            // posts never change it.
            return connected;
        }

        public void LoadData()
        {
            // Like GetJSON, but also sends datatype and dataformat, which go out as enum names
            // such as noMenu and json.
            string json = get("instance", baseArgs().Concat(new[] { kv("filter", Filter), kv("datatype", dataType), kv("dataformat", dataFormat) })).Result;
            if (json == null)
                throw new HttpRequestException("no answer from " + root);
            // A missing or null hatCustomBackground counts as false; the flag is set before the
            // config callback runs, so the callback can read it.
            hatCustomBackground = (bool?)JObject.Parse(json)["hatCustomBackground"] ?? false;
            _createConfig?.Invoke(json);
        }

        /// <summary>The same load for the web view path; the page itself is the view's.</summary>
        public void LoadWebview()
        {
            LoadData();
        }

        /// <summary>Sends values to a function; the answer is read later with deleteFirst.</summary>
        public Task postValuesAsync(Gem2GoFunktion funktion, params object[] values)
        {
            // string[] values are spread into single values, and every other value is cast to
            // string; e.g. ("a", ["b","c"]) gives value0=a, value1=b, value2=c.
            var flat = (values ?? new object[0]).SelectMany(v => v is string[] a ? a : new[] { (string)v }).ToList();
            var args = new List<object>();
            for (int i = 0; i < flat.Count; i++)
                args.AddRange(new object[] { "value" + i, flat[i] });
            // The enum value's name is used as the server method.
            var task = post(funktion.ToString(), args.ToArray());
            // Queued in call order, so deleteFirst matches answers to calls first-in, first-out.
            lock (postResults)
                postResults.Enqueue(task);
            return task;
        }

        /// <summary>Takes the answer of the oldest postValuesAsync call.</summary>
        public async Task<T> deleteFirst<T>()
        {
            Task<string> task;
            lock (postResults)
                task = postResults.Count > 0 ? postResults.Dequeue() : null;
            // Waits for that post only if it is still running; a failed post gives default(T).
            return task == null ? default(T) : parseOne<T>(await task);
        }

        public async Task<List<jsonStatusResponse>> setLogin(string username, string passwort, List<pushTags> pushTags)
        {
            // The push tags travel as one JSON string in a single form field.
            return parseList<jsonStatusResponse>(await post("login", "username", username, "passwort", passwort, "pushtags", JsonConvert.SerializeObject(pushTags)));
        }

        public Task setLogout(bool allDevices)
        {
            // The answer text is not parsed; the task only reports that the post finished.
            return post("logout", "alldevices", allDevices);
        }

        public async Task<List<jsonStatusResponse>> registerUser(string username, string passwort, string email, int anrede, string vtitel, string vname, string nname, string htitel, string plz, string ort, string strasse, string hnr, string tel, string mobil, string fax, string web, int teilnahmeOnr, string userAgent)
        {
            return parseList<jsonStatusResponse>(await post("registeruser", "username", username, "passwort", passwort, "email", email, "anrede", anrede, "vtitel", vtitel, "vname", vname, "nname", nname, "htitel", htitel,
                "plz", plz, "ort", ort, "strasse", strasse, "hnr", hnr, "tel", tel, "mobil", mobil, "fax", fax, "web", web, "teilnahmeonr", teilnahmeOnr, "useragent", userAgent));
        }

        public async Task<List<jsonStatusResponse>> updateUser(int anrede, string vtitel, string vname, string nname, string htitel, string plz, string ort, string strasse, string hnr, string tel, string mobil, string fax, string web)
        {
            return parseList<jsonStatusResponse>(await post("updateuser", "anrede", anrede, "vtitel", vtitel, "vname", vname, "nname", nname, "htitel", htitel,
                "plz", plz, "ort", ort, "strasse", strasse, "hnr", hnr, "tel", tel, "mobil", mobil, "fax", fax, "web", web));
        }

        public async Task<List<jsonStatusResponse>> updateUserPwd(string username, string passwort, bool userNameChanged)
        {
            return parseList<jsonStatusResponse>(await post("updateuserpwd", "username", username, "passwort", passwort, "usernamechanged", userNameChanged));
        }

        public async Task<List<jsonStatusResponse>> userForgotPwd(string username)
        {
            return parseList<jsonStatusResponse>(await post("userforgotpwd", "username", username));
        }

        public async Task<List<jsonStatusResponse>> registerHPC(string email, string vorname, string nachname, string plz, string ort, string strasse, string hnr, string tel, string kundennr, string gebdatum)
        {
            return parseList<jsonStatusResponse>(await post("registerhpc", "email", email, "vorname", vorname, "nachname", nachname, "plz", plz, "ort", ort, "strasse", strasse, "hnr", hnr, "tel", tel, "kundennr", kundennr, "gebdatum", gebdatum));
        }

        public async Task<List<jsonStatusResponse>> setKioskPlayer(string playerId, string playerBez)
        {
            return parseList<jsonStatusResponse>(await post("setkioskplayer", "playerid", playerId, "playerbez", playerBez));
        }

        public Task setKioskLastSeen(int playerOnr, int kioskGnr)
        {
            return post("setkiosklastseen", "playeronr", playerOnr, "kioskgnr", kioskGnr);
        }

        public async Task<bool> setPush(List<pushTags> tags, bool isInitialRegister, bool pushNeedReset = false)
        {
            // The hub and platform go out as their numbers, and AppDeviceId is sent as the push
            // token; the result is true on a success status or the plain text true.
            return parseSuccess(await post("setpush", "pushtags", JsonConvert.SerializeObject(tags), "initial", isInitialRegister, "reset", pushNeedReset,
                "pushhub", (int)AppPushHubId, "pushplatform", (int)AppPushPlatform, "pushtoken", AppDeviceId));
        }

        public async Task<List<jsonStatusResponse>> testPush()
        {
            return parseList<jsonStatusResponse>(await post("testpush", "pushtoken", AppDeviceId));
        }

        public Task setPushGelesen(Guid msgId, int onr, int detailOnr)
        {
            return post("setpushgelesen", "msgid", msgId, "onr", onr, "detailonr", detailOnr);
        }

        public Task setPushEmpfangen(Guid msgId)
        {
            return post("setpushempfangen", "msgid", msgId);
        }

        public Task setPushGeloescht(Guid msgId, int onr)
        {
            return post("setpushgeloescht", "msgid", msgId, "onr", onr);
        }

        public Task setInteresse(string typoOnr, bool on)
        {
            return post("setinteresse", "typoonr", typoOnr, "on", on);
        }

        public async Task<string> setFavorit(int gnr, bool removed)
        {
            // Returns the raw answer text, or null when the post failed.
            return await post("setfavorit", "favgnr", gnr, "removed", removed);
        }

        public async Task<string> setFavoritenAnzahl(int anzahl)
        {
            return await post("setfavoritenanzahl", "anzahl", anzahl);
        }

        public async Task<bool> setBonusFavorit(int onr, int onrGnr, bool add)
        {
            return parseSuccess(await post("setbonusfavorit", "onr", onr, "onrgnr", onrGnr, "add", add));
        }

        public Task setBeaconDiscovered(string instanceId, float voltage, bool seen = false)
        {
            return post("setbeacondiscovered", "instanceid", instanceId, "voltage", voltage, "seen", seen);
        }

        /// <summary>Sends a request with its photos as base64 form fields foto0.., fotoname0..; returns its onr.</summary>
        public async Task<int> setAnfrage(string name, string email, string tel, string anschrift, string betreff, string anfrage, double lat, double lng, MemoryStream[] fotos, string[] fotoNames, int srcOnr, int antwortOnr, int kategorie)
        {
            var args = new List<object> { "name", name, "email", email, "tel", tel, "anschrift", anschrift, "betreff", betreff, "anfrage", anfrage, "lat", lat, "lng", lng,
                "srconr", srcOnr, "antwortonr", antwortOnr, "kategorie", kategorie };
            // Each photo is sent as foto{i} in base64 together with fotoname{i}; a missing name
            // falls back to foto{i}, e.g. two photos and one name give fotoname1=foto1.
            for (int i = 0; fotos != null && i < fotos.Length; i++)
                args.AddRange(new object[] { "foto" + i, Convert.ToBase64String(fotos[i].ToArray()), "fotoname" + i, fotoNames != null && i < fotoNames.Length ? fotoNames[i] : "foto" + i });
            // Returns the onr the server gives, or -1 when there is no usable answer.
            return parseInt(await post("setanfrage", args.ToArray()));
        }

        /// <summary>typ is the server method (setpoireview, setroutereview); returns the rating's onr.</summary>
        public async Task<int> setRating(int onrGnr, int stars, string text, string konfession, int itemOnr, int onr, bool delete, string typ)
        {
            // typ selects the endpoint, so one method serves several rating kinds with the same
            // fields.
            return parseInt(await post(typ, "onrgnr", onrGnr, "stars", stars, "text", text, "konfession", konfession, "itemonr", itemOnr, "onr", onr, "delete", delete));
        }

        public async Task<int> setSendLink(string link, string email)
        {
            return parseInt(await post("setsendlink", "link", link, "email", email));
        }

        public async Task<jsonStatusResponse> setCollectStempelpass(int qrOnr, int onrGnr, string userAgent)
        {
            return parseOne<jsonStatusResponse>(await post("setcollectstempelpass", "qronr", qrOnr, "onrgnr", onrGnr, "useragent", userAgent));
        }

        public async Task<jsonStatusResponse> setCashStempelpass(int onr, int onrGnr, string userAgent)
        {
            return parseOne<jsonStatusResponse>(await post("setcashstempelpass", "onr", onr, "onrgnr", onrGnr, "useragent", userAgent));
        }

        public async Task<jsonStatusResponse> setSendRechnung(string qrText, string userAgent)
        {
            return parseOne<jsonStatusResponse>(await post("setsendrechnung", "qrtext", qrText, "useragent", userAgent));
        }

        public async Task<int> setJoinBonusProgram(int promotionOnr, string userAgent, bool join)
        {
            return parseInt(await post("setjoinbonusprogram", "promotiononr", promotionOnr, "useragent", userAgent, "join", join));
        }

        public async Task<jsonStatusResponse> setBonusPromotion(string promotionId, string userAgent)
        {
            return parseOne<jsonStatusResponse>(await post("setbonuspromotion", "promotionid", promotionId, "useragent", userAgent));
        }

        public async Task<jsonStatusResponse> setBonusQrPromotion(int qrPromotion, string userAgent)
        {
            return parseOne<jsonStatusResponse>(await post("setbonusqrpromotion", "qrpromotion", qrPromotion, "useragent", userAgent));
        }

        /// <summary>The user's own promotion codes.</summary>
        public Task<List<PromotionItem>> getMyPromotions()
        {
            return getDataList<PromotionItem>("getmypromotions");
        }

        /// <summary>The user's promotion with its codes (empty when the server does not answer).</summary>
        public MyPromotion getMyPromotion()
        {
            // Waits synchronously for the answer; any failure gives an empty promotion instead of
            // null.
            return parseOne<MyPromotion>(get("getmypromotion", baseArgs()).Result) ?? new MyPromotion();
        }

        /// <summary>Starts a PCard transaction; returns its number or null.</summary>
        public async Task<string> setStartTransaktion(int fahrgastOnr, int praemieOnr, object betrag)
        {
            var res = parseOne<jsonStatusResponse>(await post("setstarttransaktion", "fahrgastonr", fahrgastOnr, "praemieonr", praemieOnr, "betrag", betrag));
            // Only a successful answer's response text is returned; a failure or a missing answer
            // gives null.
            return res != null && res.success ? res.response : null;
        }

        public async Task<int> setStopTransaktion(string transaktionsnummer, bool storno)
        {
            return parseInt(await post("setstoptransaktion", "transaktionsnummer", transaktionsnummer, "storno", storno));
        }

        /// <summary>Votes for the given value onrs; null withdraws the vote.</summary>
        public Task setTelevoting(int onr, List<int> onrs)
        {
            // The list is sent as comma-joined text, e.g. [3,5] gives "3,5"; null sends an empty
            // value.
            return post("settelevoting", "onr", onr, "onrs", onrs == null ? null : string.Join(",", onrs));
        }

        public async Task<bool> setNotavailable()
        {
            // Only the base arguments and the device id are sent.
            return parseSuccess(await post("setnotavailable"));
        }

        public async Task<bool> resetSchnitzeJagd(string detailOnr, string user, string userId)
        {
            return parseSuccess(await post("resetschnitzeljagd", "detailonr", detailOnr, "user", user, "userid", userId));
        }

        public void setSchnitzelJagdGeraetePoi(int poiOnr, string user, string pass)
        {
            // The task is discarded, so the caller neither waits nor sees the result; send logs
            // any failure.
            _ = post("setschnitzeljagdgeraetepoi", "poionr", poiOnr, "user", user, "pass", pass);
        }

        public async Task<bool> setUniCornGewinnspiel(string email)
        {
            return parseSuccess(await post("setunicorngewinnspiel", "email", email));
        }

        public Task setUserLoggedInForTalberex(string rfId, string clientId, bool logout)
        {
            return post("setuserloggedinfortalberex", "rfid", rfId, "clientid", clientId, "logout", logout);
        }
    }
}
