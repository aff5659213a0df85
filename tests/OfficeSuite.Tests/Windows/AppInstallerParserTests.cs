using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Tests.Helpers;
using QuareFen.Windows.Packages;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    public class AppInstallerParserTests
    {
        private static AppInstaller Parse(string xml) =>
            new AppInstallerParser().Parse(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

        [Fact]
        public void AnAppInstallerFileGivesItsBundleOptionalAndDependencyPackages()
        {
            AppInstaller appInstaller = Parse(@"<AppInstaller xmlns=""http://schemas.microsoft.com/appx/appinstaller/2018"" Uri=""https://updates.example/app.appinstaller"" Version=""2.3.4.0"">
  <MainBundle Name=""Suite"" Publisher=""CN=Suite"" Version=""2.3.4.0"" Uri=""https://updates.example/app.msixbundle"" />
  <OptionalPackages><Package Name=""Suite.Fonts"" Publisher=""CN=Suite"" Version=""1.0.0.0"" Uri=""https://updates.example/fonts.msix"" /></OptionalPackages>
  <Dependencies><Package Name=""Runtime"" Publisher=""CN=Runtime"" ProcessorArchitecture=""x64"" Version=""14.0.0.0"" Uri=""https://updates.example/runtime.appx"" /></Dependencies>
</AppInstaller>");

            Assert.Equal(new Version(2, 3, 4, 0), appInstaller.Version);
            Assert.Null(appInstaller.MainPackage);
            Assert.Equal("Suite", appInstaller.MainBundle.Name);
            Assert.Equal("Suite.Fonts", appInstaller.OptionalPackages.Single().Name);
            Assert.Equal("Runtime", appInstaller.DependencyPackages.Single().Name);
        }

        [Fact]
        public void AMissingUriIsRefusedAndAMissingVersionReadsAsZero()
        {
            Assert.Throws<UriFormatException>(() => Parse("<AppInstaller Version=\"1.0.0.0\" />"));
            Assert.Equal(new Version(), Parse("<AppInstaller Uri=\"https://updates.example/a\" />").Version);
        }
    }

    /// <summary>
    /// The package updater reads its feed, the .appinstaller file, from the update server (here on 127.0.0.1).
    /// </summary>
    public class AppInstallerDownloaderTests
    {
        private const string Feed = @"<AppInstaller xmlns=""http://schemas.microsoft.com/appx/appinstaller/2018"" Uri=""https://updates.example/app.appinstaller"" Version=""3.1.0.0"">
  <MainPackage Name=""Suite"" Publisher=""CN=Suite"" Version=""3.1.0.0"" Uri=""https://updates.example/app.msix"" />
</AppInstaller>";

        [Fact]
        public async Task TheFeedIsReadFromTheUpdateServer()
        {
            using (var server = new LocalHttpServer(_ => (200, Feed), "application/appinstaller"))
            {
                AppInstaller feed = await new AppInstallerDownloader("Suite-Updater/1.0").DownloadAsync(new Uri(server.Url + "app.appinstaller"), CancellationToken.None);

                Assert.Equal(new Version(3, 1, 0, 0), feed.Version);
                Assert.Equal("Suite", feed.MainPackage.Name);
                Assert.StartsWith("GET /app.appinstaller", server.Requests.Single());
            }
        }

        [Fact]
        public async Task AnAnswerOfAnotherTypeOrAFailedOneIsRefused()
        {
            using (var portal = new LocalHttpServer(_ => (200, "<html>sign in</html>"), "text/html"))
            using (var missing = new LocalHttpServer(_ => (404, ""), "application/appinstaller"))
            {
                var downloader = new AppInstallerDownloader("Suite-Updater/1.0");

                var error = await Assert.ThrowsAsync<HttpRequestException>(() => downloader.DownloadAsync(new Uri(portal.Url + "app.appinstaller"), CancellationToken.None));
                Assert.Contains("got 'text/html'", error.Message);
                await Assert.ThrowsAsync<HttpRequestException>(() => downloader.DownloadAsync(new Uri(missing.Url + "app.appinstaller"), CancellationToken.None));
            }
        }
    }
}
