/*
 * Runs a one-shot local HTTP callback: it starts an HttpServer, passes its address to the supplied
 * process starter, and waits for a single request. It answers that request with the given message
 * and returns the request's query values as an OfficeSuiteExchangeCodeResponse. Cancelling the
 * token closes the server, and an ObjectDisposedException caught while cancellation is requested
 * is reported as TaskCanceledException. In every outcome the server is closed again one second
 * later.
 */
using QuareFen.Authorization.Server;
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Authorization.BrivoViaApi
{
    public class OfficeSuiteWebSiteCodeReceiver
    {
        private const string TAG = nameof(OfficeSuiteWebSiteCodeReceiver);

        public async Task<OfficeSuiteExchangeCodeResponse> ReceiveCodeAsync
            (CancellationToken cancelationToken, string responseMessage, IProcessStarter processStarter)
        {
            HttpServer server = null;

            try
            {
                server = await HttpServer.StartServerAsync(cancelationToken);

                // The registration is disposed when the method exits, so the close-on-cancel
                // action only applies while the server is started and waiting.
                using var registration = cancelationToken.Register(() =>
                {
                    server.Close();
                });

                string callbackURL = server.GetAddress();
                processStarter.Start(callbackURL);

                HttpListenerContext context = await server.GetContextAsync();

                var queryString = context.Request.QueryString;

                using (Stream responseOutput = context.Response.OutputStream)
                {
                    using (StreamWriter writer = new StreamWriter(responseOutput))
                    {
                        writer.WriteLine(responseMessage);
                        writer.Flush();
                    }
                }

                return new OfficeSuiteExchangeCodeResponse(queryString);
            }
            catch (ObjectDisposedException)
            {
                // This tells a close caused by cancellation apart from any other disposal, which
                // is rethrown unchanged.
                if (cancelationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("Cancellation requested!");
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                CloseListener(server);
            }
        }

        private void CloseListener(HttpServer listener)
        {
            // This is not awaited, so the method returns without waiting for the delayed close.
            Task.Delay(1000).ContinueWith(t =>
            {
                listener.Close();
            });
        }
    }
}
