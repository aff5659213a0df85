/*
 * Builds the application's dependency-injection container. Setup fills one static Unity container
 * in this order: the shared registrations, then the platform-specific ones, then the mail,
 * storage, account-wizard, viewer and editor services. It finishes by handing the container to the
 * service locator. Services that depend on the account protocol are registered twice, under the
 * names of MailAccountType values, and an unnamed factory picks one by resolving MailAccountType
 * from whichever container is asking. Per-account child scopes are created and cached by
 * ResolveAccountDependencyScope; the account factory registers MailAccountType and the account
 * database context factory in them, so the protocol-keyed services resolve there. Platform
 * registrations must come before the main chain, because the chain reads IGlobalSettings while it
 * is being built.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using CefSharp;
using MailKit.Net.Imap;
using Microsoft.IO;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using MiraLor;
using MiraLor.Localization;
using MiraLor.Utils.UWP;
using GalreRex.Calendar.Storage;
using GalreRex.DesktopNotifications;
using GalreRex.Framework;
using GalreRex.Framework.Wpf;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Infrastructure.Unity;
using GalreRex.Mail.Cef;
using GalreRex.Mail.Common;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Commands;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.EventArguments;
using GalreRex.Mail.Core.Imap;
using GalreRex.Mail.Core.Imap.Commands;
using GalreRex.Mail.Core.Imap.Handlers;
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.Core.Messages;
using GalreRex.Mail.Core.Mime;
using GalreRex.Mail.Core.Pop3;
using GalreRex.Mail.Core.Pop3.Commands;
using GalreRex.Mail.Core.Pop3.Handlers;
using GalreRex.Mail.Core.Resources;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Core.Services;
using GalreRex.Mail.Core.Smtp;
using GalreRex.Mail.Core.Smtp.Commands;
using GalreRex.Mail.Core.Threading;
using GalreRex.Mail.MailEditor;
using GalreRex.Mail.MailViewer;
using GalreRex.Mail.SignatureEditor;
using GalreRex.Mail.Storage;
using GalreRex.Mail.Storage.Data;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Storage.Enums;
using GalreRex.Mail.Storage.Events;
using GalreRex.Mail.Storage.Interfaces;
using GalreRex.Mail.Storage.Migrations;
using GalreRex.Mail.Storage.Pooling;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Controls.TreeView;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Core.DragAndDrop;
using GalreRex.Mail.Wpf.Data;
using GalreRex.Mail.Wpf.DataVirtualization;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.Infrastructure;
using GalreRex.Mail.Wpf.Services;
using GalreRex.Mail.Wpf.Utils;
using GalreRex.Mail.Wpf.Validation;
using GalreRex.Mail.Wpf.Validation.AccountSetup;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;
using GalreRex.Mail.Wpf.ViewModels.FileMenu;
using GalreRex.Mail.Wpf.Windows.Services;
using GalreRex.OAuth2;
using GalreRex.Organizer.Common;
using GalreRex.Organizer.Configuration;
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.Interfaces;
using GalreRex.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Storage;
using GalreRex.Organizer.Storage.Data;
using GalreRex.Organizer.Storage.Interfaces;
using GalreRex.Organizer.Storage.Pooling;
using GalreRex.Storage;
using GalreRex.Storage.Data;
using GalreRex.Storage.Interfaces;
using Entities = GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Config
{
    /// <summary>
    /// This class acts as an IoC container configuration module<br />
    /// You can use this to register dependencies, specify their lifetime and instantiate them.
    /// </summary>
    public class DependencyConfig
    {
        /// <summary>
        /// The single static container that Setup fills and that the service locator wraps.
        /// Registrations with a container-controlled lifetime become one instance for the whole
        /// application. Hierarchical ones get one instance per container, so each per-account child
        /// scope gets its own copy. Registrations with no lifetime manager produce a new instance
        /// on every resolve.
        /// </summary>
        private static IUnityContainer container = new UnityContainer();

        /// <summary>
        /// Registers all the services or dependencies
        /// </summary>
        public static void Setup()
        {
            // Wraps the container in a service-collection adapter, which the shared registration
            // helpers used just below take as their parameter.
            var diContainer = container.AddServiceProviderAdapter();

            // Shared registrations go first, so that the more specific registrations later in
            // Setup can be added on top of them.
            RegisterCommonDependencies(diContainer);
            // Must run before the main registration chain. That chain calls
            // container.Resolve<IGlobalSettings>() while building the toast notification
            // registration, and IGlobalSettings is only registered here.
            RegisterPlatformSpecificDependencies(container, diContainer);

            // One logger for the whole application, created once by LoggerFactory the first time
            // it is resolved. Lifetimes are scoped per container, so per-account child scopes that
            // resolve ILogger also get this same instance.
            container.RegisterType<ILogger>(
                new ContainerControlledLifetimeManager(),
                new InjectionFactory(c => c.Resolve<LoggerFactory>().Create()));

            // MailApplication is a singleton exposed as both IApplication and IApplicationState
            // through factories, so both resolve to the same object. Protocol-specific services
            // follow one pattern: named registrations under "Imap" and "Pop3", plus an unnamed
            // factory that looks up MailAccountType in the current container and resolves the
            // matching name. Func registrations turn runtime arguments into ParameterOverride or
            // DependencyOverride values. Resolving ImapConnection directly always throws, which
            // forces callers through IInboundConnection. Commands are keyed by
            // GetCommandRegistrationName; for example, OpenFolder with Pop3 gives
            // "OpenFolderPop3", which maps to NullPop3Command.
            container.RegisterType<MailApplication>(new ContainerControlledLifetimeManager())
                .RegisterType<IApplication>(new InjectionFactory(c => c.Resolve<MailApplication>()))
                .RegisterType<IApplicationState>(new InjectionFactory(c => c.Resolve<MailApplication>()))
                .RegisterType<IMimeMessageBuilder, MimeMessageBuilder>(new HierarchicalLifetimeManager())
                .RegisterType<ILocalization, Localization>(new ContainerControlledLifetimeManager())
                .RegisterType<IDateChangedNotifier, DateChangedNotifier>(new ContainerControlledLifetimeManager())
                .RegisterType<IInboundConnectionTester, ImapConnectionTester>(MailAccountType.Imap.ToString())
                .RegisterType<IInboundConnectionTester, Pop3ConnectionTester>(MailAccountType.Pop3.ToString())
                .RegisterType<Func<MailAccountType, IInboundConnectionTester>>(new InjectionFactory(c =>
                    (Func<MailAccountType, IInboundConnectionTester>) (accountType => c.Resolve<IInboundConnectionTester>(accountType.ToString()))))
                .RegisterType<IOutboundConnectionTester, SmtpConnectionTester>()
                .RegisterType<IDbConnectionProvider, SQLiteConnectionProvider>(new HierarchicalLifetimeManager())
                .RegisterType<IDbConnectionStringProvider, SQLiteConnectionStringProvider>(new HierarchicalLifetimeManager())
                .RegisterType<IPushNotificationListener, NullPushNotificationListener>(MailAccountType.Pop3.ToString())
                .RegisterType<IPushNotificationListener, ImapPushNotificationListener>(MailAccountType.Imap.ToString())
                .RegisterType<IMailOperations, MailOperations>(new HierarchicalLifetimeManager())
                .RegisterType<IPushNotificationListener>(
                    new HierarchicalLifetimeManager(),
                    new InjectionFactory(c => c.Resolve<IPushNotificationListener>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<IIdleListener, ImapIdleListener>()
                .RegisterType<IInboundConnectionConnector, ImapConnector>(MailAccountType.Imap.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IInboundConnectionConnector, Pop3Connector>(MailAccountType.Pop3.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IInboundConnectionConnector>(new InjectionFactory(c => c.Resolve<IInboundConnectionConnector>(c.Resolve<MailAccountType>().ToString())))
#pragma warning disable RECS0096 // Type parameter is never used
                .RegisterType<IOutboundConnectionConnector, SmtpConnector>(new HierarchicalLifetimeManager())
                .RegisterType<IInboundSpooler, ImapSpooler>(MailAccountType.Imap.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IInboundSpooler, Pop3Spooler>(MailAccountType.Pop3.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IInboundSpooler>(new InjectionFactory(c => c.Resolve<IInboundSpooler>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<IUnsolicitedMessageQueueDispatcher>(new InjectionFactory(c => c.Resolve<IInboundSpooler>() as IUnsolicitedMessageQueueDispatcher))
                .RegisterType<Func<RemoteFolder, RemoteFolder.UnsolicitedQueueExecutor>>(new InjectionFactory(c =>
                    (Func<RemoteFolder, RemoteFolder.UnsolicitedQueueExecutor>) (remoteFolder => c.Resolve<RemoteFolder.UnsolicitedQueueExecutor>(
                        new DependencyOverride<RemoteFolder>(remoteFolder)))))
                .RegisterType<Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand>>(new InjectionFactory(c =>
                    (Func<RemoteFolder, ExecuteUnsolicitedMessageQueueCommand>) (remoteFolder => c.Resolve<ExecuteUnsolicitedMessageQueueCommand>(
                        new DependencyOverride<RemoteFolder>(remoteFolder)))))
                .RegisterType<IOutboundSpooler, SmtpSpooler>(new HierarchicalLifetimeManager())

                .RegisterType<IEntityMapProvider>(
                    new ContainerControlledLifetimeManager(),
                    new InjectionFactory(c =>
                        EntityMapBuilder.BuildMappingProvider(mc =>
                        {
                            // Organizer, mail and calendar entity mappings are merged into one
                            // provider. The provider is registered as a singleton, so this builder
                            // runs only on the first resolve of IEntityMapProvider.
                            mc.AddRange(OrganizerEntityMappingsDefinitions.Mappings);
                            // Mail mappings are added after the organizer ones, into the same
                            // collection the builder hands in.
                            mc.AddRange(MailEntityMappingsDefinitions.Mappings);
                            // Calendar mappings complete the set, so a single provider serves the
                            // organizer, mail and calendar contexts.
                            mc.AddRange(CalendarEntityMappingsDefinitions.Mappings);
                        })
                    ))

                .RegisterType<IDbContextFactory<AppStoreDbContext>, DbContextFactory<AppStoreDbContext>>()
                .RegisterType<IDbContextFactory<TempDbContext>, DbContextFactory<TempDbContext>>(new ContainerControlledLifetimeManager())
                .RegisterType<IDbContextFactory<MailAccountDbContext>, DbContextFactory<MailAccountDbContext>>()
                .RegisterType<IDbContextFactory<MailAccountIndexDbContext>, DbContextFactory<MailAccountIndexDbContext>>()

                .RegisterType<IAppStoreConnectionPool, AppStoreDbConnectionPool>(new ContainerControlledLifetimeManager())
                .RegisterType<ITempStoreConnectionPool, TempStoreConnectionPool>(new ContainerControlledLifetimeManager())
                .RegisterType<IAccountStoreConnectionPool, AccountStoreDbConnectionPool>(new HierarchicalLifetimeManager())
                .RegisterType<IAccountIndexStoreConnectionPool, MailAccountIndexStoreConnectionPool>(new HierarchicalLifetimeManager())

                .RegisterType<Func<DbConnectionParams, AppStoreDbContext>>(new InjectionFactory(c =>
                    (Func<DbConnectionParams, AppStoreDbContext>) (connParams => c.Resolve<AppStoreDbContext>(
                            new DependencyOverride<IConnectionReleaseHandle>(
                                c.Resolve<IAppStoreConnectionPool>().GetConnectionHandle(connParams ?? new DbConnectionParams()))
                        )
                    )))
                .RegisterType<Func<DbConnectionParams, TempDbContext>>(new InjectionFactory(c =>
                    (Func<DbConnectionParams, TempDbContext>) (connParams => c.Resolve<TempDbContext>(
                        new DependencyOverride<IConnectionReleaseHandle>(c.Resolve<ITempStoreConnectionPool>().GetConnectionHandle(connParams ?? new DbConnectionParams())))
                    )))
                .RegisterType<Func<DbConnectionParams, MailAccountDbContext>>(new InjectionFactory(c =>
                    (Func<DbConnectionParams, MailAccountDbContext>) (connParams =>
                    {
                        // The Account is resolved in the calling container before the connection
                        // handle is taken, so its resolution happens ahead of the context's. The
                        // returned value is not kept.
                        c.Resolve<Entities.Account>();

                        // A null connParams falls back to a default DbConnectionParams. The handle
                        // comes from the account-store pool, which is hierarchical and so belongs
                        // to the calling per-account scope. It is injected as the context's
                        // IConnectionReleaseHandle.
                        return c.Resolve<MailAccountDbContext>(
                            new DependencyOverride<IConnectionReleaseHandle>(c.Resolve<IAccountStoreConnectionPool>().GetConnectionHandle(connParams ?? new DbConnectionParams()))
                        );
                    })))
                .RegisterType<Func<DbConnectionParams, MailAccountIndexDbContext>>(new InjectionFactory(c =>
                    (Func<DbConnectionParams, MailAccountIndexDbContext>) (connParams =>
                    {
                        // As for the mail account context, the Account is resolved first in the
                        // same container, and the result is not kept.
                        c.Resolve<Entities.Account>();

                        // Same shape as the account context factory, but the handle comes from the
                        // index-store pool, which is also hierarchical. Each account scope
                        // therefore reaches its own index database connections.
                        return c.Resolve<MailAccountIndexDbContext>(
                            new DependencyOverride<IConnectionReleaseHandle>(c.Resolve<IAccountIndexStoreConnectionPool>().GetConnectionHandle(connParams ?? new DbConnectionParams()))
                        );
                    })))

                .RegisterType<MessageBroker>(new HierarchicalLifetimeManager())
                .RegisterType<IMessageBroker>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<MessageBroker>()))
                .RegisterType<IMessageObserver>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<MessageBroker>()))

#pragma warning restore RECS0096 // Type parameter is never used
                .RegisterType<IRemoteStoreService, RemoteStoreService>(new HierarchicalLifetimeManager())
                .RegisterType<IMessagePartDataService, MessagePartDataService>()
                .RegisterType<IOutgoingMailService, OutgoingMailService>()
                .RegisterType<IResourceProvider, CoreResourcesProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<IMailHostDataService, MailHostDataService>(new ContainerControlledLifetimeManager())
                .RegisterType<IMailProviderDataService, MailProviderDataService>(new HierarchicalLifetimeManager())
                .RegisterType<IOAuthService, OAuthService>()
                .RegisterType<IMailAccountSettings, MailAccountSettings>()
                .RegisterType<IApplicationSettings, MailApplicationSettings>()
                .RegisterType<ICertificatesSettingsHelper, CertificatesSettingsHelper>()
                .RegisterType<IAccountSettingsService, AccountSettingsService>(new InjectionConstructor(
                    new ResolvedParameter<ILogger>(),
                    new ResolvedParameter<IDbContextFactory<AccountDbContext>>(),
                    new ResolvedParameter<ISessionStorageRepository>("accountSession")
                ))
                .RegisterType<IApplicationSettingsService, Organizer.Core.Services.ApplicationSettingsService>(new InjectionConstructor(
                    new ResolvedParameter<ILogger>(),
                    new ResolvedParameter<IDbContextFactory<AppStoreDbContext>>(),
                    new ResolvedParameter<ISessionStorageRepository>("applicationSession")
                ))
                .RegisterType<ISessionStorageRepository, SessionStorageRepository>("applicationSession", new ContainerControlledLifetimeManager())
                .RegisterType<ISessionStorageRepository, SessionStorageRepository>("accountSession", new HierarchicalLifetimeManager())
                .RegisterType<IInputOutputService, InputOutputServiceImpl>()
                .RegisterType<IMailCompositionService, MailCompositionService>()
                .RegisterType<IProfileUtils, ProfileUtils>()
                .RegisterType<IFileUtils, GalreRex.Mail.Core.FileUtils>()
                .RegisterType<IDispatcher, MainThreadDispatcher>(new ContainerControlledLifetimeManager())
                .RegisterType<IStorageManager, StorageManager>(new ContainerControlledLifetimeManager())
                .RegisterType<IStorageVersioningProvider, StorageVersioningProvider>(new ContainerControlledLifetimeManager())
                .RegisterType<ImapIdleListener>(new HierarchicalLifetimeManager())
                .RegisterType<IFolderStructure, ImapFolderStructure>(MailAccountType.Imap.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IFolderStructure, Pop3FolderStructure>(MailAccountType.Pop3.ToString(), new HierarchicalLifetimeManager())
                .RegisterType<IFolderStructure>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<IFolderStructure>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<IOutboundConnection, SmtpConnection>(new HierarchicalLifetimeManager())
                .RegisterType<ImapConnection>(new InjectionFactory(c => throw new InvalidOperationException("Inject 'ImapConnection' using 'IInboundConnection'.")))
                .RegisterType<IInboundConnection, ImapConnection>(MailAccountType.Imap.ToString(), new HierarchicalLifetimeManager())
#pragma warning disable RECS0096 // Type parameter is never used
                .RegisterType<IInboundConnection, Pop3Connection>(MailAccountType.Pop3.ToString(), new HierarchicalLifetimeManager())
#pragma warning restore RECS0096 // Type parameter is never used
                .RegisterType<IInboundConnection>(new InjectionFactory(c => c.Resolve<IInboundConnection>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<ISynchronizator, ImapSynchronizator>(MailAccountType.Imap.ToString())
                .RegisterType<ISynchronizator, Pop3Synchronizator>(MailAccountType.Pop3.ToString())
                .RegisterType<ISynchronizator>(new InjectionFactory(c => c.Resolve<ISynchronizator>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<IRemoteStoreConnector, ImapRemoteStoreConnector>(MailAccountType.Imap.ToString())
                .RegisterType<IRemoteStoreConnector, Pop3RemoteStoreConnector>(MailAccountType.Pop3.ToString())
                .RegisterType<IRemoteStoreConnector>(new InjectionFactory(c => c.Resolve<IRemoteStoreConnector>(c.Resolve<MailAccountType>().ToString())))
                .RegisterType<IMailCommand, SyncFolderClientToServerCommand>(GetCommandRegistrationName(CommandType.SyncFolderClientToServer, MailAccountType.Imap))
                .RegisterType<IMailCommand, SyncFolderServerToClientCommand>(GetCommandRegistrationName(CommandType.SyncFolderServerToClient, MailAccountType.Imap))
                .RegisterType<IMailCommand, ExecuteDependentQueueCommand>(GetCommandRegistrationName(CommandType.ExecuteDependentQueue, MailAccountType.Imap))
                .RegisterType<IMailCommand, SyncFolderTreeCommand>(GetCommandRegistrationName(CommandType.SyncFolderTree, MailAccountType.Imap))
                .RegisterType<IMailCommand, OpenFolderCommand>(GetCommandRegistrationName(CommandType.OpenFolder, MailAccountType.Imap))
                .RegisterType<IMailCommand, DownloadMessagePartContentCommand>(GetCommandRegistrationName(CommandType.DownloadMessagePartContent, MailAccountType.Imap))
                .RegisterType<IMailCommand, SyncFolderTreeNonCancellableCommand>(GetCommandRegistrationName(CommandType.SyncFolderTreeNonCancellable, MailAccountType.Imap))
                .RegisterType<IMailCommand, DownloadMessageCommand>(GetCommandRegistrationName(CommandType.DownloadMessage, MailAccountType.Imap))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.SyncFolderClientToServer, MailAccountType.Pop3))
                .RegisterType<IMailCommand, Pop3SyncFolderServerToClientCommand>(GetCommandRegistrationName(CommandType.SyncFolderServerToClient, MailAccountType.Pop3))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.ExecuteDependentQueue, MailAccountType.Pop3))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.SyncFolderTree, MailAccountType.Pop3))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.OpenFolder, MailAccountType.Pop3))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.DownloadMessagePartContent, MailAccountType.Pop3))
                .RegisterType<IMailCommand, NullPop3Command>(GetCommandRegistrationName(CommandType.SyncFolderTreeNonCancellable, MailAccountType.Pop3))
                .RegisterType<IMailCommand, Pop3DownloadMessageCommand>(GetCommandRegistrationName(CommandType.DownloadMessage, MailAccountType.Pop3))
                .RegisterType<IMailCommand, SendOutboxMessagesCommand>(nameof(SendOutboxMessagesCommand) + "Smtp")
                .RegisterType<Func<CommandType, IMailCommand>>(new InjectionFactory(c =>
                    (Func<CommandType, IMailCommand>)(commandType => c.Resolve<IMailCommand>(GetCommandRegistrationName(commandType, c.Resolve<MailAccountType>())))))
                .RegisterType<Func<CommandType, int, IMailCommand>>(new InjectionFactory(c =>
                    (Func<CommandType, int, IMailCommand>)((commandType, folderId) => c.Resolve<IMailCommand>(GetCommandRegistrationName(commandType, c.Resolve<MailAccountType>()), new ParameterOverride("folderId", folderId)))))
                .RegisterType<Func<CommandType, IEnumerable<int>, IMailCommand>>(new InjectionFactory(c =>
                    (Func<CommandType, IEnumerable<int>, IMailCommand>)((commandType, messagePartIds) => c.Resolve<IMailCommand>(GetCommandRegistrationName(commandType, c.Resolve<MailAccountType>()), new ParameterOverride("messagePartIds", messagePartIds)))))
                .RegisterType<Func<CommandType, int, string, IMailCommand>>(new InjectionFactory(c =>
                    (Func<CommandType, int, string, IMailCommand>)((commandType, messageId, filePath) =>
                        c.Resolve<IMailCommand>(GetCommandRegistrationName(commandType, c.Resolve<MailAccountType>()), new ParameterOverride("messageId", messageId), new ParameterOverride("filePath", filePath)))))
                .RegisterType<Func<string, IRoutedCommandHandler>>(new InjectionFactory(c =>
                    (Func<string, IRoutedCommandHandler>) (name => c.Resolve<IRoutedCommandHandler>(name))))
                .RegisterType<Func<string, IMailCommand>>(new InjectionFactory(c =>
                    (Func<string, IMailCommand>)(commandName => c.Resolve<IMailCommand>(GetSmtpCommandRegistrationName(commandName)))))
                .RegisterType<IWelcomeValidator, WelcomeValidator>()
                .RegisterType<IEmptyValidator, EmptyValidator>()
                .RegisterType<IValidator, EmptyValidator>()
                .RegisterType<IStandardValidator, StandardValidator>()
                .RegisterType<IOneLastStepValidator, OneLastStepValidator>()
                .RegisterType<IIncomingMailServerValidator, IncomingMailServerValidator>()
                .RegisterType<IOutgoingMailServerValidator, OutgoingMailServerValidator>()
                .RegisterType<IComposeValidator, ComposeValidator>()
                .RegisterType<IAccountSettingsValidator, AccountSettingsValidator>()
                .RegisterType<IChangeLoginValidator, ChangeLoginValidator>()
                .RegisterType<Func<AccountWizardWelcomeViewModel>>(new InjectionFactory(c =>
                    (Func<AccountWizardWelcomeViewModel>)(() => c.Resolve<AccountWizardWelcomeViewModel>())))
                .RegisterType<Func<string, AccountWizardStandardViewModel>>(new InjectionFactory(c =>
                    (Func<string, AccountWizardStandardViewModel>)(email => c.Resolve<AccountWizardStandardViewModel>(new ParameterOverride("email", email)))))
                .RegisterType<Func<string, AccountWizardOneLastStepViewModel>>(new InjectionFactory(c =>
                    (Func<string, AccountWizardOneLastStepViewModel>)(email => c.Resolve<AccountWizardOneLastStepViewModel>(new ParameterOverride("email", email)))))
                .RegisterType<Func<string, Common.DataTransfer.MailHostData, AccountWizardOAuthViewModel>>(new InjectionFactory(c =>
                    (Func<string, Common.DataTransfer.MailHostData, AccountWizardOAuthViewModel>)((email, hostData) =>
                        c.Resolve<AccountWizardOAuthViewModel>(new ParameterOverride("email", email), new ParameterOverride("hostData", hostData)))))
                .RegisterType <Func<string, AccountWizardAdvancedViewModel>>(new InjectionFactory(c =>
                    (Func<string, AccountWizardAdvancedViewModel>)(email => c.Resolve<AccountWizardAdvancedViewModel>(new ParameterOverride("email", email)))))
                .RegisterType<Func<string, AccountWizardChooserViewModel>>(new InjectionFactory(c =>
                    (Func<string, AccountWizardChooserViewModel>)(email => c.Resolve<AccountWizardChooserViewModel>(new ParameterOverride("email", email)))))
                .RegisterType<Func<string, AccountWizardFinishedViewModel>>(new InjectionFactory(c =>
                    (Func<string, AccountWizardFinishedViewModel>)(email => c.Resolve<AccountWizardFinishedViewModel>(new ParameterOverride("email", email)))))
                .RegisterType<AccountWizardConnectViewModel, AccountWizardConnectViewModel>()
                .RegisterType<AccountSettingsViewModel, AccountSettingsViewModel>()
                .RegisterType<MailSettingsViewModel, MailSettingsViewModel>()
                .RegisterType<ShellViewModel>(new ContainerControlledLifetimeManager())
                .RegisterType<IDependentCommand, MoveMessageCommand>(OperationTypes.MoveMessage.ToString())
                .RegisterType<IDependentCommand, CopyMessageCommand>(OperationTypes.CopyMessage.ToString())
                .RegisterType<IDependentCommand, CreateFolderCommand>(OperationTypes.CreateFolder.ToString())
                .RegisterType<IDependentCommand, DeleteFolderCommand>(OperationTypes.DeleteFolder.ToString())
                .RegisterType<IDependentCommand, RenameOrMoveFolderCommand>(OperationTypes.RenameOrMoveFolder.ToString())
                .RegisterType<Func<MailOperation, IDependentCommand>>(new InjectionFactory(c =>
                    (Func<MailOperation, IDependentCommand>)(mailOperation => c.Resolve<IDependentCommand>(mailOperation.OperationType.ToString(), new ParameterOverride("mailOperation", mailOperation)))))
                .RegisterType<ImapFolder, RemoteFolder>()
                .RegisterType<Func<ImapFolderConstructorArgs, ImapConnection, ImapFolder>>(new InjectionFactory(container =>
                    (Func<ImapFolderConstructorArgs, ImapConnection, ImapFolder>) ((args, ownerConnection) =>
                        container.Resolve<ImapFolder>(new DependencyOverride<ImapConnection>(ownerConnection), new DependencyOverride<ImapFolderConstructorArgs>(args)))))
                .RegisterType<IComposeWindowService, ComposeWindowService>()
                .RegisterType<IMailViewerWindowService, MailViewerWindowService>()
                .RegisterType<IMailMessageLoader, MailMessageLoader>()
                .RegisterType<ITempMailMessageLoader, TempMailMessageLoader>(new ContainerControlledLifetimeManager())
                .RegisterType<ITempDataService, TempDataService>()
                .RegisterType<IMailMessageSummaryViewModelFactory, MailMessageSummaryViewModelFactory>()
                .RegisterType<IApplicationActivityTracker, ApplicationActivityTracker>(new ContainerControlledLifetimeManager())
                .RegisterType<IActivitiesWindowService, ActivitiesWindowService>()
                .RegisterType<IAccountSettingsWindowService, AccountSettingsWindowService>()
                .RegisterType<IShortcutsSettingsWindowService, ShortcutsSettingsWindowService>()
                .RegisterType<IChangeLoginWindowService, ChangeLoginWindowService>()
                .RegisterType<IGoPremiumWindowService, GoPremiumWindowService>()
                .RegisterType<IErrorDialogService, ErrorDialogService>()
                .RegisterType<IGlobalCommands, GlobalCommands>(new ContainerControlledLifetimeManager())
                .RegisterType<MailBoxChangeSubject>(new HierarchicalLifetimeManager())
                .RegisterType<IDbChangeObserver>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<MailBoxChangeSubject>()))
                .RegisterType<IDbChangeObservable>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<MailBoxChangeSubject>()))
                .RegisterType<IMessageDownloader, BatchMimeDownloader>(new HierarchicalLifetimeManager())
                .RegisterType<IMessagePartDownloader, MessagePartDownloader>(new HierarchicalLifetimeManager())
                .RegisterType<MessagePartUtils>(new HierarchicalLifetimeManager())
                .RegisterType<IComposeWindowFactory>(new InjectionFactory(c => Application.Current.MainWindow as IComposeWindowFactory))
                .RegisterType<IMailCommandsExecutor, MailCommandsExecutor>(new HierarchicalLifetimeManager())
                .RegisterType<IMailMessageContentDecoder, MailMessageContentDecoder>()
                .RegisterType<IDesktopNotificationManager, ToastNotificationsManager>()
                .RegisterType<IDesktopNotification, NullDesktopNotification>("NullToast")
                .RegisterType<IDesktopNotification, ToastDesktopNotification>("Toast", new InjectionConstructor(container.Resolve<IGlobalSettings>().ApplicationId))
                .RegisterType<Func<IDesktopNotification>>(new InjectionFactory(c =>
                    (Func<IDesktopNotification>)(() => WindowsVersion.IsWindows10OrHigher() ? c.Resolve<IDesktopNotification>("Toast") : c.Resolve<IDesktopNotification>("NullToast"))))
                .RegisterType<IWindowsManager, WindowsManager>(new ContainerControlledLifetimeManager())
                .RegisterType<ICommandLineArgumentsHandler, CommandLineArgumentsHandler>(new ContainerControlledLifetimeManager())
                .RegisterType<INotificationActivator, NotificationActivator>(new ContainerControlledLifetimeManager())
                .RegisterType<ILayoutSettings, LayoutSettings>()
                .RegisterType<IUserSettings, UserSettings>()
                .RegisterType<IExceptionHelper, ExceptionHelper>()
                .RegisterType<Func<MailMessagePart, IMailAccount, MailAttachmentViewModel>>(new InjectionFactory(c =>
                    (Func<MailMessagePart, IMailAccount, MailAttachmentViewModel>)((messagePart, mailAccount) =>
                    {
                        // Only the message part is passed as a constructor override; the account
                        // is supplied afterwards.
                        var result = c.Resolve<MailAttachmentViewModel>(new ParameterOverride("mailMessagePart", messagePart));
                        // MailAccount is set as a property after construction, so the view model's
                        // constructor cannot rely on it being present yet.
                        result.MailAccount = mailAccount;
                        // Each call returns a fresh view model, because MailAttachmentViewModel
                        // has no lifetime manager of its own.
                        return result;
                    })))
                .RegisterType<IDatabaseCleaner, DatabaseCleaner>(new HierarchicalLifetimeManager());

            // The second chain is registered on the same container right after the first, so it
            // can depend on everything registered above.
            container.RegisterType<DpiAwareImageLoader>()
            .RegisterType<IImageLoader>(new ContainerControlledLifetimeManager(), new InjectionFactory(c =>
            {
                // DpiAwareImageLoader is transient, but this factory's result is held by the
                // singleton IImageLoader registration. The settings below are therefore applied
                // once, to the one shared loader.
                var result = c.Resolve<DpiAwareImageLoader>();
                // ImagesPath is relative and is read together with ResourceAssemblyName on the
                // next line.
                result.ImagesPath = $"resources/images";
                // Images are looked up inside the named resource assembly, using the path set just
                // above.
                result.ResourceAssemblyName = "GalreRex.Mail.Themes.Ocean";
                // The configured loader is returned, and the container-controlled lifetime keeps
                // it for every later IImageLoader resolve.
                return result;
            }))
            .RegisterType<IMailMessageSummaryViewModelComparerFactory, MailMessageSummaryViewModelComparerFactory>()
            .RegisterType<Func<string, PerformanceMonitor>>(new InjectionFactory(c => (Func<string, PerformanceMonitor>)(description => c.Resolve<PerformanceMonitor>(new ParameterOverride("description", description)))))
            .RegisterType<IDataLoader<MailMessageSummaryViewModel>, MailMessagesDataLoader>()
            .RegisterType<IDataChangeNotifier<MailMessageSummaryViewModel>, DataChangeNotifier>()
            .RegisterType<OrderedCollectionView<MailMessageSummaryViewModel>, MailMessagesDataSource>()
            .RegisterType<Func<IMailAccount, int, IQuery<IMailMessageSummaryLight>, IQuery<IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>>>(new InjectionFactory(c =>
            {
                // The factory builds a loader, a change notifier and a collection view for one
                // account and folder, with explicit overrides that make all three share the same
                // instances. For example, a call for folder 7 resolves one loader for folder 7, a
                // notifier for folder 7 that wraps that loader, and a view over both.
                Func<IMailAccount, int, IQuery<IMailMessageSummaryLight>, IQuery<IMailMessageSummaryLight>, SearchOptions, MailMessagesSortType, OrderedCollectionView<MailMessageSummaryViewModel>> factoryMethod =
                    (account, folderId, sortQuery, filterQuery, searchOptions, sortType) =>
                    {
                        // sortQuery, filterQuery and folderId are matched by constructor parameter
                        // name, so renaming those parameters in MailMessagesDataLoader would
                        // silently stop the overrides from applying. The account and search
                        // options are matched by type instead.
                        var dataLoader = c.Resolve<IDataLoader<MailMessageSummaryViewModel>>(
                            new DependencyOverride<IMailAccount>(account),
                            new ParameterOverride("sortQuery", sortQuery),
                            new ParameterOverride("filterQuery", filterQuery),
                            new DependencyOverride<SearchOptions>(searchOptions),
                            new ParameterOverride("folderId", folderId));

                        // The notifier is given the loader created just above rather than
                        // resolving a new one. Its change notifications therefore drive the same
                        // loader that the view reads from.
                        var dataChangeNotifier = c.Resolve<IDataChangeNotifier<MailMessageSummaryViewModel>>(
                            new DependencyOverride<IMailAccount>(account),
                            new DependencyOverride<IDataLoader<MailMessageSummaryViewModel>>(dataLoader),
                            new ParameterOverride("folderId", folderId));

                        // The view receives the same notifier and loader instances, plus the sort
                        // type. All three objects are transient, so every call to this factory
                        // yields an independent set.
                        return c.Resolve<OrderedCollectionView<MailMessageSummaryViewModel>>(
                            new DependencyOverride<IDataChangeNotifier<MailMessageSummaryViewModel>>(dataChangeNotifier),
                            new DependencyOverride<IDataLoader<MailMessageSummaryViewModel>>(dataLoader),
                            new DependencyOverride<MailMessagesSortType>(sortType));
                    };

                // The lambda is returned as the registered instance, and callers invoke it once
                // per folder view.
                return factoryMethod;
            }))
            .RegisterType<IAccountRegistrationService>(new InjectionFactory(c => c.Resolve<AccountRegistrationService>(new DependencyOverride<Action<Entities.Account>>((Action<Entities.Account>)(account =>
            {
                // The scope is looked up, or created and cached if it does not exist yet, before
                // being torn down. Removing an account therefore works even if its scope was never
                // opened.
                var scope = ResolveAccountDependencyScope(c, account);

                // Scopes are registered as named IDependencyScope instances, one per account Guid.
                // All such registrations are scanned to find the one holding this scope.
                foreach (var containerRegistration in c.Registrations.Where(p => p.RegisteredType == typeof(IDependencyScope)))
                {
                    // Only the lifetime manager whose stored value is this exact scope object is
                    // cleared, so other accounts' scopes stay registered and alive. Clearing it
                    // means a later call for the same account no longer gets this scope back.
                    if (containerRegistration.LifetimeManager.GetValue() == scope)
                        containerRegistration.LifetimeManager.RemoveValue();
                }

                // The scope is disposed only after it has been detached from the container, so
                // nothing can hand out the disposed scope afterwards.
                scope.Dispose();
            })))))
            .RegisterType<Func<Entities.Account, IMailAccount>>(new InjectionFactory(c => (Func<Entities.Account, IMailAccount>) (appAccount =>
            {
                // The per-account child scope is fetched or created. Everything resolved below
                // through accountContainer.Container is scoped to this account's hierarchical
                // instances.
                var accountContainer = ResolveAccountDependencyScope(c, appAccount);

                // The account-store pool is hierarchical, so this is the pool belonging to this
                // account's scope and its database.
                var accountConnectionPool = accountContainer.Container.Resolve<IAccountStoreConnectionPool>();
                // The logger resolves to the application-wide singleton even from the child scope.
                var logger = accountContainer.Container.Resolve<ILogger>();

                // Check if account can be opened with provided password before registering a dbcontext (that automatically loads account instance).
                try
                {
                    // A connection handle is opened and released straight away, only to prove the
                    // account database can be opened with the supplied parameters. This happens
                    // before any context factory is registered, as the comment above explains.
                    using (accountConnectionPool.GetConnectionHandle(new DbConnectionParams())) { }
                }
                catch (SQLiteException e)
                {
                    // A failure to open is logged rather than rethrown, so callers get null
                    // instead of an exception.
                    logger.LogException(e);
                    // All pooled connections for this account are closed after the failed attempt,
                    // before returning.
                    accountConnectionPool.CloseAllConnections(); // Important: this prevents subsequent calls to hang.
                    // Null tells the caller that the account could not be opened.
                    return null;
                }

                // Any SQLiteException raised while resolving settings or building the account
                // below is also turned into a logged null result.
                try
                {
                    // IAccountSettingsService is built with an
                    // IDbContextFactory<AccountDbContext>. Mapping that to the mail account
                    // context factory makes settings reads in this scope go to the account's mail
                    // database. It must be registered before the settings service is resolved on
                    // the next statement.
                    accountContainer.Container.RegisterType<IDbContextFactory<AccountDbContext>>(new InjectionFactory(c2 => c2.Resolve<IDbContextFactory<MailAccountDbContext>>()));

                    // The stored protocol setting decides which account class is built below.
                    var accountType = accountContainer.Container.Resolve<IAccountSettingsService>().GetValue(MailAccountSettingsDefinitions.MailAccountType);
                    // Registering the protocol as an instance in the child scope is what the
                    // unnamed protocol-keyed factories read. Without it, resolving
                    // IInboundConnection, ISynchronizator or a Func<CommandType, IMailCommand> in
                    // this scope would have no MailAccountType to choose a name from.
                    accountContainer.Container.RegisterInstance(accountType);

                    // Starts as null and is set by exactly one of the two supported branches.
                    IMailAccount result = null;

                    // Imap and Pop3 are the only supported protocols; any other stored value
                    // throws below.
                    if (accountType == MailAccountType.Imap)
                    {
                        // ImapMailAccount is built inside the child scope with the
                        // application-level Account injected, so its dependencies pick up this
                        // scope's hierarchical instances and its Imap registrations.
                        result = accountContainer.Container.Resolve<ImapMailAccount>(new DependencyOverride<Entities.Account>(appAccount));
                    }
                    else if (accountType == MailAccountType.Pop3)
                    {
                        // The Pop3 branch mirrors the Imap one with Pop3MailAccount. Its
                        // dependencies resolve the "Pop3" named registrations through the
                        // MailAccountType registered above.
                        result = accountContainer.Container.Resolve<Pop3MailAccount>(new DependencyOverride<Entities.Account>(appAccount));
                    }
                    else
                    {
                        // An unknown protocol is an InvalidOperationException. It is not caught by
                        // the SQLiteException handler below, so it propagates to the caller.
                        throw new InvalidOperationException("Unsupported MailAccountType");
                    }

                    // The account returned here is the one built inside this account's scope.
                    return result;
                }
                catch (SQLiteException e)
                {
                    // Database errors here are logged. Unlike the first check, the pool is left
                    // open.
                    logger.LogException(e);
                    // As with the opening check, null means the account could not be created.
                    return null;
                }
            })))

            .RegisterType<Func<Entities.Account, CreateMailAccountContext, bool>>(new InjectionFactory(c =>
                (Func<Entities.Account, CreateMailAccountContext, bool>)((appAccount, createContext) =>
                {
                    // Creating an account reuses the same cached per-account scope that opening
                    // the account uses, so the settings written here land in that account's
                    // database.
                    var accountContainer = ResolveAccountDependencyScope(c, appAccount);

                    // The same AccountDbContext-to-mail-context mapping as in the account factory
                    // is registered. It has to be in place before IAccountSettingsService is
                    // resolved, or settings would not target the mail account database.
                    accountContainer.Container.RegisterType<IDbContextFactory<AccountDbContext>>(new InjectionFactory(c2 => c2.Resolve<IDbContextFactory<MailAccountDbContext>>()));

                    // These three services are resolved from the child scope, so they act on this
                    // account rather than on application-wide data.
                    var accountSettingsService = accountContainer.Container.Resolve<IAccountSettingsService>();
                    // Credentials are resolved per scope. Transient registrations inside the child
                    // scope see this account's overrides and hierarchical instances.
                    var accountCredentials = accountContainer.Container.Resolve<IAccountCredentials>();
                    // The certificate helper is also resolved from the child scope, so the
                    // certificate exceptions added below are recorded for this account.
                    var certificateSettingsHelper = accountContainer.Container.Resolve<ICertificatesSettingsHelper>();

                    // createContext is dereferenced directly here, so it must not be null when
                    // this factory is called.
                    accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, createContext.AccountType);

                    // Recording the protocol here determines which account class the open-account
                    // factory builds later for this account.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.MailAccountType, createContext.MailHostData.AccountType);
                    // The incoming server settings are copied from MailHostData, which must be
                    // non-null at this point.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, createContext.MailHostData.IncomingSecureConnection);
                    // The incoming server address comes straight from MailHostData, which the
                    // wizard supplies.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, createContext.MailHostData.IncomingServerAddress);
                    // The port is stored exactly as given and is not validated here.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerPort, createContext.MailHostData.IncomingServerPort);

                    // Outgoing settings mirror the incoming block and come from the same
                    // MailHostData.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, createContext.MailHostData.OutgoingSecureConnection);
                    // The outgoing server address is stored as given.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, createContext.MailHostData.OutgoingServerAddress);
                    // The outgoing port completes the outgoing server settings.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, createContext.MailHostData.OutgoingServerPort);

                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.MailAddress, createContext?.MailAddress?.ToLowerInvariant());
                    // Missing incoming user names or passwords are stored as empty strings rather
                    // than null.
                    accountCredentials.SaveIncomingCredentials(createContext?.IncomingUsername ?? string.Empty, createContext?.IncomingPassword ?? string.Empty);
                    // Outgoing credentials follow the same rule as the incoming ones.
                    accountCredentials.SaveOutgoingCredentials(createContext?.OutgoingUsername ?? string.Empty, createContext?.OutgoingPassword ?? string.Empty);
                    // A missing display name is also stored as an empty string.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.DisplayName, createContext?.DisplayName ?? string.Empty);

                    // Token settings are written only for accounts created through OAuth; password
                    // accounts leave them unset.
                    if (createContext.OAuthResult != null)
                    {
                        // The access token from the OAuth result is stored in the account
                        // settings.
                        accountSettingsService.SetValue(MailAccountSettingsDefinitions.AccessToken, createContext.OAuthResult.Token);
                        // The refresh token is stored alongside the access token.
                        accountSettingsService.SetValue(MailAccountSettingsDefinitions.RefreshToken, createContext.OAuthResult.RefreshToken);
                        // The expiry is stored as an absolute UTC time. For example, ExpiresIn of
                        // 3600 seconds at 10:00 UTC stores 11:00 UTC.
                        accountSettingsService.SetValue(MailAccountSettingsDefinitions.TokenExpires, DateTime.UtcNow.AddSeconds(createContext.OAuthResult.ExpiresIn));
                    }

                    // Certificates the user accepted permanently during setup are recorded only
                    // when the list is present.
                    if (createContext.ExcludedCertificatesPermanent != null)
                    {
                        // These certificates are stored through the account's certificate settings
                        // helper.
                        certificateSettingsHelper.AddAllowedUntrustedCertificatesPermanent(createContext.ExcludedCertificatesPermanent);
                    }

                    // Certificates accepted only for this session are handled separately from the
                    // permanent ones.
                    if (createContext.ExcludedCertificatesSession != null)
                    {
                        // Session-only exceptions are added through the session method.
                        certificateSettingsHelper.AddAllowedUntrustedCertificatesSession(createContext.ExcludedCertificatesSession);
                    }

                    // If MailHostData or its SaveSent value is missing, appending to the Sent
                    // folder defaults to true.
                    accountSettingsService.SetValue(MailAccountSettingsDefinitions.CanAppendToSentFolder, createContext?.MailHostData?.SaveSent ?? true);

                    // The factory always reports true when it finishes; failures surface only as
                    // exceptions.
                    return true;
                })))
            .RegisterType<Func<Entities.Account, AccountSettingsViewModel>>(new InjectionFactory(c =>
                (Func<Entities.Account, AccountSettingsViewModel>)(account => c.Resolve<AccountSettingsViewModel>(new DependencyOverride<Entities.Account>(account)))))
            .RegisterType<Func<IMailAccount, AccountDetailsViewModel>>(new InjectionFactory(c =>
                (Func<IMailAccount, AccountDetailsViewModel>)(mailAccount => mailAccount != null ? c.Resolve<AccountDetailsViewModel>(new DependencyOverride<IMailAccount>(mailAccount)) : null)))
            .RegisterType<Func<Entities.Account, AccountViewModel>>(new InjectionFactory(c =>
                (Func<Entities.Account, AccountViewModel>)(account => c.Resolve<AccountViewModel>(new DependencyOverride<Entities.Account>(account)))))
            .RegisterType<AccountListViewModel, AccountListViewModel>()
            .RegisterType<IFolderDataService, FolderDataService>()
            .RegisterType<IMailMessageDataService, MailMessageDataService>()
            .RegisterType<IMailCommandsService, MailCommandsService>()
            .RegisterType<ICredentialsManager, CredentialsManager>()
            .RegisterType<IAccountCredentials, AccountCredentials>()
            .RegisterType<Func<Entities.Account, IAccountCredentials>>(new InjectionFactory(c =>
                (Func<Entities.Account, IAccountCredentials>) (account => c.Resolve<IAccountCredentials>(new DependencyOverride<Entities.Account>(account)))))
            .RegisterType<Subject<FoldersEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<Subject<TreeEventArgs>>(new ContainerControlledLifetimeManager())
            .RegisterType<IObserver<FoldersEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<FoldersEventArgs>>()))
            .RegisterType<IObservable<FoldersEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<FoldersEventArgs>>()))
            .RegisterType<IObserver<TreeEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<TreeEventArgs>>()))
            .RegisterType<IObservable<TreeEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<TreeEventArgs>>()))
            .RegisterType<Func<IDbQueryExecutor, FolderRepository>>(new InjectionFactory(c =>
                (Func<IDbQueryExecutor, FolderRepository>) (dbQueryExecutor => c.Resolve<FolderRepository>(new DependencyOverride<IDbQueryExecutor>(dbQueryExecutor)))))
            .RegisterType<Subject<MailMessagesEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<MailMessagesEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailMessagesEventArgs>>()))
            .RegisterType<IObservable<MailMessagesEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailMessagesEventArgs>>()))
            .RegisterType<Subject<UnseenMessagesCreatedEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<UnseenMessagesCreatedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<UnseenMessagesCreatedEventArgs>>()))
            .RegisterType<IObservable<UnseenMessagesCreatedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<UnseenMessagesCreatedEventArgs>>()))
            .RegisterType<Subject<FolderSynchronizationCompletedEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<FolderSynchronizationCompletedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<FolderSynchronizationCompletedEventArgs>>()))
            .RegisterType<IObservable<FolderSynchronizationCompletedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<FolderSynchronizationCompletedEventArgs>>()))
            .RegisterType<Subject<ActivityInfo>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<ActivityInfo>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<ActivityInfo>>()))
            .RegisterType<IObservable<ActivityInfo>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<ActivityInfo>>()))
            .RegisterType<Subject<MailOperationSuccessfullyExecutedEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<MailOperationSuccessfullyExecutedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailOperationSuccessfullyExecutedEventArgs>>()))
            .RegisterType<IObservable<MailOperationSuccessfullyExecutedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailOperationSuccessfullyExecutedEventArgs>>()))
            .RegisterType<Func<IDbQueryExecutor, MailMessageSummaryRepository>>(new InjectionFactory(c =>
                (Func<IDbQueryExecutor, MailMessageSummaryRepository>) (dbQueryExecutor => c.Resolve<MailMessageSummaryRepository>(new DependencyOverride<IDbQueryExecutor>(dbQueryExecutor)))))
            .RegisterType<LegacyAccountMigratorStorage, LegacyAccountMigratorStorage>()
            .RegisterType<LegacyAccountMigrator, LegacyAccountMigrator>()
            .RegisterType<IUserManager, GalreRexUserManager>(new ContainerControlledLifetimeManager())
            .RegisterType<Subject<MailOperationStateChangedEventArgs>>(new HierarchicalLifetimeManager())
            .RegisterType<IObserver<MailOperationStateChangedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailOperationStateChangedEventArgs>>()))
            .RegisterType<IObservable<MailOperationStateChangedEventArgs>>(new HierarchicalLifetimeManager(), new InjectionFactory(c => c.Resolve<Subject<MailOperationStateChangedEventArgs>>()))
            .RegisterType<ISignatureResourceHandler, SignatureResourceHandler>()
            .RegisterType<ISignatureProvider, SignatureProvider>()
            .RegisterType<IMailPreferencesStorageService, MailPreferencesStorageService>(new ContainerControlledLifetimeManager())
            .RegisterType<IMailCompositionMessageLoaderFactory, MailCompositionMessageLoaderFactory>()
            .RegisterType<IAccountService, AccountService>()
            .RegisterType<IMapiService, MapiService>(new ContainerControlledLifetimeManager())
            .RegisterType<IMapiRegistryManager, MapiRegistryManager>()
            .RegisterType<Func<IMailAccount, AccountItemsDataSource>>(new InjectionFactory(c =>
                (Func<IMailAccount, AccountItemsDataSource>) (mailAccount => c.Resolve<AccountItemsDataSource>(new DependencyOverride<IMailAccount>(mailAccount)))))
            .RegisterType<ITreeViewDataSource, TreeViewDataSource>()
            .RegisterType<Func<IMailAccount, Folder, MailFolderViewModel>>(new InjectionFactory(c =>
                (Func<IMailAccount, Folder, MailFolderViewModel>) ((mailAccount, folder) => c.Resolve<MailFolderViewModel>(new DependencyOverride<Folder>(folder), new DependencyOverride<IMailAccount>(mailAccount)))))
            .RegisterType<IMailMessageResourceHandler, MailViewerMessageResourceHandler>("Viewer")
            .RegisterType<IMailMessageResourceHandler, MailEditorMessageResourceHandler>("Editor")
            .RegisterType<ICidResourceHandler, CidResourceHandler>()
            .RegisterType<Func<IMailContext, IMailMessageLoader, ICidResourceHandler>>(new InjectionFactory(c => (Func<IMailContext, IMailMessageLoader, ICidResourceHandler>)((mailContext, mailMessageLoader) => c.Resolve<ICidResourceHandler>(new DependencyOverride<IMailContext>(mailContext), new DependencyOverride<IMailMessageLoader>(mailMessageLoader)))))
            .RegisterInstance(new RecyclableMemoryStreamManager())
            .RegisterType<ISignatureEditorResourceHandler, SignatureEditorResourceHandler>()
            .RegisterType<Func<IMailAccount, Folder, AccountRootViewModel>>(new InjectionFactory(c =>
                (Func<IMailAccount, Folder, AccountRootViewModel>) ((mailAccount, folder) => c.Resolve<AccountRootViewModel>(new DependencyOverride<Folder>(folder), new DependencyOverride<IMailAccount>(mailAccount)))))
            .RegisterType<Func<IObserver<TreeEventArgs>, AccountItemViewModel, AccountItemNode>>(new InjectionFactory(c =>
                (Func<IObserver<TreeEventArgs>, AccountItemViewModel, AccountItemNode>) ((observer, viewModel) => c.Resolve<AccountItemNode>(new DependencyOverride<IObserver<TreeEventArgs>>(observer), new DependencyOverride<AccountItemViewModel>(viewModel)))))
            .RegisterType<IMailViewerRequestContextManager>(new InjectionFactory(c =>
                c.Resolve<MailViewerRequestContextManager>(new DependencyOverride<Func<IMailContext, IMailMessageLoader, ISchemeHandlerFactory>>((Func<IMailContext, IMailMessageLoader, ISchemeHandlerFactory>)((mailContext, mailMessageLoader) => c.Resolve<MailViewerSchemeHandlerFactory>(
                    new DependencyOverride<Func<IStaticResourceHandler>>((Func<IStaticResourceHandler>)(() => c.Resolve<MailViewerStaticResourceHandler>())),
                    new DependencyOverride<IMailMessageLoader>(mailMessageLoader), new DependencyOverride<IMailContext>(mailContext), new DependencyOverride<Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler>>((Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler>)((mailContext2, mailMessageLoader2) => c.Resolve<IMailMessageResourceHandler>("Viewer", new DependencyOverride<IMailContext>(mailContext2), new DependencyOverride<IMailMessageLoader>(mailMessageLoader2))))
                ))))))
            .RegisterType<IMailEditorRequestContextManager>(new InjectionFactory(c =>
                c.Resolve<MailEditorRequestContextManager>(new DependencyOverride<Func<IMailContext, IMailMessageLoader, ISchemeHandlerFactory>>((Func<IMailContext, IMailMessageLoader, ISchemeHandlerFactory>)((mailContext, mailMessageLoader) => c.Resolve<MailEditorSchemeHandlerFactory>(
                    new DependencyOverride<Func<IStaticResourceHandler>>((Func<IStaticResourceHandler>)(() => c.Resolve<MailEditorStaticResourceHandler>())),
                    new DependencyOverride<IMailContext>(mailContext),
                    new DependencyOverride<IMailMessageLoader>(mailMessageLoader),
                    new DependencyOverride<Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler>>((Func<IMailContext, IMailMessageLoader, IMailMessageResourceHandler>)((mailContext2, mailMessageLoader2) => c.Resolve<IMailMessageResourceHandler>("Editor", new DependencyOverride<IMailContext>(mailContext2), new DependencyOverride<IMailMessageLoader>(mailMessageLoader2))))
                ))))))
            .RegisterType<ISignatureEditorRequestContextManager>(new InjectionFactory(c =>
                c.Resolve<SignatureEditorRequestContextManager>(new DependencyOverride<Func<SignatureEditorContext, ISchemeHandlerFactory>>((Func<SignatureEditorContext, ISchemeHandlerFactory>)(signatureEditorContext => c.Resolve<SignatureEditorSchemeHandlerFactory>(
                    new DependencyOverride<Func<IStaticResourceHandler>>((Func<IStaticResourceHandler>)(() => c.Resolve<SignatureEditorStaticResourceHandler>())),
                    new DependencyOverride<SignatureEditorContext>(signatureEditorContext),
                    new DependencyOverride<Func<SignatureEditorContext, ISignatureEditorResourceHandler>>((Func<SignatureEditorContext, ISignatureEditorResourceHandler>)(signatureEditorContext2 => c.Resolve<ISignatureEditorResourceHandler>(new DependencyOverride<SignatureEditorContext>(signatureEditorContext2))))
                ))))))

            .RegisterType<IMessageBodyProvider, HtmlMessageBodyProvider>()
            .RegisterType<IStorageFileProvider, StorageFileProvider>(new ContainerControlledLifetimeManager())
            .RegisterType<IMailAccountIndexer, MailAccountIndexer>(new HierarchicalLifetimeManager())
            .RegisterInstance<RecyclableMemoryStreamManager>(new RecyclableMemoryStreamManager(), new ContainerControlledLifetimeManager())
            .RegisterType<ISearchService, SearchService>(new HierarchicalLifetimeManager())
            .RegisterType<Func<MailMessageSummaryViewModel, MailMessageViewModel>>(new InjectionFactory(c => (Func<MailMessageSummaryViewModel, MailMessageViewModel>)(summaryViewModel => c.Resolve<MailMessageViewModel>(new DependencyOverride<MailMessageSummaryViewModel>(summaryViewModel)))))
            .RegisterType<DataFormat>("MailMessageDataObjectFormat", new InjectionFactory(c => new DataFormat("MailMessageListData", 999)))
            .RegisterType<IFolderActionThreadPoolDispatcher, FolderActionThreadPoolDispatcher>(new HierarchicalLifetimeManager())
            .RegisterType<IThreadPoolDispatcher, SequentialThreadPoolDispatcher>()
            .RegisterType<IAsyncDataObjectFactory, AsyncDataObjectFactory>()
            .RegisterType<IClipboard, ClipboardImpl>(new ContainerControlledLifetimeManager());
#pragma warning restore RECS0096 // Type parameter is never used

            // Code that uses ServiceLocator gets a UnityServiceLocator over this same static
            // container. The provider builds a new wrapper each time it is called, but every
            // wrapper shares the one container and its singletons.
            ServiceLocator.SetLocatorProvider(() => new UnityServiceLocator(container));
        }

        /// <summary>
        /// Builds the registration name of a protocol-specific IMailCommand. The same function is
        /// used both when registering and when resolving through the Func factories, so the names
        /// always match.
        /// </summary>
        private static string GetCommandRegistrationName(CommandType commandType, MailAccountType accountType)
        {
            // The enum names are simply concatenated; for example, SyncFolderTree with Imap gives
            // "SyncFolderTreeImap".
            return $"{commandType}{accountType}";
        }

        /// <summary>
        /// Builds names for SMTP commands, which are not keyed by account protocol.
        /// </summary>
        private static string GetSmtpCommandRegistrationName(string commandName)
        {
            // For example, "SendOutboxMessagesCommand" becomes "SendOutboxMessagesCommandSmtp",
            // which is the name SendOutboxMessagesCommand is registered under.
            return commandName + "Smtp";
        }

        /// <summary>
        /// Returns the child scope for one account, creating and caching it on first use. The cache
        /// key is the account Guid as a string.
        /// </summary>
        private static IDependencyScope ResolveAccountDependencyScope(IUnityContainer container, Entities.Account appAccount)
        {
            // Set either by the cached lookup or by the creation branch below.
            IDependencyScope scope = null;

            // A failed named lookup is taken to mean that no scope exists yet for this account.
            try
            {
                // Succeeds only after a scope has been registered for this Guid, and returns that
                // same scope.
                scope = container.Resolve<IDependencyScope>(appAccount.Guid.ToString());
            }
            catch
            {
                // Any exception from the lookup leads here. A new AccountContextDependencyScope is
                // built with the account injected.
                scope = container.Resolve<AccountContextDependencyScope>(new DependencyOverride<Entities.Account>(appAccount));
                // The new scope is stored as a named instance, so the next call for the same Guid
                // finds it. The account removal code clears it through this same registration.
                container.RegisterInstance(appAccount.Guid.ToString(), scope);
            }

            // The same scope object is returned whether it was just created or found in the
            // container.
            return scope;
        }

        /// <summary>
        /// Chooses the global-settings implementation and the platform registration set from the
        /// runtime environment. Both branches register IGlobalSettings as a singleton.
        /// </summary>
        private static void RegisterPlatformSpecificDependencies(IUnityContainer container, OfficeSuite.DependencyInjection.IServiceCollection services)
        {
            // The check runs once, during Setup, so the branch chosen here holds for the lifetime
            // of the application.
            if (((IUwpIdentifier) new UwpIdentifier()).IsRunningAsUwp())
            {
                // UWP settings are registered as a singleton on the container itself.
                container.RegisterType<IGlobalSettings, GlobalSettingsUwp>(new ContainerControlledLifetimeManager());
                // The UWP-specific shared registrations go through the service-collection adapter.
                services.RegisterCommonUwpDependencies();
            }
            else
            {
                // The desktop branch mirrors the UWP one with the WPF implementation.
                container.RegisterType<IGlobalSettings, GlobalSettingsWpf>(new ContainerControlledLifetimeManager());
                // The WPF-specific shared registrations go through the same adapter.
                services.RegisterCommonWpfDependencies();
            }
        }

        /// <summary>
        /// Forwards to the shared registration extension on the service-collection adapter.
        /// </summary>
        private static void RegisterCommonDependencies(OfficeSuite.DependencyInjection.IServiceCollection services)
        {
            // Registers the dependencies shared by all platforms; Setup calls this before the
            // platform-specific step.
            services.RegisterCommonDependencies();
        }

        public static void Dispose()
        {
        }
    }
}
