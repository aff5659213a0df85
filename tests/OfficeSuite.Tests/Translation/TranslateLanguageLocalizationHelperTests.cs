using System.Collections.Generic;
using System.Globalization;
using CommonServiceLocator;
using MiraLor.ViewModels.Translation;
using QuareFen.Core.Contracts.Interfaces;
using Unity;
using Unity.ServiceLocation;
using Xunit;

namespace OfficeSuite.Tests.Translation
{
    [Collection(nameof(ServiceLocator))]
    public class TranslateLanguageLocalizationHelperTests
    {
        private class Strings : IAppResourcesProvider
        {
            public Dictionary<string, string> Values = new Dictionary<string, string>();

            public CultureInfo CultureInfo { get; set; }

            public string GetString(string key) => Values[key];

            public string GetStringSafe(string key) => Values.TryGetValue(key, out var value) ? value : null;
        }

        [Fact]
        public void GetDisplayName_LooksUpBothTablesAndFallsBackToTheParentLanguage()
        {
            var strings = new Strings();
            strings.Values["OSM_Language_de"] = " ";
            strings.Values["LanguageNameLocalization_de"] = "German";
            strings.Values["OSM_Language_pt-br"] = "Portuguese (Brazil)";
            var container = new UnityContainer();
            container.RegisterInstance<IAppResourcesProvider>(strings);
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));

            Assert.Equal("Portuguese (Brazil)", TranslateLanguageLocalizationHelper.GetDisplayName("PT-BR", out var exact));
            Assert.True(exact);
            Assert.Equal("German", TranslateLanguageLocalizationHelper.GetDisplayName("de-AT", out exact));
            Assert.False(exact);
            Assert.Null(TranslateLanguageLocalizationHelper.GetDisplayName("fr", out exact));
        }
    }
}
