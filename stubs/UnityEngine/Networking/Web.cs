// Stand-in for WWW/WWWForm and UnityEngine.Networking.UnityWebRequest: real HTTP through System.Net.Http, run in the
// background; the result becomes visible (isDone, text, error) when Engine.Step polls the finished task.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

        public void AddField(string pFieldName, string pValue) { mFields.Add(new KeyValuePair<string, string>(pFieldName, pValue ?? "")); }
        public void AddField(string pFieldName, int pValue) { AddField(pFieldName, pValue.ToString()); }
        internal byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }
    }

    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest mRequest;

        public WWW(string pUrl) : this(UnityWebRequest.Get(pUrl)) { }
        public WWW(string pUrl, WWWForm pForm) : this(UnityWebRequest.Post(pUrl, pForm)) { }
        WWW(UnityWebRequest pRequest)
        {
            mRequest = pRequest;
            mRequest.SendWebRequest();
        }

        public string url { get { return mRequest.url; } }
        public bool isDone { get { return mRequest.isDone; } }
        public override bool keepWaiting { get { return !mRequest.isDone; } }
        // Like Unity's WWW: null when the request succeeded, else the connection error or "<code> <reason>".
        public string error
        {
            get
            {
                if (!mRequest.isDone) return null;
                if (mRequest.isNetworkError) return mRequest.error;
                return mRequest.responseCode >= 400 ? mRequest.responseCode + " " + mRequest.mReason : null;
            }
        }
        public string text { get { return mRequest.isDone ? mRequest.downloadHandler.text : ""; } }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] mData = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(mData); } }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient sClient = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };

        internal byte[] mBody;
        internal Dictionary<string, string> mHeaders = new Dictionary<string, string>();
        internal string mReason = "";
        UnityWebRequestAsyncOperation mOperation;
        CancellationTokenSource mCancel;

        public UnityWebRequest(string pUrl, string pMethod) { url = pUrl; method = pMethod; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        /// <summary>
        /// This stub attaches a download handler to every request, even one built with the
        /// constructor. In Unity, a request made with the constructor has no download handler until
        /// one is set, while Get and Post attach one.
        /// </summary>
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isDone { get { return mOperation != null && mOperation.isDone; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }
        public bool isError { get { return isNetworkError; } }

        public static UnityWebRequest Get(string pUrl) { return new UnityWebRequest(pUrl, "GET"); }
        public static UnityWebRequest Post(string pUrl, WWWForm pForm)
        {
            var r = new UnityWebRequest(pUrl, "POST") { mBody = pForm.data };
            r.mHeaders["Content-Type"] = "application/x-www-form-urlencoded";
            return r;
        }
        public void SetRequestHeader(string pName, string pValue) { mHeaders[pName] = pValue; }

        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send here just returns the first operation, whereas Unity throws rather
            // than send the same request twice.
            if (mOperation != null) return mOperation;
            mOperation = new UnityWebRequestAsyncOperation { webRequest = this };
            mCancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            Task<Action> task = Engine.Outside(run(mCancel.Token));
            mOperation.mUpdate = () =>
            {
                if (!task.IsCompleted) return;
                task.Result();
                mOperation.finish();
            };
            Engine.sOperations.Add(mOperation);
            return mOperation;
        }
        // The HTTP exchange in the background; the returned action stores the outcome on the main thread.
        async Task<Action> run(CancellationToken pCancel)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (mBody != null) message.Content = new ByteArrayContent(mBody);
                foreach (var h in mHeaders)
                {
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                    {
                        message.Content.Headers.Remove(h.Key);
                        message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                HttpResponseMessage response = await sClient.SendAsync(message, pCancel).ConfigureAwait(false);
                byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return () =>
                {
                    responseCode = (long)response.StatusCode;
                    mReason = response.ReasonPhrase ?? "";
                    downloadHandler.mData = body;
                    bool ok = responseCode < 400;
                    result = ok ? Result.Success : Result.ProtocolError;
                    error = ok ? null : "HTTP/1.1 " + responseCode + " " + mReason;
                };
            }
            catch (Exception e)
            {
                string message = pCancel.IsCancellationRequested ? "Request timeout" : "Cannot connect to destination host";
                string detail = e is OperationCanceledException ? "" : " (" + (e.InnerException ?? e).Message + ")";
                return () =>
                {
                    result = Result.ConnectionError;
                    error = message + detail;
                };
            }
        }
        public void Dispose() { if (mCancel != null) mCancel.Dispose(); }
    }
}
