/*
 * Extends the invitation service with local cleanup after an invitation is processed. The override
 * looks up the affected event dataset by component id and folder and tidies it through LocalUtils;
 * all other behaviour comes from InvitationsService.
 */
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient;
using OfficeSuite.Calendar.Storage.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Linq;

namespace OfficeSuite.Calendar.Core.Services
{
    public class LocalInvitationsService : InvitationsService
    {
        private readonly LocalUtils localUtils;

        public LocalInvitationsService(
            ILogger logger,
            IDatasetProvider eventDatasetProvider,
            IInboxDatasetService eventDatasetService,
            IEmailDataProvider emailDataProvider,
            IFolderDataService folderDataService,
            IAccountEmailAddressService accountEmailAddressService,
            ICalendarCommandsExecutor commandsExecutor,
            IEventDatasetAdapterFactory eventDatasetAdapterFactory,
            IDatasetRecurrenceService datasetRecurrenceService,
            LocalUtils localUtils,
            ICalendarSettings calendarSettings,
            ICalendarAccountSettings calendarAccountSettings)
            : base(
                logger, 
                eventDatasetProvider, 
                eventDatasetService, 
                emailDataProvider, 
                folderDataService, 
                accountEmailAddressService, 
                commandsExecutor, 
                eventDatasetAdapterFactory,
                datasetRecurrenceService,
                calendarSettings,
                calendarAccountSettings)
        {
            this.localUtils = localUtils;
        }

        /// <summary>
        /// A null or empty dataset is left alone, so nothing happens when no stored events match.
        /// Otherwise entities marked for removal are deleted first, and only then is sync state
        /// cleared. This is the same order that LocalEventDataService.UpdateEvents uses.
        /// </summary>
        protected override void OnInvitationProcessed(String componentId, UInt64 folderId)
        {
            var dataset = EventDatasetProvider.GetByComponentIdAndFolder(componentId, folderId);
            if (dataset != null && dataset.Any())
            {
                localUtils.DeleteEntitiesMarkedForRemoval(dataset);
                localUtils.ClearSyncState(dataset);
            }
        }      
    }
}
