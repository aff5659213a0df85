using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.AIAssistant;
using OfficeSuite.AIAssistant.Implementation;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.AIAssistant
{
    public class BrivoViaAiServiceTests
    {
        private const string Streamed =
            "data: {\"engineResponse\":{\"predictions\":[{\"content\":\"Kind\"}]}}\n" +
            "\n" +
            "data: {\"engineResponse\":{\"predictions\":[{\"content\":\" regards\"}]}}\n" +
            "data: {\"engineResponse\":{\"last\":true}}\n";

        private static BrivoViaAiService Service(string url) => new BrivoViaAiService(url, "account-1", "app-1", "token-1", "device-1");

        private static async Task<List<string>> ReadAll(IAsyncEnumerable<string> tokens)
        {
            var result = new List<string>();
            await foreach (var token in tokens)
            {
                result.Add(token);
            }
            return result;
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public async Task ParaphraseAsync_PostsTheTextWithItsTemplateAndStreamsTheTokens()
        {
            using var server = new LocalHttpServer(_ => (200, Streamed));

            var tokens = await ReadAll(Service(server.Url + "ai").ParaphraseAsync("Best wishes", ParaphraseMode.Formal, "en", CancellationToken.None));

            Assert.Equal(new[] { "Kind", " regards" }, tokens);
            Assert.Equal("POST /ai {\"mode\":\"paraphrase\",\"input\":\"" + Base64("Best wishes") + "\",\"template\":\"formal\"}", server.Requests.Single());
        }

        [Fact]
        public async Task FixGrammarAsync_PostsGrammarModeWithoutTemplate()
        {
            using var server = new LocalHttpServer(_ => (200, Streamed));

            var tokens = await ReadAll(Service(server.Url).FixGrammarAsync("Kind regard", "en", CancellationToken.None));

            Assert.Equal("Kind regards", string.Concat(tokens));
            Assert.Equal("POST / {\"mode\":\"grammar\",\"input\":\"" + Base64("Kind regard") + "\",\"template\":null}", server.Requests.Single());
        }

        [Fact]
        public void CountTokens_CountsTheCl100kTokensOfTheText()
        {
            var service = Service("http://127.0.0.1:1/");

            Assert.Equal(2, service.CountTokens("hello world"));
            Assert.Equal(0, service.CountTokens(""));
        }

        [Fact]
        public async Task AnUnsuccessfulStatusIsAnHttpError()
        {
            using var server = new LocalHttpServer(_ => (503, ""));

            var ex = await Assert.ThrowsAsync<ParaphraseException>(() => ReadAll(Service(server.Url).ParaphraseAsync("text", ParaphraseMode.Standard, null, CancellationToken.None)));

            Assert.Equal(ParaphraseErrorType.HttpError, ex.ErrorType);
        }

        [Theory]
        [InlineData("{\"error\":\"rateExceeded\",\"errorMessage\":\"slow down\"}", ParaphraseErrorType.RateExceeded)]
        [InlineData("{\"error\":\"outOfTokens\"}", ParaphraseErrorType.OutOfTokens)]
        [InlineData("{\"error\":\"engineError\",\"engineResponse\":{\"predictions\":[{\"content\":\"x\"}]}}", ParaphraseErrorType.ServerError)]
        public async Task AnErrorTokenEndsTheStreamWithItsErrorType(string line, ParaphraseErrorType expected)
        {
            var ex = await Assert.ThrowsAsync<ParaphraseException>(() => ReadAll(BrivoViaAiService.HandleServerResponseStream(Response(line + "\n"))));

            Assert.Equal(expected, ex.ErrorType);
        }

        [Theory]
        [InlineData("\n\n\n\n\n\n\n\n\n\n")]
        [InlineData("{\"engineResponse\":{\"last\":false}}\n")]
        [InlineData("{\"engineResponse\":{\"predictions\":[{\"content\":\"\"}]}}\n")]
        public async Task AStalledOrMalformedStreamIsAServerError(string body)
        {
            var ex = await Assert.ThrowsAsync<ParaphraseException>(() => ReadAll(BrivoViaAiService.HandleServerResponseStream(Response(body))));

            Assert.Equal(ParaphraseErrorType.ServerError, ex.ErrorType);
        }

        [Fact]
        public async Task NineBlankLinesAreKeepAlivesAndAPlainJsonLineIsRead()
        {
            string body = new string('\n', 9) + "{\"engineResponse\":{\"predictions\":[{\"content\":\"ok\"}]}}\n";

            var tokens = await ReadAll(BrivoViaAiService.HandleServerResponseStream(Response(body)));

            Assert.Equal(new[] { "ok" }, tokens);
        }

        private static HttpResponseMessage Response(string body) => new HttpResponseMessage { Content = new StringContent(body) };
    }
}
