/*
 * Runs one OAuth authorization-code round trip through the system browser and a loopback listener.
 * The private ReceiveCodeAsync starts an HttpServer and uses its prefix as the redirect URI. It
 * adds a random state to the flow's authorization request, opens the URL with the shell, then
 * waits for the redirect. A CORS preflight request that arrives first is answered, and a second
 * request is awaited. The two public overloads differ only in how the reply page is chosen. The
 * code is returned together with the redirect URI, so a caller can send that same URI with the
 * code.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using QuareFen.Authorization.Data;
using QuareFen.Authorization.Responses;
using QuareFen.Authorization.Server;

namespace QuareFen.Authorization.BrivoViaApi
{
    public class AuthorizationFlowExchangeCodeReceiver
    {
        private const string TAG = nameof(AuthorizationFlowExchangeCodeReceiver);

        /// <summary>
        /// The flow is used here only to build the authorization request URL.
        /// </summary>
        private readonly AuthorizationCodeFlow flow;

        public AuthorizationFlowExchangeCodeReceiver(AuthorizationCodeFlow codeFlow)
        {
            flow = codeFlow;
        }

        public Task<AutorizationResult> ReceiveCodeAsync(
            CancellationToken cancellationToken,
            string responseMessage)
        {
            // The fixed message is sent whether or not the redirect held a code, because the flag
            // is ignored.
            return ReceiveCodeAsync(cancellationToken, hasCode => responseMessage);
        }

        /// <summary>
        /// As above, with the reply page chosen by whether the redirect brought a code.
        /// </summary>
        public Task<AutorizationResult> ReceiveCodeAsync(
            CancellationToken cancellationToken,
            FormattedTemplateHttpServerResponseProvider responseProvider)
        {
            return ReceiveCodeAsync(cancellationToken, responseProvider.GetResponse);
        }

        private async Task<AutorizationResult> ReceiveCodeAsync(
            CancellationToken cancellationToken,
            Func<bool, string> responseFor)
        {
            // This is declared outside the try so that the finally block can close the listener on
            // every exit after start, including failures.
            HttpServer? server = null;

            try
            {
                server = await HttpServer.StartServerAsync(cancellationToken);
                // Closing the server on cancellation aborts the pending wait. The catch below maps
                // an ObjectDisposedException to TaskCanceledException when the token was
                // cancelled.
                using var registration = cancellationToken.Register(() =>
                {
                    server.Close();
                });

                var redirectUri = server.GetAddress();
                // The 32 random bytes become a 64-character uppercase hex state once
                // BitConverter's dashes are removed. For example, bytes 0x0A and 0xFF give "0AFF".
                var stateBytes = new byte[32];
                using (var random = RandomNumberGenerator.Create()) random.GetBytes(stateBytes);
                var state = BitConverter.ToString(stateBytes).Replace("-", string.Empty);
                var request = flow.CreateAuthorizationCodeRequest(redirectUri);
                request.State = state;
                var url = request.Build().ToString();

                // UseShellExecute lets the OS open the URL in the default browser. The call does
                // not wait for the login to finish.
                Process.Start(new ProcessStartInfo {FileName = url, UseShellExecute = true});

                var context = await server.GetContextAsync();
                // Only one preflight is absorbed before the query of the next request is read.
                if (IsPreFlightRequest(context.Request))
                {
                    SetPreFlightResponseHeaders(context.Response);
                    context.Response.Close();

                    context = await server.GetContextAsync().ConfigureAwait(false);
                }

                var queryString = context.Request.QueryString;
                var redirectResponse =
                    new AuthorizationCodeResponseUrl(queryString.AllKeys.ToDictionary(k => k, k => queryString[k]));

                using (var responseOutput = context.Response.OutputStream)
                using (var writer = new StreamWriter(responseOutput))
                {
                    // The browser gets its page before any error is thrown, so the user sees a
                    // result even when this method then fails.
                    writer.WriteLine(responseFor(!string.IsNullOrEmpty(redirectResponse.Code)));
                    writer.Flush();
                }
                // When no code is present, the provider's error fields from the same redirect are
                // wrapped into the exception.
                if (string.IsNullOrEmpty(redirectResponse.Code))
                {
                    throw new TokenResponseException(new TokenErrorResponse(redirectResponse));
                }

                // A redirect whose state differs from the one sent, compared ordinally, is
                // rejected as invalid_state even if it carries a code.
                if (!string.Equals(redirectResponse.State, state, StringComparison.Ordinal))
                {
                    throw new TokenResponseException(new TokenErrorResponse
                    {
                        Error = "invalid_state",
                        ErrorDescription = "The state returned with the authorization code does not match the request."
                    });
                }

                return new AutorizationResult(redirectResponse.Code, redirectUri);
            }
            catch (ObjectDisposedException)
            {
                // The disposal error becomes TaskCanceledException only when cancellation was
                // requested. Any other ObjectDisposedException is rethrown unchanged.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("Cancellation requested!");
                }

                throw;
            }
            finally
            {
                if (server != null)
                {
                    // The close is delayed, so this method returns before the listener is actually
                    // closed.
                    CloseListener(server);
                }
            }
        }
        
        /// <summary>
        /// A request counts as a preflight only when it is OPTIONS and carries both the Origin and
        /// Access-Control-Request-Method headers.
        /// </summary>
        private bool IsPreFlightRequest(HttpListenerRequest request)
        {
            bool isPreFlight = false;

            if (request.HttpMethod.Equals("OPTIONS", StringComparison.OrdinalIgnoreCase)
                && request.Headers["Origin"] != null                                  //if cors
                && request.Headers["Access-Control-Request-Method"] != null)           //and it is a preflight request
            {
                isPreFlight = true;
            }

            return isPreFlight;
        }

        /// <summary>
        /// These headers allow any origin, header and method, plus private-network access, so the
        /// browser can follow up with the real request to localhost.
        /// </summary>
        private void SetPreFlightResponseHeaders(HttpListenerResponse response)
        {
            response.Headers["Access-Control-Allow-Private-Network"] = "true";   //allow private network communication
            response.Headers["Access-Control-Allow-Origin"] = "*";
            response.Headers["Access-Control-Allow-Headers"] = "*";
            response.Headers["Access-Control-Allow-Methods"] = "*";
        }

        /// <summary>
        /// The delayed close runs on its own continuation task, which is not awaited.
        /// </summary>
        private void CloseListener(HttpServer listener)
        {
            // This workaround resolves a macOS-specific issue where the HTTP response 
            // needs extra time to reach the browser before the listener is closed.
            // Javascript files may not load properly without this delay.
            Task.Delay(1000).ContinueWith(t =>
            {
                listener.Close();
            });
        }
    }
}
