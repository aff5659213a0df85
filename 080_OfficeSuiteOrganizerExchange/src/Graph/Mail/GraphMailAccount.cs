using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Graph.Mail
{
    /// <summary>
    /// A Microsoft 365 account's mail: the mail core's account on the Graph spooler, whose protocol is Graph.
    /// </summary>
    internal class GraphMailAccount(
        Account account,
        IDatabaseCleaner databaseCleaner,
        IMailMessageLoader mailMessageLoader,
        IAccountSettingsService accountSettingsService,
        ILogger logger,
        IInboundSpooler mailTaskDispatcher,
        IOutboundSpooler outboundSpooler,
        IMailAccountSettings mailAccountSettings,
        IDispatcher uiDispatcher,
        IFolderDataService folderDataService,
        IMailFolderStructure folderStructure,
        IMailMessageDataService mailMessageDataService,
        IRemoteService commandsService,
        ISearchService searchService,
        IMailAddressDataService mailAddressDataService,
        IMessagePartDataService messagePartDataService,
        IObservable<ActivityInfo> activityObservable,
        IMailAccountIndexDbContext mailAccountIndexDbContext,
        IAccountCredentials accountCredentials,
        ICertificatesSettingsHelper certificatesSettingsHelper,
        IMailAccountIndexer mailAccountIndexer,
        IThreadPoolDispatcher flagChangeDispatcher,
        Organizer.Core.Interfaces.IEventsBuffer eventsBuffer,
        IGlobalSettings globalSettings,
        Organizer.Storage.IMigrationResultHandler migrationResultHandler,
        IMailMetadataService mailMetadataService,
        IMailSynchronizator synchronizator,
        IMailMessagePartDownloader mailMessagePartDownloader,
        IMailMessageThreadProcessor mailMessageThreadProcessor,
        IMailMessageThreadService mailMessageThreadService,
        ITranslationDataService translationDataService,
        IMailAccountPartContentDbContext mailAccountPartContentDbContext,
        IMailAccountDbContext mailAccountDbContext,
        IAccessToken accessToken,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider
    ) : MailAccount(account, databaseCleaner, mailMessageLoader, accountSettingsService, logger,
        mailTaskDispatcher, outboundSpooler, mailAccountSettings, uiDispatcher,
        folderDataService, folderStructure, mailMessageDataService,
        commandsService, searchService, mailAddressDataService, messagePartDataService,
        activityObservable, mailAccountIndexDbContext, accountCredentials, certificatesSettingsHelper,
        mailAccountIndexer, flagChangeDispatcher, eventsBuffer, globalSettings, migrationResultHandler,
        mailMetadataService, synchronizator, mailMessagePartDownloader,
        mailMessageThreadProcessor, mailMessageThreadService, translationDataService,
        mailAccountPartContentDbContext, mailAccountDbContext, accessToken, remoteItemIdMapProvider)
    {
        public override ProtocolType ProtocolType => ProtocolType.Graph;
    }
}
