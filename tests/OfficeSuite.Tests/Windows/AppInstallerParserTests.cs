using System;
using System.IO;
using System.Linq;
using System.Text;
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
}
