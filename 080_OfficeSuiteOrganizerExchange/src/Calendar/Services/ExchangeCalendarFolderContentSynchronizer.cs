// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Sync.Services.Data;
using OfficeSuite.Calendar.Core.Sync.Services.Data.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Exchange.Calendar.Services.Events;
using OfficeSuite.Organizer.Exchange.EntityFactories;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Exchange.Synchronization;
using OfficeSuite.Organizer.Storage;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;
using CalendarEvent = OfficeSuite.Calendar.Storage.Entities.CalendarEvent;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services
{
    /// <summary>
    /// Applies the item changes that an Exchange folder sync reports to the local calendar store of
    /// one account. The overridden members are hooks of the base synchronizer. They supply the
    /// appointment property set, keep the sync token on the local folder record, let every change
    /// through unfiltered, and take no action when an incremental sync fails. Each batch of changes
    /// is grouped by change type. Create, update and read-flag groups download each appointment's
    /// set and either update the local dataset matched by remote id, or insert or merge one matched
    /// by component identifier. Delete groups remove the local datasets whose remote ids appear in
    /// the batch.
    /// </summary>
    internal sealed class ExchangeCalendarFolderContentSynchronizer : ExchangeFolderContentSynchronizer<Folder>
    {
        private const string AppointmentItemClass = "IPM.Appointment"; //https://msdn.microsoft.com/en-us/library/ee160395.aspx
        private readonly Account account;
        private readonly ICalendarAccountDbContext dbContext;
        /// <summary>
        /// Builds the local dataset model from a downloaded appointment set, for this account and a
        /// given folder.
        /// </summary>
        private readonly IExchangeEventDatasetFactory datasetFactory;
        private readonly IExchangeAppointmentSetDownloader appointmentSetDownloader;
        private readonly IDatasetProvider datasetProvider;
        /// <summary>
        /// Writes datasets to local storage. Every insert, update and delete in this class goes
        /// through it.
        /// </summary>
        private readonly IServerDatasetService serverDatasetService;
        private readonly QuareFen.Telemetry.ITelemetry telemetry;

        /// <summary>
        /// Logger, service and service factory go to the base class. The remaining dependencies are
        /// kept for the change handlers below.
        /// </summary>
        public ExchangeCalendarFolderContentSynchronizer
        (
            Framework.ILogger logger,
            Account account,
            ExchangeService exchangeService,
            ICalendarAccountDbContext dbContext,
            IExchangeEventDatasetFactory datasetFactory,
            IExchangeAppointmentSetDownloader appointmentSetDownloader,
            IDatasetProvider datasetProvider,
            IServerDatasetService serverDatasetService,
            Func<ExchangeService> exchangeServiceFactory,
            QuareFen.Telemetry.ITelemetry telemetry
        )
            : base(logger, exchangeService, exchangeServiceFactory)
        {
            this.account = account;
            this.dbContext = dbContext;
            this.datasetFactory = datasetFactory;
            this.appointmentSetDownloader = appointmentSetDownloader;
            this.datasetProvider = datasetProvider;
            this.serverDatasetService = serverDatasetService;
            this.telemetry = telemetry;
        }

        protected override PropertySet CreatePropertySet(string itemClass)
        {
            // The itemClass argument is ignored, so every item class is fetched with the same
            // appointment property set.
            return ExchangeHelper.CalendarAppointmentPropertySet;
        }

        /// <summary>
        /// Nothing is rolled back or reset here. Local data and the stored sync state stay as they
        /// were before the failed run.
        /// </summary>
        protected override void OnIncrementalSyncFailed(Folder folder, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
        }

        protected override void SaveSyncState(Folder folder, string syncState)
        {
            // The sync token is stored in RemoteVersionId, and the folder entity is then marked as
            // updated in the context, so the next incremental sync can continue from it.
            folder.RemoteVersionId = syncState;
            dbContext.Folders.Update(folder);
        }

        protected override void SaveChanges(Folder folder, IEnumerable<ItemChange> itemsChanges, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            // GroupBy keeps the order in which each change type first appears. For example,
            // [Update A, Delete B, Update C] gives an Update group [A, C] followed by a Delete
            // group [B]. Each group is handled as one batch with a single remote-id lookup.
            var itemsTrack = itemsChanges.GroupBy(ic => ic.ChangeType);

            foreach (var itemChange in itemsTrack)
            {
                switch (itemChange.Key)
                {
                    case ChangeType.Create:
                    case ChangeType.Update:
                    case ChangeType.ReadFlagChange:
                        CreateOrUpdateDatasets(itemChange, folder.Id, gracefulCancellationToken);
                        break;

                    case ChangeType.Delete:
                        DeleteDatasets(folder.Id, itemChange);
                        break;
                }
            }
        }

        private void CreateOrUpdateDatasets(IEnumerable<ItemChange> itemChanges, ulong folderId, CancellationToken gracefulToken)
        {
            // The Exchange UniqueId strings are the keys that local datasets store as RemoteId.
            var remoteIds = itemChanges.Select(ic => ic.ItemId.UniqueId.ToString()).ToList();
            // Only datasets in this folder count as matches, so the same remote id held in another
            // folder is treated as absent. ToDictionary throws if two datasets in the folder share
            // a RemoteId.
            var localDatasets = datasetProvider.GetByRemoteIds(remoteIds)
                .Where(m => m.FolderId == folderId)
                .ToDictionary(x => x.RemoteId);

            foreach (var itemChange in itemChanges)
            {
                var remoteId = itemChange.ItemId.UniqueId;
                if (localDatasets.ContainsKey(remoteId)) //record already exists - update it
                {
                    // A Create change for a remote id that already exists locally, or a change
                    // whose item is not an Appointment, matches no branch and the loop moves on
                    // without storing anything.
                    if (itemChange.ChangeType == ChangeType.Update || itemChange.ChangeType == ChangeType.ReadFlagChange)
                    { // we know we have an Appointment, but we check for safety measures
                        if (itemChange.Item is Appointment item)
                        {
                            var localDataset = localDatasets[remoteId];

                            // The appointment's item set is downloaded again, because the change
                            // itself carries only the properties that were fetched. It is then
                            // converted into a fresh server dataset for comparison.
                            var remoteItemSet = this.appointmentSetDownloader.Download(item, gracefulToken);
                            var newServerDataset = this.datasetFactory.Create(account, folderId, remoteItemSet);

                            // The update is conditional. When the service returns false, the local
                            // dataset is left as it is and the server version is dropped for this
                            // change, with only an info line logged. No invitation or update
                            // emails are sent.
                            bool isUpdated = this.serverDatasetService.UpdateIfUnchanged(localDataset, newServerDataset,
                                new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.UpdateOptions
                                {
                                    SendEmailOptions = OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend
                                });

                            if (!isUpdated)
                            {
                                // The first event stands in for the root in the log. The
                                // null-conditional reads cover an empty dataset.
                                var newRootEvent = newServerDataset.FirstOrDefault();
                                this.logger.LogInfo(
                                    $"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: " +
                                    $"Dataset {newRootEvent?.Summary} was not updated in S2C because it was changed locally. " +
                                    $"RemoteId: {newRootEvent?.RemoteId}; FolderId: {newRootEvent?.FolderId}; ComponentId {newRootEvent?.ComponentIdentifier}");
                            }

                            continue; //go to next change item
                        }
                    }

                    if (itemChange.ChangeType == ChangeType.Delete)
                    {
                        continue;
                    }
                }
                else
                {
                    // No dataset in this folder has this remote id. The event may still exist
                    // locally under its component identifier, for example with another remote id
                    // or without its root.
                    if (itemChange.Item is Appointment appointment)
                    {
                        var remoteItemSet = appointmentSetDownloader.Download(appointment, gracefulToken);
                        var newDataset = datasetFactory.Create(account, folderId, remoteItemSet);

                        // An empty server dataset is only logged and nothing is written.
                        if (newDataset.Any())
                        {
                            // The lookup runs before the identifier check below. When the
                            // identifier is null or empty, its result is not used.
                            var oldDataset = datasetProvider.GetByComponentIdAndFolder(newDataset.ComponentIdentifier, folderId);
                            // A dataset without a component identifier cannot be matched or stored
                            // safely, so it is reported through the log and telemetry and then
                            // skipped.
                            if (string.IsNullOrEmpty(newDataset?.ComponentIdentifier))
                            {
                                logger.LogError($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: WARNING: Received item with ComponentIdentifier == NULL");
                                this.telemetry.SendMessage("Received item with ComponentIdentifier == NULL");
                            }
                            else
                                if (!oldDataset.Any()) //not newEvent, this is remote creation
                                {
                                    // The new dataset is inserted with reminders calculated and a
                                    // change event raised. A false result means the insert was
                                    // refused, and it is logged as critical while the loop
                                    // continues.
                                    if (!serverDatasetService.Insert(newDataset,
                                        new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.InsertOptions
                                        {
                                            CalculateReminders = true,
                                            RaiseEvent = true
                                        }))
                                    {
                                        var rootEvent = newDataset.FirstOrDefault();
                                        logger.LogError($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: CRITICAL ERROR: Received changed type Create but the event is already in the database, couldn't create event! Summary: {rootEvent?.Summary}; ComponentId: {rootEvent?.ComponentIdentifier}; FolderId: {rootEvent?.FolderId}");
                                    }
                                }
                                else
                                    if (!oldDataset.HasRoot) // client does not have a root event
                                    {
                                        logger.LogInfo($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: Received item change which locally does not have a root event; Summary: {newDataset.FirstOrDefault()?.Summary}; ComponentId: {newDataset.FirstOrDefault().ComponentIdentifier}");

                                        // When the server also sends no root, local children whose
                                        // RecurrenceId is missing from the server set are copied
                                        // in, so the update does not drop them. For example, local
                                        // children R1 and R2 and server children R2 and R3 give
                                        // R2, R3 and R1.
                                        if (!newDataset.HasRoot)
                                        {
                                            logger.LogInfo($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: The received item change also does not have a root event");
                                            foreach (CalendarEvent localEvent in oldDataset.Children)
                                            {
                                                if (!newDataset.Children.Any(x => x.RecurrenceId == localEvent.RecurrenceId))
                                                {
                                                    newDataset.AddEvent(localEvent);
                                                    logger.LogInfo($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: Adding child event to server dataset; Child recurrenceId: {localEvent.RecurrenceId}");
                                                }
                                            }

                                        }

                                        // The update runs whether or not children were merged, and
                                        // no emails are sent.
                                        serverDatasetService.Update(newDataset,
                                            new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.UpdateOptions
                                            {
                                                SendEmailOptions = OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend
                                            });

                                    }
                                    else
                                            if (!newDataset.HasRoot)
                                    {
                                        // The first event is logged as the nearest thing to a
                                        // root, together with its RecurrenceId.
                                        var rootEvent = newDataset.FirstOrDefault();
                                        logger.LogWarn($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: WARNING: Received item change {rootEvent?.Summary} has no root but locally the dataset {oldDataset.Root.Summary} has root; ComponentId: {rootEvent.ComponentIdentifier}; Server RecurrenceId: {rootEvent.RecurrenceId}");

                                        serverDatasetService.Update(newDataset,
               new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.UpdateOptions
               {
                   SendEmailOptions = OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend
               });

                                    }
                                    else
                                        logger.LogWarn($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: Locall there was a dataset with root but the server dataset has a different remote id! Server component id {newDataset.ComponentIdentifier}, recurrence id {newDataset.FirstOrDefault()?.RecurrenceId} and RemoteId {newDataset.RemoteId}. Local RemoteId: {oldDataset.Root.RemoteId}");
                        }
                        else
                        {
                            logger.LogInfo($"{nameof(ExchangeCalendarFolderContentSynchronizer)}.{nameof(CreateOrUpdateDatasets)}: Received empty server dataset");
                        }
                    }
                }
            }
        }

        private void DeleteDatasets(ulong folderId, IEnumerable<ItemChange> itemChanges)
        {
            // The ids are collected as UniqueId strings, in the same form used for the remote-id
            // lookup in CreateOrUpdateDatasets.
            var remoteIds = itemChanges.Select(x => x.ItemId.UniqueId).ToList();
            // Remote ids with no local dataset in this folder are skipped without any log.
            var localDatasets = datasetProvider.GetByRemoteIds(remoteIds)
                .Where(x => x.FolderId == folderId);

            // Each matched dataset is deleted with a change event raised and no emails sent.
            foreach (var dataset in localDatasets)
                serverDatasetService.Delete(dataset,
                    new OfficeSuite.Calendar.Core.Sync.Services.Data.Options.DeleteOptions
                    {
                        RaiseEvent = true,
                        SendEmailOptions = OfficeSuite.Calendar.Core.Sync.Services.Data.Options.SendEmailOptions.DontSend,

                    });
        }

        protected override IEnumerable<ItemChange> FilterItemChanges(Folder folder, IEnumerable<ItemChange> itemsChanges)
        {
            // Every change reaches SaveChanges as received. Skipping is left to the per-type
            // handling.
            return itemsChanges;
        }
    }
}
