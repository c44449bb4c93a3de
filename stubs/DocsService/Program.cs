// Stand-in for the docs web service the add-in talks to, and for its sign-in service (/Token):
// an HttpListener serving exactly the calls the add-in makes, over the users, exports and filters
// of data.json, keeping uploaded documents in memory and their bytes in files of a store folder.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;

namespace DocsService
{
    public static class Program
    {
        private static JObject data;
        private static string store;
        private static readonly Dictionary<string, Tuple<JToken, DateTime>> tokens = new Dictionary<string, Tuple<JToken, DateTime>>();
        private static readonly List<JObject> documents = new List<JObject>();

        /// <summary>DocsService.exe [prefix] [store folder]</summary>
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
            Start(prefix, args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "DocsService"));
            Console.WriteLine("Escuchando en {0}; documentos en {1}", prefix, store);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string prefix, string storeFolder)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            data = JObject.Load(new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None });
            store = storeFolder;
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            object body;
            int status;
            try
            {
                string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (tokens)
                {
                    status = Answer(request, text, out body);
                }
            }
            catch (Exception e)
            {
                status = 500;
                body = new { error = e.Message };
            }
            Console.WriteLine("{0} {1} {2}", request.HttpMethod, request.Url.AbsolutePath, status);
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static int Answer(HttpListenerRequest request, string text, out object body)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').ToLowerInvariant().Split('/');
            bool get = request.HttpMethod == "GET", post = request.HttpMethod == "POST";
            body = new { error = "not_found" };
            if (path[0] == "token" && post)
            {
                return SignIn(HttpUtility.ParseQueryString(text), out body);
            }
            if (path[0] != "api" || path.Length < 2)
            {
                return 404;
            }
            Tuple<JToken, DateTime> session;
            string header = request.Headers["Authorization"] ?? "";
            if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header.Substring(7), out session) || session.Item2 < DateTime.UtcNow)
            {
                body = new { error = "unauthorized" };
                return 401;
            }
            string owner = (string)session.Item1["uniqueId"];
            if (path[1] == "export" && get)
            {
                var exports = data["exports"].Where(e => (string)e["ownerUniqueId"] == owner).ToList();
                if (path.Length == 2)
                {
                    body = exports.Select(e => new { uniqueId = e["uniqueId"], name = e["name"], ownerUniqueId = e["ownerUniqueId"] });
                    return 200;
                }
                JToken export = exports.FirstOrDefault(e => Same(e["uniqueId"], path[2]));
                bool withFilter = path.Length == 6 && path[3] == "filter";
                JToken filter = withFilter ? data["filters"].FirstOrDefault(f => Same(f["uniqueId"], path[4])) : null;
                if (export == null || path.Last() != "data" || !(path.Length == 4 || withFilter) || withFilter && filter == null)
                {
                    return 404;
                }
                string from = Given(request.QueryString["dateFrom"], filter?["dateFrom"]), to = Given(request.QueryString["dateTo"], filter?["dateTo"]);
                body = export["rows"].Where(r => Between(r[(string)export["dateField"]], from, to));
                return 200;
            }
            if (path[1] == "filter" && get && path.Length == 2)
            {
                body = data["filters"];
                return 200;
            }
            if (path[1] != "documents")
            {
                return 404;
            }
            if (get && path.Length == 2)
            {
                string name = (request.QueryString["primaryName"] ?? "").Split('/', '\\').Last();
                body = documents.Where(d => (string)d["owner"] == owner && string.Equals((string)d["name"], name, StringComparison.OrdinalIgnoreCase))
                    .Select(d => new { uniqueId = d["uniqueId"], name = d["name"], creationDate = d["creationDate"] });
                return 200;
            }
            JObject info = post ? JObject.Parse(text) : null, document = null;
            if (post && path.Length == 2)
            {
                document = new JObject { ["uniqueId"] = Guid.NewGuid().ToString(), ["name"] = info["fileName"], ["owner"] = owner, ["creationDate"] = DateTime.Now, ["versions"] = 0 };
            }
            else if (post && path.Length == 4 && path[3] == "version")
            {
                document = documents.FirstOrDefault(d => (string)d["owner"] == owner && Same(d["uniqueId"], path[2]));
            }
            byte[] bytes = Convert.FromBase64String((string)info?["fileContent"] ?? "");
            if (document == null || bytes.Length == 0)
            {
                return document == null ? 404 : 400;
            }
            if (!documents.Contains(document))
            {
                documents.Add(document);
            }
            int version = (int)document["versions"] + 1;
            document["versions"] = version;
            string file = Path.Combine(store, (string)document["uniqueId"], version + "_" + Path.GetFileName((string)info["fileName"]));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            Console.WriteLine("Guardado en {0}", file);
            body = new { uniqueId = document["uniqueId"], version };
            return 200;
        }

        private static int SignIn(System.Collections.Specialized.NameValueCollection form, out object body)
        {
            JToken user = data["users"].FirstOrDefault(u => (string)u["userName"] == form["username"] && (string)u["password"] == form["password"]);
            if (form["grant_type"] != "password" || user == null)
            {
                body = new { error = "invalid_grant" };
                return 400;
            }
            string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray());
            DateTime issued = DateTime.UtcNow, expires = issued.AddDays(1);
            tokens[token] = Tuple.Create(user, expires);
            body = new Dictionary<string, object>
            {
                { "access_token", token }, { "token_type", "bearer" }, { "expires_in", (int)(expires - issued).TotalSeconds }, { "userName", user["userName"] },
                { ".issued", issued.ToString("r") }, { ".expires", expires.ToString("r") }
            };
            return 200;
        }

        private static bool Same(JToken id, string text)
        {
            return string.Equals((string)id, text, StringComparison.OrdinalIgnoreCase);
        }

        private static string Given(string query, JToken saved)
        {
            return string.IsNullOrEmpty(query) ? (string)saved ?? "" : query;
        }

        /// <summary>Dates are ISO text, so they compare as text.</summary>
        private static bool Between(JToken value, string from, string to)
        {
            string date = (string)value ?? "";
            return (from == "" || date != "" && string.CompareOrdinal(date, from) >= 0) && (to == "" || date != "" && string.CompareOrdinal(date.Substring(0, 10), to) <= 0);
        }
    }
}
