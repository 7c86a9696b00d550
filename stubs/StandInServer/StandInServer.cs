// Stand-in for the servers the program talks to, which can't be had here: the buyers' API, the report
// (AI) service under /ai and the release server. It serves on 127.0.0.1 from seed.json; orders live in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace StandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly JsonObject _seed;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _buyerByToken = new Dictionary<string, string>();
        private readonly List<JsonObject> _orders = new List<JsonObject>();
        private readonly object _lock = new object();
        private long _lastSign;

        public StandInServer(string seedPath)
        {
            _seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
        }

        public string BaseUrl { get; private set; }

        public static void Main(string[] args)
        {
            int port = int.Parse(args[0], CultureInfo.InvariantCulture);
            string seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            using (var server = new StandInServer(seed))
            {
                server.Start(port);
                Console.WriteLine("Stand-in server on " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Start(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Serve(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                lock (_lock)
                    Route(context, context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath.TrimEnd('/'), body);
            }
            catch (Exception ex)
            {
                try { Reply(context, 500, Error(ex.Message)); }
                catch (Exception) { }
            }
        }

        private void Route(HttpListenerContext context, string route, string body)
        {
            var query = HttpUtility.ParseQueryString(context.Request.Url.Query);
            string[] parts = route.Split(' ')[1].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            JsonObject release = _seed["release"].AsObject();
            string repoPath = release["owner"] + "/" + release["repo"];

            if (route == "POST /auth/login")
            {
                JsonObject login = JsonNode.Parse(body).AsObject();
                JsonNode user = Users().FirstOrDefault(u =>
                    (string)u["username"] == (string)login["username"] && (string)u["password"] == (string)login["password"]);
                if (user == null)
                {
                    Reply(context, 401, Error("Неверный логин или пароль"));
                    return;
                }
                string token = Guid.NewGuid().ToString("N");
                _buyerByToken[token] = (string)user["buyer_id"];
                Reply(context, 200, new JsonObject { ["token"] = token });
                return;
            }
            if (route == "GET /api/v1/repos/" + repoPath + "/releases/latest")
            {
                string tag = (string)release["tag_name"];
                string asset = "ElectronicPharmacy-" + tag + ".zip";
                Reply(context, 200, new JsonObject
                {
                    ["tag_name"] = tag,
                    ["html_url"] = BaseUrl + "/" + repoPath + "/releases/tag/" + tag,
                    ["assets"] = new JsonArray(new JsonObject
                    {
                        ["name"] = asset,
                        ["browser_download_url"] = BaseUrl + "/" + repoPath + "/releases/download/" + tag + "/" + asset
                    })
                });
                return;
            }
            if (route == "GET /" + repoPath + "/releases/download/" + release["tag_name"] + "/ElectronicPharmacy-" + release["tag_name"] + ".zip")
            {
                // The release holds a program .exe in a folder, as the updater expects of a real release.
                byte[] exe = File.ReadAllBytes(typeof(StandInServer).Assembly.Location);
                // Unlike a release server that returns an uploaded asset file, this stub builds
                // the archive on each request. Its .exe entry holds this server's own assembly, so
                // the unpacked file is not the pharmacy program.
                ReplyFile(context, "application/zip", null, Zip(new Dictionary<string, byte[]> { ["ElectronicPharmacy/ElectronicPharmacy.exe"] = exe }));
                return;
            }
            if (route == "POST /ai/generate")
            {
                JsonObject request = JsonNode.Parse(body).AsObject();
                if (!_buyerByToken.TryGetValue((string)request["token"] ?? string.Empty, out string aiBuyer))
                {
                    Reply(context, 401, Error("Неизвестный токен"));
                    return;
                }
                GenerateReport(context, (string)request["prompt"], (string)request["format"], aiBuyer);
                return;
            }

            string auth = context.Request.Headers["Authorization"] ?? string.Empty;
            if (!auth.StartsWith("Bearer ") || !_buyerByToken.TryGetValue(auth.Substring(7).Trim(), out string buyer))
            {
                Reply(context, 401, Error("Требуется авторизация"));
                return;
            }

            if (route == "GET /api/buyer/locations")
                Reply(context, 200, new JsonArray(Locations(buyer).Select(l => l.DeepClone()).ToArray()));
            else if (route == "GET /api/supplier-prices/summary")
                Reply(context, 200, new JsonObject { ["summary"] = Page(Offers(query), query) });
            else if (route == "POST /api/buyer/global-sign/next")
                Reply(context, 200, new JsonObject { ["global_sign"] = "EX-" + (++_lastSign).ToString("D7") });
            else if (route == "POST /api/buyer/orders")
                CreateOrder(context, buyer, JsonNode.Parse(body).AsObject());
            else if (route == "GET /api/buyer/orders")
                Reply(context, 200, new JsonObject
                {
                    ["orders"] = Page(BuyerOrders(buyer).Where(o => query["status"] == null || (string)o["status"] == query["status"]), query)
                });
            else if (parts.Length >= 4 && route.StartsWith(context.Request.HttpMethod + " /api/buyer/orders/"))
                OrderById(context, buyer, parts);
            else if (route == "GET /api/buyer/report")
                Reply(context, 200, new JsonObject { ["lines"] = new JsonArray(ReportLines(buyer, query["date_from"], query["date_to"]).ToArray()) });
            else
                Reply(context, 404, Error("Нет такого пути: " + route));
        }

        private void CreateOrder(HttpListenerContext context, string buyer, JsonObject request)
        {
            JsonNode location = Locations(buyer).FirstOrDefault(l => (string)l["buyer_location_id"] == (string)request["location_id"]);
            if (location == null)
            {
                Reply(context, 400, Error("Неизвестный location_id: " + request["location_id"]));
                return;
            }
            var items = new JsonArray();
            decimal total = 0;
            foreach (JsonNode line in request["items"]?.AsArray() ?? new JsonArray())
            {
                JsonNode offer = _seed["offers"].AsArray().FirstOrDefault(o => (string)o["supplier_price_id"] == (string)line["supplier_price_id"]);
                if (offer == null)
                {
                    Reply(context, 400, Error("Неизвестный supplier_price_id: " + line["supplier_price_id"]));
                    return;
                }
                decimal qty = (decimal)line["qty"], price = (decimal)offer["price"];
                total += qty * price;
                items.Add(new JsonObject
                {
                    ["name"] = (string)line["item_name"] ?? (string)offer["drug_name"],
                    ["supplier"] = (string)offer["supplier_name"],
                    ["qty"] = qty,
                    ["unit_price"] = price,
                    ["total"] = qty * price,
                    ["item_code"] = (string)line["item_code"] ?? offer["es_code"]?.ToString()
                });
            }
            if (items.Count == 0)
            {
                Reply(context, 400, Error("Заказ без строк"));
                return;
            }
            var order = new JsonObject
            {
                ["order_id"] = Guid.NewGuid().ToString(),
                ["status"] = "Created",
                ["global_sign"] = (string)request["global_sign"],
                ["buyer_id"] = buyer,
                ["total_amount"] = total,
                ["created_at"] = DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "Z",
                ["placed_at"] = null,
                ["comment"] = (string)request["comment"],
                ["location_address"] = (string)location["address"],
                ["items"] = items
            };
            _orders.Add(order);
            Reply(context, 200, new JsonObject { ["order_id"] = (string)order["order_id"], ["status"] = "Created", ["global_sign"] = (string)order["global_sign"] });
        }

        private void OrderById(HttpListenerContext context, string buyer, string[] parts)
        {
            JsonObject order = BuyerOrders(buyer).FirstOrDefault(o => (string)o["order_id"] == parts[3]);
            if (order == null)
            {
                Reply(context, 404, Error("Заказ не найден"));
                return;
            }
            if (context.Request.HttpMethod == "POST" && parts.Length == 5 && parts[4] == "place")
            {
                order["status"] = "Placed";
                order["placed_at"] = DateTime.UtcNow.ToString("s", CultureInfo.InvariantCulture) + "Z";
            }
            else if (context.Request.HttpMethod != "GET" || parts.Length != 4)
            {
                Reply(context, 404, Error("Нет такого пути"));
                return;
            }
            Reply(context, 200, order.DeepClone());
        }

        private IEnumerable<JsonNode> ReportLines(string buyer, string from, string to)
        {
            DateTime dateFrom = DateTime.ParseExact(from, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            DateTime dateTo = DateTime.ParseExact(to, "yyyy-MM-dd", CultureInfo.InvariantCulture);
            foreach (JsonObject order in BuyerOrders(buyer))
            {
                DateTime created = DateTime.Parse((string)order["created_at"], CultureInfo.InvariantCulture);
                if (created.Date < dateFrom || created.Date > dateTo)
                    continue;
                foreach (JsonNode item in order["items"].AsArray())
                    yield return new JsonObject
                    {
                        ["order_id"] = (string)order["order_id"],
                        ["global_sign"] = (string)order["global_sign"],
                        ["order_date"] = (string)order["created_at"],
                        ["status"] = (string)order["status"],
                        ["supplier"] = (string)item["supplier"],
                        ["location"] = (string)order["location_address"],
                        ["item_name"] = (string)item["name"],
                        ["item_code"] = (string)item["item_code"],
                        ["qty"] = (decimal)item["qty"],
                        ["unit_price"] = (decimal)item["unit_price"],
                        ["sum"] = (decimal)item["total"]
                    };
            }
        }

        /// <summary>The AI service's stand-in: a document with the prompt and the caller's order lines.</summary>
        private void GenerateReport(HttpListenerContext context, string prompt, string format, string buyer)
        {
            var rows = new List<string[]> { new[] { "Номер", "Дата", "Поставщик", "Аптека", "Товар", "Кол-во", "Сумма" } };
            foreach (JsonObject line in ReportLines(buyer, "0001-01-01", "9999-12-31"))
                rows.Add(new[] { (string)line["global_sign"], ((string)line["order_date"]).Substring(0, 10), (string)line["supplier"],
                    (string)line["location"], (string)line["item_name"], line["qty"].ToString(), line["sum"].ToString() });

            bool excel = format == "xlsx";
            string cells = string.Join("", rows.Select((r, i) => excel
                ? "<row r=\"" + (i + 2) + "\">" + string.Join("", r.Select(c => "<c t=\"inlineStr\"><is><t>" + Xml(c) + "</t></is></c>")) + "</row>"
                : "<w:p><w:r><w:t xml:space=\"preserve\">" + Xml(string.Join(" | ", r)) + "</w:t></w:r></w:p>"));
            var parts = excel
                ? new Dictionary<string, string>
                {
                    ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>",
                    ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"r1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>",
                    ["xl/workbook.xml"] = "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Отчёт\" sheetId=\"1\" r:id=\"r1\"/></sheets></workbook>",
                    ["xl/_rels/workbook.xml.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"r1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
                    ["xl/worksheets/sheet1.xml"] = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData><row r=\"1\"><c t=\"inlineStr\"><is><t>" + Xml(prompt) + "</t></is></c></row>" + cells + "</sheetData></worksheet>"
                }
                : new Dictionary<string, string>
                {
                    ["[Content_Types].xml"] = "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
                    ["_rels/.rels"] = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"r1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
                    ["word/document.xml"] = "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + Xml(prompt) + "</w:t></w:r></w:p>" + cells + "</w:body></w:document>"
                };
            byte[] file = Zip(parts.ToDictionary(p => p.Key, p => Encoding.UTF8.GetBytes(p.Value)));
            ReplyFile(context, "application/octet-stream", "Отчёт." + (excel ? "xlsx" : "docx"), file);
        }

        private IEnumerable<JsonNode> Users() => _seed["users"].AsArray();

        private IEnumerable<JsonNode> Locations(string buyer) =>
            _seed["locations"].AsArray().Where(l => (string)l["buyer_id"] == buyer);

        private IEnumerable<JsonObject> BuyerOrders(string buyer) =>
            _orders.Where(o => (string)o["buyer_id"] == buyer).OrderBy(o => (string)o["created_at"]);

        private IEnumerable<JsonNode> Offers(System.Collections.Specialized.NameValueCollection query)
        {
            string supplier = query["supplier_id"], region = query["region_id"], q = query["q"];
            return _seed["offers"].AsArray().Where(o =>
                (supplier == null || (string)o["supplier_id"] == supplier)
                && (region == null || (string)o["region_id"] == region)
                && (q == null || ((string)o["drug_name"]).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private static JsonArray Page(IEnumerable<JsonNode> rows, System.Collections.Specialized.NameValueCollection query)
        {
            int offset = int.TryParse(query["offset"], out int o) ? Math.Max(0, o) : 0;
            int limit = int.TryParse(query["limit"], out int l) && l > 0 ? l : 100;
            return new JsonArray(rows.Skip(offset).Take(limit).Select(r => r.DeepClone()).ToArray());
        }

        private static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                    foreach (var entry in entries)
                        using (Stream stream = zip.CreateEntry(entry.Key).Open())
                            stream.Write(entry.Value, 0, entry.Value.Length);
                return memory.ToArray();
            }
        }

        private static string Xml(string text) => System.Security.SecurityElement.Escape(text ?? string.Empty);

        private static JsonObject Error(string message) => new JsonObject { ["error"] = message };

        private static void Reply(HttpListenerContext context, int status, JsonNode json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static void ReplyFile(HttpListenerContext context, string type, string fileName, byte[] bytes)
        {
            context.Response.ContentType = type;
            if (fileName != null)
                context.Response.AddHeader("Content-Disposition", "attachment; filename=\"report\"; filename*=UTF-8''" + Uri.EscapeDataString(fileName));
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
