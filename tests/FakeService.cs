/*
 * An HTTP server for tests, built on HttpListener: the constructor starts listening on one prefix,
 * and a background thread answers requests one at a time. Tests register a reply per method and
 * path with Handle or its Json, Bytes and Status shortcuts, drive the code under test, then
 * inspect what arrived through All, Requests or Single. Each request is recorded before it is
 * answered, under a lock shared with the readers; a request with no registered route gets 404 with
 * an empty body. Dispose stops the listener, which ends the serving thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The service, stood up on this machine: replies per "METHOD path" and records every request.
    /// </summary>
    internal sealed class FakeService : IDisposable
    {
        /// <summary>A port on this machine that nothing listens on.</summary>
        public static int FreePort()
        {
            // Port 0 lets the system pick a free port; the listener is stopped at once so the
            // caller can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public sealed class Request
        {
            public string Method { get; set; }
            public string Path { get; set; }
            public string Authorization { get; set; }
            public Dictionary<string, string> Headers { get; set; }
            public byte[] Body { get; set; }
            public string Text => Encoding.UTF8.GetString(Body);
            /// <summary>
            /// Parses the body anew on each access; a body that is not JSON throws here.
            /// </summary>
            public JToken Json => JToken.Parse(Text);
        }

        public sealed class Reply
        {
            public HttpStatusCode Status { get; set; } = HttpStatusCode.OK;
            public byte[] Body { get; set; } = new byte[0];
            public string ContentType { get; set; } = "application/octet-stream";

            /// <summary>
            /// The object goes through JToken.FromObject and is written without indentation, with a
            /// JSON content type.
            /// </summary>
            public static Reply Of(object json, HttpStatusCode status = HttpStatusCode.OK) => new Reply
            {
                Status = status,
                Body = Encoding.UTF8.GetBytes(JToken.FromObject(json).ToString(Newtonsoft.Json.Formatting.None)),
                ContentType = "application/json; charset=utf-8"
            };
        }

        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keys are the method, a space and the absolute path, such as "GET /status"; a second
        /// Handle for the same key replaces the first.
        /// </summary>
        private readonly Dictionary<string, Func<Request, Reply>> _routes = new Dictionary<string, Func<Request, Reply>>();
        private readonly List<Request> _requests = new List<Request>();
        private readonly Thread _thread;

        public FakeService(string prefix)
        {
            // HttpListener takes only prefixes that end with "/". Start must come before the
            // thread, whose loop exits at once if the listener is not yet listening.
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Handle(string method, string path, Func<Request, Reply> handler) => _routes[method + " " + path] = handler;
        public void Json(string method, string path, object json, HttpStatusCode status = HttpStatusCode.OK) => Handle(method, path, _ => Reply.Of(json, status));
        public void Bytes(string method, string path, byte[] body) => Handle(method, path, _ => new Reply { Body = body });
        public void Status(string method, string path, HttpStatusCode status) => Handle(method, path, _ => new Reply { Status = status });

        /// <summary>
        /// A copy taken under the lock, so callers can enumerate it while the server thread keeps
        /// adding.
        /// </summary>
        public List<Request> All { get { lock (_requests) return _requests.ToList(); } }
        public List<Request> Requests(string path) => All.Where(r => r.Path == path).ToList();
        public Request Single(string path) => Assert.Single(Requests(path));

        private void Serve()
        {
            // GetContext blocks until a request comes; when Dispose stops the listener it throws,
            // and the thread ends.
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                var request = new Request
                {
                    Method = context.Request.HttpMethod,
                    Path = context.Request.Url.AbsolutePath,
                    Authorization = context.Request.Headers["Authorization"],
                    Headers = context.Request.Headers.AllKeys.ToDictionary(k => k, k => context.Request.Headers[k]),
                    Body = body.ToArray()
                };
                lock (_requests)
                {
                    _requests.Add(request);
                }
                var reply = _routes.TryGetValue(request.Method + " " + request.Path, out var handler)
                    ? handler(request)
                    : new Reply { Status = HttpStatusCode.NotFound };
                context.Response.StatusCode = (int)reply.Status;
                context.Response.ContentType = reply.ContentType;
                // The length is set before any byte of the body is written, as HttpListener
                // requires.
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Guarded so a second Dispose does nothing.
            if (_listener.IsListening)
            {
                _listener.Stop();
                _listener.Close();
            }
        }
    }
}
