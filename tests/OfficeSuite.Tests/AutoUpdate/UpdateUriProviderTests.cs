using System;
using System.Threading.Tasks;
using System.Web;
using QuareFen.Configuration;
using QuareFen.Windows;
using QuareFen.Windows.ABTests;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    public class UpdateUriProviderTests
    {
        private sealed class Configuration : ITestConfiguration
        {
            private readonly string updateChannel;

            public Configuration(string updateChannel) => this.updateChannel = updateChannel;

            public bool TryReadValue<T>(string key, out T value)
            {
                value = default;
                if (key != "UpdateChannel" || updateChannel == null)
                {
                    return false;
                }

                value = (T)(object)updateChannel;
                return true;
            }

            public bool TryReadValue<T>(string key, IValueConverter<T> valueConverter, out T value)
            {
                value = default;
                return false;
            }
        }

        private sealed class Install : IUpdateChannelTypeProvider, IClientVersionProvider, IPermileProvider
        {
            public UpdateChannelType Channel;
            public int Permile;

            public UpdateChannelType GetUpdateChannelType() => Channel;

            public Version GetClientVersion() => new Version(5, 1, 2, 0);

            public int Provide(int timeoutMs = 1000) => Permile;

            public Task<int> ProvideAsync() => Task.FromResult(Permile);

            public Task<int> ProvideAsync(int timeoutMs) => Task.FromResult(Permile);
        }

        private static Uri UpdateUri(string environment, Install install, string applicationName = "Sheets") =>
            new UpdateUriProvider(new Configuration(environment), install, install, install).GetUpdateUri(applicationName);

        // A release install asks the stable service for its application's package, with its version; a bucket
        // outside 0-999 is left out, and no beta flag is sent.
        [Fact]
        public void ReleaseInstallAsksTheStableServiceForItsPackage()
        {
            var uri = UpdateUri(null, new Install { Channel = UpdateChannelType.Release, Permile = 1000 });

            Assert.Equal("https://applications.updates.example/api/v1/installs/Sheets/package.appinstaller", uri.GetLeftPart(UriPartial.Path));
            var query = HttpUtility.ParseQueryString(uri.Query);
            Assert.Equal("5.1.2.0", query["client_version"]);
            Assert.Null(query["beta"]);
            Assert.Null(query["permile"]);
        }

        [Fact]
        public void BetaInstallOnTheTestServiceSendsItsFlagAndBucket()
        {
            var uri = UpdateUri("test", new Install { Channel = UpdateChannelType.Beta, Permile = 999 });

            Assert.StartsWith("https://test.applications.updates.example/api/v1/installs/Sheets/", uri.AbsoluteUri);
            var query = HttpUtility.ParseQueryString(uri.Query);
            Assert.Equal("true", query["beta"]);
            Assert.Equal("999", query["permile"]);
        }

        [Fact]
        public void UpdateUriWithoutApplicationNameIsRefused()
        {
            Assert.Throws<ArgumentNullException>(() => UpdateUri(null, new Install { Channel = UpdateChannelType.Release }, ""));
        }
    }
}
