/*
 * Syncs the account's calendar folder list from a CalDAV server into local storage, in the
 * direction from server to client. Execute reads the server address from account settings and
 * discovers the user principals reachable from it. It then deletes local folders that belong to
 * principals the server no longer lists. For each remaining principal it fetches the calendar home
 * set and its scheduling inbox and outbox, then merges them into the local folders through a
 * CalendarDataset built from storage. Progress is published through StateChanged, first
 * SyncingCalendars and then Idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Core.Sync.CommandHandlers.CalDav.Base;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Calendar.Core.DataProviders;
using OfficeSuite.Calendar.Core.Enums;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Calendar.Core.Sync.Services.ServerToClient;
using OfficeSuite.Calendar.Storage.Data;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Calendar.Core.Sync.CommandHandlers.ServerToClient
{
    internal class SyncAllCalendarsServerToClientCommandHandler : CalDavCommandHandler<SyncAllCalendarsServerToClientCommand>
    {
        /// <summary>
        /// Read only in Execute. When its SyncSharedCalendars flag is off, principals other than
        /// the current user are dropped before the cleanup step runs, so their local folders are
        /// deleted as orphans.
        /// </summary>
        private readonly ICalendarSettings calendarSettings;

        public SyncAllCalendarsServerToClientCommandHandler(
            IObserver<CalendarOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            IDbContextFactory<CalendarAccountDbContext> accountDbContextFactory,
            ILogger logger,
            IAccountSettingsService accountSettingsService,
            IObserver<CalendarOperationSuccessfullyExecutedEventArgs> calendarOperationSuccessfullyExecutedObserver,
            IObserver<EventSynchronizationCompletedEventArgs> eventSynchronizationCompletedObserver,
            ICalendarAddressService addressService,
            ICommandBus commandBus,
            IServerDatasetService datasetService,
            IDatasetProvider datasetProvider,
            ICalendarSettings calendarSettings) :
            base(
                stateChangedObserver,
                requestExecutor,
                accountDbContextFactory,
                logger,
                addressService,
                accountSettingsService,
                calendarOperationSuccessfullyExecutedObserver,
                datasetService,
                datasetProvider)
        {
            this.CommandBus = commandBus;
            this.EventSynchronizationCompleted = eventSynchronizationCompletedObserver;
            this.calendarSettings = calendarSettings;
        }

        protected IObserver<EventSynchronizationCompletedEventArgs> EventSynchronizationCompleted { get; }

        protected ICommandBus CommandBus { get; }

        public override async Task Execute(SyncAllCalendarsServerToClientCommand command,
            CommandExecutionContext context)
        {
            // The Idle state below is published only if every request and database step in between
            // completes without throwing.
            this.StateChanged.OnNext(new CalendarOperationStateChangedEventArgs()
                { State = CalendarOperationState.SyncingCalendars });

            var serverAddress = this.AccountSettings.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress);

            // The Uri constructor throws if the stored address is null or not an absolute URI,
            // which stops the sync before any request is made.
            Uri baseUri = new Uri(serverAddress);

            List<CurrentUserPrincipal> currentUserPrincipals = await this.GetUserPrincipals(baseUri, context.GracefulToken);

            if (!calendarSettings.SyncSharedCalendars)
            {
                currentUserPrincipals = currentUserPrincipals.Where(up => up.IsCurrentUserPrincipal).ToList();
            }

            // cleaning from old calendars
            
                using (var calendarContext = this.ContextFactory.Create())
                {
                    // This compares local folder principals against the filtered principal list.
                    // For example, local folders for /p/a and /p/b with only /p/a still current
                    // makes /p/b an old principal, and all its folders are deleted.
                    var oldPrincipals = calendarContext.Folders.Select(f => f.UserPrincipal).Distinct().ToList()
                        .Except(currentUserPrincipals.Select(c => c.PrincipalUri));

                    foreach (var oldPrincipal in oldPrincipals)
                    {
                        this.Logger.Log(LogType.Info, $"Principal {oldPrincipal} no longer exists on the server");

                        var orphanedFolders = calendarContext.Folders.Where(f => f.UserPrincipal == oldPrincipal)
                            .ToList();

                        foreach (var folder in orphanedFolders)
                        {
                            this.Logger.Log(LogType.Info, $"Deleting folder {folder.RemoteId} of Principal");

                            calendarContext.Folders.Delete(folder);
                        }
                    }
                }

            // Principals are handled one after another. Each principal's calendars are fetched
            // before its folders are merged, and each merge opens its own database context.
            foreach (var userPrincipal in currentUserPrincipals)
            {
                this.SyncCalendarFolders(await this.GetCalendarsAsync(baseUri, userPrincipal.PrincipalUri, context.GracefulToken),
                    userPrincipal);
            }

            this.StateChanged.OnNext(new CalendarOperationStateChangedEventArgs()
                { State = CalendarOperationState.Idle });
        }

        /// <summary>
        /// Discovery runs in three passes. The principal at the base URI and the principals at its
        /// home URI are combined first. Then every principal's home URI is queried and the
        /// principal URIs found there are collected. Any collected URI that is not yet in the list
        /// is then fetched and appended.
        /// </summary>
        private async Task<List<CurrentUserPrincipal>> GetUserPrincipals(Uri baseUri, CancellationToken cancellationToken)
        {
            var principals = await this.RequestExecutor.ExecuteAsync<IEnumerable<CurrentUserPrincipal>>(
                new UserPrincipalRequest(baseUri),
                cancellationToken: cancellationToken);
            // Single throws unless the first request returned exactly one principal, so discovery
            // requires a single entry point at the base address.
            var additionalPrincipals = await this.RequestExecutor.ExecuteAsync(
                new UserPrincipalRequest(new Uri(baseUri, principals.Single().HomeUri)),
                cancellationToken: cancellationToken);

            // Concat keeps duplicates, so a principal returned by both of the first two requests
            // appears twice. The final pass below only checks URIs that are not already in this
            // list.
            var userPrincipals = principals.Concat(additionalPrincipals).ToList();
            
            var principalsSee = new List<string>();

            foreach (var principal in userPrincipals)
            {
                var homePrincipals = await this.RequestExecutor.ExecuteAsync(
                    new UserPrincipalRequest(new Uri(baseUri, principal.HomeUri)), cancellationToken: cancellationToken);

                principalsSee.AddRange(homePrincipals.Select(u => u.PrincipalUri));
            }
            
            // Distinct keeps repeated sightings from triggering repeated requests. The Any check
            // skips principals already known from the earlier passes.
            foreach (var principalSee in principalsSee.Distinct())
            {
                if (userPrincipals.Any(up => up.PrincipalUri == principalSee)) continue;

                userPrincipals.AddRange(await this.RequestExecutor.ExecuteAsync(
                    new UserPrincipalRequest(new Uri(baseUri, principalSee)), cancellationToken: cancellationToken));
            }

            return userPrincipals;
        }

        private async Task<CalendarDataset> GetCalendarsAsync(
            Uri baseUri,
            string principalUri,
            CancellationToken cancellationToken)
        {
            // Two requests are made here. The first reads the principal's calendar home set and
            // its scheduling URLs. The second lists the calendars under that home set.
            var rootCalendarMetadata = await this.RequestExecutor.ExecuteAsync(
                new RootCalendarRequest(new Uri(baseUri, principalUri)),
                cancellationToken: cancellationToken);
            var calendars = await this.RequestExecutor.ExecuteAsync(
                new ChildCalendarsRequest(new Uri(baseUri, rootCalendarMetadata.CalendarHomeSet)),
                cancellationToken: cancellationToken);

            rootCalendarMetadata.PrincipalUrl = principalUri;

            var relativeHomeSetUri = rootCalendarMetadata.CalendarHomeSet;

            if (Uri.IsWellFormedUriString(relativeHomeSetUri, UriKind.Absolute))
            {
                relativeHomeSetUri = new Uri(relativeHomeSetUri).AbsolutePath;
            }

            // Single throws unless exactly one listed calendar matches the home set path.
            var rootCalendar = calendars.Single(c => c.CalendarUri == relativeHomeSetUri);

            // The inbox and outbox are taken from the listing when one is flagged there. Otherwise
            // they are fetched from the URLs in the root metadata. SingleOrDefault throws if more
            // than one calendar carries the same flag.
            var inbox = calendars.SingleOrDefault(c => c.ResourceTypes.HasFlag(ResourceTypes.ScheduleInbox)) ??
                await this.GetSchedulingCalendarAsync(baseUri, rootCalendarMetadata.ScheduleInboxUrl, cancellationToken);
            var outbox = calendars.SingleOrDefault(c => c.ResourceTypes.HasFlag(ResourceTypes.ScheduleOutbox)) ??
                await this.GetSchedulingCalendarAsync(baseUri, rootCalendarMetadata.ScheduleOutboxUrl, cancellationToken);
            // Whatever remains after removing the root, inbox and outbox is treated as an ordinary
            // child calendar.
            var childCalendars =
                calendars.Except(new List<ChildCalendar>() { rootCalendar, inbox, outbox });

            var serverCalendar = new CalendarDataset(
                rootCalendar,
                childCalendars,
                inbox,
                outbox,
                principalUri);
            // This tags every folder in the dataset with the principal, including an inbox or
            // outbox fetched separately. The merge and the cleanup both match on this value.
            serverCalendar.ForEach(c => c.UserPrincipal = principalUri);

            return serverCalendar;
        }

        /// <summary>
        /// Lists the given scheduling URL and requires exactly one calendar in the response,
        /// otherwise Single throws.
        /// </summary>
        private async Task<ChildCalendar> GetSchedulingCalendarAsync(Uri baseUri, string scheduleBoxUri, CancellationToken cancellationToken)
        {
            var schedulingCalendars = await this.RequestExecutor.ExecuteAsync(new ChildCalendarsRequest(new Uri(baseUri, scheduleBoxUri)), cancellationToken: cancellationToken);

            var schedulingCalendar = schedulingCalendars.Single();

            return schedulingCalendar;
        }

        private void SyncCalendarFolders(CalendarDataset serverCalendar, CurrentUserPrincipal userPrincipal)
        {
            using (var calendarContext = this.ContextFactory.Create())
            {
                // GetCalendarsAsync has already tagged every folder, so this normally equals the
                // principal's own URI. The fallback covers a dataset with no folders.
                string principalUri = serverCalendar.Select(f => f.UserPrincipal).FirstOrDefault() ?? userPrincipal.PrincipalUri;
                var localCalendar = this.GetLocalCalendar(serverCalendar, calendarContext, principalUri);
                // Tagging happens before the root is renamed below, so PrincipalRoot keeps the
                // root name as the server reported it.
                foreach (var folder in serverCalendar)
                {
                    folder.PrincipalRoot = serverCalendar.Root.Name;
                    folder.IsCurrentPrincipal = userPrincipal.IsCurrentUserPrincipal;
                    folder.PrincipalRoot = serverCalendar.Root.Name;
                }

                // For the current user, the local root's name and order index override the
                // server's values. This keeps local renaming and ordering across syncs.
                if (userPrincipal.IsCurrentUserPrincipal)
                {
                    serverCalendar.Root.Name = localCalendar.Root.Name;
                    serverCalendar.Root.OrderIndex = localCalendar.Root.OrderIndex;
                }

                // The merge is left to the local dataset. The flag tells it whether the folders
                // belong to the current user.
                localCalendar.Update(serverCalendar, calendarContext, userPrincipal.IsCurrentUserPrincipal);
            }
        }
        
        /// <summary>
        /// Builds the local side of the merge. The root comes from the account's root folder, not
        /// from the principal. The remaining folders are those tagged with the principal or sharing
        /// a RemoteId with any server folder, so already stored folders are matched even if their
        /// principal tag differs.
        /// </summary>
        private CalendarDataset GetLocalCalendar(CalendarDataset serverCalendar, CalendarAccountDbContext calendarContext, string userPrincipal)
        {
            var root = calendarContext.Folders.GetRootFolderWithMetadata();
            var serverCalendarFolderUris = serverCalendar.Select(f => f.RemoteId);
            var localCalendarFolders = calendarContext.Folders
                .Where(f => f.UserPrincipal == userPrincipal || serverCalendarFolderUris.Contains(f.RemoteId))
                .ToList();

            var localCalendarRoot = root;
            // If several local folders carry the same flag, the first one is taken. If none does,
            // the value is null.
            var localInboxFolder = localCalendarFolders
                .Where(f => f.ResourceTypes.HasFlag(ResourceTypes.ScheduleInbox)).FirstOrDefault();
            var localOutboxFolder = localCalendarFolders
                .Where(f => f.ResourceTypes.HasFlag(ResourceTypes.ScheduleOutbox)).FirstOrDefault();

            // The root, inbox and outbox are removed from the ordinary folders. Null entries or a
            // root that is not in the list have no effect on this Except.
            var reservedFolders = new List<Folder>()
                { localCalendarRoot, localInboxFolder, localOutboxFolder };

            var localCalendar = new CalendarDataset(
                localCalendarRoot,
                localInboxFolder,
                localOutboxFolder,
                localCalendarFolders.Except(reservedFolders),
                userPrincipal);
            
            return localCalendar;
        }
    }
}
