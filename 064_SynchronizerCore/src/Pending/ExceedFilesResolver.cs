/*
 * Clears pending local nodes parked because they exceeded the upload size limit, once they no
 * longer exceed it. Resolve first refreshes the sync config when it asks for that, through an
 * AttemptLimiter capped at maxAttemptNumber. Once the limiter's exceeded exception is caught, this
 * resolver stops working for the rest of its life. It then marks qualifying pendings resolved and
 * reports whether any were.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Exceptions;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;
using Synchronizer.FileSystem;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Enumerations;
using QuareFen.Core.Contracts.Interfaces;

namespace Synchronizer.Core.Pending
{
    public class ExceedFilesResolver
    {
        private const int DefaultMaxAttemptNumber = 5;
        private readonly ISyncConfig syncConfig;
        private readonly ISyncUser syncUser;
        private readonly IPendingsManager pendingManager;
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly ILogger logger;
        private readonly AttemptLimiter attemptLimiter;
        /// <summary>
        /// Set only after the refresh limit is exceeded and never reset, so every later Resolve
        /// returns false at once.
        /// </summary>
        private bool refreshLimitReached;

        public ExceedFilesResolver(ISyncUser syncUser, IPendingsManager pendingManager,
            IFileSystemFacade fileSystemFacade, ISyncConfig syncConfig, ILogger logger,
            long maxAttemptNumber = DefaultMaxAttemptNumber)
        {
            this.pendingManager = pendingManager;
            this.fileSystemFacade = fileSystemFacade;
            this.syncConfig = syncConfig;
            this.syncUser = syncUser;
            this.logger = logger;

            this.attemptLimiter = new AttemptLimiter(maxAttemptNumber);
        }

        public async Task<bool> Resolve()
        {
            // A limit of 0 ends the call with false, both here and again after a refresh.
            if (this.syncConfig.UploadFileSizeLimit == 0 || this.refreshLimitReached)
            {
                return false;
            }

            bool resolvedExceedElement;

            if (this.syncConfig.NeedsRefresh)
            {
                try
                {
                    // The refresh runs through the limiter, so repeated failures over many Resolve
                    // calls eventually turn into AttempLimitExceededException.
                    await this.attemptLimiter.MadeAttempt(() => this.syncConfig.Refresh());
                    if (this.syncConfig.UploadFileSizeLimit == 0)
                    {
                        this.logger.LogWarn("Sync config refreshed but upload file size limit is '0'!");
                        return false;
                    }
                }
                catch (ServerUnavailableException e)
                {
                    // Server unavailability is logged only as info and does not set the flag, so
                    // the next Resolve tries again.
                    this.logger.LogInfo("Refresh sync config failed.", e);
                    return false;
                }
                catch (AttempLimitExceededException e)
                {
                    this.logger.LogError("Refresh sync config limit exceeded!", e);
                    // Latches the resolver off; the refresh is not tried again.
                    this.refreshLimitReached = true;
                    return false;
                }
                catch (Exception e)
                {
                    this.logger.LogWarn("Refresh sync config failed!", e);
                    return false;
                }
            }

            resolvedExceedElement = false;
            foreach (var pendingNode in this.pendingManager.GetPendingLocalNodesWithReason(
                         PendingLocalReason.LocalFileExceedsUploadLimit))
            {
                var fullPath = System.IO.Path.Combine(this.syncUser.RootPath, pendingNode.LocalRelativePath);
                var fileInfo = this.fileSystemFacade.GetFileInfo(fullPath);
                // A pending is resolved when the file is gone, the limit is -1, or the length is
                // at most the limit. With a limit of 1000, a 1000-byte file resolves and a
                // 1001-byte file stays pending.
                if (!fileInfo.Exists ||
                    this.syncConfig.UploadFileSizeLimit == -1 ||
                    fileInfo.Length <= this.syncConfig.UploadFileSizeLimit)
                {
                    pendingNode.IsErrorResolved = true;
                    // Each resolved node is saved right away; the return value is true if at least
                    // one was resolved.
                    this.pendingManager.Update(pendingNode);
                    resolvedExceedElement = true;
                }
            }

            return resolvedExceedElement;
        }
    }
}
