using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Localization;
using MiraLor.Settings;
using OfficeSuite.Mail.Wpf.Services;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Services;
using OfficeSuite.Settings;
using OfficeSuite.Tests.Helpers;
using Xunit;
using Language = OfficeSuite.Translation.Language;

namespace OfficeSuite.Tests.Organizer
{
    public class MailTranslationLanguagesTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "officesuite-mail-translation-" + Guid.NewGuid().ToString("N") + ".db");
        private readonly SharedSettingsRepository repository;
        private readonly TranslationSettings settings;
        private readonly Translations translations = new Translations();

        public MailTranslationLanguagesTests()
        {
            repository = new SharedSettingsRepository(file, null);
            settings = new TranslationSettings(repository, () => new LanguageSettings(repository));
        }

        public void Dispose()
        {
            repository.Dispose();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            File.Delete(file);
        }

        /// <summary>
        /// A message's translation view model shows the languages that the Organizer's translation service offers, asked
        /// once in the application's language; the default language and the shortlist are kept in the translation settings.
        /// </summary>
        [Fact]
        public async Task TheLanguagesLoadOnceFromTheTranslationService_AndTheDefaultAndShortlistAreKeptInTheSettings()
        {
            var service = new TranslationLanguagesService(translations, settings);
            var viewModel = new TranslationViewModel(new TestLogger(), service);
            await service.LoadSupportedLanguagesIfNeededAsync(CancellationToken.None);

            Assert.Equal(new[] { settings.ApplicationLanguageId }, translations.Asked);
            Assert.Equal(new[] { "de", "fr" }, viewModel.Languages.Select(l => l.TwoLetterISOLanguageName).OrderBy(c => c));
            // With nothing stored, the default is the application's language and the shortlist holds it alone.
            Assert.Equal(settings.ApplicationLanguageId, service.DefaultLanguage.TwoLetterISOLanguageName);
            Assert.Equal(new[] { settings.ApplicationLanguageId }, service.SelectedLanguages.Select(l => l.TwoLetterISOLanguageName));

            int defaultChanges = 0;
            viewModel.DefaultLanguageChanged += (s, e) => defaultChanges++;
            service.DefaultLanguage = new Language("fr", "French");
            service.DefaultLanguage = new Language("fr", "French");
            service.UpdateSelectedLanguages(new[] { new Language("de", "German"), new Language("fr", "French") });

            Assert.Equal(1, defaultChanges);
            Assert.Equal("fr", viewModel.DefaultLanguage.TwoLetterISOLanguageName);
            Assert.Equal(new[] { "de", "fr" }, viewModel.SelectedLanguages.Select(l => l.TwoLetterISOLanguageName));
            var stored = new TranslationSettings(repository, () => new LanguageSettings(repository));
            Assert.Equal("fr", stored.DefaultDestinationLanguageId);
            Assert.Equal(new[] { "de", "fr" }, stored.ShortlistOfDestinationLanguages.Select(l => l.TwoLetterISOLanguageName));
        }

        private sealed class Translations : ITranslationService
        {
            public List<string> Asked { get; } = new List<string>();

            public Task<IReadOnlyList<OfficeSuite.Organizer.Common.Services.Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken)
            {
                Asked.Add(langCode);
                return Task.FromResult<IReadOnlyList<OfficeSuite.Organizer.Common.Services.Language>>(
                    new[] { new OfficeSuite.Organizer.Common.Services.Language("fr"), new OfficeSuite.Organizer.Common.Services.Language("de") });
            }

            public Task<IReadOnlyList<string>> TranslatePlainText(string fromLanguage, string toLanguage, IReadOnlyList<string> texts, CancellationToken cancellationToken) =>
                throw new NotSupportedException();

            public Task<IReadOnlyList<string>> TranslateHtml(string fromLanguage, string toLanguage, string htmlString, CancellationToken cancellationToken) =>
                throw new NotSupportedException();
        }
    }
}
