/*
 * Adds local follow-up work to the shared event data service. Each override first lets the base
 * class make the change and acts only when that call returns true. It then finds the affected
 * EventDataset and, where email is wanted, sends request, update or cancel invitation
 * notifications through the injected observers. Creates and updates are finished by clearing sync
 * state through LocalUtils. Updates also raise component sequence numbers first, while deletions
 * are handed to the server dataset service.
 */
using System.Linq;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.Interfaces;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ClientToServer;
using OfficeSuite.Calendar.Core.Sync.Services.Data.InboxToClient;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Calendar.Storage.Utils;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Core.Adapters.ToCalNet;
using OfficeSuite.Storage.Collections;

namespace OfficeSuite.Calendar.Core.Services
{
    public class LocalEventDataService : EventDataService
    {
        private readonly IDatasetCrystallizationService datasetCrystallizationService;
        /// <summary>
        /// Observers for the request, update and cancel invitation notifications; each is called
        /// only after the matching base operation has succeeded.
        /// </summary>
        private readonly IObserver<RequestInvitationEventArgs> requestInvitationObserver;
        private readonly IObserver<UpdateInvitationEventArgs> updateInvitationObserver;
        private readonly IObserver<CancelInvitationEventArgs> cancelInvitationObserver;
        /// <summary>
        /// Used only for deletions, by both MarkEventsAsDeleted and DeleteSilently.
        /// </summary>
        private readonly IServerDatasetService serverDatasetService;
        private readonly LocalUtils localUtils;

        public LocalEventDataService(
            IClientDatasetService datasetService,
            IInboxDatasetService inboxDatasetService,
            IServerDatasetService serverDatasetService,
            IDatasetProvider datasetProvider,
            ICalendarCommandsExecutor commandsExecutor, 
            ILogger logger, 
            IAccountSettingsService accountSettingsService,
            IAccountEmailAddressService accountEmailAddressService,
            IDatasetRecurrenceService datasetRecurrenceService,
            IDatasetCrystallizationService datasetCrystallizationService,
            IObserver<RequestInvitationEventArgs> requestInvitationObserver,
            IObserver<UpdateInvitationEventArgs> updateInvitationObserver,
            IObserver<CancelInvitationEventArgs> cancelInvitationObserver,
            LocalUtils localUtils, 
            ICalNetAdapterFactory calNetAdapterFactory, 
            ICalendarLoader calendarLoader, 
            IEventDatasetAdapterFactory eventDatasetAdapterFactory,
            ICalendarAccountDbContext dbContext,
            ICalendarAccountSettings calendarAccountSettings)
            : base(
                datasetService, 
                inboxDatasetService, 
                datasetProvider, 
                commandsExecutor, 
                logger, 
                accountSettingsService, 
                accountEmailAddressService, 
                datasetRecurrenceService,
                calNetAdapterFactory,
                calendarLoader, 
                eventDatasetAdapterFactory,
                dbContext,
                calendarAccountSettings)
        {
            this.datasetCrystallizationService = datasetCrystallizationService;
            this.requestInvitationObserver = requestInvitationObserver;
            this.updateInvitationObserver = updateInvitationObserver;
            this.cancelInvitationObserver = cancelInvitationObserver;
            this.serverDatasetService = serverDatasetService;
            this.localUtils = localUtils;
        }

        /// <summary>
        /// Pairs the crystallization service's state for the dataset with the root's deleted
        /// occurrence ids. Without a root, the deleted list is an empty list rather than null, so
        /// the state always carries a sequence.
        /// </summary>
        private DatasetCrystallizedState GetCrystallizedState(EventDataset dataset)
        {
            IEnumerable<long> deletedOccurrences = new List<long>();
            if (dataset.HasRoot)
            {
                // Requires DeletedOcurrences to be a SingleColumnLongCollection at run time; any
                // other type throws InvalidCastException.
                deletedOccurrences = (SingleColumnLongCollection)dataset.Root.DeletedOcurrences;
            }

            return new DatasetCrystallizedState(datasetCrystallizationService.GetCrystallizedState(dataset), deletedOccurrences);
        }

        /// <summary>
        /// Returns true only when the base update succeeded and the dataset can still be found by
        /// event id; a base success with no matching dataset still returns false.
        /// </summary>
        public override bool UpdateAttendeeStatusByEventId(
            UInt64 eventId,
            Int64 recurrenceId, 
            ParticipationStatus participationStatus,
            bool sendEmail = true)
        {
            bool result = false;
            if (base.UpdateAttendeeStatusByEventId(eventId, recurrenceId, participationStatus, sendEmail))
            {
                EventDataset dataset = DatasetProvider.GetByEventId(eventId);
                if (dataset != null)
                {
                    // Only the update notification depends on sendEmail; sync state is cleared
                    // either way.
                    if (sendEmail)
                    {
                        var crystallizedState = GetCrystallizedState(dataset);

                        updateInvitationObserver.OnNext(new UpdateInvitationEventArgs
                        {
                            CrystallizedState = crystallizedState
                        });
                    }

                    localUtils.ClearSyncState(dataset);

                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the changed instance by invitation UID and recurrence id and uses the first match.
        /// There is no email flag here: an update notification is raised whenever the base call
        /// succeeds and a dataset is found.
        /// </summary>
        public override bool UpdateEventTime(
            String invitationUid,
            Int64 recurrenceId,
            DateTime newStartDate,
            DateTime newEndDate,
            IEnumerable<IAttendee> attendees)
        {
            bool result = false;
            if (base.UpdateEventTime(invitationUid, recurrenceId, newStartDate, newEndDate, attendees))
            {
                var datasets = DatasetProvider.GetByRecurrenceId(invitationUid, recurrenceId);
                EventDataset dataset = datasets.FirstOrDefault();
                if (dataset != null)
                {
                    var crystallizedState = GetCrystallizedState(dataset);

                    updateInvitationObserver.OnNext(new UpdateInvitationEventArgs
                    {
                        CrystallizedState = crystallizedState
                    });

                    localUtils.ClearSyncState(dataset);

                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Raises component sequence numbers for changed events and saves every event of the
        /// dataset when anything changed. An updated root gets one more than the highest sequence
        /// among all events, and the per-event loop is then skipped; for example, sequences 3 and 7
        /// give the root 8. Otherwise each new event copies the root's sequence when a root exists,
        /// and each updated event is incremented by one. The return value tells whether any
        /// sequence was touched.
        /// </summary>
        private bool UpdateSyncFlag(EventDataset dataset)
        {
            bool result = false;

            if (dataset.HasRoot && dataset.Root.SyncFlag.HasFlag(SyncFlag.Updated))
            {
                dataset.Root.ComponentSequence =
                    dataset.Events.Max(e => e.ComponentSequence) + 1;

                result = true;
            }
            else
            {
                foreach (var calendarEvent in dataset)
                {
                    // New is checked before Updated, so an event flagged with both is treated as
                    // new.
                    if (calendarEvent.SyncFlag.HasFlag(SyncFlag.New))
                    {
                        // Newly created events take the root's sequence, when there is a root,
                        // rather than starting their own count.
                        calendarEvent.ComponentSequence = dataset.HasRoot ? dataset.Root.ComponentSequence : calendarEvent.ComponentSequence;

                        result = true;
                    }
                    else if (calendarEvent.SyncFlag.HasFlag(SyncFlag.Updated))
                    {
                        calendarEvent.ComponentSequence++;

                        result = true;
                    }
                }
            }

            // Nothing is written when no flag matched.
            if (result)
            {
                dbContext.Events.Update(dataset.Events);
            }

            return result;
        }

        /// <summary>
        /// On success, a request invitation is raised only when sendEmail is true, and sync state
        /// is cleared in both cases.
        /// </summary>
        public override bool CreateEvent(EventDataset dataset, bool sendEmail = true)
        {
            bool result = base.CreateEvent(dataset, sendEmail);

            if (result)
            {
                if (sendEmail)
                {
                    requestInvitationObserver.OnNext(new RequestInvitationEventArgs
                    {
                        Dataset = dataset
                    });
                }

                localUtils.ClearSyncState(dataset);
            }

            return result;
        }

        /// <summary>
        /// After the base update, the dataset is reloaded by component id and folder. The sequence
        /// bumps, the notification and the cleanup therefore work on the stored state rather than
        /// on the caller's copy.
        /// </summary>
        public override bool UpdateEvents(EventDataset dataset, SendEmailOptions sendEmailOptions)
        {
            bool result = base.UpdateEvents(dataset, sendEmailOptions);

            if (result)
            {
                EventDataset actualDataset = GetEventDataset(dataset.ComponentIdentifier, dataset.FolderId);
                // UpdateSyncFlag runs first so the saved sequence values are already in place when
                // the crystallized state is built from the same dataset.
                UpdateSyncFlag(actualDataset);

                // Every option other than DontSend triggers the update notification.
                if (sendEmailOptions != SendEmailOptions.DontSend)
                {                    
                    var crystallizedState = GetCrystallizedState(actualDataset);
                        updateInvitationObserver.OnNext(new UpdateInvitationEventArgs
                    {
                        CrystallizedState = crystallizedState
                    });
                }

                // Entities marked for removal are deleted only after the crystallized state was
                // taken, and sync state is cleared last.
                localUtils.DeleteEntitiesMarkedForRemoval(actualDataset);
                localUtils.ClearSyncState(actualDataset);
            }
            return result;
        }

        /// <summary>
        /// After a successful base call, cancellation is announced only when sendEmail is true. The
        /// dataset is then deleted through the server dataset service, with an email option that
        /// mirrors sendEmail and with RaiseEvent set.
        /// </summary>
        public override bool MarkEventsAsDeleted(EventDataset dataset, bool sendEmail)
        {
            bool result = base.MarkEventsAsDeleted(dataset, sendEmail);

            if (result)
            {
                if (sendEmail)
                {
                    cancelInvitationObserver.OnNext(new CancelInvitationEventArgs
                    {
                        Dataset = dataset
                    });
                }

                serverDatasetService.Delete(dataset, new DeleteOptions
                {
                    SendEmailOptions = sendEmail ? SendEmailOptions.SendEmail : SendEmailOptions.DontSend,
                    RaiseEvent = true
                });
            }

            return result;
        }

        /// <summary>
        /// Bypasses the base class. Each dataset goes straight to the server dataset service with
        /// email suppressed but its event still raised; an empty sequence does nothing.
        /// </summary>
        public override void DeleteSilently(IEnumerable<EventDataset> datasets)
        {
            foreach (EventDataset dataset in datasets)
            {
                serverDatasetService.Delete(dataset, new DeleteOptions
                {
                    SendEmailOptions = SendEmailOptions.DontSend,
                    RaiseEvent = true
                });
            }
        }
    }
}
