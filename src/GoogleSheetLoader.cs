/*
 * Fetches a range from the Google Sheets v4 values API and splits the JSON into a header row and
 * data rows of strings. LoadAsync builds the URL, awaits the request, throws on a failed request,
 * then parses the response.
 */
using UnityEngine.Networking;
using SimpleJSON;
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

public static class GoogleSheetLoader
{
    /// <summary>
    /// Header is the sheet's first row; Rows holds every later row in order.
    /// </summary>
    public class SheetData
    {
        public string[] Header { get; }
        public List<string[]> Rows { get; }

        public SheetData(string[] header, List<string[]> rows)
        {
            Header = header;
            Rows = rows;
        }
    }

    public static async UniTask<SheetData> LoadAsync(
        string sheetId,
        string apiKey,
        string range)
    {
        var url = BuildUrl(sheetId, apiKey, range);
        var raw = await FetchRawAsync(url);
        return ParseSheet(raw);
    }

    private static string BuildUrl(
        string sheetId,
        string apiKey,
        string range)
    {
        // The range goes into the path as given, e.g. ItemMasters!A:Z.
        return $"https://sheets.googleapis.com/v4/spreadsheets/{sheetId}/values/{range}?key={apiKey}";
    }

    private static async UniTask<string> FetchRawAsync(string url)
    {
        using var req = UnityWebRequest.Get(url);
        await req.SendWebRequest();

        if (req.result != UnityWebRequest.Result.Success)
            throw new Exception("Sheets API Error: " + req.error);

        return req.downloadHandler.text;
    }

    private static SheetData ParseSheet(string rawJson)
    {
        // Parsing needs a "values" array with a header and at least one data row; an empty or
        // header-only sheet throws.
        var root = JSON.Parse(rawJson);

        // root["values"] は2次元配列
        var values = root["values"].AsArray;

        // 空チェック
        if (values.Count < 2)
            throw new Exception("Sheet contains no data.");

        // ヘッダー行
        var headerArr = values[0].AsArray;
        var headers = new List<string>();
        foreach (var kv in headerArr)
            headers.Add(kv.Value);

        // データ行
        var rows = new List<string[]>();
        for (int i = 1; i < values.Count; i++)
        {
            var rowArr = values[i].AsArray;
            // Each row keeps its own length, which can be shorter than the header when the API
            // omits trailing empty cells.
            string[] row = new string[rowArr.Count];
            for (int j = 0; j < rowArr.Count; j++)
                row[j] = rowArr[j].Value;

            rows.Add(row);
        }

        return new SheetData(headers.ToArray(), rows);
    }
}
