using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BrivoViaServer;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.QuareFen;
using OfficeSuite.Translation;
using Xunit;

namespace OfficeSuite.Tests.Translation
{
    // The document translation as the programs register it: BrivoViaTranslator on the applications API's client.
    public class BrivoViaTranslatorTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public BrivoViaTranslatorTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private static BrivoViaTranslator Translator(string url) =>
            new BrivoViaTranslator(new EldaNixsApi("app", "device", url), new global::Synchronizer.Drive.HttpFileTransfer(new RecordingLogger(), new HttpRequestHeaderUserAgent("OfficeSuite", "1.0")));

        private Task<DocumentTranslationResult> Translate(BrivoViaTranslator translator, FileInfo destination)
        {
            var source = new FileInfo(Path.Combine(folder, "letter.docx"));
            File.WriteAllText(source.FullName, "Hallo");
            return translator.TranslateFileAsync(null, null, source, destination, new Progress<float>(), CancellationToken.None, "en");
        }

        [Fact]
        public async Task ADocumentIsUploadedTranslatedAndDownloadedWithTheCharactersCharged()
        {
            LocalHttpServer server = null;
            server = new LocalHttpServer(request =>
                request.Contains("/documents/create-request") ? (200, "{\"taskId\":\"t1\",\"status\":\"awaitingSourceFile\",\"uploadUrl\":\"" + server.Url + "upload\"}")
                : request.StartsWith("POST /upload") ? (200, "")
                : request.Contains("/documents/file-uploaded?processId=t1") ? (200, "{\"taskId\":\"t1\",\"status\":\"working\"}")
                : request.Contains("/documents/get-status?processId=t1") ? (200, "{\"taskId\":\"t1\",\"status\":\"finished\",\"downloadUrl\":\"" + server.Url + "result\",\"characterCharged\":5}")
                : request.StartsWith("GET /result") ? (200, "Hello")
                : (404, ""));
            using (server)
            {
                var destination = new FileInfo(Path.Combine(folder, "letter.en.docx"));

                DocumentTranslationResult result = await Translate(Translator(server.Url), destination);

                Assert.Equal("Hello", File.ReadAllText(destination.FullName));
                Assert.Equal(5, result.ChargedCharacters);
                Assert.Contains(server.Requests, r => r.StartsWith("POST /upload") && r.EndsWith("Hallo"));
            }
        }

        [Fact]
        public async Task WithNoSessionTheAccountServersErrorEndsTheTranslation()
        {
            using var server = new AccountServiceStandIn();
            var destination = new FileInfo(Path.Combine(folder, "letter.en.docx"));

            var error = await Assert.ThrowsAsync<ServerErrorException>(() => Translate(Translator(server.Url), destination));

            Assert.Equal("invalidToken", error.ServerError.Error);
            Assert.False(destination.Exists);
        }

        [Fact]
        public async Task TheServicesErrorCodeStaysWithTheErrorAndOnlyARetryableFailureIsTransient()
        {
            using var server = new LocalHttpServer(request => request.Contains("/documents/create-request")
                ? (200, request.Contains("\"targetLang\":\"de\"")
                    ? "{\"taskId\":\"t1\",\"status\":\"error\",\"error\":\"rateExceeded\",\"errorText\":\"busy\"}"
                    : "{\"taskId\":\"t1\",\"status\":\"error\",\"error\":\"fairUsageQuotaExceeded\",\"errorText\":\"quota\"}")
                : (404, ""));
            var destination = new FileInfo(Path.Combine(folder, "letter.en.docx"));

            var quota = await Assert.ThrowsAsync<TranslationErrorException>(() => Translate(Translator(server.Url), destination));
            var source = new FileInfo(Path.Combine(folder, "letter.docx"));
            var busy = await Assert.ThrowsAsync<TranslationErrorException>(() => Translator(server.Url).TranslateFileAsync(
                null, null, source, destination, new Progress<float>(), CancellationToken.None, "de"));
            // The document view model hands on any other failure as its inner exception.
            Exception unreachable = await Record.ExceptionAsync(() => Translate(Translator("http://127.0.0.1:1/"), destination));

            Assert.Equal(TranslationErrorReason.ServerError, quota.Reason);
            Assert.Equal(OfficeSuite.BrivoVia.Data.Translation.TranslationError.FairUsageQuotaExceeded, quota.ServerError);
            Assert.False(TranslationFailure.IsTransient(quota));
            Assert.True(TranslationFailure.IsTransient(busy));
            Assert.True(TranslationFailure.IsTransient(new TranslationErrorException(TranslationErrorReason.Other, unreachable)));
            Assert.False(TranslationFailure.IsTransient(new TranslationErrorException(TranslationErrorReason.DocumentExceedsTheFileSizeLimit, "large")));
        }

        [Fact]
        public async Task AServiceThatCannotBeReachedIsReportedAsUnavailable()
        {
            await Assert.ThrowsAsync<ServerUnavailableException>(() => new EldaNixsApi("app", "device", "http://127.0.0.1:1").GetStatus("t1", CancellationToken.None));
        }
    }
}
