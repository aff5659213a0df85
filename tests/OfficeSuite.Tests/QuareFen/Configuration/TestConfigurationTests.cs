using System;
using System.IO;
using System.Linq;
using System.Threading;
using QuareFen.Configuration;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using Xunit;

namespace OfficeSuite.Tests.QuareFen.Configuration
{
    public class TestConfigurationTests : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "officesuite-testconfig-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly RecordingLogger logger = new RecordingLogger();

        public void Dispose()
        {
            File.Delete(path);
        }

        private TestConfiguration Read(string xml)
        {
            if (xml != null)
            {
                File.WriteAllText(path, xml);
            }

            return new TestConfiguration(new StaticXDocumentProvider(new XDocumentLoader(logger), path));
        }

        [Fact]
        public void ValuesInTheFileOverrideTheDefaults()
        {
            var configuration = Read(
                "<Config>" +
                "<RefreshTokenInMinutes>30</RefreshTokenInMinutes>" +
                "<SupportedPdfExtraSubscriptionIds> a, ,b </SupportedPdfExtraSubscriptionIds>" +
                "<UpdateChannel>test</UpdateChannel>" +
                "<AutomationTestMode Enabled=\"true\"><EnableDialogs>true</EnableDialogs></AutomationTestMode>" +
                "</Config>");

            Assert.True(configuration.HasTestConfigFile);
            Assert.Equal(30, configuration.RefreshTokenInMinutes);
            Assert.Equal(new[] { "a", "b" }, configuration.SupportedPdfExtraSubscriptionIds);
            Assert.Equal(EnvironmentType.Test, configuration.GetEnvironmenTypeOrDefault("UpdateChannel"));
            Assert.True(configuration.AutomationTestMode.IsEnabled);
            Assert.True(configuration.AutomationTestMode.DialogsEnabled);
            Assert.False(configuration.AutomationTestMode.CalloutsEnabled);
        }

        [Fact]
        public void MissingFileGivesTheDefaults()
        {
            var configuration = Read(null);

            Assert.False(configuration.HasTestConfigFile);
            Assert.Equal(24 * 60, configuration.RefreshTokenInMinutes);
            Assert.Empty(configuration.SupportedPdfExtraSubscriptionIds);
            Assert.Equal(EnvironmentType.Production, configuration.GetEnvironmenTypeOrDefault("UpdateChannel"));
            Assert.False(configuration.AutomationTestMode.IsEnabled);
            Assert.True(configuration.AutomationTestMode.DialogsEnabled);
            Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Debug);
        }

        [Theory]
        [InlineData("-5")]
        [InlineData("0")]
        [InlineData("soon")]
        [InlineData(" ")]
        public void UnusableRefreshTokenLifetimeFallsBackToOneDay(string value)
        {
            var configuration = Read("<Config><RefreshTokenInMinutes>" + value + "</RefreshTokenInMinutes></Config>");

            Assert.Equal(24 * 60, configuration.RefreshTokenInMinutes);
        }

        [Fact]
        public void UnknownEnvironmentNameFallsBackToProduction()
        {
            var configuration = Read("<Config><UpdateChannel>Staging</UpdateChannel></Config>");

            Assert.Equal(EnvironmentType.Production, configuration.GetEnvironmenTypeOrDefault("UpdateChannel"));
        }

        [Fact]
        public void MalformedFileIsLoggedAndReadsAsEmpty()
        {
            var configuration = Read("<Config><RefreshTokenInMinutes>30</Config>");

            Assert.Equal(24 * 60, configuration.RefreshTokenInMinutes);
            Assert.Contains(logger.Entries, entry => entry.Level == LogLevel.Error);
        }

        [Fact]
        public void TagManagerOverridesKeepDocumentOrder()
        {
            var configuration = Read("<Config><TagManagerOverrideValues><b>2</b><a>1</a></TagManagerOverrideValues></Config>");

            Assert.True(configuration.TryGetTagManagerOverrideValues(out var overrides));
            Assert.Equal(new[] { "b=2", "a=1" }, overrides.Select(o => o.Key + "=" + o.Value));
        }

        [Fact]
        public void ReloadingProviderKeepsTheDocumentWithinItsInterval()
        {
            File.WriteAllText(path, "<Config><RefreshTokenInMinutes>30</RefreshTokenInMinutes></Config>");
            var provider = new ReloadingXDocumentProvider(new XDocumentLoader(logger), path, TimeSpan.FromHours(1));
            var configuration = new TestConfiguration(provider);
            Assert.Equal(30, configuration.RefreshTokenInMinutes);

            File.WriteAllText(path, "<Config><RefreshTokenInMinutes>45</RefreshTokenInMinutes></Config>");

            Assert.Equal(30, configuration.RefreshTokenInMinutes);
        }

        /// <summary>
        /// A reload that finds the file gone for a moment (as while it is replaced) keeps the values last read.
        /// </summary>
        [Fact]
        public void ReloadingProviderKeepsTheLastDocumentWhenAReloadFails()
        {
            File.WriteAllText(path, "<Config><RefreshTokenInMinutes>30</RefreshTokenInMinutes></Config>");
            var configuration = new TestConfiguration(new ReloadingXDocumentProvider(new XDocumentLoader(logger), path, TimeSpan.FromMilliseconds(1)));
            Assert.Equal(30, configuration.RefreshTokenInMinutes);

            File.Delete(path);
            Thread.Sleep(50);
            Assert.Equal(30, configuration.RefreshTokenInMinutes);
            Thread.Sleep(500);

            Assert.Equal(30, configuration.RefreshTokenInMinutes);
        }
    }
}
