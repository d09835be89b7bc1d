// Stand-in for UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient; the caller's await
// resumes on the frame loop. The setting SHEETS_API_URL points the Sheets API host at the Sheets stand-in.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        const string SheetsHost = "https://sheets.googleapis.com";
        static readonly HttpClient client = new();
        readonly string url;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new();

        UnityWebRequest(string url) => this.url = url;

        public static UnityWebRequest Get(string uri) => new(uri);

        public UniTask<UnityWebRequest> SendWebRequest() => new(Task.Run(Send));

        async Task<UnityWebRequest> Send()
        {
            // Requests to the Sheets API host go to SHEETS_API_URL, or to a default loopback port
            // when it is unset; Unity sends to the URL as given.
            var target = url.StartsWith(SheetsHost)
                ? (Environment.GetEnvironmentVariable("SHEETS_API_URL") ?? "http://localhost:8765") + url.Substring(SheetsHost.Length)
                : url;
            try
            {
                using var response = await client.GetAsync(target);
                downloadHandler.text = await response.Content.ReadAsStringAsync();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (result == Result.ProtocolError) error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return this;
        }

        public void Dispose() { }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }
}
