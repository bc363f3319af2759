// Stand-in for Unity's web requests (UnityEngine.Networking: UnityWebRequest, its download and upload handlers,
// UnityWebRequestTexture) and the legacy UnityEngine.WWW. Requests are real HTTP (HttpClient) run on a task;
// the frame loop completes them at the start of the next frame, waiting there for requests still in flight, so
// runs repeat. Only this machine is reached: a request to any other host fails as a host that cannot be
// resolved, without touching the network. file:// addresses (and plain paths) read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        const int MaxWaitMs = 10000;
        const string NoHost = "Cannot resolve destination host", NoConnection = "Cannot connect to destination host";
        // A fresh connection for each request: a server stopped between requests is never waited on through an old one.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false, ConnectCallback = ConnectLocal, PooledConnectionLifetime = TimeSpan.Zero })
        { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();

        readonly string url, method;
        readonly List<(string name, string value)> headers = new List<(string, string)>();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        Task<Reply> task;
        UnityWebRequestAsyncOperation operation;

        sealed class Reply { public long code; public string reason, failure; public byte[] body; }

        static UnityWebRequest() { Engine.BeforeFrame += Poll; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        internal string reason;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public void SetRequestHeader(string name, string value) => headers.Add((name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            operation = new UnityWebRequestAsyncOperation();
            // Off the frame loop's context, so the reply can complete while a frame waits for it.
            task = Task.Run(() => Fetch(cancel.Token));
            inFlight.Add(this);
            return operation;
        }

        /// <summary>Aborts a request still in flight; its operation completes with "Request aborted".</summary>
        public void Dispose()
        {
            if (!inFlight.Remove(this)) return;
            cancel.Cancel();
            Finish(new Reply { failure = "Request aborted" });
        }

        async Task<Reply> Fetch(CancellationToken ct)
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri)) return new Reply { failure = NoHost };
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath) ? new Reply { code = 200, body = await File.ReadAllBytesAsync(uri.LocalPath, ct) } : new Reply { failure = NoConnection };
                if (uri.Scheme != "http" && uri.Scheme != "https" || !IsLocal(uri.Host)) return new Reply { failure = NoHost };
                using var message = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler != null) message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                foreach (var (name, value) in headers)
                {
                    if (message.Headers.TryAddWithoutValidation(name, value)) continue;
                    message.Content ??= new ByteArrayContent(new byte[0]);
                    message.Content.Headers.Remove(name);
                    message.Content.Headers.TryAddWithoutValidation(name, value);
                }
                using var response = await client.SendAsync(message, ct);
                return new Reply { code = (long)response.StatusCode, reason = response.ReasonPhrase, body = await response.Content.ReadAsByteArrayAsync(ct) };
            }
            catch (Exception)
            {
                return new Reply { failure = NoConnection };
            }
        }

        static bool IsLocal(string host) =>
            host == "localhost" || IPAddress.TryParse(host.Trim('[', ']'), out var ip) && IPAddress.IsLoopback(ip);

        // Every connection, redirects included, goes through here: only this machine is reached.
        static async ValueTask<Stream> ConnectLocal(SocketsHttpConnectionContext context, CancellationToken ct)
        {
            if (!IsLocal(context.DnsEndPoint.Host)) throw new HttpRequestException(NoHost);
            var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            try { await socket.ConnectAsync(context.DnsEndPoint, ct); return new NetworkStream(socket, true); }
            catch { socket.Dispose(); throw; }
        }

        static void Poll()
        {
            if (inFlight.Count == 0) return;
            Task.WaitAll(inFlight.Select(r => (Task)r.task).ToArray(), MaxWaitMs);
            foreach (var r in inFlight.Where(r => r.task.IsCompleted).ToList())
            {
                if (!inFlight.Remove(r)) continue;
                try { r.Finish(r.task.Result); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void Finish(Reply reply)
        {
            responseCode = reply.code;
            reason = reply.reason;
            if (reply.failure != null) { result = Result.ConnectionError; error = reply.failure; }
            else
            {
                downloadHandler?.Receive(reply.body);
                result = reply.code >= 400 ? Result.ProtocolError : Result.Success;
                error = reply.code >= 400 ? "HTTP/1.1 " + reply.code + " " + reply.reason : null;
            }
            operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation() { }
    }

    public abstract class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] body) => data = body;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D texture;
        internal override void Receive(byte[] body) { data = body; texture = null; }
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).Texture();
        Texture2D Texture() => texture ??= Decode(data);

        /// <summary>A blank texture of the picture's size; 8x8 when the data is no PNG or JPEG, as in Unity.</summary>
        internal static Texture2D Decode(byte[] bytes)
        {
            var tex = new Texture2D(8, 8);
            if (!ImageConversion.LoadImage(tex, bytes)) tex.Reinitialize(8, 8);
            return tex;
        }
    }

    public abstract class UploadHandler
    {
        internal byte[] data;
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    /// <summary>The legacy download: starts at once, waits as a yield instruction until done.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;
        readonly AsyncOperation operation;

        public WWW(string url) { request = UnityWebRequest.Get(url); operation = request.SendWebRequest(); }

        public override bool keepWaiting => !operation.isDone;
        public string error => !operation.isDone ? null : request.responseCode >= 400 ? request.responseCode + " " + request.reason : request.error;
        public string text => request.downloadHandler.text;
        public byte[] bytes => request.downloadHandler.data ?? new byte[0];
        public Texture2D texture => DownloadHandlerTexture.Decode(bytes);
        public void Dispose() => request.Dispose();
    }
}
