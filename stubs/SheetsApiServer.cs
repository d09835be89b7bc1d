// Stand-in for the Google Sheets API v4 values endpoint: a small HTTP server on loopback, started in-process.
// Each spreadsheet is a JSON file "<sheet id>.json" in one folder: { "<tab>": [[cell, ...], ...] }.
// It checks the API key, answers the range's tab without trailing empty cells and rows, as the real API
// does, and answers errors for a wrong key, an unknown spreadsheet or an unknown tab.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

public sealed class SheetsApiServer : IDisposable
{
    readonly HttpListener listener = new();
    readonly string folder, apiKey;

    /// <summary>Listens on SHEETS_API_URL, or sets that setting to a free loopback port.</summary>
    public SheetsApiServer(string folder, string apiKey)
    {
        this.folder = folder;
        this.apiKey = apiKey;
        var url = Environment.GetEnvironmentVariable("SHEETS_API_URL");
        if (url == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            Environment.SetEnvironmentVariable("SHEETS_API_URL", url);
        }
        listener.Prefixes.Add(url.TrimEnd('/') + "/");
        listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            var (status, body) = Answer(context.Request.Url);
            var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    (int, JsonNode) Answer(Uri url)
    {
        // /v4/spreadsheets/{id}/values/{range}?key={key}
        var parts = Uri.UnescapeDataString(url.AbsolutePath).Split('/');
        if (parts.Length != 6 || parts[1] != "v4" || parts[2] != "spreadsheets" || parts[4] != "values")
            return Error(404, "Not Found", "NOT_FOUND");
        if (HttpUtility.ParseQueryString(url.Query)["key"] != apiKey)
            return Error(400, "API key not valid. Please pass a valid API key.", "INVALID_ARGUMENT");
        var file = Path.Combine(folder, parts[3] + ".json");
        if (!File.Exists(file))
            return Error(404, "Requested entity was not found.", "NOT_FOUND");
        var range = parts[5];
        var tabs = JsonSerializer.Deserialize<Dictionary<string, List<List<string>>>>(File.ReadAllText(file));
        if (!tabs.TryGetValue(range.Split('!')[0], out var rows))
            return Error(400, "Unable to parse range: " + range, "INVALID_ARGUMENT");

        var values = rows.Select(r => r.Take(r.FindLastIndex(c => c != "") + 1).ToList()).ToList();
        while (values.Count > 0 && values[^1].Count == 0) values.RemoveAt(values.Count - 1);
        var answer = new JsonObject { ["range"] = range, ["majorDimension"] = "ROWS" };
        if (values.Count > 0) answer["values"] = JsonSerializer.SerializeToNode(values);
        return (200, answer);
    }

    static (int, JsonNode) Error(int code, string message, string status) =>
        (code, new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message, ["status"] = status } });

    public void Dispose() => listener.Close();
}
