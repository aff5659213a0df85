using System.Globalization;
using CommonServiceLocator;
using MiraLor.Utils.EmailAttachment;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Localization;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using SynchronizerApp;
using Synchronizer.Localization.Resources;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Localization
{
    /// <summary>
    /// The string tables as the programs join them: their resource managers registered through AddLocalizations.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class StringTablesTests
    {
        [Fact]
        public void LanguageChangeThroughTheResourcesProviderSetsEveryTablesCulture()
        {
            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddLocalizations(new IResourceManager[] { new SharedResourceManager(), new InternationalResourceManager(), new DriveResourceManager() });
            var provider = scope.BuildServiceProvider().GetService<IAppResourcesProvider>();
            try
            {
                provider.CultureInfo = new CultureInfo("de-DE");

                Assert.Equal("de-DE", SharedStrings.Culture.Name);
                Assert.Equal("de-DE", InternationalStrings.Culture.Name);
                Assert.Equal("de-DE", DriveStrings.Culture.Name);
                // No German table ships: the lookup falls back to the neutral one.
                Assert.Equal("No", provider.GetString(nameof(SharedStrings.GeneralDialog_No)));
                Assert.Null(provider.GetStringSafe("NoSuchKey"));
            }
            finally
            {
                provider.CultureInfo = null;
            }
        }

        [Fact]
        public void SharedLinkMessageTakesItsArguments()
        {
            var body = new ShareMessageBodyProvider().GetSharedLinkMessageBody("https://example.org/s/1", "Ann", "Report.docx", false);

            Assert.Equal(string.Format(SharedStrings.SendLinkBody, "Ann", "Report.docx", "https://example.org/s/1"), body);
            Assert.Matches("Ann.*Report.docx.*https://example.org/s/1", body);
        }
    }
}
