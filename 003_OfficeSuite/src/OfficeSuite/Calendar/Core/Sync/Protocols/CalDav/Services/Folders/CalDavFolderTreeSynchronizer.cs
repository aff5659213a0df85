/*
 * Reconciles the locally stored CalDAV folder tree with the calendar collections the server
 * reports for each user principal. Synchronize reads the server address from the account settings,
 * fetches and deduplicates the principals, and deletes local folders of principals the server no
 * longer lists. For each remaining principal, GetCalendarsAsync splits the server collections into
 * root, inbox, outbox and normal calendars. SyncCalendarFolders then carries over the local root
 * name and order and settles which calendar is the default. CalendarDataset.Update writes the
 * result through the shared database context.
 */
using OfficeSuite.Calendar.Common;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders
{
    /// <summary>
    /// Deserializes a collection of CalDAV folders and compares them with local folders
    /// </summary>
    internal class CalDavFolderTreeSynchronizer : IFolderTreeSynchronizer
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly ICalendarAccountDbContext dbContext;
        private readonly ILogger logger;
        private readonly IAccountSettingsService accountSettings;
        private readonly ICalendarSettings calendarSettings;
        /// <summary>
        /// Used only after a 403, to tell whether the server is reachable before the folders of a
        /// forbidden principal are deleted.
        /// </summary>
        private readonly IStatelessConnectionTester connectionTester;

        public CalDavFolderTreeSynchronizer(
            IHttpRequestExecutor requestExecutor,
            ICalendarAccountDbContext dbContext,
            ILogger logger,
            IAccountSettingsService accountSettings,
            ICalendarSettings calendarSettings,
            IStatelessConnectionTester connectionTester)
        {
            this.requestExecutor = requestExecutor;
            this.dbContext = dbContext;
            this.logger = logger;
            this.accountSettings = accountSettings;
            this.calendarSettings = calendarSettings;
            this.connectionTester = connectionTester;
        }

        public async Task Synchronize(CancellationToken cancellationToken)
        {
            // new Uri throws if the stored address is not an absolute URI, so the whole sync stops
            // before any request is sent.
            var calendarServerRoot = accountSettings.GetValue<string>(CalendarAccountSettingsDefinitions.CalendarServerAddress);
            var serverUri = new Uri(calendarServerRoot);

            var userPrincipals = await GetUserPrincipals(serverUri, cancellationToken);

            // When shared calendars are not synced, only the current user's principal survives
            // this filter. The deletion below then removes the folders of every other principal
            // stored locally.
            if (!calendarSettings.SyncSharedCalendars)
            {
                userPrincipals = userPrincipals.Where(up => up.IsCurrentUserPrincipal).ToList();
            }


            // Except compares plain principal strings with set semantics, so each missing
            // principal is visited once even if many folders carry it.
            var missingUserPrincipals = dbContext.Folders.GetUserPrincipals()
                    .Except(userPrincipals.Select(c => c.PrincipalUri));

            foreach (var missingUserPrincipal in missingUserPrincipals)
            {
                logger.LogInfo($"Principal {missingUserPrincipal} no longer exists on the server");

                var missingFolders = dbContext.Folders.Find(FolderColumn.UserPrincipal, missingUserPrincipal);

                foreach (var folder in missingFolders)
                {
                    logger.LogInfo($"Deleting folder {folder.RemoteId} of Principal");
                }
                dbContext.Folders.Delete(missingFolders);
            }

            foreach (var userPrincipal in userPrincipals)
            {
                try
                {
                    // Any exception other than the two caught below leaves this loop, and later
                    // principals are not synced in that run.
                    var serverCalendar = await GetCalendarsAsync(serverUri, userPrincipal.PrincipalUri, cancellationToken);

                    SyncCalendarFolders(serverCalendar, userPrincipal);
                }
                catch (RequestForbiddenException)
                {
                    try
                    {
                        // Folders are deleted only if this connection test succeeds. A
                        // ConnectionInterruptedException leaves them untouched until the next
                        // sync, and any other failure is logged.
                        await connectionTester.ConnectAsync(cancellationToken);

                        var foldersOfZombiePrincipal = dbContext.Folders.Find(FolderColumn.UserPrincipal, userPrincipal.PrincipalUri);

                        dbContext.Folders.Delete(foldersOfZombiePrincipal);
                    }
                    catch (ConnectionInterruptedException)
                    {
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{nameof(CalDavFolderTreeSynchronizer)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for user principal {userPrincipal.PrincipalUri} with the following exception:", ex);
                    }
                }
                catch (HttpNotFoundException)
                {
                    try
                    {
                        // A 404 for the principal's calendars is taken as the principal being
                        // gone, so its folders are deleted without a connection test.
                        var foldersOfZombiePrincipal = dbContext.Folders.Find(FolderColumn.UserPrincipal, userPrincipal.PrincipalUri);

                        dbContext.Folders.Delete(foldersOfZombiePrincipal);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"{nameof(CalDavFolderTreeSynchronizer)} failed with {nameof(HttpNotFoundException)}, however fault recovery failed too for user principal {userPrincipal.PrincipalUri} with the following exception:", ex);
                    }
                }
            }
        }

        private async Task<List<CurrentUserPrincipal>> GetUserPrincipals(Uri baseUri, CancellationToken cancellationToken)
        {
            var principals = await requestExecutor.ExecuteAsync(new CurrentUserPrincipalRequest(baseUri), cancellationToken);
            List<CurrentUserPrincipal> userPrincipals;

            // The server may return the same principal more than once. Grouping by PrincipalUri
            // keeps the first entry of each, so later code never syncs one principal twice.
            userPrincipals = principals.GroupBy(u => u.PrincipalUri).Select(g => g.First()).ToList();

            return userPrincipals;
        }

        private async Task<CalendarDataset> GetCalendarsAsync(
            Uri baseUri, string principalUri, CancellationToken cancellationToken)
        {

            // new Uri(baseUri, relative) resolves the principal and home-set paths against the
            // server root. If either value is already absolute, it replaces the base.
            var rootCalendarMetadata = await requestExecutor.ExecuteAsync(new RootCalendarRequest(new Uri(baseUri, principalUri)), cancellationToken);
            var calendars = await requestExecutor.ExecuteAsync(new ChildCalendarsRequest(new Uri(baseUri, rootCalendarMetadata.CalendarHomeSet)), cancellationToken);

            // The principal URL is absolute on iCloud
            rootCalendarMetadata.PrincipalUrl = principalUri;

            var relativeHomeSetUri = rootCalendarMetadata.CalendarHomeSet;
            if (Uri.IsWellFormedUriString(relativeHomeSetUri, UriKind.Absolute))
            {
                relativeHomeSetUri = new Uri(relativeHomeSetUri).AbsolutePath;
            }

            // Single throws unless exactly one child collection equals the home set path.
            var rootCalendar = calendars.Single(c => c.CalendarUri == relativeHomeSetUri);

            // SingleOrDefault throws if more than one child is flagged as inbox. If none is
            // flagged, the inbox is fetched from the scheduling URL reported with the root
            // metadata, and the same holds for the outbox below.
            var inbox = calendars.SingleOrDefault(c => c.ResourceTypes.HasFlag(ResourceTypes.ScheduleInbox))
                ?? await GetSchedulingCalendarAsync(baseUri, rootCalendarMetadata.ScheduleInboxUrl, cancellationToken);

            var outbox = calendars.SingleOrDefault(c => c.ResourceTypes.HasFlag(ResourceTypes.ScheduleOutbox))
                ?? await GetSchedulingCalendarAsync(baseUri, rootCalendarMetadata.ScheduleOutboxUrl, cancellationToken);

            // Removing root, inbox and outbox leaves the ordinary calendars. Except also drops
            // duplicate entries among them.
            var normalCalendars = calendars.Except(new List<ChildCalendar> { rootCalendar, inbox, outbox });

            var serverCalendar = new CalendarDataset(rootCalendar, normalCalendars, inbox, outbox, principalUri);

            // Every folder in the dataset is stamped with the principal, which GetLocalCalendar
            // and the deletion paths in Synchronize look up by.
            serverCalendar.ForEach(c => c.UserPrincipal = principalUri);
            return serverCalendar;
        }

        private async Task<ChildCalendar> GetSchedulingCalendarAsync(Uri baseUri, string scheduleBoxUri, CancellationToken cancellationToken)
        {
            var folders = await requestExecutor.ExecuteAsync(new ChildCalendarsRequest(new Uri(baseUri, scheduleBoxUri)), cancellationToken);

            // The scheduling box request must return exactly one collection, or Single throws and
            // the principal fails in Synchronize.
            return folders.Single();
        }

        private void SyncCalendarFolders(
            CalendarDataset serverCalendar, CurrentUserPrincipal userPrincipal)
        {
            // GetCalendarsAsync has already set every folder's UserPrincipal to the principal URI,
            // so the fallback is used only when the dataset yields no folders.
            var userPrincipalString = serverCalendar.Select(f => f.UserPrincipal).FirstOrDefault()
                ?? userPrincipal.PrincipalUri;
                
            CalendarDataset localCalendar = GetLocalCalendar(serverCalendar, userPrincipalString);

            foreach (var folder in serverCalendar)
            {
                // PrincipalRoot is taken from the server root name before the rename below, so it
                // keeps the server's name even for the current user.
                folder.PrincipalRoot = serverCalendar.Root.Name;
                folder.IsCurrentPrincipal = userPrincipal.IsCurrentUserPrincipal;
                folder.PrincipalRoot = serverCalendar.Root.Name;
            }

            // Only the current user's root keeps the local name and order index, so a local rename
            // or reorder is not overwritten by the server.
            if (userPrincipal.IsCurrentUserPrincipal)
            {
                serverCalendar.Root.Name = localCalendar.Root.Name;
                serverCalendar.Root.OrderIndex = localCalendar.Root.OrderIndex;
            }

            // The default calendar is resolved on the server dataset. Only a server folder whose
            // RemoteId matches the local default is flagged, otherwise a new default is picked.
            Folder currentDefaultCalendar = localCalendar.FirstOrDefault(x => x.DefaultCalendar == true);

            bool mustChangeDefaultFolder = false;
            if (currentDefaultCalendar is null)
            {
                mustChangeDefaultFolder = true;
            }
            else if (serverCalendar.DefaultFolderCandidates?.Any() == true)
            {
                var key = serverCalendar.DefaultFolderCandidates.FirstOrDefault(x => x.RemoteId == currentDefaultCalendar.RemoteId);

                if (key is null)
                {
                    mustChangeDefaultFolder = true;
                }
                else
                {
                    key.DefaultCalendar = true;
                }
            }
            else
            {
                // Without candidates, any server folder with the same RemoteId keeps the default
                // flag.
                var key = serverCalendar.FirstOrDefault(x => x.RemoteId == currentDefaultCalendar.RemoteId);

                if (key is null)
                {
                    mustChangeDefaultFolder = true;
                }
                else
                {
                    key.DefaultCalendar = true;
                }
            }
            if (mustChangeDefaultFolder)
            {
                // The first candidate is preferred, then the first child. If both are missing or
                // empty, no folder is flagged.
                var newDefaultCalendar = serverCalendar.DefaultFolderCandidates?.FirstOrDefault()
                    ?? serverCalendar.Children?.FirstOrDefault();
                newDefaultCalendar?.DefaultCalendar = true;
            }

            // The flag tells Update whether the principal is the current user. Update receives the
            // server dataset and the database context.
            localCalendar.Update(serverCalendar, dbContext, userPrincipal.IsCurrentUserPrincipal);
        }


        /// <summary>
        /// Gets the folders in the local datasource that belong to the principal or match the remote ids of the synchronized folders.
        /// </summary>
        private CalendarDataset GetLocalCalendar(CalendarDataset serverCalendar, string userPrincipal)
        {
            // The root always comes from FindRoot, whatever principal is passed, so every
            // principal's local dataset shares the same root folder.
            var currentPrincipalRoot = dbContext.Folders.FindRoot();

            // get the local folders of this user with exactly the same remote ids as those on the server
            var serverFoldersRemoteIds = serverCalendar.Select(f => f.RemoteId).ToList();
            // Folders are gathered by principal and also by matching RemoteId, so a folder stored
            // under another principal but present on this server list is still included. Grouping
            // by Id removes folders found by both queries.
            var localFolders = dbContext.Folders.Find(FolderColumn.UserPrincipal, userPrincipal);
            var foldersWithTheSameRemoteIds = dbContext.Folders.FindWhereIn(FolderColumn.RemoteId, serverFoldersRemoteIds);
            var localPrincipalFolders = localFolders.Union(foldersWithTheSameRemoteIds)
                                                    .GroupBy(f => f.Id).Select(g => g.First()).ToList();

            Folder rootFolder = currentPrincipalRoot;
            // The first local folder carrying each scheduling flag is used. If none exists, the
            // slot is null.
            Folder inboxFolder = localPrincipalFolders.FirstOrDefault(f => f.ResourceTypes.HasFlag(ResourceTypes.ScheduleInbox));
            Folder outboxFolder = localPrincipalFolders.FirstOrDefault(f => f.ResourceTypes.HasFlag(ResourceTypes.ScheduleOutbox));

            // Any of these three may be null. Except then only removes the ones that are present
            // from the normal folders.
            var manuallyCreatedFolders = new List<Folder> { rootFolder, inboxFolder, outboxFolder };
            var normalFolders = localPrincipalFolders.Except(manuallyCreatedFolders);

            var localSubtree = new CalendarDataset(rootFolder,
                                            inboxFolder,
                                            outboxFolder,
                                            normalFolders,
                                            userPrincipal);
            return localSubtree;
        }
    }
}
