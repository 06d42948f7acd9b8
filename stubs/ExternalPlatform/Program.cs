// ExternalPlatform: a small stand-in for the outside school platform that ExternalDAL (003) talks to.
// It issues an access token for the app key and secret of its data file (the request signed as
// General.GetSign/Sha1Hex sign it), checks that token on every later call, and answers each request
// of 004's shapes from its data file: the lists under their paths filtered by the query fields the
// items carry, the video list also by a keyword in its titles and paged, a play auth for a known
// video, and an SMS send by what was sent.
// Start: dotnet run --project stubs/ExternalPlatform [port] [data file]; defaults: the data file's
// port, ExternalPlatform.json beside the program.
using System.Collections.Specialized;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace ExternalPlatform;

public static class Program
{
    public static void Main(string[] args)
    {
        string file = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "ExternalPlatform.json");
        int port = args.Length > 0 ? int.Parse(args[0]) : (int)JsonNode.Parse(File.ReadAllText(file))!["port"]!;
        Start(port, file);
        Console.WriteLine($"ExternalPlatform listening on http://127.0.0.1:{port}/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>Listens on 127.0.0.1:port and answers from the data file until the listener is stopped.</summary>
    public static HttpListener Start(int port, string file)
    {
        JsonObject data = JsonNode.Parse(File.ReadAllText(file))!.AsObject();
        var tokens = new HashSet<string>();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (HttpListenerException) { break; } catch (ObjectDisposedException) { break; }
                byte[] bytes = Encoding.UTF8.GetBytes(Answer(context.Request, data, tokens).ToJsonString());
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static JsonObject Reply(string code, string message, JsonNode? result = null) =>
        new() { ["retCode"] = code, ["retMsg"] = message, ["result"] = result };

    static JsonObject Answer(HttpListenerRequest request, JsonObject data, HashSet<string> tokens)
    {
        string path = request.Url!.AbsolutePath.Trim('/');
        NameValueCollection query = request.QueryString;
        if (path == "token")
        {
            string[] parts = { query["appKey"] ?? "", (string)data["appSecret"]!, query["timeStamp"] ?? "", query["nonce"] ?? "" };
            Array.Sort(parts, string.CompareOrdinal);
            string sign = Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(string.Concat(parts)))).ToLowerInvariant();
            if (query["appKey"] != (string)data["appKey"]! || query["sign"] != sign) return Reply("40001", "appKey or sign invalid");
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return Reply("0", "ok", token);
        }
        if (path == "sms/sendClass")
        {
            JsonNode sms = JsonNode.Parse(new StreamReader(request.InputStream).ReadToEnd())!;
            if (!tokens.Contains((string?)sms["accessToken"] ?? "")) return Reply("40002", "accessToken invalid");
            string[] ids = ((string?)sms["stuIds"] ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            if (ids.Length == 0 || string.IsNullOrEmpty((string?)sms["content"])) return Reply("1", "no students or no content");
            return Reply("0", $"sent to the parents of {ids.Length} students");
        }
        if (!tokens.Contains(query["accessToken"] ?? "")) return Reply("40002", "accessToken invalid");
        if (path == "video/playAuth")
        {
            return Filter(data["video/list"], query).Count == 1 ? Reply("0", "ok", new JsonObject { ["playAuth"] = "auth-" + query["fileId"] }) : Reply("1", "no such video");
        }
        if (path == "video/list")
        {
            List<JsonNode> videos = Filter(data[path], query).Where(v => string.IsNullOrEmpty(query["keyword"]) || ((string?)v["videoTitle"] ?? "").Contains(query["keyword"]!)).ToList();
            int page = int.Parse(query["currentPage"] ?? "1"), size = int.Parse(query["pageSize"] ?? "10");
            return Reply("0", "ok", new JsonObject
            {
                ["currentPage"] = page, ["rowCount"] = videos.Count, ["pageNum"] = size, ["pageCount"] = (videos.Count + size - 1) / size,
                ["Datas"] = new JsonArray(videos.Skip((page - 1) * size).Take(size).ToArray())
            });
        }
        return data[path] is JsonArray ? Reply("0", "ok", new JsonArray(Filter(data[path], query).ToArray())) : Reply("404", "unknown request " + path);
    }

    /// <summary>Items whose fields equal every non-empty query value of the same name.</summary>
    static List<JsonNode> Filter(JsonNode? items, NameValueCollection query) =>
        items!.AsArray().Where(item => query.AllKeys.All(key => key == null || string.IsNullOrEmpty(query[key]) || item![key] == null || (string?)item[key] == query[key]))
            .Select(item => item!.DeepClone()).ToList();
}
