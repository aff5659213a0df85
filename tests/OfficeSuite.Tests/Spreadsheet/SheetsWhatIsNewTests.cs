using System.Threading;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.TagManager.Providers.AppLinks;
using Spreadsheet.Settings;
using Xunit;

namespace OfficeSuite.Tests.Spreadsheet
{
    public class SheetsWhatIsNewTests
    {
        private class AppLinks : IAppLinksConfigProvider
        {
            public string WhatIsNewUrl;

            public string GetAccountDashboardUrl() => null;
            public string GetTelreZoDownloadUrl() => null;
            public string GetContactSupportUrl() => null;
            public string GetWhatIsNewUrl() => WhatIsNewUrl;
        }

        [Fact]
        public async Task ALinkTheTagManagerConfiguresIsOpenedInTheBrowserWithoutAskingTheWebSite()
        {
            var links = new AppLinks { WhatIsNewUrl = "https://www.vendor.example/sheets/news" };

            var result = await new SheetsWhatIsNew(null, links, new QuareFenWebUrls()).TryGetUrl("en", CancellationToken.None);

            Assert.True(result.Succeeded);
            Assert.True(result.ShouldOpenInBrowser);
            Assert.Equal("https://www.vendor.example/sheets/news", result.Url);
        }
    }
}
