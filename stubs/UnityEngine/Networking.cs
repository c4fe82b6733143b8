// Stand-in for the game engine's web requests (UnityEngine.Networking), handed on to HttpClient:
// result Success for 2xx, ProtocolError for another HTTP answer, ConnectionError when nothing
// answers. Usable from a coroutine (yield the send) and by polling isDone.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            _fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""))));
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// Every request shares this client, which has a fixed 30 second timeout, unlike Unity,
        /// whose request timeout defaults to 0, meaning none; when the timeout fires, the catch
        /// below sets ConnectionError.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private volatile bool _done;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public bool isDone => _done;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST")
        {
            uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" },
            downloadHandler = new DownloadHandlerBuffer()
        };

        /// <summary>Releases the handlers and their buffers; nothing native is held here.</summary>
        public void Dispose()
        {
            uploadHandler = null;
            downloadHandler = null;
        }

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(SendAsync);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        private async Task SendAsync()
        {
            try
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    var type = _headers.TryGetValue("Content-Type", out var t) ? t : uploadHandler.contentType ?? "application/octet-stream";
                    message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                }
                foreach (var header in _headers.Where(h => h.Key != "Content-Type"))
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using var response = await client.SendAsync(message).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (downloadHandler != null) downloadHandler.data = body;
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
            }
            catch (Exception)
            {
                result = Result.ConnectionError;
            }
            _done = true;
        }
    }
}
