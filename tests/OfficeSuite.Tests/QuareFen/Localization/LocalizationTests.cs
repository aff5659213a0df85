using System.Collections.Generic;
using OfficeSuite.Localization;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Localization
{
    public class LocalizationTests
    {
        private static readonly Dictionary<string, string> german = new Dictionary<string, string>
        {
            { "Save", "Speichern" },
            { "PagesOf", "Seite {0} von {1}" },
        };

        private static T WithGerman<T>(System.Func<T> action)
        {
            LocalizersRegistry.ActiveLocalizer = id => german.TryGetValue(id, out var text) ? text : id;
            try
            {
                return action();
            }
            finally
            {
                LocalizersRegistry.ActiveLocalizer = null;
            }
        }

        [Fact]
        public void KnownKeyIsTranslatedByTheActiveLocalizer()
        {
            Assert.Equal("Speichern", WithGerman(() => "Save".Localize()));
        }

        [Fact]
        public void UnknownKeyWithoutALocalizerShowsTheKey()
        {
            Assert.Equal("NoSuchKey", "NoSuchKey".Localize());
        }

        [Fact]
        public void FormattedStringUsesTheTranslationAndFallsBackWhenArgumentsAreMissing()
        {
            Assert.Equal("Seite 2 von 5", WithGerman(() => new LocalizedStringWithFormat("PagesOf", 2, 5).ToString()));
            Assert.Equal("Seite {0} von {1}", WithGerman(() => new LocalizedStringWithFormat("PagesOf", 2).ToString()));
        }

        [Theory]
        [InlineData("de-DE", 0x0407)]
        [InlineData("pt-PT", 0x0816)]
        [InlineData("xx-XX", 0)]
        [InlineData("", 0)]
        public void LanguageCodeMapsToItsLcidOrZero(string code, int lcid)
        {
            Assert.Equal(lcid, LanguageCodeToLCIDCodeMapping.GetLCIDCode(code));
        }
    }
}
