// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient, with WWWForm and the download handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Received(byte[] bytes) => data = bytes;
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;
        public DownloadHandlerFile(string path) { this.path = path; }
        internal override void Received(byte[] bytes) => File.WriteAllBytes(path, bytes);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        public override bool isDone { get => request.isDone; internal set { } }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        /// <summary>
        /// After 30 seconds the request is cancelled, and isDone then reports a ConnectionError
        /// with the message "Request timeout"; Unity's requests have no timeout unless timeout is
        /// set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly string method;
        readonly HttpContent content;
        Task<HttpResponseMessage> sending;
        Task<byte[]> reading;
        bool finished;

        public string url { get; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method, HttpContent content = null) { this.url = url; this.method = method; this.content = content; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST", new FormUrlEncodedContent(form.fields));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try { sending = client.SendAsync(new HttpRequestMessage(new HttpMethod(method), url) { Content = content }); }
            catch (Exception e) { sending = Task.FromException<HttpResponseMessage>(e); }
            return new UnityWebRequestAsyncOperation { request = this };
        }

        // Checked from the main thread: the answer is taken in once the transfer has ended.
        public bool isDone
        {
            // Here result, error and responseCode change only when isDone is read, because this
            // getter takes in the response; in Unity they update by themselves when the transfer
            // ends.
            get
            {
                if (finished) return true;
                if (sending == null || !sending.IsCompleted) return false;
                if (sending.IsFaulted || sending.IsCanceled) return Finish(Result.ConnectionError, (sending.Exception?.GetBaseException().Message) ?? "Request timeout");
                reading ??= sending.Result.Content.ReadAsByteArrayAsync();
                if (!reading.IsCompleted) return false;
                var response = sending.Result;
                responseCode = (long)response.StatusCode;
                if (reading.IsFaulted) return Finish(Result.ConnectionError, reading.Exception?.GetBaseException().Message);
                downloadHandler?.Received(reading.Result);
                return response.IsSuccessStatusCode ? Finish(Result.Success, null) : Finish(Result.ProtocolError, "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase);
            }
        }

        bool Finish(Result outcome, string message)
        {
            result = outcome;
            error = message;
            finished = true;
            return true;
        }

        public void Dispose() => content?.Dispose();
    }
}
