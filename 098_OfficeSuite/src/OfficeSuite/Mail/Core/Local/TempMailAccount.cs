using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Local;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;

namespace OfficeSuite.Mail.Core.Local
{
    /// <summary>
    /// The temporary mail account: a local store without a server that holds the messages being
    /// composed (their drafts until they are saved to an account or sent). It is a local account
    /// under its own type, so the registration resolves it for MailAccountType.Temp; its scope gives
    /// it a cleaner that keeps its store, no threading and no remote service.
    /// </summary>
    internal class TempMailAccount : LocalMailAccount
    {
        public TempMailAccount(
            Account account,
            IDatabaseCleaner databaseCleaner,
            IMailMessageLoader mailMessageLoader,
            IAccountSettingsService accountSettingsService,
            Framework.ILogger logger,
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
            Organizer.Configuration.IGlobalSettings globalSettings,
            IMigrationResultHandler migrationResultHandler,
            IMailMetadataService mailMetadataService,
            IMailSynchronizator synchronizator,
            IMailMessagePartDownloader mailMessagePartDownloader,
            IMailMessageThreadProcessor mailMessageThreadProcessor,
            IMailMessageThreadService mailMessageThreadService,
            ITranslationDataService translationDataService,
            IMailAccountPartContentDbContext mailAccountPartContentDbContext,
            IMailAccountDbContext mailAccountDbContext,
            IAccessToken accessToken,
            IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
            : base(account,
                  databaseCleaner,
                  mailMessageLoader,
                  accountSettingsService,
                  logger,
                  mailTaskDispatcher,
                  outboundSpooler,
                  mailAccountSettings,
                  uiDispatcher,
                  folderDataService,
                  folderStructure,
                  mailMessageDataService,
                  commandsService,
                  searchService,
                  mailAddressDataService,
                  messagePartDataService,
                  activityObservable,
                  mailAccountIndexDbContext,
                  accountCredentials,
                  certificatesSettingsHelper,
                  mailAccountIndexer,
                  flagChangeDispatcher,
                  eventsBuffer,
                  globalSettings,
                  migrationResultHandler,
                  mailMetadataService,
                  synchronizator,
                  mailMessagePartDownloader,
                  mailMessageThreadProcessor,
                  mailMessageThreadService,
                  translationDataService,
                  mailAccountPartContentDbContext,
                  mailAccountDbContext,
                  accessToken,
                  remoteItemIdMapProvider)
        {
        }
    }
}
