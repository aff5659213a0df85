using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Organizer.Common.Services;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Translation;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Core
{
    /// <summary>
    /// A message's text translated through the translation service that 071's registration gives: the
    /// cloud service (here one that upper-cases and records its requests) takes them within its limits.
    /// </summary>
    [Collection("ServiceLocator")]
    public class TranslationServiceTests
    {
        private sealed class RecordingCloudService : IClouldTranslationService
        {
            public List<IReadOnlyList<string>> Requests { get; } = new List<IReadOnlyList<string>>();

            public int MaxCharacters => 10;

            public int MaxArrayElements => 3;

            public Task<IReadOnlyList<string>> MakeTranslateRequest(string fromLanguage, string toLanguage, IReadOnlyList<string> textToTranslate, bool isHtml, CancellationToken cancellationToken)
            {
                Requests.Add(textToTranslate.ToList());
                return Task.FromResult<IReadOnlyList<string>>(textToTranslate.Select(text => text.ToUpperInvariant()).ToList());
            }

            public Task<IReadOnlyList<global::QuareFen.Translation.Language>> SupportedLanguages(string langCode, CancellationToken cancellationToken) =>
                Task.FromResult<IReadOnlyList<global::QuareFen.Translation.Language>>(new[] { new global::QuareFen.Translation.Language("de", "German") });
        }

        [Fact]
        public void PlainTexts_GoInRequestsWithinTheServiceLimits_AndComeBackInOrder()
        {
            var cloud = new RecordingCloudService();
            var scope = ServiceScope.CreateApplicationScope();
            scope.AddOrganizerCoreApplicationServices();
            scope.Services.AddSingleton<IClouldTranslationService>(cloud);
            using var container = scope.BuildContainer();
            var translation = container.ServiceProvider.GetService<ITranslationService>();

            var texts = new[] { "a", "b", "c", "d", "hello", "world!", "a long paragraph" };
            var translated = translation.TranslatePlainText("en", "de", texts, CancellationToken.None).Result;

            Assert.Equal(texts.Select(text => text.ToUpperInvariant()), translated);
            // Three elements at most, ten characters at most, and a longer text alone.
            Assert.Equal(new[] { "a,b,c", "d,hello", "world!", "a long paragraph" }, cloud.Requests.Select(request => string.Join(",", request)));
            Assert.Equal(new Language("de"), translation.SupportedLanguages("en", CancellationToken.None).Result.Single());
        }
    }
}
