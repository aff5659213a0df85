using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Translation;
using OfficeSuite.Translation.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.Translation
{
    public class TranslationViewModelTests
    {
        private readonly Document document = new Document();
        private readonly Translator translator = new Translator();
        private readonly Settings settings = new Settings();
        private readonly Analytics analytics = new Analytics();

        private TranslationViewModel ViewModel() => new TranslationViewModel(document, translator, settings, analytics);

        [Fact]
        public async Task InitializeSupportedLanguages_SortsByNameOffersAutoDetectAndPreselectsTheLastTarget()
        {
            settings.DefaultDestinationLanguageId = "fr";
            var viewModel = ViewModel();

            await viewModel.InitializeSupportedLanguages("account", "token", CancellationToken.None);

            Assert.Equal("docx", translator.SourceExtension);
            Assert.Equal(new[] { "en", "fr", "de" }, viewModel.DestinationLanguages.Select(l => l.ISOCode));
            Assert.Equal(new[] { "", "en", "fr", "de" }, viewModel.SourceLanguages.Select(l => l.ISOCode));
            Assert.Same(viewModel.SourceLanguages[0], viewModel.SelectedSourceLanguage);
            Assert.Equal("fr", viewModel.SelectedDestinationLanguage.ISOCode);
            Assert.True(viewModel.CanTranslate);
        }

        [Theory]
        [InlineData(null, "de", "de")]
        [InlineData("", "en-US", "en")]
        [InlineData("pt", "en-GB", "en")]
        [InlineData(null, "pt-BR", null)]
        public async Task WithoutAKnownLastTargetTheApplicationLanguageOrItsPrefixIsPreselected(string lastTarget, string appLanguage, string expected)
        {
            settings.DefaultDestinationLanguageId = lastTarget;
            settings.ApplicationLanguageId = appLanguage;
            var viewModel = ViewModel();

            await viewModel.InitializeSupportedLanguages(null, null, CancellationToken.None);

            Assert.Equal(expected, viewModel.SelectedDestinationLanguage?.ISOCode);
            Assert.Equal(expected != null, viewModel.CanTranslate);
        }

        [Fact]
        public async Task Translate_SendsASavedCopyAndReturnsTheTranslatedFile()
        {
            var viewModel = ViewModel();
            await viewModel.InitializeSupportedLanguages("account", "token", CancellationToken.None);
            viewModel.SelectedDestinationLanguage = viewModel.DestinationLanguages.First(l => l.ISOCode == "de");
            var reported = new List<float>();
            bool succeeded = false;
            viewModel.OnTranslationSuccess += () => succeeded = true;

            var result = await viewModel.Translate("account", "token", new SyncProgress(reported), CancellationToken.None);

            Assert.Equal("Report (auto -> de).docx", result.TranslatedFileName);
            Assert.Equal(42, result.ChargedCharacters);
            Assert.Equal("de", settings.DefaultDestinationLanguageId);
            Assert.Equal(("de", ""), (translator.TargetLanguage, translator.SourceLanguage));
            Assert.Equal("copy of Report", translator.SentContent);
            Assert.Equal(".docx", translator.SentFile.Extension);
            Assert.Contains(reported, p => Math.Abs(p - 0.55f) < 1e-6);
            Assert.True(succeeded);
            Assert.Equal("clicked 120 14 False; result True  42", string.Join("; ", analytics.Events));
        }

        [Theory]
        [InlineData(true, 10, TranslationErrorReason.DocumentIsProtected, "clicked 10 -1 False")]
        [InlineData(false, 1001, TranslationErrorReason.HardWordLimitReachedError, "clicked 1001 -1 True")]
        public async Task AProtectedOrTooLongDocumentIsRefusedBeforeACopyIsSaved(bool isProtected, int words, TranslationErrorReason reason, string tracked)
        {
            document.HasProtection = isProtected;
            document.Words = words;
            var viewModel = ViewModel();

            var ex = await Assert.ThrowsAsync<TranslationErrorException>(() => viewModel.Translate("a", "t", null, CancellationToken.None));

            Assert.Equal(reason, ex.Reason);
            Assert.Equal(0, document.Saves);
            Assert.Equal(tracked, string.Join("; ", analytics.Events));
        }

        [Fact]
        public async Task ADocumentOfExactlyTheWordLimitIsTranslated()
        {
            document.Words = 1000;
            var viewModel = ViewModel();
            await viewModel.InitializeSupportedLanguages("a", "t", CancellationToken.None);

            await viewModel.Translate("a", "t", null, CancellationToken.None);

            Assert.NotNull(translator.SentFile);
        }

        [Fact]
        public async Task ACopyLargerThanTheLimitIsRefusedAndDeleted()
        {
            settings.MaxFileSizeBytes = 10;
            var viewModel = ViewModel();
            await viewModel.InitializeSupportedLanguages("a", "t", CancellationToken.None);

            var ex = await Assert.ThrowsAsync<TranslationErrorException>(() => viewModel.Translate("a", "t", null, CancellationToken.None));

            Assert.Equal(TranslationErrorReason.FileSizeTooLargeError, ex.Reason);
            Assert.Null(translator.SentFile);
            Assert.Equal("clicked 120 14 True; result False Reason: FileSizeTooLargeError, Message: File's size is 14 bytes 0", string.Join("; ", analytics.Events));
            await WaitUntilDeleted(document.SavedCopy);
        }

        [Fact]
        public async Task AServiceFailureKeepsItsReasonAndAnyOtherFailureIsAClientError()
        {
            var viewModel = ViewModel();
            await viewModel.InitializeSupportedLanguages("a", "t", CancellationToken.None);

            translator.Failure = new TranslationErrorException(TranslationErrorReason.ServerError, "engine");
            var server = await Assert.ThrowsAsync<TranslationErrorException>(() => viewModel.Translate("a", "t", null, CancellationToken.None));
            translator.Failure = new IOException("disk full");
            var client = await Assert.ThrowsAsync<TranslationErrorException>(() => viewModel.Translate("a", "t", null, CancellationToken.None));

            Assert.Equal(TranslationErrorReason.ServerError, server.Reason);
            Assert.Equal((TranslationErrorReason.ClientError, "Reason: ClientError, Message: disk full"), (client.Reason, client.Message));
        }

        private static async Task WaitUntilDeleted(FileInfo file)
        {
            for (int i = 0; i < 100 && File.Exists(file.FullName); i++)
            {
                await Task.Delay(20);
            }
            Assert.False(File.Exists(file.FullName));
        }

        private sealed class SyncProgress : IProgress<float>
        {
            private readonly List<float> values;
            public SyncProgress(List<float> values) => this.values = values;
            public void Report(float value) { lock (values) values.Add(value); }
        }

        internal sealed class Document : ITranslatableDocument
        {
            public bool HasProtection { get; set; }
            public int Words { get; set; } = 120;
            public int Saves { get; private set; }
            public FileInfo SavedCopy { get; private set; }
            public string Title => "Report";
            public string RealContentType => ".docx";
            public string DefaultContentType => ".docx";
            public Task<int> GetWordsCount() => Task.FromResult(Words);

            public Task<FileInfo> SaveCopyForTranslation(Func<FileInfo> createTempFileFn)
            {
                Saves++;
                SavedCopy = createTempFileFn();
                File.WriteAllText(SavedCopy.FullName, "copy of Report");
                SavedCopy.Refresh();
                return Task.FromResult(SavedCopy);
            }

            public Task<FileInfo> SaveCopyForExternalService(Func<FileInfo> createTempFileFn, bool validateFile) => SaveCopyForTranslation(createTempFileFn);

            public string GetTranslatedFileName(SupportedLanguage sourceLanguage, SupportedLanguage destinationLanguage) =>
                $"{Title} ({(sourceLanguage.ISOCode == "" ? "auto" : sourceLanguage.ISOCode)} -> {destinationLanguage.ISOCode}){RealContentType}";
        }

        internal sealed class Translator : ITranslator
        {
            public string SourceExtension, TargetLanguage, SourceLanguage, SentContent;
            public FileInfo SentFile;
            public Exception Failure;

            public Task<IEnumerable<SupportedLanguage>> GetSupportedDocumentLanguagesAsync(string account, string token, string sourceExtension, CancellationToken ct)
            {
                SourceExtension = sourceExtension;
                return Task.FromResult<IEnumerable<SupportedLanguage>>(new[]
                {
                    new SupportedLanguage("fr", "French"), new SupportedLanguage("de", "German"), new SupportedLanguage("en", "English"),
                });
            }

            public Task<IEnumerable<SupportedLanguage>> GetSupportedTextLanguagesAsync(CancellationToken ct) =>
                Task.FromResult<IEnumerable<SupportedLanguage>>(new[] { new SupportedLanguage("fr", "French"), new SupportedLanguage("en", "English") });

            public Task<DocumentTranslationResult> TranslateFileAsync(string account, string token, FileInfo sourceFile, FileInfo destinationFile,
                IProgress<float> progressFrom0To1, CancellationToken cancellationToken, string targetLanguageCode, string sourceLanguageCode = null)
            {
                if (Failure != null)
                {
                    throw Failure;
                }
                (SentFile, SentContent, TargetLanguage, SourceLanguage) = (sourceFile, File.ReadAllText(sourceFile.FullName), targetLanguageCode, sourceLanguageCode);
                progressFrom0To1?.Report(0.5f);
                return Task.FromResult(new DocumentTranslationResult(destinationFile, 42));
            }
        }

        internal sealed class Settings : ITranslationSettings
        {
            public string DefaultDestinationLanguageId { get; set; }
            public string ApplicationLanguageId { get; set; } = "en";
            public int MaxTranslateWords => 1000;
            public long MaxFileSizeBytes { get; set; } = 1000;
            public List<Language> ShortlistOfDestinationLanguages { get; set; } = new List<Language>();
        }

        internal sealed class Analytics : ITranslationAnalytics
        {
            public List<string> Events { get; } = new List<string>();
            public void TrackTranslateViewShown() => Events.Add("shown");
            public void TrackTranslateClicked(int wordCount, long fileSizeBytes, bool overLimit) => Events.Add($"clicked {wordCount} {fileSizeBytes} {overLimit}");
            public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters, int exceededWords, bool exceededLimit) => Events.Add($"result {success} {errorCode} {chargedCharacters}");
            public void TrackTranslateResult(bool success, string errorCode, int chargedCharacters) => Events.Add($"result {success} {errorCode} {chargedCharacters}");
        }
    }
}
