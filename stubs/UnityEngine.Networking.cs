/*
 * Stand-in for UnityWebRequest (UnityEngine.Networking): real HTTP through HttpClient. As in Unity, the
 * answer is handed to the scripts on the main thread: the frame after the request was sent waits for
 * it, so a request costs no simulated time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        /// <summary>
        /// Requests give up after 20 seconds here, where Unity's UnityWebRequest has no timeout
        /// unless one is set.
        /// </summary>
        static readonly HttpClient mClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        readonly HttpRequestMessage mRequest;

        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        UnityWebRequest(HttpMethod method, string uri, HttpContent content = null)
        {
            mRequest = new HttpRequestMessage(method, uri) { Content = content };
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(HttpMethod.Get, uri);
        }

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            return new UnityWebRequest(HttpMethod.Post, uri, new FormUrlEncodedContent(formFields));
        }

        public static string EscapeURL(string s)
        {
            // Spaces become %20 here; Unity's EscapeURL writes them as '+'.
            return Uri.EscapeDataString(s ?? "");
        }

        public void SetRequestHeader(string name, string value)
        {
            mRequest.Headers.TryAddWithoutValidation(name, value ?? "");
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            var task = Task.Run(async () =>
            {
                try
                {
                    var response = await mClient.SendAsync(mRequest);
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                    result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                    error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e)
                {
                    result = Result.ConnectionError;
                    error = e.Message;
                }
            });
            Player.PendingWork.Add(() =>
            {
                task.Wait();
                op.Finish();
                return true;
            });
            return op;
        }

        public void Dispose()
        {
            mRequest.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            // Gives a blank texture and ignores the downloaded bytes, while Unity decodes the
            // downloaded image into the texture.
            return new Texture2D();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            var request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
