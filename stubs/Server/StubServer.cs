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
                JToken answer;
                lock (tables)
                    answer = request.HttpMethod != "GET" ? Write(path, parameters)
                        : (config["private"] as JArray)?.Any(t => string.Equals(t.ToString(), path, StringComparison.OrdinalIgnoreCase)) == true ? null : Read(path, parameters);
                if (answer == null)
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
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
        // a "single" table answers its first selected record alone.
        JToken Read(string name, System.Collections.Specialized.NameValueCollection parameters)
        {
            var table = Table(config["tables"]?[name]?.ToString() ?? name);
            if (table == null)
                return null;
            var secrets = (config["secret"] as JArray)?.Select(t => t.ToString()) ?? Enumerable.Empty<string>();
            var records = table.Children<JObject>().Where(r => parameters.AllKeys.Where(k => k != null).All(k => Selects(r, k, parameters[k]))
                && secrets.All(f => Field(r, f) == null || !string.IsNullOrEmpty(parameters[f]))).ToList();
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
        static bool Selects(JObject record, string key, string value)
        {
            if (string.IsNullOrEmpty(value) || (long.TryParse(value, out var number) && number <= 0))
                return true;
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
        // their parameters select, else null.
        JToken Write(string name, System.Collections.Specialized.NameValueCollection parameters)
        {
            var check = config["checks"]?[name]?.ToString();
            if (check != null)
            {
                var known = Read(check, parameters) as JArray;
                return known != null && known.Count > 0 ? known[0] : JValue.CreateNull();
            }
            var tableName = config["writes"]?[name]?.ToString() ?? name;
            var table = Table(tableName);
            if (table == null)
                tables[tableName] = table = new JArray();
            var record = new JObject();
            foreach (var key in parameters.AllKeys.Where(k => k != null))
                record[config["renames"]?[name]?[key]?.ToString() ?? key] = parameters[key];
            foreach (var field in (config["adds"]?[name] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                record[field.Name] = field.Value;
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
            table.Add(record);
            return record;
        }
    }
}
