// Stand-in for the Unity engine (not the engine itself): WWW and UnityWebRequest.Head doing real HTTP with System.Net.Http.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
    // The outcome of one request; built on a worker task, read on the main thread once the task is complete.
    internal sealed class HttpResult
    {
        // Unreachable hosts fail after ConnectTimeout; a server that accepts but stalls fails after Timeout.
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(5) })
        {
            // Unity's UnityWebRequest has no timeout by default (its timeout is 0). Here every
            // request from WWW and UnityWebRequest shares these fixed limits, and no timeout
            // property exists to change them.
            Timeout = TimeSpan.FromSeconds(15)
        };

        public string networkError;
        public int status;
        public string reason;
        public byte[] body = new byte[0];
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        // The network error, or for an HTTP error status the prefix, status and reason; null on success.
        public string Error(string prefix)
        {
            return networkError ?? (status >= 400 ? prefix + status + " " + reason : null);
        }

        public static Task<HttpResult> Fetch(HttpMethod method, string url)
        {
            return Task.Run(async () =>
            {
                HttpResult r = new HttpResult();
                try
                {
                    using (HttpRequestMessage request = new HttpRequestMessage(method, url))
                    using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        r.status = (int)response.StatusCode;
                        r.reason = response.ReasonPhrase;
                        foreach (var h in response.Headers)
                        {
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        }
                        foreach (var h in response.Content.Headers)
                        {
                            r.headers[h.Key] = string.Join(", ", h.Value);
                        }
                        r.body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    r.networkError = Describe(e);
                }
                return r;
            });
        }

        static string Describe(Exception e)
        {
            if (e is TaskCanceledException || e is TimeoutException)
            {
                return "Request timeout";
            }
            for (Exception inner = e; inner != null; inner = inner.InnerException)
            {
                SocketException s = inner as SocketException;
                if (s != null)
                {
                    return s.SocketErrorCode == SocketError.HostNotFound || s.SocketErrorCode == SocketError.TryAgain
                        ? "Cannot resolve destination host"
                        : "Cannot connect to destination host";
                }
            }
            return e.Message;
        }
    }

    /// <summary>
    /// Unity's AsyncOperation is a YieldInstruction that the engine waits on natively, and it
    /// exposes progress, priority, allowSceneActivation and a completed event. Here only isDone
    /// exists. Waiting works through IEnumerator, whose MoveNext stays true until the operation is
    /// done.
    /// </summary>
    public class AsyncOperation : YieldInstruction, IEnumerator
    {
        public bool isDone
        {
            get { return IsDoneNow(); }
        }

        internal virtual bool IsDoneNow()
        {
            return true;
        }

        // Waiting in a coroutine: true while not done.
        bool IEnumerator.MoveNext()
        {
            return !isDone;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        void IEnumerator.Reset()
        {
            throw new NotSupportedException();
        }
    }

    // A GET started by the constructor; `yield return www` waits until it is done (as an AsyncOperation does).
    public class WWW : AsyncOperation
    {
        readonly Task<HttpResult> task;

        public WWW(string url)
        {
            task = HttpResult.Fetch(HttpMethod.Get, url);
        }

        HttpResult result
        {
            get { return task.IsCompleted ? task.Result : null; }
        }

        internal override bool IsDoneNow()
        {
            return task.IsCompleted;
        }

        // Null while running and on success; "404 Not Found" style for HTTP errors; a message for network errors.
        public string error
        {
            get
            {
                HttpResult r = result;
                return r == null ? null : r.Error("");
            }
        }

        public string text
        {
            get
            {
                HttpResult r = result;
                if (r == null)
                {
                    return "";
                }
                string s = System.Text.Encoding.UTF8.GetString(r.body);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            HttpResult r = result;
            if (r != null)
            {
                texture.LoadImage(r.body);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        readonly string url;
        readonly HttpMethod method;
        Task<HttpResult> task;

        UnityWebRequest(string url, HttpMethod method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, HttpMethod.Head);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity throws InvalidOperationException when a request is sent a second time. Here a
            // repeat call reuses the first task and returns a new operation that watches it.
            if (task == null)
            {
                task = HttpResult.Fetch(method, url);
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        internal bool isDone
        {
            get { return task != null && task.IsCompleted; }
        }

        HttpResult result
        {
            get { return isDone ? task.Result : null; }
        }

        public bool isHttpError
        {
            get
            {
                HttpResult r = result;
                return r != null && r.networkError == null && r.status >= 400;
            }
        }

        public bool isNetworkError
        {
            get
            {
                HttpResult r = result;
                return r != null && r.networkError != null;
            }
        }

        public string error
        {
            get
            {
                HttpResult r = result;
                return r == null ? null : r.Error("HTTP/1.1 ");
            }
        }

        // The header's value, or null when it is absent or the request has not completed.
        public string GetResponseHeader(string name)
        {
            HttpResult r = result;
            string v;
            return r != null && name != null && r.headers.TryGetValue(name, out v) ? v : null;
        }

        // No native request to release here.
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            this.request = request;
        }

        internal override bool IsDoneNow()
        {
            return request.isDone;
        }
    }
}
