// Stand-in for the app's web services (content server, Talberex access API, gift-card balance): answers from data/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Server
{
    public class StubServer
    {
        readonly string dataDir;
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, JArray> tables = new Dictionary<string, JArray>(StringComparer.OrdinalIgnoreCase);
        readonly JObject config;
        public string Url { get; }

        StubServer(string dataDir)
        {
            this.dataDir = dataDir;
            var configFile = Path.Combine(dataDir, "server.json");
            config = File.Exists(configFile) ? JObject.Parse(File.ReadAllText(configFile)) : new JObject();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(Url + "/");
        }

        // Starts a server on a free loopback port and returns its root address.
        public static string Start(string dataDir)
        {
            var server = new StubServer(dataDir);
            server.listener.Start();
            Task.Run(server.Loop);
            return server.Url;
        }

        public static void Main(string[] args)
        {
            Console.WriteLine(Start(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "data")));
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            try
            {
                var request = context.Request;
                var parameters = HttpUtility.ParseQueryString(request.Url.Query);
                if (request.HasEntityBody)
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    {
                        var body = reader.ReadToEnd();
                        if (body.TrimStart().StartsWith("{"))
                            foreach (var p in JObject.Parse(body).Properties())
                                parameters[p.Name] = p.Value.ToString();
                        else
                            parameters.Add(HttpUtility.ParseQueryString(body));
                    }
                var bearer = request.Headers["Authorization"];
                if (bearer != null && bearer.StartsWith("Bearer "))
                    parameters["token"] = bearer.Substring(7);
                if (request.Cookies["JSESSIONID"] == null)
                    context.Response.AppendCookie(new Cookie("JSESSIONID", Guid.NewGuid().ToString("N"), "/"));
                string path = request.Url.AbsolutePath.Trim('/');
                // A file of the data other than a table (dateien/x.pdf) answers as itself.
                var file = Path.Combine(dataDir, Uri.UnescapeDataString(path));
                if (Path.HasExtension(path) && !path.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && File.Exists(file))
                {
                    var content = File.ReadAllBytes(file);
                    context.Response.ContentType = path.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? "application/pdf" : path.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "image/jpeg";
                    context.Response.ContentLength64 = content.Length;
                    if (request.HttpMethod != "HEAD")
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                    return;
                }
                // A shared link is a web page that forwards a phone to the app's own link: server.json "links" names its
                // first path part and the link, whose {n} is the n-th part ("app/VADetail/2/12345/1": {1} is VADetail).
                var parts = path.Split('/');
                var link = request.HttpMethod == "GET" ? config["links"]?[parts[0]]?.ToString() : null;
                if (link != null)
                {
                    context.Response.Redirect(string.Format(link, (object[])parts));
                    context.Response.Close();
                    return;
                }
                JToken answer;
                int status = 200;
                lock (tables)
                    answer = request.HttpMethod != "GET" ? Write(path, parameters, ref status)
                        : (config["private"] as JArray)?.Any(t => string.Equals(t.ToString(), path, StringComparison.OrdinalIgnoreCase)) == true ? null : Read(path, parameters);
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                // The data writes the server's own address as "{server}" (file and photo addresses), as the app receives them whole.
                var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None).Replace("{server}", Url));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("server: " + e.Message);
                context.Response.StatusCode = 500;
                context.Response.Close();
            }
        }

        JArray Table(string name)
        {
            if (!tables.TryGetValue(name, out var table))
            {
                var file = Directory.Exists(dataDir) ? Directory.GetFiles(dataDir, "*.json", SearchOption.AllDirectories)
                    .FirstOrDefault(f => string.Equals(Path.GetRelativePath(dataDir, f).Replace('\\', '/'), name + ".json", StringComparison.OrdinalIgnoreCase)) : null;
                table = file != null ? JArray.Parse(File.ReadAllText(file)) : null;
                if (table != null)
                    tables[name] = table;
            }
            return table;
        }

        // A read answers the records of its table that every parameter selects. server.json: "tables" lets several
        // funktions (a list and its detail) read one table; a record with a "secret" field (token, session) answers
        // only a read that names it; a "private" table (users, cards) is read only through a check or another name;
        // a "single" table answers its first selected record alone. "counts" ({"ListTelevoting": {"Anzahl":
        // "settelevoting.onrs"}}) sets the field of every record or part of one that has it to the number of stored
        // records whose field lists its onr; "found" ({"ListSchnitzeljagd": {"userpunkte": {"table": "setschnitzeljagdgeraetepoi",
        // "field": "poionr", "value": "punkte", "by": "deviceid"}}}) sets it to the part's "value" when the asker (see Own) stored a
        // record whose "field" is the part's onr, else to 0; "ranges" ({"from": "dateTime"}) keeps the parts of a record whose field is
        // on or after the parameter "from" (on or before for "until"). A check (strict) selects nothing by an empty value.
        // "params" ({"news": {"detailonr": "gsonr"}}) lets a read's parameter select by another field; an empty name
        // drops it (it names the asker, not the records). "joins" ({"users": {"bonusStatusTypId": "getbenutzer.onr"}}) gives a
        // record the field of the record of another table with the same value of the named field; a list field gets all
        // such records added ({"GussaListeNeu": {"walletbeleg": "setsendrechnung.sessionid"}}).
        JToken Read(string name, System.Collections.Specialized.NameValueCollection parameters, bool strict = false)
        {
            if (config["params"]?[name] is JObject renamed)
            {
                parameters = new System.Collections.Specialized.NameValueCollection(parameters);
                foreach (var rename in renamed.Properties().Where(p => parameters[p.Name] != null))
                {
                    if (rename.Value.ToString() != "")
                        parameters[rename.Value.ToString()] = parameters[rename.Name];
                    parameters.Remove(rename.Name);
                }
            }
            var tableName = config["tables"]?[name]?.ToString() ?? name;
            var table = Table(tableName);
            if (table == null)
                return null;
            var secrets = (config["secret"] as JArray)?.Select(t => t.ToString()) ?? Enumerable.Empty<string>();
            var records = table.Children<JObject>().Where(r => parameters.AllKeys.Where(k => k != null).All(k => Selects(r, k, parameters[k], strict))
                && secrets.All(f => Field(r, f) == null || !string.IsNullOrEmpty(parameters[f]))).ToList();
            foreach (var count in (config["counts"]?[tableName] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var source = count.Value.ToString().Split('.');
                var stored = Table(source[0]) ?? new JArray();
                foreach (var part in records.SelectMany(r => r.DescendantsAndSelf().OfType<JObject>()).Where(o => Field(o, count.Name) != null).ToList())
                    part[Field(part, count.Name).Name] = stored.Children<JObject>().Count(r => (Field(r, source[1])?.Value.ToString() ?? "").Split(',').Contains(Field(part, "onr")?.Value.ToString()));
            }
            foreach (var found in (config["found"]?[tableName] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var stored = Table(found.Value["table"].ToString()) ?? new JArray();
                foreach (var part in records.SelectMany(r => r.DescendantsAndSelf().OfType<JObject>()).Where(o => Field(o, found.Name) != null).ToList())
                    part[Field(part, found.Name).Name] = stored.Children<JObject>().Any(r => Field(r, found.Value["field"].ToString())?.Value.ToString() == Field(part, "onr")?.Value.ToString()
                        && Own(r, found.Value, parameters)) ? Field(part, found.Value["value"].ToString())?.Value ?? 0 : 0;
            }
            foreach (var join in (config["joins"]?[tableName] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var source = join.Value.ToString().Split('.');
                records = records.Select(r => (JObject)r.DeepClone()).ToList();
                foreach (var record in records)
                {
                    var joined = Table(source[0])?.Children<JObject>().Where(r => string.Equals(Field(r, source[1])?.Value.ToString(), Field(record, source[1])?.Value.ToString(), StringComparison.OrdinalIgnoreCase)).ToList();
                    if (Field(record, join.Name)?.Value is JArray list)
                        joined?.ForEach(r => list.Add(r));
                    else if (joined?.FirstOrDefault() is JObject first && Field(first, join.Name) != null)
                        record[join.Name] = Field(first, join.Name).Value;
                }
            }
            var ranges = (config["ranges"]?[tableName] as JObject)?.Properties().Where(p => DateTime.TryParse(parameters[p.Name], out _)).ToList();
            if (ranges != null && ranges.Count > 0)
                records = records.Select(r => (JObject)r.DeepClone()).ToList();
            foreach (var range in ranges ?? new List<JProperty>())
                foreach (var part in records.SelectMany(r => r.Descendants().OfType<JObject>()).Where(o => o.Parent is JArray && DateTime.TryParse(Field(o, range.Value.ToString())?.Value.ToString(), out _)).ToList())
                {
                    var date = DateTime.Parse(Field(part, range.Value.ToString()).Value.ToString()).Date;
                    var bound = DateTime.Parse(parameters[range.Name]).Date;
                    if (range.Name == "from" ? date < bound : date > bound)
                        part.Remove();
                }
            if (table.Count > 0 && !(table[0] is JObject))
                return table;
            if (config["single"] is JArray single && single.Any(t => string.Equals(t.ToString(), name, StringComparison.OrdinalIgnoreCase)))
                return records.FirstOrDefault();
            return new JArray(records);
        }

        // One rule for every table: a parameter selects by the record's field of the same name (or of the name
        // without a leading "detail" or a plural "s"); a list of values selects any of them; "search" selects
        // records whose text holds the value. A parameter that names no field of the record selects it, and so
        // does an empty value or a number of 0 or less (the app's "none"). A bearer token is the parameter "token".
        static bool Selects(JObject record, string key, string value, bool strict = false)
        {
            if (string.IsNullOrEmpty(value) || (long.TryParse(value, out var number) && number <= 0))
                return !strict || string.IsNullOrEmpty(Field(record, key)?.Value.ToString());
            if (key.Equals("search", StringComparison.OrdinalIgnoreCase) || key.Equals("suche", StringComparison.OrdinalIgnoreCase))
                return record.Properties().Any(p => p.Value.Type == JTokenType.String && p.Value.ToString().IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
            var field = Field(record, key) ?? (key.StartsWith("detail", StringComparison.OrdinalIgnoreCase) ? Field(record, key.Substring(6)) : null)
                ?? (key.EndsWith("s") ? Field(record, key.Substring(0, key.Length - 1)) : null);
            if (field == null)
                return true;
            return value.Split(',').Any(v => string.Equals(field.Value.ToString(), v.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        // A stored record is the asker's when the request's parameters that "by" names select it (one the request leaves out selects any).
        static bool Own(JObject record, JToken rule, System.Collections.Specialized.NameValueCollection parameters) =>
            (rule["by"]?.ToString().Split(',') ?? new string[0]).All(k => Selects(record, k, parameters[k]));

        static JProperty Field(JObject record, string name) => record.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        // A write is stored in the table that server.json names for it ("writes": {"setAnfrage": "AnfrageListe"}),
        // or in a table of its own name, and shows in later reads ("renames" gives a sent name the field name the
        // reads use; "adds" the fields the server sets on a stored write, such as an accepted status; "keys" names
        // the fields, comma-separated, by which a write updates an older record; "deletes" names the parameter and
        // value ("delete=True") by which it removes that record instead, and is refused when there is none). Writes
        // that server.json marks as "checks" ({"login": "users"}) answer only with a record of that table that
        // their parameters select (or with their "adds", filled from it), else null. "refusals" gives what a refused
        // write answers instead ("status": the HTTP status, "answer": the body); "requires" ({"setkioskplayer":
        // "gemeindeliste"}) stores a write only when its parameters select a record of that table, or, for each
        // "table.field,field" it lists (space-separated), when a record of that table has the write's values of those
        // fields ("getbenutzer.sessionid": a signed-in user's write); "unique" ({"registeruser": "username"}) refuses
        // a write whose values of those fields a stored record of its table has already; "patterns" ({"setsendrechnung":
        // {"qrtext": regex}}) refuses a write whose parameter the pattern does not match and stores the pattern's named
        // groups as fields (a group matched several times, such as a receipt's amounts, the whole part of their sum);
        // "steps" ({"table", "field", "add", "limit"}) adds to the field of the selected record ("add": a number, or the
        // name of a field of the write) up to the record's limit, or without "add" sets a field that reached its limit
        // back to 0, else refuses ("full" names a field that says whether the limit is reached); with "by" and "values"
        // it sets the field to the value of the write's parameter "by" in "values" (setjoinbonusprogram: the app sets
        // its flag "join" to leave the programme, loginDetailView.CancelBonusWelt.cs). A value "$now" in "adds" is the
        // time of the write, "$field" in a text that field of the record ("$onr" the stored record's onr).
        // "clears" ({"resetschnitzeljagd": {"table": "setschnitzeljagdgeraetepoi", "field": "poionr", "of": "GetRouteData", "by": "deviceid"}})
        // removes the asker's stored records of "table" whose "field" is the onr of a part of the records of "of" that the write selects.
        // "copies" ({"registeruser": {"getbenutzer": {"sessionid": "$response", ...}}}) stores besides in each named table a record
        // of those fields, filled from the stored record as "adds" are; "answers" gives what a stored write answers in place of its record.
        JToken Write(string name, System.Collections.Specialized.NameValueCollection parameters, ref int status)
        {
            var refusal = config["refusals"]?[name];
            status = (int?)refusal?["status"] ?? 200;
            JToken refused = refusal?["answer"] ?? JValue.CreateNull();
            var tableName = config["writes"]?[name]?.ToString() ?? name;
            var table = Table(tableName);
            var record = new JObject();
            foreach (var key in parameters.AllKeys.Where(k => k != null))
                record[config["renames"]?[name]?[key]?.ToString() ?? key] = parameters[key];
            foreach (var pattern in (config["patterns"]?[name] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
            {
                var match = Regex.Match(parameters[pattern.Name] ?? "", pattern.Value.ToString());
                if (!match.Success)
                    return refused;
                foreach (var group in match.Groups.Cast<Group>().Where(g => g.Success && !char.IsDigit(g.Name[0])))
                    record[group.Name] = group.Captures.Count < 2 ? group.Value
                        : (int)Math.Floor(group.Captures.Sum(c => decimal.Parse(c.Value.Replace(',', '.'), CultureInfo.InvariantCulture)));
            }
            var keys = config["keys"]?[name]?.ToString().Split(',');
            var old = keys == null ? null : table?.Children<JObject>().FirstOrDefault(r => keys.All(k => record[k] != null && string.Equals(Field(r, k)?.Value.ToString(), record[k]?.ToString(), StringComparison.OrdinalIgnoreCase)));
            var delete = (config["deletes"]?[name]?.ToString() ?? "=").Split('=');
            var deleting = string.Equals(parameters[delete[0]], delete[1], StringComparison.OrdinalIgnoreCase);
            var required = config["requires"]?[name]?.ToString().Split(' ') ?? new string[0];
            if ((deleting && old == null) || required.Any(r => r.Contains('.') && !Holds(r, record)) || (config["unique"]?[name] != null && Holds(tableName + "." + config["unique"][name], record)))
                return refused;
            var check = config["checks"]?[name]?.ToString() ?? required.FirstOrDefault(r => !r.Contains('.'));
            var step = config["steps"]?[name];
            if (step != null)
                check = step["table"].ToString();
            var known = check == null ? null : Read(check, parameters, true) as JArray;
            if (known != null && known.Count > 0 && step != null)
            {
                var counted = Table(config["tables"]?[check]?.ToString() ?? check).Children<JObject>().First(r => JToken.DeepEquals(r, known[0]));
                var counter = Field(counted, step["field"].ToString());
                var limit = (int?)Field(counted, step["limit"]?.ToString() ?? "")?.Value ?? int.MaxValue;
                var value = (int)counter.Value + ((int?)(step["add"]?.Type == JTokenType.String ? record[step["add"].ToString()] : step["add"]) ?? 0);
                var set = step["values"]?[parameters[step["by"]?.ToString() ?? ""] ?? ""];
                if (step["values"] != null ? set == null : step["add"] != null ? value > limit : value < limit)
                    known.Clear();
                else
                    counter.Value = set ?? (step["add"] != null ? value : 0);
                if (step["full"] != null && known.Count > 0)
                    counted[step["full"].ToString()] = (int)counter.Value >= limit;
            }
            if (check != null && (known == null || known.Count == 0))
                return refused;
            status = 200;
            if (config["checks"]?[name] != null)
                return config["adds"]?[name] is JObject answer ? new JObject(answer.Properties().Select(p => new JProperty(p.Name, Fill(p.Value, (JObject)known[0])))) : known[0];
            if (config["clears"]?[name] is JObject clear)
            {
                var onrs = ((Read(clear["of"].ToString(), parameters) as JArray) ?? new JArray()).Children<JObject>().SelectMany(r => r.Descendants().OfType<JObject>()).Select(o => Field(o, "onr")?.Value.ToString()).ToList();
                foreach (var r in (Table(clear["table"].ToString()) ?? new JArray()).Children<JObject>().Where(r => onrs.Contains(Field(r, clear["field"].ToString())?.Value.ToString()) && Own(r, clear, parameters)).ToList())
                    r.Remove();
            }
            if (table == null)
                tables[tableName] = table = new JArray();
            record["onr"] = record["onr"] ?? old?["onr"] ?? (table.Children<JObject>().Select(r => int.TryParse((string)r["onr"], out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1);
            foreach (var field in (config["adds"]?[name] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                record[field.Name] = Fill(field.Value, record);
            if (old != null && deleting)
                old.Remove();
            else if (old != null)
                foreach (var field in record.Properties())
                {
                    Field(old, field.Name)?.Remove();
                    old[field.Name] = field.Value;
                }
            else
                table.Add(record);
            foreach (var copy in (config["copies"]?[name] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                (Table(copy.Name) ?? (tables[copy.Name] = new JArray())).Add(new JObject(((JObject)copy.Value).Properties().Select(p => new JProperty(p.Name, Fill(p.Value, record)))));
            return config["answers"]?[name] ?? old ?? record;
        }

        // "table.field,field" holds when a record of the table has each named field equal to the write's (non-empty) value of it.
        bool Holds(string rule, JObject values)
        {
            var parts = rule.Split('.');
            return Table(config["tables"]?[parts[0]]?.ToString() ?? parts[0])?.Children<JObject>().Any(r => parts[1].Split(',')
                .All(f => !string.IsNullOrEmpty(values[f]?.ToString()) && string.Equals(Field(r, f)?.Value.ToString(), values[f].ToString(), StringComparison.OrdinalIgnoreCase))) == true;
        }

        static JToken Fill(JToken value, JObject record) => value.Type != JTokenType.String ? value : value.ToString() == "$now" ? DateTime.Now.ToString("s")
            : Regex.Replace(value.ToString(), @"\$(\w+)", m => Field(record, m.Groups[1].Value)?.Value.ToString() ?? m.Value);
    }
}
