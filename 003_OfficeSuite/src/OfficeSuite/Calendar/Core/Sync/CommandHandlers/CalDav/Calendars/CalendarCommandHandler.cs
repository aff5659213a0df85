/*
 * Base class for the CalDAV calendar command handlers. It passes its dependencies to
 * CalDavCommandHandler and keeps a unique identifier service. It also provides three local cleanup
 * helpers that subclasses call after a server request. DeleteFolderAndEvents removes a folder and
 * its stored events in one transaction. DeleteDependentEvents removes only the folder's events,
 * one at a time, through the dataset service. ClearFolderFlags clears one folder flag and writes
 * the folder back. Each helper opens and disposes its own database context.
 */
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Metadata;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Storage.DataProviders;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Helpers;
using OfficeSuite.Storage.Interfaces;
using System;
using OfficeSuite.Calendar.Core.Sync.Services.Options;
using OfficeSuite.Framework;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Calendars
{
    internal abstract class CalendarCommandHandler<TCommand> : CalDavCommandHandler<TCommand>
        where TCommand : ICommand
    {
        #region Construction

        public CalendarCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            ICalendarAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            IUniqueIdentifierService uniqueIdentifierService
            )
            : base(
                  stateChangedObserver,
                  requestExecutor,
                  accountDbContextFactory,
                  logger,
                  addressService,
                  accountSettingsService,
                  calendarOperationSuccessfullyExecutedObserver,
                  datasetService,
                  datasetProvider
                  )
        {
            UniqueIdentifierService = uniqueIdentifierService;
        }
        #endregion

        #region Properties

        public IUniqueIdentifierService UniqueIdentifierService { get; }

        #endregion
        #region Methods

        /// <summary>
        /// Removes the folder row and every event stored under it together; Commit is the last
        /// step, so an exception before it leaves the transaction uncommitted.
        /// </summary>
        protected void DeleteFolderAndEvents(Folder folder)
        {
            using (var context = ContextFactory.Create())
            {
                using (var transaction = context.BeginTransaction())
                {
                    // Matches events by FolderId rather than loading them, and runs before the
                    // folder itself is deleted.
                    context.Events.Delete(new OfficeSuite.Storage.Data.Query<CalendarEvent>().Where(e => e.FolderId == folder.Id));
                    context.Folders.Delete(folder);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Unlike DeleteFolderAndEvents, this leaves the folder in place and deletes each event
        /// through DatasetService rather than by a raw query.
        /// </summary>
        protected void DeleteDependentEvents(Folder calendarFolder)
        {
            var dependentEvents = DatasetProvider.GetByFolderId(calendarFolder.Id);
            foreach (var e in dependentEvents)
            {
                // Each deletion sends no email and raises an event, so observers hear about every
                // removed event individually.
                DatasetService.Delete(e, new DeleteOptions() { SendEmailOptions = SendEmailOptions.DontSend, RaiseEvent = true });
            }
        }

        /// <summary>
        /// Changes the caller's Folder instance in memory before saving it, so the caller sees the
        /// cleared flag too; no transaction is used for this single update.
        /// </summary>
        protected void ClearFolderFlags(Folder calendarFolder, FolderFlags flagToClear)
        {
            using (var context = ContextFactory.Create())
            {
                calendarFolder.ClearFolderFlags(flagToClear);
                context.Folders.Update(calendarFolder);
            }
        }
        #endregion
    }
}
