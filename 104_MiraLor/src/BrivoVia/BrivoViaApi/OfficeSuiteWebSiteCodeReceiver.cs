/*
 * Runs a one-shot browser sign-in round trip. It starts a loopback HttpServer and opens the
 * browser at a URL built by IOfficeSuiteUrlBuilder, with the server's address as the redirect. It
 * then waits for the first incoming request, answers it with responseMessage and returns that
 * request's query values as an OfficeSuiteExchangeCodeResponse. On success or failure, a close of
 * the listener is scheduled about one second after the call ends.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using QuareFen.Logging;
using MiraLor.BrivoVia.LocalServer;
using MiraLor.OfficeSuiteUrl;
using System;
using System.Diagnostics;
using System.IO;

namespace MiraLor.BrivoVia.BrivoViaApi
{
    public class OfficeSuiteWebSiteCodeReceiver
    {
        private const string TAG = "OfficeSuiteWebSiteCodeReceiver";

        public async Task<OfficeSuiteExchangeCodeResponse> ReceiveCodeAsync(
            CancellationToken cancelationToken,
            string responseMessage,
            string triggeredBy)
        {
            HttpServer server = null;

            try
            {
                server = await HttpServer.StartServerAsync(cancelationToken);

                // Closing the server makes the pending GetContextAsync fail, which is how a cancel
                // during the wait ends it; the catch below turns that failure into
                // TaskCanceledException.
                using var registration = cancelationToken.Register(() => { server.Close(); });

                string redirectUrl = server.GetAddress();
                await StartWebBrowser(redirectUrl, triggeredBy);

                var context = await server.GetContextAsync();
                Log.WriteDebug(TAG, "Connection received.");

                var queryString = context.Request.QueryString;

                Log.WriteDebug(TAG, "Writing response.");
                using (Stream output = context.Response.OutputStream)
                using (StreamWriter writer = new StreamWriter(output))
                {
                    writer.WriteLine(responseMessage);
                    writer.Flush();
                }
                Log.WriteDebug(TAG, "Response written.");

                return new OfficeSuiteExchangeCodeResponse(queryString);
            }
            catch (ObjectDisposedException)
            {
                // An ObjectDisposedException that arrives while no cancel is pending is rethrown
                // unchanged.
                if (cancelationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("Cancellation requested!");
                }
                throw;
            }
            finally
            {
                CloseListener(server);
            }
        }

        private async Task StartWebBrowser(string redirectUrl, string triggeredBy)
        {
            var upgradeUrlBuilder = ServiceLocator.Current
                .GetInstance<IOfficeSuiteUrlBuilder>();

            var url = await upgradeUrlBuilder
                .BuildUpgradeUrl(redirectUrl, triggeredBy);

            Process.Start(url);
        }

        private void CloseListener(HttpServer listener)
        {
            //close the listener after a while
            //so that the browser can complete the loading process
            Task.Delay(1000).ContinueWith(_ =>
            {
                Log.WriteDebug(TAG, "Closing listener.");
                listener.Close();
            });
        }
    }
}
