// Stand-in for the incident manager server the incident reports ask (app setting ManagerIncidentUrl).
//   dotnet IncidentServerStandIn.dll --port <p> --data <dir>
// <dir>/incidents.json is {"servers": {"<incident server id>": [incident, ...]}}, each incident as the
// reports read it ({"incident": {...}, "incident_hl": [...]}); <dir>/images/<server>/<image> are its pictures.
//   POST /IncidentReportFullData  the server's incidents in [dateFrom, dateTo), of the users (any history
//                                 line's operator), passing filterData, sorted, paged: {"rows": [...], "total": n}
//   GET  /Download/<server>/<image>  the picture
// An unknown server id is answered 404 with a plain-text message.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace IncidentServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args[Array.IndexOf(args, "--port") + 1];
            var data = args[Array.IndexOf(args, "--data") + 1];
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Incident server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context, data);
                }
                catch (Exception e)
                {
                    Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
            }
        }

        private static void Handle(HttpListenerContext context, string data)
        {
            var path = context.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (context.Request.HttpMethod == "GET" && path.Length == 3 && path[0] == "Download")
            {
                var file = Path.Combine(data, "images", Path.GetFileName(path[1]), Path.GetFileName(path[2]));
                Reply(context, File.Exists(file) ? 200 : 404, "application/octet-stream", File.Exists(file) ? File.ReadAllBytes(file) : new byte[0]);
                return;
            }
            if (context.Request.HttpMethod != "POST" || path.Length != 1 || path[0] != "IncidentReportFullData")
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
                return;
            }
            var request = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd());
            var serverId = (string)request["incServerId"];
            var incidents = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "incidents.json")))["servers"][serverId ?? ""];
            if (incidents == null)
            {
                Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("Unknown incident server " + serverId));
                return;
            }
            var from = Time(request["dateFrom"]);
            var to = Time(request["dateTo"]);
            var users = request["users"]?.AsArray().Select(u => (string)u).ToList();
            var rows = incidents.AsArray().Where(i => Time(i["incident"]["datetime"]) >= from && Time(i["incident"]["datetime"]) < to);
            if (users != null)
            {
                rows = rows.Where(i => (i["incident_hl"]?.AsArray() ?? new JsonArray())
                    .Any(line => users.Contains((string)line["operator_guid"], StringComparer.OrdinalIgnoreCase)));
            }
            foreach (var filter in request["filterData"]?.AsArray() ?? new JsonArray())
            {
                var column = (string)filter["filterColumn"];
                var values = filter["filterQuery"].AsArray().Select(v => (string)v).ToList();
                rows = rows.Where(i => values.Contains(Text(i["incident"][column])));
            }
            var sortColumn = (string)request["sortColumn"];
            Func<JsonNode, string> key = i => sortColumn == "time" ? Time(i["incident"]["datetime"]).ToString("o") : Text(i["incident"][sortColumn ?? ""]);
            var sorted = string.Equals((string)request["sortOrder"], "DESC", StringComparison.OrdinalIgnoreCase)
                ? rows.OrderByDescending(key, StringComparer.Ordinal) : rows.OrderBy(key, StringComparer.Ordinal);
            var all = sorted.ToList();
            var page = all.Skip((int)request["FirstIndex"]).Take((int)request["pageSize"]).Select(i => i.DeepClone()).ToArray();
            var answer = new JsonObject { ["rows"] = new JsonArray(page), ["total"] = all.Count };
            Reply(context, 200, "application/json", Encoding.UTF8.GetBytes(answer.ToJsonString()));
        }

        private static string Text(JsonNode node)
        {
            return node == null ? null : node.ToString();
        }

        private static DateTime Time(JsonNode node)
        {
            return DateTime.Parse((string)node, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
