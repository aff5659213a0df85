/*
 * Defines the mail account type for local mail. Its constructor hands every dependency to the
 * shared MailAccount base unchanged. It reports the LocalMail protocol and ignores activity
 * notifications. Setting up a LocalMailAccount with no-op parts such as a local synchronizer,
 * spooler and folder structure is left to whoever builds it; this type only passes through what it
 * is given.
 */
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
    internal class LocalMailAccount : MailAccount
    {
        /// <summary>
        /// Takes 35 dependencies and forwards all of them positionally to MailAccount, so the order
        /// here must match the base constructor's parameter order. A reordering with matching types
        /// would compile yet wire the wrong service. The IInboundSpooler arrives as
        /// mailTaskDispatcher and is passed in the sixth position, right before outboundSpooler.
        /// </summary>
        public LocalMailAccount(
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

        /// <summary>
        /// Callers can use this value to tell a local account apart from accounts of other
        /// protocols.
        /// </summary>
        public override ProtocolType ProtocolType => ProtocolType.LocalMail;

        /// <summary>
        /// Empty override: activity updates from activityObservable are received and dropped, so
        /// nothing in this type reacts to them.
        /// </summary>
        protected override void OnActivityEvent(ActivityInfo activity)
        {
        }
    }
}
