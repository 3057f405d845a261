// Stand-in for the wfHttps HTTP library: real HTTP requests handed on to System.Net.Http.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace wfHttps
{
    public class wfHttpsResponse
    {
        public HttpStatusCode StatusCode { get; private set; }
        public string Text { get; private set; }
        public byte[] Bytes { get; private set; }

        public wfHttpsResponse(HttpStatusCode statusCode, byte[] bytes)
        {
            StatusCode = statusCode;
            Bytes = bytes;
            Text = bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }
    }

    public class wfHttpsException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }
        /// <summary>The numeric status as text, such as "404"; "0" when no answer came.</summary>
        public string Description { get; private set; }
        public wfHttpsResponse Response { get; private set; }

        public wfHttpsException(string message, wfHttpsResponse response)
            : base(message)
        {
            Response = response ?? new wfHttpsResponse(0, null);
            StatusCode = Response.StatusCode;
            Description = ((int)StatusCode).ToString();
        }
    }

    public static class wfHttpsRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static int defaultTimeout = 30000;

        public static void SetDefaultTimeout(int milliseconds)
        {
            defaultTimeout = milliseconds;
        }

        /// <summary>
        /// Sends a request in the background. The answer is handed to onSuccess (2xx) or onError (any other status,
        /// a failed connection or a time-out) through the caller's SynchronizationContext, as the engine's main thread would.
        /// </summary>
        public static void Send(string method, string url, Dictionary<string, string> headers, byte[] body, string contentType,
            Action<wfHttpsResponse> onSuccess, Action<wfHttpsException> onError)
        {
            var cancel = new CancellationTokenSource(defaultTimeout);
            Task<HttpResponseMessage> sending;
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                if (headers != null)
                {
                    foreach (var header in headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                sending = client.SendAsync(request, cancel.Token);
            }
            catch (Exception e)
            {
                // A request that can't even be sent (such as one to an empty host) fails like any other.
                sending = Task.FromException<HttpResponseMessage>(e);
            }
            SynchronizationContext context = SynchronizationContext.Current;
            sending.ContinueWith(task =>
            {
                Action deliver;
                if (task.IsFaulted || task.IsCanceled)
                {
                    Exception cause = task.Exception != null ? task.Exception.GetBaseException() : new TimeoutException(url);
                    deliver = () => { if (onError != null) onError(new wfHttpsException(cause.Message, null)); };
                }
                else
                {
                    HttpResponseMessage message = task.Result;
                    var response = new wfHttpsResponse(message.StatusCode, message.Content.ReadAsByteArrayAsync().Result);
                    if (message.IsSuccessStatusCode)
                        deliver = () => { if (onSuccess != null) onSuccess(response); };
                    else
                        deliver = () => { if (onError != null) onError(new wfHttpsException(method + " " + url + ": " + (int)message.StatusCode, response)); };
                }
                cancel.Dispose();
                if (context != null) context.Post(_ => deliver(), null);
                else deliver();
            });
        }
    }
}
