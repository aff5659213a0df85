/*
 * Wraps an HttpListener bound to a loopback /authorize/ prefix on the first free port from a fixed
 * list, used to receive a single browser redirect. A server must be started through Start,
 * StartServer or StartServerAsync before GetAddress, GetContext or GetContextAsync, which
 * otherwise throw InvalidOperationException. Close and Dispose both close the listener; Dispose
 * runs its close once and afterwards does nothing.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Logging;

namespace MiraLor.BrivoVia.LocalServer
{
    public class HttpServer : IDisposable
    {
        private const string TAG = "HttpServer";

        private const string LoopbackCallback = "http://localhost:{0}/authorize/";

        /// <summary>
        /// Tried in this order; the first port whose listener starts wins.
        /// </summary>
        private static readonly int[] RandomPorts = new[]
        {
            52635,
            52636,
            52637,
            53638,
            52639,
            48345,
            48346,
            48347,
            48348,
            48349,
        };

        private HttpListener server;
        private bool disposed;

        public static HttpServer StartServer()
        {
            var httpServer = new HttpServer();

            httpServer.Start();

            return httpServer;
        }

        /// <summary>
        /// Runs the blocking start on a pool thread; the token only prevents a start that has not
        /// yet begun.
        /// </summary>
        public static Task<HttpServer> StartServerAsync(CancellationToken cancelationToken)
        {
            return Task.Run(() =>
            {
                var httpServer = new HttpServer();

                httpServer.Start();

                return httpServer;
            }
            , cancelationToken);
        }

        public void Start()
        {
            this.server = StartCore();
        }

        public string GetAddress()
        {
            if (server == null)
            {
                throw new InvalidOperationException("Server not started yet!");
            }

            // The listener holds the single prefix added in StartCore: the localhost URL with the
            // chosen port, ending in /authorize/.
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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposed is set even when disposing is false, so any second call returns at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                CloseCore();
            }

            disposed = true;
        }

        /// <summary>
        /// Each failed attempt, e.g. a port already in use, closes its listener before the next
        /// port is tried; if all ten fail, CannotStartHttpServerException is thrown.
        /// </summary>
        private HttpListener StartCore()
        {
            foreach (var port in RandomPorts)
            {
                var httpListener = new HttpListener();

                var callback = string.Format(LoopbackCallback, port);
                try
                {
                    httpListener.Prefixes.Add(callback);

                    httpListener.Start();

                    Log.WriteDebug(TAG, "Http server started at:" + callback);

                    return httpListener;
                }
                catch (Exception)
                {
                    httpListener.Close();
                }
            }

            throw new CannotStartHttpServerException("Http cannot be started!");
        }

        private void CloseCore()
        {
            if (this.server != null)
            {
                this.server.Close();
            }
        }
    }
}
