using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.AIAssistant;
using OfficeSuite.AIAssistant;
using OfficeSuite.AIAssistant.Implementation;
using OfficeSuite.Tests.Helpers;
using Xunit;

namespace OfficeSuite.Tests.AIAssistant
{
    public class AIAssistantViewModelTests
    {
        private const string Streamed =
            "data: {\"engineResponse\":{\"predictions\":[{\"content\":\"Kind\"}]}}\n" +
            "data: {\"engineResponse\":{\"predictions\":[{\"content\":\" regards\"}]}}\n" +
            "data: {\"engineResponse\":{\"last\":true}}\n";

        private sealed class RecordingAnalytics : IAIAssistantAnalytics
        {
            public List<string> Events { get; } = new List<string>();

            public void TrackAiParaphraserClick(string language, int wordCount, int tokenCount) => Events.Add($"paraphrase {language} {wordCount} {tokenCount}");

            public void TrackAiParaphraserResult(bool success, string errorMessage, string lang) => Events.Add($"paraphrased {success} {lang}");

            public void TrackAiFixGrammarClick(string language, int wordCount, int tokenCount) => Events.Add($"fix {language} {wordCount} {tokenCount}");

            public void TrackAiFixGrammarResult(bool success, string errorMessage, string lang) => Events.Add($"fixed {success} {lang}");
        }

        private static AIAssistantViewModel ViewModel(string url, string inputText, RecordingAnalytics analytics) =>
            new AIAssistantViewModel(new BrivoViaAiService(url, "account-1", "app-1", "token-1", "device-1"), inputText, analytics, null, null);

        [Fact]
        public async Task Paraphrase_StreamsTheServicesTextIntoTheOutputAndTracksTheClickAndItsResult()
        {
            using var server = new LocalHttpServer(_ => (200, Streamed));
            var analytics = new RecordingAnalytics();
            var viewModel = ViewModel(server.Url, "Best wishes", analytics);

            await viewModel.Paraphrase(CancellationToken.None);

            Assert.Equal("Kind regards", viewModel.OutputText);
            Assert.Equal(new[] { "paraphrase unknown 2 2", "paraphrased True unknown" }, analytics.Events);
        }

        [Fact]
        public async Task AFailedFixIsTrackedAndRethrown()
        {
            using var server = new LocalHttpServer(_ => (503, ""));
            var analytics = new RecordingAnalytics();
            var viewModel = ViewModel(server.Url, "Kind regard", analytics);

            await Assert.ThrowsAsync<ParaphraseException>(() => viewModel.FixGrammar(CancellationToken.None));

            Assert.Equal("fixed False unknown", analytics.Events.Last());
        }

        [Fact]
        public void StartNeedsOneToFifteenHundredTokens()
        {
            var viewModel = ViewModel("http://127.0.0.1:1/", string.Empty, new RecordingAnalytics());
            Assert.False(viewModel.HasEnoughTokens);

            viewModel.InputText = "Best wishes";
            Assert.True(viewModel.HasEnoughTokens);
            Assert.Empty(viewModel.TokenCountLimitString);

            viewModel.InputText = string.Concat(Enumerable.Repeat(" word", 1501));
            Assert.False(viewModel.HasEnoughTokens);
            Assert.NotEmpty(viewModel.TokenCountLimitString);
        }
    }
}
