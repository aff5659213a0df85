using System;
using System.Linq;
using System.Threading;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Exchange.AutoDiscover;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    /// <summary>
    /// The account wizard's and settings' test of an Exchange server, through the tester and autodiscover service that the
    /// application's mail registrations give. The Exchange client's stand-in reaches no server, as an unreachable one.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ExchangeConnectionTestTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private sealed class AutoConfigurationSettings : IAutoConfigurationSettings
        {
            public bool EnableAutoConfigurationProtocolLog => false;
            public bool LogAutoConfigurationExceptions => true;
        }

        [Fact]
        public void ExchangeServer_ThatCannotBeReached_EndsTheTestFailed_AndTheVersionCheckFalse()
        {
            var scope = MailAccountRegistrationTests.ApplicationServices(fixture, mainThread);
            scope.Services.AddSingleton<IAutoConfigurationSettings>(new AutoConfigurationSettings());
            using var container = scope.BuildContainer();
            var provider = container.ServiceProvider;
            const string address = "https://127.0.0.1:1/EWS/Exchange.asmx";
            var settings = new MailConnectionSettings(new MailServerSettings(ServerType.Exchange, address, 0, MailSecureSocketOptions.None), true, false, Enumerable.Empty<string>(), true);

            var tester = provider.GetService<Func<ServerType, IConnectionTester>>()(ServerType.Exchange);
            var result = tester.TestAuthenticateAsync(settings, "ann@example.org", "secret", null, CancellationToken.None).Result;

            Assert.False(result.IsSuccessful);
            Assert.False(result.IsAuthenticationError);
            Assert.False(result.IsCanceled);
            Assert.False(provider.GetService<IExchangeAutoDiscoverService>().CheckServerVersion(address, "ann@example.org", "secret", null, CancellationToken.None));
        }
    }
}
