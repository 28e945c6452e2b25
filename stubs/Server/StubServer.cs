// Stand-in for the app's web services (content server, Talberex access API, gift-card balance): answers from data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
        // records whose field lists its onr; "ranges" ({"from": "dateTime"}) keeps the parts of a record whose field is
        // on or after the parameter "from" (on or before for "until"). A check (strict) selects nothing by an empty value.
        // "params" ({"news": {"detailonr": "gsonr"}}) lets a read's parameter select by another field; an empty name
        // drops it (it names the asker, not the records).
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

        static JProperty Field(JObject record, string name) => record.Properties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        // A write is stored in the table that server.json names for it ("writes": {"setAnfrage": "AnfrageListe"}),
        // or in a table of its own name, and shows in later reads ("renames" gives a sent name the field name the
        // reads use; "adds" the fields the server sets on a stored write, such as an accepted status; "keys" names
        // the fields, comma-separated, by which a write updates an older record). Writes
        // that server.json marks as "checks" ({"login": "users"}) answer only with a record of that table that
        // their parameters select, else null. "refusals" gives what a refused write answers instead ("status": the
        // HTTP status, "answer": the body); "requires" ({"setkioskplayer": "gemeindeliste"}) stores a write only when
        // its parameters select a record of that table; "steps" ({"table", "field", "add", "limit"}) adds to the
        // field of the selected record up to the record's limit, or without "add" sets a field that reached its
        // limit back to 0, else refuses ("full" names a field that says whether the limit is reached). A value "$now" in "adds" is the time of the write, "$onr" the stored record's onr.
        JToken Write(string name, System.Collections.Specialized.NameValueCollection parameters, ref int status)
        {
            var refusal = config["refusals"]?[name];
            status = (int?)refusal?["status"] ?? 200;
            JToken refused = refusal?["answer"] ?? JValue.CreateNull();
            var check = config["checks"]?[name]?.ToString() ?? config["requires"]?[name]?.ToString();
            var step = config["steps"]?[name];
            if (step != null)
                check = step["table"].ToString();
            var known = check == null ? null : Read(check, parameters, true) as JArray;
            if (known != null && known.Count > 0 && step != null)
            {
                var counted = Table(config["tables"]?[check]?.ToString() ?? check).Children<JObject>().First(r => JToken.DeepEquals(r, known[0]));
                var counter = Field(counted, step["field"].ToString());
                var limit = (int?)Field(counted, step["limit"].ToString())?.Value ?? 0;
                var value = (int)counter.Value + ((int?)step["add"] ?? 0);
                if (step["add"] != null ? value > limit : value < limit)
                    known.Clear();
                else
                    counter.Value = step["add"] != null ? value : 0;
                if (step["full"] != null && known.Count > 0)
                    counted[step["full"].ToString()] = (int)counter.Value >= limit;
            }
            if (check != null && (known == null || known.Count == 0))
                return refused;
            status = 200;
            if (config["checks"]?[name] != null)
                return known[0];
            var tableName = config["writes"]?[name]?.ToString() ?? name;
            var table = Table(tableName);
            if (table == null)
                tables[tableName] = table = new JArray();
            var record = new JObject();
            foreach (var key in parameters.AllKeys.Where(k => k != null))
                record[config["renames"]?[name]?[key]?.ToString() ?? key] = parameters[key];
            foreach (var field in (config["adds"]?[name] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                record[field.Name] = field.Value.ToString() == "$now" ? DateTime.Now.ToString("s") : field.Value;
            var keys = config["keys"]?[name]?.ToString().Split(',');
            var old = keys == null ? null : table.Children<JObject>().FirstOrDefault(r => keys.All(k => record[k] != null && string.Equals(Field(r, k)?.Value.ToString(), record[k]?.ToString(), StringComparison.OrdinalIgnoreCase)));
            if (old != null)
            {
                foreach (var field in record.Properties())
                {
                    Field(old, field.Name)?.Remove();
                    old[field.Name] = field.Value;
                }
                return old;
            }
            record["onr"] = record["onr"] ?? (table.Children<JObject>().Select(r => int.TryParse((string)r["onr"], out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1);
            foreach (var field in record.Properties().Where(p => p.Value.ToString() == "$onr").ToList())
                field.Value = record["onr"].ToString();
            table.Add(record);
            return record;
        }
    }
}
