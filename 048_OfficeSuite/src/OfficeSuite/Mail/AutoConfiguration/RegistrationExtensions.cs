/*
 * Registers the mail auto-configuration services on the application scope's service collection. It
 * adds factories for HTTP and DNS clients, several lookup sources keyed by name, MailKit protocol
 * clients, and per-host connection-test clients. Many registrations are delegates that resolve a
 * service at call time with a runtime value (a URL, a URL factory, a protocol logger) passed as an
 * override. A `Func<ServerType, ITestConnection>` picks a tester by server type. A singleton
 * `IAutoConfiguration` is then assembled from the keyed sources and from every registered
 * `IExchangeXmlConfigurationUrlFactory`, so all of those registrations must be in place before it
 * is first resolved.
 */
using System;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;

using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting;
using OfficeSuite.Mail.AutoConfiguration.ConnectionTesting.Clients;
using OfficeSuite.Mail.AutoConfiguration.Factories;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.AutoConfiguration.Sources;

using System.Net.Http;

using DnsClient;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration;

public static class RegistrationExtensions
{
    /// <summary>
    /// Everything is added to `applicationScope.Services`, and the same scope is returned so
    /// registration calls can be chained.
    /// </summary>
    public static IApplicationScope AddMailAutoConfigurationServices(this IApplicationScope applicationScope)
    {
        var collection = applicationScope.Services;

        collection.AddTransient<IProtocolLoggerFactory, ProtocolLoggerFactory>();

        // The registration is a delegate rather than a client, so each invocation of the resolved
        // delegate constructs a new `HttpClient`; the second overload lets the caller supply its
        // own message handler.
        collection.AddTransient<Func<HttpClient>>(_ => () => new HttpClient());
        collection.AddTransient<Func<HttpMessageHandler, HttpClient>>(_ => messageHandler => new HttpClient(messageHandler));

        // As with the HTTP factories, each call to the resolved delegate creates a new
        // `LookupClient` for DNS queries.
        collection.AddTransient<Func<ILookupClient>>(_ => () => new LookupClient());

        // Three of the four keyed URL factories reuse `ExchangeXmlConfigurationUrlFactory` and
        // differ only in the `IServerConfigurationUrl` passed as an override; the MX-record
        // variant below is a separate type with no override.
        collection.AddTransient<IExchangeXmlConfigurationUrlFactory>(
            sp => sp.GetService<ExchangeXmlConfigurationUrlFactory>(
                DependencyOverride.With<IServerConfigurationUrl>(new ExchangeXmlConfigurationUrl1())),
            key: "ExchangeXmlConfigurationUrl1Factory");

        collection.AddTransient<IExchangeXmlConfigurationUrlFactory>(
            sp => sp.GetService<ExchangeXmlConfigurationUrlFactory>(
                DependencyOverride.With<IServerConfigurationUrl>(new ExchangeXmlConfigurationUrl2())),
            key: "ExchangeXmlConfigurationUrl2Factory");

        collection.AddTransient<IExchangeXmlConfigurationUrlFactory, ExchangeMxRecordXmlConfigurationUrlFactory>(
            key: nameof(ExchangeMxRecordXmlConfigurationUrlFactory));

        collection.AddTransient<IExchangeXmlConfigurationUrlFactory>(
            sp => sp.GetService<ExchangeXmlConfigurationUrlFactory>(
                DependencyOverride.With<IServerConfigurationUrl>(new ExchangeXmlConfigurationUrl3())),
            key: "ExchangeXmlConfigurationUrl3Factory");

        // Each source is keyed by its class name via `nameof`, and the `IAutoConfiguration`
        // registration below looks them up with string literals, so the literals there must keep
        // matching these class names.
        collection.AddTransient<IIspdbAutoConfigurationSource, IspdbAutoConfigurationSource>(key: nameof(IspdbAutoConfigurationSource));
        collection.AddTransient<IAutoConfigurationSource, MxRecordAutoConfigurationSource>(key: nameof(MxRecordAutoConfigurationSource));
        collection.AddTransient<IAutoConfigurationSource, SrvRecordAutoConfigurationSource>(key: nameof(SrvRecordAutoConfigurationSource));
        collection.AddTransient<IAutoConfigurationSource, HeuristicAutoConfigurationSource>(key: nameof(HeuristicAutoConfigurationSource));
        collection.AddTransient<IAutoConfigurationSource, ExchangeOffice365AutoConfigurationSource>(key: nameof(ExchangeOffice365AutoConfigurationSource));
        collection.AddTransient<IAutoConfigurationSource, GraphOffice365AutoConfigurationSource>(key: nameof(GraphOffice365AutoConfigurationSource));
        collection.AddTransient<IExchangeXmlAutoConfigurationSource, ExchangeXmlAutoConfigurationSource>(key: nameof(ExchangeXmlAutoConfigurationSource));

        // The delegate lets a caller choose which URL the ISPDB source queries: each call resolves
        // a fresh keyed source with the given `IServerConfigurationUrl` supplied as an override.
        collection.AddTransient<Func<IServerConfigurationUrl, IIspdbAutoConfigurationSource>>(sp =>
            serverConfigurationUrl => sp.GetService<IIspdbAutoConfigurationSource>(
                key: nameof(IspdbAutoConfigurationSource),
                DependencyOverride.With(serverConfigurationUrl)));

        // This works the same way for the Exchange XML source, but the runtime value is a URL
        // factory rather than a single URL.
        collection.AddTransient<Func<IExchangeXmlConfigurationUrlFactory, IExchangeXmlAutoConfigurationSource>>(sp =>
            serverConfigurationUrlFactory => sp.GetService<IExchangeXmlAutoConfigurationSource>(
                key: nameof(ExchangeXmlAutoConfigurationSource),
                DependencyOverride.With(serverConfigurationUrlFactory)));

        collection.AddTransient<IServerConfigurationTester, ServerConfigurationTester>();

        // The MailKit clients are registered transient, so each resolution, including those made
        // through the delegates below, yields a new client.
        collection.AddTransient<IImapClient, ImapClient>();
        collection.AddTransient<ISmtpClient, SmtpClient>();
        collection.AddTransient<IPop3Client, Pop3Client>();

        // The wrapper delegates exist so the protocol logger, which is only known at call time,
        // can be injected into the MailKit client as it is resolved.
        collection.AddTransient<Func<IProtocolLogger, IImapClient>>(sp =>
            protocolLogger => sp.GetService<IImapClient>(
                DependencyOverride.With(protocolLogger)));

        collection.AddTransient<Func<IProtocolLogger, ISmtpClient>>(sp =>
            protocolLogger => sp.GetService<ISmtpClient>(
                DependencyOverride.With(protocolLogger)));

        collection.AddTransient<Func<IProtocolLogger, IPop3Client>>(sp =>
            protocolLogger => sp.GetService<IPop3Client>(
                DependencyOverride.With(protocolLogger)));

        // Given a host, this builds a logger tagged "ImapTestConnection" for that host, creates an
        // IMAP client that writes to it, and hands that client to a new
        // `ImapConnectionTestClient`. Every call therefore produces its own logger and client.
        collection.AddTransient<Func<string, IImapConnectionTestClient>>(sp =>
            (host) =>
            {
                var protocolLogger = sp.GetService<IProtocolLoggerFactory>().Create("ImapTestConnection", host);
                var imapClient = sp.GetService<Func<IProtocolLogger, IImapClient>>();

                return sp.GetService<ImapConnectionTestClient>(
                    DependencyOverride.With(imapClient.Invoke(protocolLogger)));
            });

        // This follows the same sequence as the IMAP delegate, with a logger tagged
        // "Pop3TestConnection" and a POP3 client.
        collection.AddTransient<Func<string, IPop3ConnectionTestClient>>(sp =>
            (host) =>
            {
                var protocolLogger = sp.GetService<IProtocolLoggerFactory>().Create("Pop3TestConnection", host);
                var pop3Client = sp.GetService<Func<IProtocolLogger, IPop3Client>>();
                return sp.GetService<Pop3ConnectionTestClient>(DependencyOverride.With(pop3Client.Invoke(protocolLogger)));
            });

        // This follows the same sequence as the IMAP delegate, with a logger tagged
        // "SmtpTestConnection" and an SMTP client.
        collection.AddTransient<Func<string, ISmtpConnectionTestClient>>(sp =>
            (host) =>
            {
                var protocolLogger = sp.GetService<IProtocolLoggerFactory>().Create("SmtpTestConnection", host);
                var smtpClient = sp.GetService<Func<IProtocolLogger, ISmtpClient>>();
                return sp.GetService<SmtpConnectionTestClient>(DependencyOverride.With(smtpClient.Invoke(protocolLogger)));
            });

        collection.AddTransient<ITestConnection, ImapTestConnection>(key: "ImapTestConnection");
        collection.AddTransient<ITestConnection, Pop3TestConnection>(key: "Pop3TestConnection");
        collection.AddTransient<ITestConnection, SmtpTestConnection>(key: "SmtpTestConnection");
        collection.AddTransient<ITestConnection, ExchangeTestConnection>(key: "ExchangeTestConnection");
        collection.AddTransient<ITestConnection, GraphTestConnection>(key: "GraphTestConnection");

        // Each call maps the server type to the tester with the matching key above. Any unlisted
        // `ServerType` value throws `NotSupportedException` when the delegate is invoked, not at
        // registration.
        collection.AddTransient<Func<ServerType, ITestConnection>>(sp =>
            serverType =>
            {
                return serverType switch
                {
                    ServerType.Imap => sp.GetService<ITestConnection>("ImapTestConnection"),
                    ServerType.Pop3 => sp.GetService<ITestConnection>("Pop3TestConnection"),
                    ServerType.Smtp => sp.GetService<ITestConnection>("SmtpTestConnection"),
                    ServerType.Exchange => sp.GetService<ITestConnection>("ExchangeTestConnection"),
                    ServerType.Graph => sp.GetService<ITestConnection>("GraphTestConnection"),
                    _ => throw new NotSupportedException($"serverType '{serverType}' is not supported."),
                };
            });

        // Because this is a singleton, the sources and URL factories it is built from are resolved
        // once, on first use, and then shared for the scope's lifetime even though they are
        // registered transient. Each source is bound to a constructor parameter by name, so these
        // strings must match `AutoConfiguration`'s constructor. Both Office 365 sources receive
        // the same `ExchangeOffice365ConfigurationUrl`.
        collection.AddSingleton<IAutoConfiguration>(sp =>
            sp.GetService<AutoConfiguration>(
                ConstructorParameterOverride.With("mxRecordSource",
                    sp.GetService<IAutoConfigurationSource>("MxRecordAutoConfigurationSource")),
                ConstructorParameterOverride.With("srvRecordSource",
                    sp.GetService<IAutoConfigurationSource>("SrvRecordAutoConfigurationSource")),
                ConstructorParameterOverride.With("heuristicSource",
                    sp.GetService<IAutoConfigurationSource>("HeuristicAutoConfigurationSource")),
                ConstructorParameterOverride.With("exchangeOffice365Source",
                    sp.GetService<IAutoConfigurationSource>("ExchangeOffice365AutoConfigurationSource",
                        DependencyOverride.With<IServerConfigurationUrl>(sp.GetService<ExchangeOffice365ConfigurationUrl>()))),
                ConstructorParameterOverride.With("graphOffice365Source",
                    sp.GetService<IAutoConfigurationSource>("GraphOffice365AutoConfigurationSource",
                        DependencyOverride.With<IServerConfigurationUrl>(sp.GetService<ExchangeOffice365ConfigurationUrl>()))),
                DependencyOverride.With(
                    sp.GetAllServices<IExchangeXmlConfigurationUrlFactory>())));

        // The executor is transient, so each resolution gets a new instance.
        collection.AddTransient<IAutoConfigurationSourceExecutor, AutoConfigurationSourceExecutor>();

        return applicationScope;
    }
}
