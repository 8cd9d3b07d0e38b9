using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LoopbackHttp
{
    /// <summary>
    /// A request as the test server received it.
    /// </summary>
    public class RecordedRequest
    {
        public string Method;
        public string Path;
        public NameValueCollection Query;
        public NameValueCollection Headers;
        public byte[] Body;
        public string BodyText { get { return Encoding.UTF8.GetString(Body); } }
    }

    /// <summary>
    /// The answer the test's handler gives to one request.
    /// </summary>
    public class Reply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Reply Json(string json, int status = 200)
        {
            return new Reply { Status = status, Body = Encoding.UTF8.GetBytes(json) };
        }
    }

    /// <summary>
    /// HTTP server on 127.0.0.1 and a free port; it records every request and answers from the
    /// test's handler.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Thread thread;
        private readonly List<RecordedRequest> requests = new List<RecordedRequest>();

        public string BaseUrl { get; private set; }
        public Func<RecordedRequest, Reply> Handler { get; set; }

        public LoopbackServer(Func<RecordedRequest, Reply> handler = null)
        {
            Handler = handler;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public List<RecordedRequest> Requests
        {
            get { lock (requests) { return new List<RecordedRequest>(requests); } }
        }

        public void Clear()
        {
            lock (requests) { requests.Clear(); }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var recorded = new RecordedRequest
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Query = context.Request.QueryString,
                    Headers = context.Request.Headers,
                    Body = body.ToArray()
                };
                lock (requests) { requests.Add(recorded); }

                Reply reply;
                try
                {
                    reply = Handler != null ? Handler(recorded) : new Reply { Status = 404 };
                }
                catch (Exception ex)
                {
                    reply = new Reply { Status = 500, ContentType = "text/plain", Body = Encoding.UTF8.GetBytes(ex.ToString()) };
                }

                try
                {
                    context.Response.StatusCode = reply.Status;
                    context.Response.ContentType = reply.ContentType;
                    foreach (var header in reply.Headers)
                    {
                        context.Response.Headers[header.Key] = header.Value;
                    }
                    context.Response.ContentLength64 = reply.Body.Length;
                    context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                    context.Response.OutputStream.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
