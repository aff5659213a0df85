/*
 * Wires the mail core into the dependency container: it chooses an account implementation, maps
 * command types to handlers, fills a per-account scope and fills the application scope.
 * CreateMailAccount reads the stored account type and resolves the matching account class, passing
 * the application account in as an override. AddCoreMailAccountServices branches on
 * context.MailAccountType while registering, so those choices are fixed when the scope is built.
 * Other registrations are keyed by an account type's name, with an unkeyed forwarder that reads
 * the MailAccountType singleton at resolve time and returns the keyed one. The Func factories pass
 * runtime values in as dependency or constructor parameter overrides.
 */
using MailKit;
using MailKit.Net.Imap;
using QuareFen;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Exceptions;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;
using IImapClient = OfficeSuite.Mail.Core.Imap.IImapClient;
using NewDependentCommandHandlers = OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Handlers;
using OfficeSuite.Mail.Core.Imap.ImapSpoolWorkersBehavior;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Local;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.Mime.MimeEntityData;
using OfficeSuite.Mail.Core.Pop3;
using OfficeSuite.Mail.Core.Pop3.Handlers;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.Core.Smtp;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Migrations;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Media;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Interfaces;
using System.Collections.Generic;
using System.Linq;
using OrganizerData = OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.Core;

public static class RegistrationExtensions
{
    /// <summary>
    /// Key that links the keyed SMTP command handler map registered in AddCoreMailAccountServices
    /// to the lookup that builds the ISmtpSpooler; both sides must use this same string.
    /// </summary>
    private const string smtpCommandHandlerMapProviderName = "SmtpCommandHandlerMapProvider";

    /// <summary>
    /// Reads the account type from the account settings service in the given provider and resolves
    /// the matching account. Imap, Pop3, Local and Temp resolve a concrete class, while Exchange
    /// and Graph resolve the IMailAccount registered under the type's name. In every case
    /// appAccount is supplied as a dependency override, so the built account receives that instance
    /// instead of one resolved from the container. Any other type value throws
    /// InvalidOperationException.
    /// </summary>
    public static IMailAccount CreateMailAccount(
        this IServiceProvider mailAccountServices,
        OrganizerData.Account appAccount)
    {
        var accountSettingsService = mailAccountServices.GetService<IAccountSettingsService>();
        var accountType = accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAccountType);

        if (accountType == MailAccountType.Imap)
            return mailAccountServices.GetService<ImapMailAccount>(DependencyOverride.With(appAccount));

        if (accountType == MailAccountType.Pop3)
            return mailAccountServices.GetService<Pop3MailAccount>(DependencyOverride.With(appAccount));

        if (accountType == MailAccountType.Local)
            return mailAccountServices.GetService<LocalMailAccount>(DependencyOverride.With(appAccount));

        if (accountType == MailAccountType.Temp)
            return mailAccountServices.GetService<TempMailAccount>(DependencyOverride.With(appAccount));

        if (accountType == MailAccountType.Exchange)
            return mailAccountServices.GetService<IMailAccount>(nameof(MailAccountType.Exchange), DependencyOverride.With(appAccount));

        if (accountType == MailAccountType.Graph)
            return mailAccountServices.GetService<IMailAccount>(nameof(MailAccountType.Graph), DependencyOverride.With(appAccount));

        throw new InvalidOperationException("Unsupported MailAccountType");
    }

    /// <summary>
    /// Registers fifteen command-to-handler pairs for IMAP accounts. The copy, move and three
    /// folder commands are bound to the handlers nested in NewDependentCommandHandlers rather than
    /// to same-named handlers in the plain Handlers namespace.
    /// </summary>
    public static void RegisterImapCommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        registrator
            .Map<OpenFolderCommand, OpenFolderCommandHandler>()
            .Map<SyncFolderTreeCommand, SyncFolderTreeCommandHandler>()
            .Map<SyncFolderServerToClientCommand, SyncFolderServerToClientCommandHandler>()
            .Map<IdleCommand, IdleCommandHandler>()
            .Map<SyncFolderClientToServerCommand, SyncFolderClientToServerCommandHandler>()
            .Map<ExecuteDependentQueueCommand, ExecuteDependentQueueCommandHandler>()
            .Map<DownloadMessageCommand, DownloadMessageCommandHandler>()
            .Map<DownloadMessagePartContentCommand, DownloadMessagePartContentCommandHandler>()
            .Map<GetQuotaCommand, GetQuotaCommandHandler>()
            .Map<CopyMessageCommand, NewDependentCommandHandlers.CopyMessageCommandHandler>()
            .Map<MoveMessageCommand, NewDependentCommandHandlers.MoveMessageCommandHandler>()
            .Map<CreateFolderCommand, NewDependentCommandHandlers.CreateFolderCommandHandler>()
            .Map<DeleteFolderCommand, NewDependentCommandHandlers.DeleteFolderCommandHandler>()
            .Map<RenameOrMoveFolderCommand, NewDependentCommandHandlers.RenameOrMoveFolderCommandHandler>()
            .Map<CheckForAccountChangesCommand, CheckForAccountChangesCommandHandler>();
    }

    /// <summary>
    /// Registers nine pairs for POP3. Only SyncFolderServerToClientCommand and
    /// DownloadMessageCommand get POP3 handlers; the rest map to NullCommandHandler. Commands that
    /// return a result (CheckForAccountChanges, GetQuota) use the two-argument NullCommandHandler
    /// form that names the result type. No mapping is registered here for IdleCommand or for the
    /// copy, move and folder commands.
    /// </summary>
    public static void RegisterPop3CommandHandlerMappings(this ICommandHandlerMapRegistrator registrator)
    {
        registrator
            .Map<OpenFolderCommand, NullCommandHandler<OpenFolderCommand>>()
            .Map<SyncFolderTreeCommand, NullCommandHandler<SyncFolderTreeCommand>>()
            .Map<SyncFolderServerToClientCommand, Pop3SyncFolderServerToClientCommandHandler>()
            .Map<SyncFolderClientToServerCommand, NullCommandHandler<SyncFolderClientToServerCommand>>()
            .Map<ExecuteDependentQueueCommand, NullCommandHandler<ExecuteDependentQueueCommand>>()
            .Map<DownloadMessageCommand, Pop3DownloadMessageCommandHandler>()
            .Map<DownloadMessagePartContentCommand, NullCommandHandler<DownloadMessagePartContentCommand>>()
            .Map<CheckForAccountChangesCommand, NullCommandHandler<CheckForAccountChangesCommand, CheckForAccountChangesResult>>()
            .Map<GetQuotaCommand, NullCommandHandler<GetQuotaCommand, Quota>>();
    }

    /// <summary>
    /// Fills the per-account scope and returns the same scope for chaining. Several branches below
    /// test context.MailAccountType, so an account type not handled in those if-chains throws while
    /// the scope is being built, not later when a service is resolved.
    /// </summary>
    public static IServiceScope<IMailAccount> AddCoreMailAccountServices(this IServiceScope<IMailAccount> serviceScope,
        MailAccountScopeRegistrationContext context)
    {
        var services = serviceScope.Services;

        services.AddSingleton<FolderDataService>();
        // Forwards the interface to the concrete singleton so that code asking for either type
        // receives the same FolderDataService instance.
        services.AddSingleton<IFolderDataService>(c => c.GetService<FolderDataService>());

        services.AddSingleton<IImapSpoolerContextThread, ImapSpoolerContextThread>();

        // Both this and the next registration return the IImapSpoolerContextThread singleton, so
        // one object serves as dispatcher and as thread identity.
        services.AddSingleton<IImapSpoolerDispatcher>(sp => sp.GetService<IImapSpoolerContextThread>());
        services.AddSingleton<IImapSpoolerThreadIdentity>(sp => sp.GetService<IImapSpoolerContextThread>());

        // Registers a factory that builds an IImapAccountSpooler for a shutdown token. The worker
        // count is read from IImapSettings when the factory itself is created and is captured by
        // the returned delegate, so each later call uses that same count.
        services.AddSingleton(sp =>
            {
                var imapSettings = sp.GetService<IImapSettings>();
                var numberOfWorkers = imapSettings.NumberOfImapWorkers;

                return new Func<CancellationToken, IImapAccountSpooler>(shutdownToken =>
                    sp.GetService<ImapAccountSpooler>(
                        DependencyOverride.With(shutdownToken),
                        DependencyOverride.With(numberOfWorkers)));
            }
        );

        // Factory that names each ImapSpooler2 after its argument; for example the argument
        // "Inbox" yields the name "ImapSpooler (Inbox)". The string "name" must match the
        // constructor parameter of ImapSpooler2.
        services.AddSingleton(sp => new Func<string, IImapSpooler>(name =>
            sp.GetService<ImapSpooler2>(ConstructorParameterOverride.With("name", $"ImapSpooler ({name})"))));

        // Transient factory for IMAP clients. On each call it resolves MailAuthenticationInfo for
        // the incoming direction and hands it over as IAuthenticationInfo, together with the
        // worker thread identity passed by constructor parameter name, so the ImapClientImpl
        // constructor must name that parameter workerThreadIdentity.
        services.AddTransient(sp => new Func<IThreadIdentity, IImapClient>(workerThreadIdentity =>
        {
            var mailAuthenticationInfo = sp.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming));

            return sp.GetService<ImapClientImpl>(
                ConstructorParameterOverride.With(nameof(workerThreadIdentity), workerThreadIdentity),
                DependencyOverride.With<IAuthenticationInfo>(mailAuthenticationInfo));
        }));

        services.AddTransient<ICommandBus, CommandBus>();
        services.AddTransient<ISynchronizationFolders, SynchronizationFolders>();
        services.AddTransient<ISynchronizationAccount, SynchronizationAccount>();
        services.AddTransient<IImapSpoolWorker, ImapSpoolWorker>();

        // Exchange and Graph accounts get an empty, unkeyed command handler map provider. The
        // other types get a provider holding only the SendOutboxMessagesCommand mapping,
        // registered under smtpCommandHandlerMapProviderName, which the ISmtpSpooler registration
        // below looks up by that key.
        if (context.MailAccountType is MailAccountType.Exchange or MailAccountType.Graph)
        {
            services
                .AddSingleton(new CommandHandlerMapRegistrator()
                    .BuildProvider());
        }
        else
        {
            var outboundOnly = new CommandHandlerMapRegistrator();

            outboundOnly
                .Map<SendOutboxMessagesCommand, SendOutboxMessagesCommandHandler>();

            var provider = outboundOnly.BuildProvider();

            services.AddSingleton(provider, key: smtpCommandHandlerMapProviderName);
        }

        // Picks a behavior class from the number of spool workers: a list of three workers
        // resolves ThreeSpoolWorkersBehavior, and so on up to five. The worker list itself is
        // injected as a dependency override.
        services.AddTransient<Func<IReadOnlyList<IImapSpoolWorker>, IImapSpoolWorkersBehavior>>(
            sp => spoolWorkers =>
            {
                Type type = null;
                switch (spoolWorkers.Count)
                {
                    case 1:
                        type = typeof(OneSpoolWorkersBehavior);
                        break;
                    case 2:
                        type = typeof(TwoSpoolWorkersBehavior);
                        break;
                    case 3:
                        type = typeof(ThreeSpoolWorkersBehavior);
                        break;
                    case 4:
                        type = typeof(FourSpoolWorkersBehavior);
                        break;
                    case 5:
                        type = typeof(FiveSpoolWorkersBehavior);
                        break;
                    // Zero workers or more than five have no behavior class, so the factory throws
                    // NotSupportedException for them.
                    default:
                        throw new NotSupportedException("We support only from 1 to 5 workers");
                }
                return (IImapSpoolWorkersBehavior)sp.GetService(type, DependencyOverride.With(spoolWorkers));
            });

        // Builds a spool worker from an id and a keep-alive interval. The values are bound by
        // constructor parameter name via nameof, so the IImapSpoolWorker implementation must name
        // its parameters workerId and keepAliveTimerInterval.
        services.AddTransient(sp =>
            new Func<string, int, IImapSpoolWorker>((workerId, keepAliveTimerInterval) =>
            {
                return sp.GetService<IImapSpoolWorker>(
                    ConstructorParameterOverride.With(nameof(workerId), workerId),
                    ConstructorParameterOverride.With(nameof(keepAliveTimerInterval), keepAliveTimerInterval));
            }));

        // Builds a SynchronizationFolder for a folder id, passed to the constructor parameter
        // named folderId.
        services.AddTransient(sp => new Func<int, SynchronizationFolder>(folderId =>
            sp.GetService<SynchronizationFolder>(
                ConstructorParameterOverride.With(nameof(folderId), folderId))));

        services.AddTransient<ImapFolder, RemoteFolder>();

        // The factory resolves ImapFolder, which the line above maps to RemoteFolder, and injects
        // the constructor args object as a dependency override.
        services.AddTransient<Func<ImapFolderConstructorArgs, ImapFolder>>(
            sp => args => sp.GetService<ImapFolder>(DependencyOverride.With(args)));

        // Resolves the account type from the account settings once for the scope. The forwarding
        // registrations that pick a keyed implementation by type name read this value.
        services.AddSingleton<MailAccountType>(sp =>
        {
            var settings = sp.GetService<IAccountSettingsService>();
            var type = settings.GetValue(MailAccountSettingsDefinitions.MailAccountType);

            return type;
        });



        // The outbound protocol is SMTP for every account type in this registration.
        services.AddSingleton<OutboundProtocol>(sp =>
        {
            return OutboundProtocol.Smtp;
        });

        // The default IImapSpooler is named after the account's mail address, in the form
        // "ImapSpooler " followed by the address, without the parentheses used by the
        // named-spooler factory above.
        services.AddSingleton<IImapSpooler>(sp =>
        {
            sp.GetService<IImapSettings>();
            var accountSettings = sp.GetService<IAccountSettingsService>();

            return sp.GetService<ImapSpooler2>(ConstructorParameterOverride.With("name", $"ImapSpooler {accountSettings.GetValue(MailAccountSettingsDefinitions.MailAddress)}"));
        });

        // Chooses the inbound spooler from the resolved account type. Exchange and Graph return
        // the IInboundSpooler registered under the type's name; Local and Temp share
        // LocalMailSpooler; any other value throws NotSupportedException when first resolved.
        services.AddSingleton<IInboundSpooler>(sp =>
        {
            var mailAccountType = sp.GetService<MailAccountType>();

            switch (mailAccountType)
            {
                case MailAccountType.Imap:
                    return sp.GetService<IImapSpooler>();

                case MailAccountType.Pop3:
                    return sp.GetService<Pop3Spooler>();

                case MailAccountType.Exchange:
                    return sp.GetService<IInboundSpooler>(nameof(MailAccountType.Exchange));

                case MailAccountType.Graph:
                    return sp.GetService<IInboundSpooler>(nameof(MailAccountType.Graph));

                case MailAccountType.Local:
                case MailAccountType.Temp:
                    return sp.GetService<LocalMailSpooler>();

                default:
                    throw new NotSupportedException($"Not supported mail account type: {mailAccountType}");
            }
        });

        // Builds the SMTP spooler with the keyed handler map provider that holds only the
        // send-outbox mapping. The next two lines add keyed aliases under the Imap and Pop3 names
        // that forward to this same unkeyed registration.
        services.AddSingleton<ISmtpSpooler>(provider => provider.GetService<SmtpSpooler>(DependencyOverride.With(provider.GetService<ICommandHandlerMapProvider>(smtpCommandHandlerMapProviderName))));
        services.AddSingleton<ISmtpSpooler>(provider => provider.GetService<ISmtpSpooler>(), nameof(MailAccountType.Imap));
        services.AddSingleton<ISmtpSpooler>(provider => provider.GetService<ISmtpSpooler>(), nameof(MailAccountType.Pop3));

        // Outbound spooler by account type: IMAP and POP3 send through the SMTP spooler, Exchange
        // and Graph forward to the IOutboundSpooler registered under their own names, and Local
        // and Temp use NullOutboundSpooler.
        if (context.MailAccountType == MailAccountType.Imap ||
            context.MailAccountType == MailAccountType.Pop3)
        {
            services.AddSingleton<IOutboundSpooler>(sp => sp.GetService<ISmtpSpooler>());
        }
        else if (context.MailAccountType == MailAccountType.Exchange)
        {
            services.AddSingleton<IOutboundSpooler>(sp =>
                sp.GetService<IOutboundSpooler>(nameof(MailAccountType.Exchange)));
        }
        else if (context.MailAccountType == MailAccountType.Graph)
        {
            services.AddSingleton<IOutboundSpooler>(sp =>
                sp.GetService<IOutboundSpooler>(nameof(MailAccountType.Graph)));
        }
        else if (context.MailAccountType == MailAccountType.Local || context.MailAccountType == MailAccountType.Temp)
        {
            services.AddSingleton<IOutboundSpooler>(sp => sp.GetService<NullOutboundSpooler>());
        }
        else
        {
            throw new Exception($"Service {nameof(IOutboundSpooler)} has no mapping for mail account of type {context.MailAccountType}");
        }

        // Temp accounts get NullDatabaseCleaner; the other five listed types share
        // DatabaseCleaner.
        if (context.MailAccountType == MailAccountType.Imap
            || context.MailAccountType == MailAccountType.Pop3
            || context.MailAccountType == MailAccountType.Exchange
            || context.MailAccountType == MailAccountType.Graph
            || context.MailAccountType == MailAccountType.Local)
        {
            services.AddSingleton<IDatabaseCleaner>(sp => sp.GetService<DatabaseCleaner>());
        }
        else if (context.MailAccountType == MailAccountType.Temp)
        {
            services.AddSingleton<IDatabaseCleaner>(sp => sp.GetService<NullDatabaseCleaner>());
        }
        else
        {
            throw new Exception($"Service {nameof(IDatabaseCleaner)} has no mapping for mail account of type {context.MailAccountType}");
        }

        // Only IMAP, Exchange and Graph receive the MailOperations implementation; POP3, Local and
        // Temp get NullMailOperations.
        if (context.MailAccountType == MailAccountType.Imap
            || context.MailAccountType == MailAccountType.Exchange
            || context.MailAccountType == MailAccountType.Graph)
        {
            services.AddSingleton<IMailOperations>(sp => sp.GetService<MailOperations>());
        }
        else if (context.MailAccountType == MailAccountType.Pop3
                 || context.MailAccountType == MailAccountType.Local
                 || context.MailAccountType == MailAccountType.Temp)
        {
            services.AddSingleton<IMailOperations>(sp => sp.GetService<NullMailOperations>());
        }
        else
        {
            throw new Exception($"Service {nameof(IMailOperations)} has no mapping for mail account of type {context.MailAccountType}");
        }

        services.AddSingleton<IMigrationResultHandler, MailStoreMigrationResultHandler>();
        services.AddSingleton<IFailedOutboxMessagesService, FailedOutboxMessagesService>();

        // Collects every registered IDbFunction into one singleton collection, built when it is
        // first resolved.
        services.AddSingleton(sp => sp.GetAllServices<IDbFunction>());

        services.AddSingleton<IMailMessageThreader, MailMessageThreader>();
        // Gmail-specific thread storage is chosen only when both conditions hold: the account has
        // a non-empty refresh token and its provider type is Gmail. A Gmail account with an empty
        // refresh token therefore falls back to ByReferenceThreaderStorage.
        services.AddSingleton<IMailMessageThreaderStorage>(sp =>
        {
            var accountSettings = sp.GetService<IAccountSettingsService>();

            var isGmail = !string.IsNullOrEmpty(accountSettings.GetValue(AccountSettingsDefinitions.RefreshToken)) &&
                   accountSettings.GetValue(AccountSettingsDefinitions.ServerProviderType) == ServerProviderType.Gmail;
            if (isGmail)
            {
                return sp.GetService<GmailThreaderStorage>();
            }

            return sp.GetService<ByReferenceThreaderStorage>();
        });
        services.AddSingleton<MailMessageThreadService>();

        // Inside this lambda, services is the service provider rather than the outer collection.
        // For the four remote types it returns the MailMessageThreadService singleton registered
        // above, the same instance the next registration returns for IMailMessageThreadService.
        services.AddSingleton<IMailMessageThreadProcessor>(services =>
        {
            return services.GetService<MailAccountType>() switch
            {
                MailAccountType.Imap => services.GetService<MailMessageThreadService>(),
                MailAccountType.Pop3 => services.GetService<MailMessageThreadService>(),
                MailAccountType.Exchange => services.GetService<MailMessageThreadService>(),
                MailAccountType.Graph => services.GetService<MailMessageThreadService>(),
                MailAccountType.Temp => services.GetService<NullMailMessageThreadProcessor>(),
                MailAccountType.Local => services.GetService<NullMailMessageThreadProcessor>(),
                _ => throw new NotSupportedException()
            };
        });

        // Local and Temp get the null thread service; an account type outside the six listed
        // throws NotSupportedException.
        services.AddSingleton<IMailMessageThreadService>(services =>
        {
            return services.GetService<MailAccountType>() switch
            {
                MailAccountType.Imap => services.GetService<MailMessageThreadService>(),
                MailAccountType.Pop3 => services.GetService<MailMessageThreadService>(),
                MailAccountType.Exchange => services.GetService<MailMessageThreadService>(),
                MailAccountType.Graph => services.GetService<MailMessageThreadService>(),
                MailAccountType.Temp => services.GetService<NullMailMessageThreadService>(),
                MailAccountType.Local => services.GetService<NullMailMessageThreadService>(),
                _ => throw new NotSupportedException()
            };
        });

        // Factory that binds a FolderHierarchySynchronizer to a given IMAP client by injecting
        // that client as a dependency override.
        services.AddSingleton<Func<IImapClient, IFolderHierarchySynchronizer<Mail.Storage.Entities.Folder>>>(services =>
        {
            return imapClient => services.GetService<FolderHierarchySynchronizer>(
                DependencyOverride.With<IImapClient>(imapClient));
        });

        // Registers observable subjects for folder synchronization completion and sent messages in
        // this scope.
        services.AddSingletonObservableSubjectRegistration<SpoolerFolderSynchronizationCompleted>();
        services.AddSingletonObservableSubjectRegistration<Messages.MessageSentEventArgs>();

        services.AddSingleton<ISearchService, SearchService>();
        services.AddSingleton<IMailAddressDataService, MailAddressDataService>();
        services.AddSingleton<IMessageDownloader, BatchMimeDownloader>();

        services.AddSingleton<IMessagePartDownloader, MessagePartDownloader>();

        // Folder structures are keyed by the account type's name; Local and Temp share
        // LocalAccountFolderStructure. The unkeyed registration below resolves the key that
        // matches the current MailAccountType.
        services.AddSingleton<IMailFolderStructure, ImapFolderStructure>(MailAccountType.Imap.ToString());
        services.AddSingleton<IMailFolderStructure, Pop3FolderStructure>(MailAccountType.Pop3.ToString());
        services.AddSingleton<IMailFolderStructure, LocalAccountFolderStructure>(MailAccountType.Local.ToString());
        services.AddSingleton<IMailFolderStructure, LocalAccountFolderStructure>(MailAccountType.Temp.ToString());

        services.AddSingleton<IMailFolderStructure>(provider =>
            provider.GetService<IMailFolderStructure>(
                provider.GetService<MailAccountType>().ToString()));

        // Outbound connections always use SmtpConnection, while the inbound connection is
        // registered here only under the Pop3 key.
        services.AddSingleton<IOutboundConnection, SmtpConnection>();

        services.AddSingleton<IInboundConnection, Pop3Connection>(MailAccountType.Pop3.ToString());
        services.AddSingleton<IMailProviderDataService, MailProviderDataService>();

        // Inbound and outbound connectors each receive MailAuthenticationInfo resolved for their
        // own direction, injected as IAuthenticationInfo.
        services.AddSingleton<IInboundConnectionConnector>(provider =>
        {
            var authenticationInfo = provider.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Incoming));
            return provider.GetService<Pop3Connector>(DependencyOverride.With<IAuthenticationInfo>(authenticationInfo));
        });

        services.AddSingleton<IOutboundConnectionConnector>(provider =>
        {
            var authenticationInfo = provider.GetService<MailAuthenticationInfo>(DependencyOverride.With(MailConnectionDirection.Outgoing));
            return provider.GetService<SmtpConnector>(DependencyOverride.With<IAuthenticationInfo>(authenticationInfo));
        });

        services.AddSingleton<MailMessageUtils>();
        services.AddSingleton<IAccountRemoteItemIdMapProvider, MailAccountItemIdMapService>();
        return serviceScope;
    }

    /// <summary>
    /// Private overload on the raw service collection; the public IApplicationScope overload calls
    /// it first and then adds the protocol logger factory.
    /// </summary>
    static IServiceCollection AddMailCoreApplicationServices(this IServiceCollection services)
    {
        // Builds a MIME builder for a composed message. The constructor parameter for the summary
        // is named by the literal "mailMessageSummary" because the lambda parameter is called
        // message. One data object is injected as all three builder interfaces.
        services.AddSingleton<Func<string, Mail.Storage.Entities.MailMessageSummary, IReadOnlyDictionary<string, string>, IMimeMessageBuilder>>(
            provider =>
                (body, message, additionalHeaders) =>
                {
                    var data = provider.GetService<Mime.MimeEntityData.MailCompositionMimeMessageData>(
                        ConstructorParameterOverride.With(nameof(body), body),
                        ConstructorParameterOverride.With("mailMessageSummary", message),
                        ConstructorParameterOverride.With(nameof(additionalHeaders), additionalHeaders));

                    return provider.GetService<MimeMessageBuilder>(
                        DependencyOverride.With<IMimeEntityData>(data),
                        DependencyOverride.With<IMailBoxAddresses>(data),
                        DependencyOverride.With<IMimeMessageData>(data));
                }
        );

        // Builds a MIME builder from separately supplied entity data, mailbox addresses and
        // message data, each passed as a dependency override.
        services.AddSingleton<Func<IMimeEntityData, IMailBoxAddresses, IMimeMessageData, IMimeMessageBuilder>>(
            provider =>
                (entityData, mailBoxAddresses, mimeMessageData) =>
                {
                    return provider.GetService<MimeMessageBuilder>(
                        DependencyOverride.With(entityData),
                        DependencyOverride.With(mailBoxAddresses),
                        DependencyOverride.With(mimeMessageData));
                }
        );

        // Builds a MIME builder for a calendar appointment mail, where the appointment data object
        // fills all three builder interfaces.
        services.AddSingleton<Func<EmailData, IMimeMessageBuilder>>(
            provider =>
                (emailData) =>
                {
                    var data = provider.GetService<Mime.MimeEntityData.CalendarAppointmentMailMessageData>(
                        ConstructorParameterOverride.With(nameof(emailData), emailData));

                    return provider.GetService<MimeMessageBuilder>(
                        DependencyOverride.With<IMimeEntityData>(data),
                        DependencyOverride.With<IMailBoxAddresses>(data),
                        DependencyOverride.With<IMimeMessageData>(data));
                }
        );

        services.AddTransient<IMessagePartDataService, MessagePartDataService>();
        // The host data service receives a resource provider built with the key "CoreResources",
        // passed to the constructor parameter named key.
        services.AddSingleton<IMailHostDataService>(
            provider => provider.GetService<MailHostDataService>(
                DependencyOverride.With(provider.GetService<IResourceProvider>(ConstructorParameterOverride.With("key", "CoreResources")))));
        services.AddTransient<IMailMetadataService, MailMetadataService>();
        services.AddTransient<IMailAccountSettings, MailAccountSettings>();
        services.AddTransient<IApplicationSettings, MailApplicationSettings>();
        services.AddTransient<ICertificatesSettingsHelper, CertificatesSettingsHelper>();
        services.AddTransient<IMailMessageSummaryMetadataService, MailMessageSummaryMetadataService>();
        services.AddTransient<IMailCompositionService, MailCompositionService>();

        // Picks the inbound connection registered under the current account type's name, such as
        // the Pop3Connection keyed by AddCoreMailAccountServices.
        services.AddTransient<IInboundConnection>(
            provider => provider
                .GetService<IInboundConnection>(
                    provider.GetService<MailAccountType>().ToString()));

        // Synchronizers keyed by account type name; Local and Temp share LocalSynchronizator, and
        // the next registration forwards to the one for the current type.
        services.AddTransient<IMailSynchronizator, ImapSynchronizator>(MailAccountType.Imap.ToString());
        services.AddTransient<IMailSynchronizator, Pop3Synchronizator>(MailAccountType.Pop3.ToString());
        services.AddTransient<IMailSynchronizator, LocalSynchronizator>(MailAccountType.Local.ToString());
        services.AddTransient<IMailSynchronizator, LocalSynchronizator>(MailAccountType.Temp.ToString());

        services.AddTransient<IMailSynchronizator>(
            provider => provider
                .GetService<IMailSynchronizator>(
                    provider.GetService<MailAccountType>().ToString()));

        // Dependent commands are keyed by the name of a stored operation type, which lets the
        // factory below turn a stored operation into a command.
        services.AddTransient<IDependentCommand, MoveMessageCommand>(Mail.Storage.Enums.OperationTypes.MessageMove.ToString());
        services.AddTransient<IDependentCommand, CopyMessageCommand>(Mail.Storage.Enums.OperationTypes.MessageCopy.ToString());
        services.AddTransient<IDependentCommand, CreateFolderCommand>(Mail.Storage.Enums.OperationTypes.FolderCreate.ToString());
        services.AddTransient<IDependentCommand, DeleteFolderCommand>(Mail.Storage.Enums.OperationTypes.FolderDelete.ToString());
        services.AddTransient<IDependentCommand, RenameOrMoveFolderCommand>(Mail.Storage.Enums.OperationTypes.FolderRenameMove.ToString());

        // Resolves the command keyed by the operation's type name and passes the operation to its
        // constructor. For example, an operation of type MessageMove resolves MoveMessageCommand
        // with that operation as its mailOperation argument.
        services.AddTransient<Func<Mail.Storage.Entities.MailOperation, IDependentCommand>>(provider =>
            mailOperation =>
                provider.GetService<IDependentCommand>(mailOperation.OperationType.ToString(),
                    ConstructorParameterOverride.With(nameof(mailOperation), mailOperation)));

        services.AddTransient<IMailMessageLoader, MailMessageLoader>();

        services.AddSingleton<IMailMessageContentDecoder, MailMessageContentDecoder>();
        services.AddSingleton<ITextPartToHtmlConverter, TextPartToHtmlConverter>();

        services.AddSingleton<MimeMessageUtils>();

        services.AddTransient<IMailAccount, MailAccount>();
        services.AddTransient<IMailMessageDataService, MailMessageDataService>();
        // All four remote account types share MailRemoteService, while Local and Temp use
        // NullMailCommandsService; the unkeyed registration below forwards by the current account
        // type.
        services.AddTransient<IRemoteService, MailRemoteService>(MailAccountType.Imap.ToString());
        services.AddTransient<IRemoteService, MailRemoteService>(MailAccountType.Pop3.ToString());
        services.AddTransient<IRemoteService, MailRemoteService>(MailAccountType.Exchange.ToString());
        services.AddTransient<IRemoteService, MailRemoteService>(MailAccountType.Graph.ToString());
        services.AddTransient<IRemoteService, NullMailCommandsService>(MailAccountType.Local.ToString());
        services.AddTransient<IRemoteService, NullMailCommandsService>(MailAccountType.Temp.ToString());

        services.AddTransient<IRemoteService>(
            provider => provider
                .GetService<IRemoteService>(
                    provider.GetService<MailAccountType>().ToString()));

        services.AddTransient<IMailCredentialsManager, MailCredentialsManager>();
        services.AddTransient<IAccountCredentials, AccountCredentials>();

        // Builds account credentials for a given application account by injecting it as a
        // dependency override.
        services.AddTransient<Func<OrganizerData.Account, IAccountCredentials>>(
            provider => account =>
                provider.GetService<IAccountCredentials>(DependencyOverride.With(account)));

        services.AddTransient<IHtmlToTextConverter, HtmlToTextConverter>();
        services.AddTransient<IPlainTextToHtmlConverter, PlainTextToHtmlConverter>();
        // The Organizer core's converter, with which the calendar's iCalendar adapters write event descriptions; nothing registered it.
        services.AddTransient<OfficeSuite.Organizer.Core.Interfaces.IHtmlToTextConverter, Mime.HtmlToTextConverter>();

        // Two composition factories: the one-argument form builds the temp composition service for
        // an account item, and the two-argument form builds the draft service bound to both the
        // item and a target account.
        services.AddTransient<Func<OrganizerData.AccountItem, ICompositionMailMessageService>>(
            provider => accountMessage =>
                provider.GetService<CompositionTempMailMessageService>(
                    DependencyOverride.With(accountMessage)));

        services.AddTransient<Func<OrganizerData.AccountItem, OrganizerData.Account, ICompositionMailMessageService>>(
            provider => (accountMessage, targetAccount) =>
                provider.GetService<CompositionDraftMailMessageService>(
                    DependencyOverride.With(accountMessage),
                    DependencyOverride.With(targetAccount)));

        // Wraps a new message in a MailMessageComposition through the constructor parameter named
        // newMessage.
        services.AddTransient<Func<OrganizerData.AccountItem, MailComposition.IMailMessageComposition>>(
            provider => newMessage =>
                provider.GetService<MailComposition.MailMessageComposition>(
                    ConstructorParameterOverride.With(nameof(newMessage), newMessage)));

        services.AddTransient<IMailMessagePartDownloader, MailMessagePartDownloader>();

        services.AddSingleton<Imap.Commands.IImapCommandMetadata, Imap.Commands.ImapCommandMetadata>();

        // Connection testers are keyed: the IMAP, POP3 and SMTP testers by their class names, and
        // the Exchange and Graph testers by the ServerType names. The selector below must use
        // these same keys.
        services.AddTransient<IConnectionTester, ImapConnectionTester>(nameof(ImapConnectionTester));
        services.AddTransient<IConnectionTester, Pop3ConnectionTester>(nameof(Pop3ConnectionTester));
        services.AddTransient<IConnectionTester, SmtpConnectionTester>(nameof(SmtpConnectionTester));
        services.AddTransient<IConnectionTester, OfficeSuite.Organizer.Exchange.ConnectionTesting.ExchangeConnectionTester>(nameof(ServerType.Exchange));
        services.AddTransient(sp => new Func<string, OfficeSuite.Organizer.Exchange.ConnectionTesting.IExchangeConnectionTestClient>(host => sp.GetService<OfficeSuite.Organizer.Exchange.ConnectionTesting.ExchangeConnectionTestClient>()));
        services.AddTransient<OfficeSuite.Organizer.Exchange.AutoDiscover.IExchangeAutoDiscoverService, OfficeSuite.Organizer.Exchange.AutoDiscover.ExchangeAutoDiscoverService>();
        services.AddTransient<IConnectionTester, OfficeSuite.Organizer.Graph.GraphConnectionTester>(nameof(ServerType.Graph));

        // Testers are resolved by server type name. Any other server type throws.
        services.AddTransient<Func<ServerType, IConnectionTester>>(sp =>
            serverType => serverType switch
            {
                ServerType.Imap => sp.GetService<IConnectionTester>(nameof(ImapConnectionTester)),
                ServerType.Pop3 => sp.GetService<IConnectionTester>(nameof(Pop3ConnectionTester)),
                ServerType.Smtp => sp.GetService<IConnectionTester>(nameof(SmtpConnectionTester)),
                ServerType.Exchange => sp.GetService<IConnectionTester>(nameof(ServerType.Exchange)),
                ServerType.Graph => sp.GetService<IConnectionTester>(nameof(ServerType.Graph)),
                _ => throw new NotSupportedException($"serverType '{serverType}' is not supported."),
            }
        );

        services.AddSingleton<IMailGroupExpander, MailGroupExpander>();

        services.AddTransient<ITranslationDataService, TranslationDataService>();

        return services;
    }

    /// <summary>
    /// Public entry point for the application scope: registers the shared application services,
    /// then the protocol logger factory, and returns the scope for chaining.
    /// </summary>
    public static IApplicationScope AddMailCoreApplicationServices(this IApplicationScope scope)
    {
        var services = scope.Services.AddMailCoreApplicationServices();

        // Transient factory for protocol loggers. When the IMAP protocol log setting is off it
        // returns NullProtocolLogger; callers always receive a logger.
        services.AddTransient<Func<string, IProtocolLogger>>(sp =>
            (logFilePrefix) =>
            {
                var imapSettings = sp.GetService<IImapSettings>();

                IProtocolLogger protocolLogger = null;

                if (imapSettings.EnableImapProtocolLog)
                {
                    var globalSettings = sp.GetService<IGlobalSettings>();
                    var accountSettings = sp.GetService<IAccountSettingsService>();
                    // The dash separator is added only for a non-empty prefix, so the prefix
                    // "sync" gives a file name starting "sync-" followed by the mail address,
                    // while an empty prefix starts the name with the address itself.
                    var fileNameSeparator = !string.IsNullOrEmpty(logFilePrefix) ? "-" : "";

                    // The file path joins the log directory, the optional prefix, the mail
                    // address, the current long time string and a new GUID. The GUID keeps names
                    // distinct when two loggers for the same account are created within the same
                    // second.
                    protocolLogger = new ProtocolLogger(
                        globalSettings.ImapLogsDirectory +
                        $"/{logFilePrefix}{fileNameSeparator}{accountSettings.GetValue(MailAccountSettingsDefinitions.MailAddress)}" +
                        $"-{DateTime.Now.ToLongTimeString()}" +
                        $"-{Guid.NewGuid().ToString()}.log");
                }

                return protocolLogger ?? new NullProtocolLogger();
            }
        );

        return scope;
    }
}
