/*
 * Wraps an HttpListener bound to a localhost /authorize/ prefix on the first port from a fixed
 * list that starts successfully. Callers create it through StartServer or StartServerAsync. They
 * then read the bound address with GetAddress and wait for requests with GetContext or
 * GetContextAsync. Those three methods throw InvalidOperationException until Start has run. Close
 * and Dispose both close the listener, but only Dispose guards against repeating.
 */
using System.Linq;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;

namespace QuareFen.Authorization.Server
{
    public class HttpServer : IDisposable
    {
        private const string TAG = nameof(HttpServer);
        const string LoopbackCallback = "http://localhost:{0}/authorize/";
        /// <summary>
        /// Ports are tried in array order, and the first port whose listener starts is kept.
        /// </summary>
        static readonly int[] RandomPorts = { 52635, 52636, 52637, 53638, 52639, 48345, 48346, 48347, 48348, 48349 };

        HttpListener server;
        bool disposed;

        public static HttpServer StartServer()
        {
            var httpServer = new HttpServer();
            httpServer.Start();

            return httpServer;
        }

        /// <summary>
        /// Startup runs on a thread-pool task. The token can only prevent the task from beginning;
        /// it does not stop the port attempts once they run.
        /// </summary>
        public static Task<HttpServer> StartServerAsync(CancellationToken cancelationToken)
        {
            return Task.Run(() =>
            {
                HttpServer httpServer = new HttpServer();
                httpServer.Start();

                return httpServer;
            }, cancelationToken);
        }

        public void Start()
        {
            server = StartCore();
        }

        public string GetAddress()
        {
            if (server == null)
            {
                throw new InvalidOperationException("Server not started yet!");
            }

            // The single prefix added in StartCore, with its port and /authorize/ path, is what
            // callers use as the redirect URI.
            return server.Prefixes.First();
        }

        public Task<HttpListenerContext> GetContextAsync()
        {
            if (server == null)
            {
                throw new InvalidOperationException("Server not started yet!");
            }

            return server.GetContextAsync();
        }

        public HttpListenerContext GetContext()
        {
            if (server == null)
            {
                throw new InvalidOperationException("Server not started yet!");
            }

            return server.GetContext();
        }

        public void Close()
        {
            CloseCore();
        }

        public void Dispose(){
            Dispose(true);
            
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag stops repeated Dispose calls from closing again, while Close itself
        /// has no such guard.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposed){
                return;
            }

            if(disposing){
                CloseCore();
            }

            disposed = true;
        }

        private HttpListener StartCore()
        {
            foreach (var randomPort in RandomPorts)
            {
                // A fresh listener is created for each attempt, because a failed one is closed
                // before moving on.
                HttpListener _listener = new HttpListener();
                string _expectedCallback = string.Format(LoopbackCallback, randomPort);

                try
                {
                    _listener.Prefixes.Add(_expectedCallback);
                    _listener.Start();

                    return _listener;
                }
                catch (Exception)
                {
                    // Most probably it failed due to EACCES, try another..
                    _listener.Close();
                    continue;
                }
            }

            // This is reached only when every listed port failed to start.
            throw new CannotStartHttpServerException("Http cannot be started!");
        }

        private void CloseCore()
        {
            if (server != null)
            {
                server.Close();
            }
        }
    }
}
