/*
 * Defines the POP3 kind of mail account. The constructor passes every service it receives straight
 * through to the MailAccount base, in the same order, and adds no state of its own. The class's
 * only own behaviour is reporting POP3 as its protocol type, so all storage, synchronization,
 * search and spooling work comes from the base class.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Interfaces;
using System;

namespace OfficeSuite.Mail.Core
{
   /// <summary>
   /// Also implements IPop3Account, so code can find POP3 accounts by that interface as well as
   /// through the ProtocolType value.
   /// </summary>
   internal class Pop3MailAccount : MailAccount, IPop3Account
   {
      /// <summary>
      /// Arguments are passed to the base by position, so adding, removing or reordering a
      /// dependency means changing both this parameter list and the base call. If two neighbouring
      /// parameters were ever given the same type, a reordering in only one place would still
      /// compile but would hand a service to the wrong base parameter.
      /// </summary>
      public Pop3MailAccount(Account account, IDatabaseCleaner databaseCleaner,
         IMailMessageLoader mailMessageLoader, IAccountSettingsService accountSettingsService, ILogger logger,
         IInboundSpooler mailTaskDispatcher, IOutboundSpooler outboundSpooler,
         IMailAccountSettings mailAccountSettings, IDispatcher uiDispatcher, IFolderDataService folderDataService,
         Interfaces.IMailFolderStructure folderStructure, IMailMessageDataService mailMessageDataService,
         IRemoteService commandsService, ISearchService searchService, IMailAddressDataService mailAddressDataService,
         IMessagePartDataService messagePartDataService, IObservable<ActivityInfo> activityObservable,
         IMailAccountIndexDbContext mailAccountIndexDbContext, IAccountCredentials accountCredentials,
         ICertificatesSettingsHelper certificatesSettingsHelper, IMailAccountIndexer mailAccountIndexer,
         IThreadPoolDispatcher flagChangeDispatcher, IEventsBuffer eventsBuffer, IGlobalSettings globalSettings,
         IMigrationResultHandler migrationResultHandler, IMailMetadataService mailMetadataService,
         IMailSynchronizator synchronizator, IMailMessagePartDownloader mailMessagePartDownloader,
         IMailMessageThreadProcessor mailMessageThreadProcessor, IMailMessageThreadService mailMessageThreadService,
         ITranslationDataService translationDataService, IMailAccountPartContentDbContext mailAccountPartContentDbContext,
         IMailAccountDbContext mailAccountDbContext,
         IAccessToken accessToken,
         IAccountRemoteItemIdMapProvider remoteItemIdMapProvider
      ) : base(account, databaseCleaner, mailMessageLoader, accountSettingsService, logger, mailTaskDispatcher,
               outboundSpooler, mailAccountSettings, uiDispatcher, folderDataService, folderStructure,
               mailMessageDataService, commandsService, searchService, mailAddressDataService, messagePartDataService,
               activityObservable, mailAccountIndexDbContext, accountCredentials, certificatesSettingsHelper,
               mailAccountIndexer, flagChangeDispatcher, eventsBuffer, globalSettings, migrationResultHandler,
               mailMetadataService, synchronizator, mailMessagePartDownloader, mailMessageThreadProcessor,
               mailMessageThreadService, translationDataService, mailAccountPartContentDbContext, mailAccountDbContext,
               accessToken, remoteItemIdMapProvider)
      { }

      /// <summary>
      /// Overrides the base protocol so code holding a plain MailAccount can tell that this account
      /// uses POP3; the value is constant and does not depend on the account data.
      /// </summary>
      public override Organizer.Common.Enums.ProtocolType ProtocolType => Organizer.Common.Enums.ProtocolType.Pop3;
   }
}
