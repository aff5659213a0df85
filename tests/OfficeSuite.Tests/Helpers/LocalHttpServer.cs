using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace OfficeSuite.Tests.Helpers
{
    /// <summary>
    /// A server on 127.0.0.1 for one test: answers each request with the status and body that the
    /// test gives (a 302's body is its Location), and keeps "METHOD path body" of each request.
    /// </summary>
    public sealed class LocalHttpServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        /// <param name="url">where it listens (an address that a program's settings give); by default a free port</param>
        public LocalHttpServer(Func<string, (int Status, string Body)> respond, string contentType = "application/json", string url = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = url ?? $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    string request = $"{context.Request.HttpMethod} {context.Request.Url.PathAndQuery} {body}";
                    Requests.Enqueue(request);
                    var (status, text) = respond(request);
                    if (status == 302)
                    {
                        context.Response.RedirectLocation = text;
                    }

                    byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    context.Response.StatusCode = status;
                    // Each answer closes its connection: a kept-alive one, reused by the client after Mono's
                    // listener has let it go, leaves the next request unanswered.
                    context.Response.KeepAlive = false;
                    context.Response.ContentType = contentType;
                    context.Response.AddHeader("ETag", "\"1\"");
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public void Dispose() => listener.Close();
    }

    public sealed class TestLogger : OfficeSuite.Framework.ILogger
    {
        public void Log(OfficeSuite.Framework.LogType logtype, string message, params object[] details) { }
        public void Log(OfficeSuite.Framework.LogType logtype, string message) { }
        public void Log(string message) { }
        public void LogException(Exception ex) { }
    }
}
