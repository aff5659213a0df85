using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using DnsClient;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;
using OfficeSuite.Mail.AutoConfiguration.Factories;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.AutoConfiguration.Sources;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Tests.Helpers;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// Finding a mail account's servers from its address: the provider's config XML, Exchange and
    /// Microsoft 365 autodiscover, DNS and guessed names, each candidate tried on its server.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class AutoConfigurationTests
    {
        /// <summary>
        /// The two switches that the Organizer's app config hands in.
        /// </summary>
        private sealed class Settings(bool protocolLog) : IAutoConfigurationSettings
        {
            public bool EnableAutoConfigurationProtocolLog => protocolLog;
            public bool LogAutoConfigurationExceptions => true;
        }

        /// <summary>
        /// Points a source at the local server, where the program names an outside host.
        /// </summary>
        private sealed class LocalUrl(string url) : IServerConfigurationUrl
        {
            public string GetUrl(EmailAddress email) => url;
        }

        private sealed class Source(Func<IEnumerable<ServerConfiguration>> discover) : IAutoConfigurationSource
        {
            public int Calls;

            public Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email, CancellationToken cancellationToken)
            {
                Calls++;
                return Task.FromResult(discover());
            }
        }

        private sealed class Tester(Func<ServerConfiguration, Task<bool>> connect) : IServerConfigurationTester
        {
            public Task<bool> TestConnect(ServerConfiguration serverConfiguration, CancellationToken cancellationToken) => connect(serverConfiguration);
        }

        private static readonly EmailAddress Ann = new EmailAddress("ann@example.org");

        private static int ClosedPort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string Server(string type, int port, string socketType) =>
            $"<{(type == "smtp" ? "outgoing" : "incoming")}Server type=\"{type}\"><hostname>127.0.0.1</hostname><port>{port}</port><socketType>{socketType}</socketType></{(type == "smtp" ? "outgoing" : "incoming")}Server>";

        [Fact]
        public async Task ProviderConfigXml_OnTheCompanyHost_GivesTheServersThatAnswer()
        {
            using var mail = new DovecotServer();
            string xml = "<clientConfig version=\"1.1\"><emailProvider id=\"example.org\">" + Server("imap", ClosedPort(), "SSL") + Server("imap", mail.ImapPort, "plain") +
                Server("pop3", mail.Pop3Port, "plain") + Server("smtp", mail.SubmissionPort, "plain") + "</emailProvider></clientConfig>";
            using var web = new LocalHttpServer(_ => (200, xml));
            string folder = Path.Combine(Path.GetTempPath(), "autoconfig-" + Guid.NewGuid().ToString("N"));

            var scope = ServiceScope.CreateApplicationScope();
            scope.Services.AddSingleton<ILogger>(new TestLogger());
            scope.Services.AddSingleton<IGlobalSettings>(new StorageFixture.FolderSettings(folder));
            scope.Services.AddSingleton<IAutoConfigurationSettings>(new Settings(protocolLog: true));
            var provider = scope.AddMailAutoConfigurationServices().BuildServiceProvider();

            // The company source asks http://{domain}/.well-known/…, so an address at the local server reaches it.
            var email = new EmailAddress("ann@" + new Uri(web.Url).Authority);
            var source = provider.GetService<IAutoConfiguration>().GetSources().OfType<IspdbAutoConfigurationSource>().First();
            var result = await provider.GetService<IAutoConfigurationSourceExecutor>().ExecuteAsync(source, email, new[] { ServerType.Imap, ServerType.Pop3, ServerType.Smtp }, CancellationToken.None);

            Assert.Equal("GET /.well-known/autoconfig/mail/config-v1.1.xml ", web.Requests.Single());
            Assert.True(result.IsSuccessful);
            Assert.Equal(new[] { (ServerType.Imap, mail.ImapPort), (ServerType.Pop3, mail.Pop3Port), (ServerType.Smtp, mail.SubmissionPort) },
                result.ServerConfigurations.Select(c => (c.ServerType, c.Port)));
            Assert.All(result.ServerConfigurations, c => Assert.Equal(SocketType.Plain, c.SocketType));
            Assert.Contains(Directory.GetFiles(folder + "/Logs/AccountSetup"), f => Path.GetFileName(f).StartsWith("ImapTestConnection-127.0.0.1-"));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task ProviderConfigXml_DropsBadEntriesAndReadsUnknownSecurityAsPlain()
        {
            string xml = "<clientConfig><emailProvider>" + Server("exchange", 443, "SSL") +
                "<incomingServer type=\"imap\"><hostname>imap.example.org</hostname><socketType>SSL</socketType></incomingServer>" +
                Server("smtp", 587, "TLS") + "</emailProvider></clientConfig>";
            using var web = new LocalHttpServer(request => request.Contains("missing") ? (404, xml) : (200, xml));

            var found = await new IspdbAutoConfigurationSource(new TestLogger(), () => new HttpClient(), new LocalUrl(web.Url)).DiscoverAsync(Ann, CancellationToken.None);
            var missing = await new IspdbAutoConfigurationSource(new TestLogger(), () => new HttpClient(), new LocalUrl(web.Url + "missing")).DiscoverAsync(Ann, CancellationToken.None);

            var smtp = Assert.Single(found);
            Assert.Equal((ServerType.Smtp, 587, SocketType.Plain), (smtp.ServerType, smtp.Port, smtp.SocketType));
            Assert.Empty(missing);
        }

        [Fact]
        public async Task ExchangeXmlAutodiscover_PostsTheAddressAndReadsTheEwsUrl()
        {
            const string answer = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006\">" +
                "<Response xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a\"><Account><AccountType>email</AccountType><Action>settings</Action>" +
                "<Protocol><Type>WEB</Type></Protocol><Protocol><Type>EXCH</Type><Server>mbx.example.org</Server><EwsUrl>https://mail.example.org/EWS/Exchange.asmx</EwsUrl></Protocol>" +
                "</Account></Response></Autodiscover>";
            using var web = new LocalHttpServer(_ => (200, answer));
            var source = new ExchangeXmlAutoConfigurationSource(new TestLogger(), handler => new HttpClient(handler), new ExchangeXmlConfigurationUrlFactory(new LocalUrl(web.Url + "autodiscover/autodiscover.xml")));

            var exchange = Assert.IsType<ExchangeServerConfiguration>(Assert.Single(await source.DiscoverAsync(Ann, CancellationToken.None)));

            Assert.Equal((ServerType.Exchange, "https://mail.example.org/EWS/Exchange.asmx"), (exchange.ServerType, exchange.Host));
            string request = web.Requests.Single();
            Assert.StartsWith("POST /autodiscover/autodiscover.xml ", request);
            Assert.Contains("<EMailAddress>ann@example.org</EMailAddress>", request);
            Assert.Contains("<AcceptableResponseSchema>http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a</AcceptableResponseSchema>", request);
        }

        [Fact]
        public async Task ExchangeXmlAutodiscover_UnauthorizedMarksSignInNeeded_AnErrorAnswerGivesNothing()
        {
            const string error = "<Autodiscover xmlns=\"http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006\"><Response>" +
                "<Error Time=\"10:00:00\" Id=\"1\"><ErrorCode>500</ErrorCode><Message>The e-mail address cannot be found.</Message></Error></Response></Autodiscover>";
            using var web = new LocalHttpServer(request => request.Contains("locked") ? (401, "") : (200, error));
            Task<IEnumerable<ServerConfiguration>> Discover(string path) =>
                new ExchangeXmlAutoConfigurationSource(new TestLogger(), handler => new HttpClient(handler), new ExchangeXmlConfigurationUrlFactory(new LocalUrl(web.Url + path))).DiscoverAsync(Ann, CancellationToken.None);

            var locked = Assert.IsType<ExchangeServerConfiguration>(Assert.Single(await Discover("locked")));

            Assert.Null(locked.Host);
            Assert.Equal(web.Url + "locked", locked.AutoDiscoverUrl);
            Assert.Empty(await Discover("unknown"));
        }

        [Fact]
        public async Task Microsoft365Autodiscover_AWorldwideEwsHostGivesGraphAndExchangeOnline()
        {
            string ewsUrl = "https://outlook.office365.com/EWS/Exchange.asmx";
            using var web = new LocalHttpServer(_ => (200, $"{{\"Protocol\":\"EWS\",\"Url\":\"{ewsUrl}\"}}"));
            var url = new LocalUrl(web.Url);

            var graph = Assert.IsType<GraphServerConfiguration>(Assert.Single(await new GraphOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), url).DiscoverAsync(Ann, CancellationToken.None)));
            var exchange = Assert.IsType<ExchangeServerConfiguration>(Assert.Single(await new ExchangeOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), url).DiscoverAsync(Ann, CancellationToken.None)));

            Assert.Equal((ServerType.Graph, "https://graph.microsoft.com/v1.0", true), (graph.ServerType, graph.Host, graph.SupportsOAuth));
            Assert.Equal((ewsUrl, true), (exchange.Host, exchange.SupportsOAuth));

            // An EWS host outside the worldwide cloud is left to the later sources by Graph, and gets no OAuth from Exchange.
            ewsUrl = "https://exchange.example.org/EWS/Exchange.asmx";
            Assert.Empty(await new GraphOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), url).DiscoverAsync(Ann, CancellationToken.None));
            exchange = Assert.IsType<ExchangeServerConfiguration>(Assert.Single(await new ExchangeOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), url).DiscoverAsync(Ann, CancellationToken.None)));
            Assert.False(exchange.SupportsOAuth);
        }

        [Fact]
        public async Task Microsoft365Autodiscover_RefusesARedirectAwayFromHttps()
        {
            using var web = new LocalHttpServer(request => request.Contains("/next") ? (200, "{\"Protocol\":\"EWS\",\"Url\":\"https://outlook.office365.com/EWS/Exchange.asmx\"}") : (302, "/next"));
            var sources = new IAutoConfigurationSource[]
            {
                new GraphOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), new LocalUrl(web.Url)),
                new ExchangeOffice365AutoConfigurationSource(new TestLogger(), h => new HttpClient(h), new LocalUrl(web.Url)),
            };

            foreach (var source in sources)
            {
                Assert.Empty(await source.DiscoverAsync(Ann, CancellationToken.None));
            }

            Assert.Equal(2, web.Requests.Count);
            Assert.DoesNotContain(web.Requests, r => r.Contains("/next"));
        }

        [Fact]
        public async Task ServerNames_AreGuessedFromTheAddressDomain()
        {
            var guesses = (await new HeuristicAutoConfigurationSource(new TestLogger()).DiscoverAsync(Ann, CancellationToken.None)).ToList();

            Assert.Equal(new[] { "imap.example.org", "mail.example.org", "pop3.example.org", "smtp.example.org" }, guesses.Select(c => c.Host).Distinct().OrderBy(h => h));
            Assert.Equal(new[] { 993, 143, 143 }, guesses.Where(c => c.ServerType == ServerType.Imap && c.Host == "imap.example.org").Select(c => c.Port));
            Assert.Equal(new[] { 465, 587, 2525, 25, 587, 2525, 25 }, guesses.Where(c => c.Host == "smtp.example.org").Select(c => c.Port));
            Assert.Contains(guesses, c => (c.ServerType, c.Host, c.Port, c.SocketType) == (ServerType.Pop3, "mail.example.org", 110, SocketType.STARTTLS));
        }

        [Fact]
        public void KnownHosts_OnlyTheWorldwideExchangeOnlineHostsAreKnown()
        {
            Assert.True(ExchangeOnlineHosts.IsWorldwideHost("https://outlook.office365.com/EWS/Exchange.asmx"));
            Assert.True(ExchangeOnlineHosts.IsWorldwideHost("https://OUTLOOK.OFFICE.COM/EWS/Exchange.asmx"));
            Assert.False(ExchangeOnlineHosts.IsWorldwideHost("outlook.office.com"));
            Assert.False(ExchangeOnlineHosts.IsWorldwideHost("https://outlook.office365.com.example.org/EWS/Exchange.asmx"));
        }

        [Fact]
        public void ConfigurationUrls_AreBuiltFromTheAddress()
        {
            var email = new EmailAddress("ann.lee@mail@example.org");

            Assert.Equal("example.org", email.Domain);
            Assert.Equal("https://autoconfig.thunderbird.net/v1.1/example.org", new IspdbConfigurationUrl().GetUrl(email));
            Assert.Equal("http://autoconfig.example.org/mail/config-v1.1.xml?emailaddress=ann.lee@mail@example.org", new IspConfigurationUrl().GetUrl(email));
            Assert.Equal("http://example.org/.well-known/autoconfig/mail/config-v1.1.xml", new CompanyConfigurationUrl().GetUrl(email));
            Assert.Equal("https://outlook.office365.com/autodiscover/autodiscover.json/v1.0/ann.lee%40mail%40example.org?Protocol=EWS", new ExchangeOffice365ConfigurationUrl().GetUrl(email));
            Assert.Equal("https://example.org/autodiscover/autodiscover.xml", new ExchangeXmlConfigurationUrl1().GetUrl(email));
            Assert.Equal("https://autodiscover.example.org/autodiscover/autodiscover.xml", new ExchangeXmlConfigurationUrl2().GetUrl(email));
            Assert.Equal("http://autodiscover.example.org/autodiscover/autodiscover.xml", new ExchangeXmlConfigurationUrl3().GetUrl(email));
            Assert.Equal("https://mx.example.net/autodiscover/autodiscover.xml", new ExchangeMxRecordXmlConfigurationUrl("mx.example.net").GetUrl(email));
        }

        [Fact]
        public async Task Executor_KeepsTheFirstConnectableBySecurityOrder_NotTheFastest()
        {
            var source = new Source(() => new[]
            {
                new ServerConfiguration(ServerType.Imap, "imap.example.org", 143, SocketType.Plain),
                new ServerConfiguration(ServerType.Imap, "imap.example.org", 993, SocketType.STARTTLS),
                new ServerConfiguration(ServerType.Imap, "imap.example.org", 993, SocketType.SSL),
                new ServerConfiguration(ServerType.Smtp, "smtp.example.org", 25, SocketType.Plain),
                new ServerConfiguration(ServerType.Pop3, "pop3.example.org", 110, SocketType.Plain),
            });
            var tester = new Tester(async c =>
            {
                if (c.SocketType == SocketType.STARTTLS)
                {
                    throw new IOException("refused");
                }

                await Task.Delay(c.SocketType == SocketType.SSL ? 300 : 0);
                return c.ServerType == ServerType.Imap;
            });

            var result = await new AutoConfigurationSourceExecutor(new TestLogger(), tester).ExecuteAsync(source, Ann, new[] { ServerType.Imap, ServerType.Smtp }, CancellationToken.None);

            var imap = Assert.Single(result.ServerConfigurations);
            Assert.Equal((ServerType.Imap, 993, SocketType.SSL), (imap.ServerType, imap.Port, imap.SocketType));
            Assert.True(result.IsSuccessful);
        }

        [Fact]
        public async Task Executor_AFailingSourceOrACancelledSearchIsNotASuccess()
        {
            var executor = new AutoConfigurationSourceExecutor(new TestLogger(), new Tester(_ => Task.FromResult(true)));
            var failing = new Source(() => throw new HttpRequestException("down"));
            var unused = new Source(() => new[] { new ServerConfiguration(ServerType.Imap, "imap.example.org", 993, SocketType.SSL) });

            var failed = await executor.ExecuteAsync(failing, Ann, new[] { ServerType.Imap }, CancellationToken.None);
            var cancelled = await executor.ExecuteAsync(unused, Ann, new[] { ServerType.Imap }, new CancellationToken(true));

            Assert.Equal((false, false), (failed.IsSuccessful, failed.IsCancelled));
            Assert.Equal((false, 0), (cancelled.IsSuccessful, unused.Calls));
            Assert.Empty(failed.ServerConfigurations);
        }

        [Fact]
        public async Task WizardIterator_PassesOverASourceThatFails()
        {
            var executor = new AutoConfigurationSourceExecutor(new TestLogger(), new Tester(_ => Task.FromResult(true)));
            var failing = new Source(() => throw new HttpRequestException("down"));
            var working = new Source(() => new[] { new ServerConfiguration(ServerType.Imap, "imap.example.org", 993, SocketType.SSL) });
            var iterator = new OfficeSuite.Organizer.App.Wizard.Services.MailConnectionSettingsIterator(executor, Ann, null, new[] { failing, working }, null);

            Assert.True(await iterator.TryGetNextConnectionSettingsAsync(CancellationToken.None));
            Assert.Equal("imap.example.org", Assert.Single(iterator.Current.ImapSettings).ServerSettings.ServerAddress);
            Assert.Equal((1, 1), (failing.Calls, working.Calls));
        }

        [Fact]
        public async Task DnsSources_WhenTheLookupFails_GiveNoCandidates()
        {
            int port = ClosedPort();
            Func<ILookupClient> lookupClient = () => new LookupClient(new LookupClientOptions(new NameServer(IPAddress.Loopback, port))
            {
                Timeout = TimeSpan.FromSeconds(1),
                Retries = 0,
                UseCache = false,
                UseTcpFallback = false,
            });

            Assert.Empty(await new MxRecordAutoConfigurationSource(new TestLogger(), lookupClient).DiscoverAsync(Ann, CancellationToken.None));
            Assert.Empty(await new SrvRecordAutoConfigurationSource(new TestLogger(), lookupClient).DiscoverAsync(Ann, CancellationToken.None));
            Assert.Empty(await new ExchangeXmlAutoConfigurationSource(new TestLogger(), h => new HttpClient(h), new ExchangeMxRecordXmlConfigurationUrlFactory(lookupClient)).DiscoverAsync(Ann, CancellationToken.None));
        }
    }
}
