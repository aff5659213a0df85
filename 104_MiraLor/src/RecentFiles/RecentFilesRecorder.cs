/*
 * Records files opened by the user as recent, either in a local per-user RecentFilesService or,
 * for files the cloud knows, through the server's MakeRecent call followed by a sync of the
 * changed favourite and recent lists. Each public method resolves the service for the current
 * user, picks one of these paths and swallows failures: ServerUnavailableException silently,
 * anything else logged. The service is cached and rebuilt whenever the current user's account or
 * token changes.
 */
using QuareFen.RecentFiles;
using MiraLor.Cloud;
using MiraLor.RecentFiles.ViewModels;
using System;
using System.Threading.Tasks;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.Exceptions;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace MiraLor.RecentFiles
{
    public class RecentFilesRecorder : IRecentFilesRecorder
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly IRecentFileFilter filter;
        private readonly Func<User, RecentFilesService> serviceFactory;
        private readonly ILogger logger;
        /// <summary>
        /// Guards the cached service so concurrent recordings do not build or swap it at the same
        /// time.
        /// </summary>
        private readonly object serviceLock = new object();
        private RecentFilesService service;

        public RecentFilesRecorder(
            IBrivoViaService brivoViaService,
            ITelreZoIntegration telreZoIntegration,
            IRecentFileFilter filter,
            Func<User, RecentFilesService> serviceFactory,
            ILogger logger)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.telreZoIntegration = telreZoIntegration ?? throw new ArgumentNullException(nameof(telreZoIntegration));
            this.filter = filter ?? throw new ArgumentNullException(nameof(filter));
            this.serviceFactory = serviceFactory ?? throw new ArgumentNullException(nameof(serviceFactory));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task RecordLocalFileAsync(string filePath)
        {
            // A null argument throws before the try block, so it is not swallowed like other
            // errors.
            ArgumentNullException.ThrowIfNull(filePath, nameof(filePath));

            try
            {
                // The user is read from the resolved service, so both branches use the same user
                // the service was built for.
                var userService = ServiceOfCurrentUser();
                var user = userService.User;

                var isSynced = await telreZoIntegration.IsFileInsideTelreZoSyncFolder(filePath);
                // When the sync-folder check does not succeed, the path is stored as a plain local
                // recent file.
                if (!isSynced.IsSuccess)
                {
                    userService.AddOrUpdateRecentFile(filePath);
                }
                else
                {
                    var getSyncedFile = await telreZoIntegration.TryGetSyncedFileByPath(user.Account, filePath);
                    // If the synced file cannot be looked up, nothing is recorded.
                    if (getSyncedFile.IsSuccess)
                    {
                        var fileId = new FileId
                        {
                            Account = user.Account,
                            Key = getSyncedFile.Response.Key
                        };

                        await MakeRecentAndSyncAsync(userService, fileId);
                    }
                }
            }
            catch (ServerUnavailableException)
            {
                // intentionally ignored
            }
            catch (Exception e)
            {
                logger.LogError("Recording a local recent file failed!", e);
            }
        }

        public async Task RecordDriveFileAsync(FileId fileId)
        {
            ArgumentNullException.ThrowIfNull(fileId, nameof(fileId));

            try
            {
                var userService = ServiceOfCurrentUser();
                await MakeRecentAndSyncAsync(userService, fileId);
            }
            catch (ServerUnavailableException)
            {
                // intentionally ignored
            }
            catch (Exception e)
            {
                logger.LogError("Recording a TelreZo recent file failed!", e);
            }
        }

        public async Task RecordSharedLinkAsync(FileId fileId, string fileName, string ownerName, string access)
        {
            ArgumentNullException.ThrowIfNull(fileId, nameof(fileId));

            try
            {
                var userService = ServiceOfCurrentUser();
                // Logged-in users record the link on the server; otherwise its owner, name and
                // access are kept locally.
                if (userService.User.IsLogged)
                {
                    await MakeRecentAndSyncAsync(userService, fileId);
                }
                else
                {
                    userService.AddOrUpdateRecentFile(fileId.Account, fileId.Key, ownerName, fileName, access);
                }
            }
            catch (ServerUnavailableException)
            {
                // intentionally ignored
            }
            catch (Exception e)
            {
                logger.LogError("Recording a shared link recent file failed!", e);
            }
        }

        /// <summary>
        /// Server first, then sync: the category comes from the injected filter, and the current
        /// changed favourite and recent lists are pushed so the local service catches up. An
        /// exception from MakeRecent skips the sync and reaches the caller's catch blocks.
        /// </summary>
        private async Task MakeRecentAndSyncAsync(RecentFilesService userService, FileId fileId)
        {
            var user = userService.User;
            await brivoViaService.Api.MakeRecent(user.Account, user.Token, fileId, filter.Category);
            
            var recentFilesData = userService.GetAllRecentFiles();
            await userService.SyncData(
                recentFilesData.CloudFavoriteFiles.Changed, 
                recentFilesData.CloudRecentFiles.Changed);
        }

        private RecentFilesService ServiceOfCurrentUser()
        {
            var user = brivoViaService.User;
            lock (serviceLock)
            {
                // When the current account or token differs from the cached service's user, such
                // as after logging in, the factory builds a fresh service; otherwise the same one
                // is reused.
                if (service is null || !service.User.IsSame(user.Account, user.Token))
                {
                    service = serviceFactory(user);
                }
                return service;
            }
        }
    }
}
