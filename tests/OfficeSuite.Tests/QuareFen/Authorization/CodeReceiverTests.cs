using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Authorization.BrivoViaApi;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Authorization
{
    public class CodeReceiverTests
    {
        [Fact]
        public async Task ExchangeCodeOfTheRedirectReachesTheCallerAndTheBrowserGetsTheMessage()
        {
            var browser = new RedirectingBrowser("?xchange=abc123&account=anna%40example.com");

            OfficeSuiteExchangeCodeResponse response = await new OfficeSuiteWebSiteCodeReceiver()
                .ReceiveCodeAsync(CancellationToken.None, "You can close this window.", browser);

            Assert.Equal("abc123", response.ExchangeCode);
            Assert.Equal("anna@example.com", response.Account);
            Assert.StartsWith("http://localhost:", browser.CallbackUrl);
            Assert.Equal("You can close this window.", (await browser.Page).Trim());
        }

        [Fact]
        public async Task CancellingWhileWaitingForTheRedirectEndsTheWait()
        {
            using var cancellation = new CancellationTokenSource();
            var browser = new RedirectingBrowser(null);

            Task<OfficeSuiteExchangeCodeResponse> waiting = new OfficeSuiteWebSiteCodeReceiver()
                .ReceiveCodeAsync(cancellation.Token, "done", browser);
            cancellation.CancelAfter(200);

            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => waiting);
        }

        /// <summary>
        /// Plays the browser: the sign-in page would send it back to the callback with the query.
        /// </summary>
        private sealed class RedirectingBrowser : IProcessStarter
        {
            private readonly string query;

            public RedirectingBrowser(string query)
            {
                this.query = query;
            }

            public string CallbackUrl { get; private set; }

            public Task<string> Page { get; private set; }

            public void Start(string redirectUrl)
            {
                CallbackUrl = redirectUrl;
                if (query != null)
                {
                    Page = Task.Run(async () =>
                    {
                        using var client = new HttpClient();
                        return await client.GetStringAsync(redirectUrl + query);
                    });
                }
            }
        }
    }
}
