// Stand-in for the account service's server (BrivoVia): an outside service, not rebuilt. It listens on
// 127.0.0.1, on a port of its own, and holds no account: every call that names an identity (sign-in,
// sign-up, password reset, code exchange) is answered with the service's error "identityNotFound", and
// every other call (the applications API's translations too, in that API's own error form) with "invalidToken",
// as no session exists. The client is pointed at it through its API address, so the user stays signed out
// and free.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace BrivoViaServer
{
    public sealed class AccountServiceStandIn : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        public AccountServiceStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>
        /// The API address to give the client.
        /// </summary>
        public string Url { get; }

        public void Dispose() => listener.Close();

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }

                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                string path = Field(form, "path");
                string code = path == "auth" || path == "connect" ? "identityNotFound" : "invalidToken";
                // The applications API (translations, under /translate) answers in its own error form.
                byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath.Contains("/translate/")
                    ? "{\"error\":\"" + code + "\",\"message\":\"No session exists.\"}"
                    : "{\"code\":\"" + code + "\"}");
                context.Response.ContentType = "application/json";
                context.Response.KeepAlive = false;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private static string Field(string form, string name)
        {
            foreach (string pair in form.Split('&'))
            {
                string[] parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && WebUtility.UrlDecode(parts[0]) == name)
                    return WebUtility.UrlDecode(parts[1]);
            }
            return null;
        }
    }
}
