using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.ViewModels.Translation;
using QuareFen.BrivoVia;
using Xunit;

namespace OfficeSuite.Tests.Translation
{
    [Collection(nameof(ServiceLocator))]
    public class DocumentTranslationViewModelTests
    {
        private sealed class Users : IUserProvider
        {
            public User User { get; } = new User { Account = "account", Token = "token" };
            public string UserId => "account";
        }

        [Fact]
        public async Task Translate_OffersOnlyLanguagesAlsoTranslatableAsTextAndKeepsTheChosenTarget()
        {
            var document = new TranslationViewModelTests.Document();
            var translator = new TranslationViewModelTests.Translator();
            var settings = new TranslationViewModelTests.Settings();
            var viewModel = new DocumentTranslationViewModel(document, translator, settings,
                new TranslationViewModelTests.Analytics(), new Users(), useTextLanguagesForDocumentTranslation: true);

            Assert.Equal(new[] { "en" }, settings.ShortlistOfDestinationLanguages.Select(l => l.TwoLetterISOLanguageName));

            await viewModel.InitializeSupportedLanguages(CancellationToken.None);

            Assert.Equal(new[] { "", "en", "fr" }, viewModel.SourceLanguages.Select(l => l.ISOCode));
            Assert.Equal("en", viewModel.SelectedDestinationLanguage.ISOCode);
            viewModel.SelectedDestinationLanguage = viewModel.DestinationLanguages.Single(l => l.ISOCode == "fr");
            Assert.Equal(("fr", "fr"), (settings.DefaultDestinationLanguageId, viewModel.DefaultLanguage.TwoLetterISOLanguageName));

            var result = await viewModel.Translate("account", "token", null, CancellationToken.None, null);

            Assert.Equal(("fr", ""), (translator.TargetLanguage, translator.SourceLanguage));
            Assert.Equal("Report (auto -> fr).docx", result.TranslatedFileName);
            Assert.Equal(TranslateResult.ok, viewModel.TranslateResult);
        }
    }
}
