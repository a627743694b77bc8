// Stand-in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture, DownloadHandler,
// DownloadHandlerTexture) and UnityEngine.WWW, a plain stand-in: requests are real, made through
// HttpClient (10 s timeout; file:// URLs read the file). A coroutine that yields the request waits
// until it completes; with no network it fails with an error and the caller's failure path runs.
// Downloaded images are read for their size only (PNG/JPEG header); their pixels are not decoded.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    internal sealed class WebResponse
    {
        public long code;
        public byte[] data;
        public string error;
        public UnityWebRequest.Result result;
    }

    internal static class WebFetch
    {
        /// <summary>
        /// The 10 s limit is fixed for every request. UnityWebRequest has no timeout unless one is
        /// set, and this stub offers no way to set one.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public static Task<WebResponse> Get(string url) => Task.Run(async () =>
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri))
                return Fail(UnityWebRequest.Result.ConnectionError, "Malformed URL");
            try
            {
                if (uri.IsFile)
                    return File.Exists(uri.LocalPath)
                        ? new WebResponse { code = 200, data = await File.ReadAllBytesAsync(uri.LocalPath), result = UnityWebRequest.Result.Success }
                        : Fail(UnityWebRequest.Result.ConnectionError, "Cannot connect to destination host");
                using var response = await client.GetAsync(uri);
                var answer = new WebResponse { code = (long)response.StatusCode, data = await response.Content.ReadAsByteArrayAsync() };
                if (response.IsSuccessStatusCode) answer.result = UnityWebRequest.Result.Success;
                else
                {
                    answer.result = UnityWebRequest.Result.ProtocolError;
                    answer.error = $"HTTP/1.1 {answer.code} {response.ReasonPhrase}";
                }
                return answer;
            }
            catch (TaskCanceledException) { return Fail(UnityWebRequest.Result.ConnectionError, "Request timeout"); }
            catch (Exception e) { return Fail(UnityWebRequest.Result.ConnectionError, "Cannot connect to destination host: " + e.Message); }
        });

        static WebResponse Fail(UnityWebRequest.Result result, string error) => new WebResponse { result = result, error = error, data = new byte[0] };
    }

    public class DownloadHandler
    {
        byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

        /// <summary>Takes the received body; returns an error when the handler cannot use it.</summary>
        internal virtual string Receive(byte[] body)
        {
            bytes = body;
            return null;
        }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override string Receive(byte[] body)
        {
            base.Receive(body);
            if (!ImageSize(body, out int width, out int height)) return "Failed to decode the downloaded image";
            texture = new Texture2D(width, height);
            return null;
        }

        static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return width > 0 && height > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int i = 2; i + 8 < b.Length;)
            {
                if (b[i] != 0xFF) return false;
                int marker = b[i + 1], length = b[i + 2] << 8 | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return width > 0 && height > 0;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    /// <summary>What SendWebRequest returns: a yield instruction that waits for the request.</summary>
    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public bool isDone => webRequest.isDone;
        public override bool keepWaiting => !isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        Task<WebResponse> task;
        WebResponse response;

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandlerBuffer());

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call reuses the first task instead of throwing, as Unity does for a request
            // already sent.
            task ??= WebFetch.Get(url);
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>The finished response, handed to the download handler on first sight (main thread).</summary>
        WebResponse Response
        {
            get
            {
                // The body reaches the download handler only when isDone, result or error is first
                // read after the task ends, so handler data and texture stay null until then. A
                // decode failure turns only a Success into DataProcessingError; an HTTP or
                // connection error keeps its own result and message.
                if (response != null || task == null || !task.IsCompleted) return response;
                response = task.Result;
                string handlerError = downloadHandler?.Receive(response.data);
                if (handlerError != null && response.result == Result.Success)
                {
                    response.result = Result.DataProcessingError;
                    response.error = handlerError;
                }
                return response;
            }
        }

        public bool isDone => Response != null;
        public Result result => Response?.result ?? Result.InProgress;
        public string error => Response?.error;
        public bool isNetworkError => result == Result.ConnectionError || result == Result.DataProcessingError;
        public bool isHttpError => result == Result.ProtocolError;
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }
}

namespace UnityEngine
{
    /// <summary>The old download API: starts at construction; yield it in a coroutine to wait.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url)
        {
            request = UnityWebRequest.Get(url);
            request.SendWebRequest();
        }

        public bool isDone => request.isDone;
        public override bool keepWaiting => !isDone;
        public string error => request.error;
        public string text => isDone ? request.downloadHandler.text ?? "" : "";
        public byte[] bytes => isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0];
        public void Dispose() { }
    }
}
