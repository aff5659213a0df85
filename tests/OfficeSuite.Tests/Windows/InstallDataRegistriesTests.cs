using System;
using Microsoft.Win32;
using OfficeSuite.Tests.BrivoVia;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core;
using QuareFen.Windows.Registries;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    /// <summary>
    /// A desktop install's data, which its installer writes under the product's write-once key, read
    /// as the suite reads it.
    /// </summary>
    [Collection(nameof(AccountServiceInstanceTests))]
    public class InstallDataRegistriesTests
    {
        private readonly string product = "OfficeSuiteTests" + Guid.NewGuid().ToString("N");

        private string InstallDataKey => $@"Software\QuareFen\{product}\NeverOverwritables";

        private DesktopInstallDataRegistries Create() =>
            new DesktopInstallDataRegistries(new ProductRegistryPair(product, string.Empty), new DefaultAnalyticsConfiguration("DraraTor"), new RecordingLogger());

        [Fact]
        public void TheInstallersAnalyticsIdLosesTheCookiesVersionPrefixAndIsStoredWithout()
        {
            RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, InstallDataKey, "_ga", "GA1.1.1234567890.1700000000");

            Assert.True(Create().TryReadInstallerAnalyticsId(out string id));
            Assert.Equal("1234567890.1700000000", id);
            Assert.True(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, InstallDataKey, "_ga", out string stored));
            Assert.Equal("1234567890.1700000000", stored);
        }

        [Fact]
        public void WithoutInstallDataThereIsNoAnalyticsIdAndTheUpdateChannelIsRelease()
        {
            var registries = Create();

            Assert.False(registries.TryReadInstallerAnalyticsId(out _));
            Assert.Equal(UpdateChannel.Release, registries.GetUpdateChannel());

            Assert.True(registries.TryWriteUpdateChannel(UpdateChannel.Beta));
            Assert.Equal(UpdateChannel.Beta, Create().GetUpdateChannel());
        }
    }
}
