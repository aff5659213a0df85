/*
 * Each public query hands CallService a lambda that writes into a captured local. It then pairs
 * that value with CallService's "action ran" flag in a Result. CallService opens a new client on a
 * pool thread, skips the action when the service reports sync paused, and turns failures into
 * false. Compatibility means the service reports version 1 or higher; the by-key and last-known
 * queries check it with a separate client before their own call. GetServiceConfig runs for every
 * client that Create builds, so the pipe address follows the current deployment type.
 */
using MiraLor.Cloud;
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using QuareFen.Logging;
using System.Threading;
using SyncService = Synchronizer.WCF.Contracts;
using QuareFen.Windows;

namespace MiraLor.WCF
{
    /// <summary>
    /// Wraps each query to the local sync service in a fresh named-pipe client; a false result means the
    /// call did not run, failed or was skipped because sync is paused, never that the service
    /// answered "no".
    /// </summary>
    public class TelreZoServiceWrapper
    {
        /// <summary>
        /// Unlike the other two file queries, this one skips the version check. A blank account or
        /// path returns (false, null) without opening a client.
        /// </summary>
        public async Task<Result<SyncedFileResponce>> TryGetSyncedFileByPath(string account, string filePath, CancellationToken cancellationToken)
        {
            bool result = false;
            SyncedFileResponce callResult = null;
            if (!string.IsNullOrWhiteSpace(account) && !string.IsNullOrWhiteSpace(filePath))
            {
                // callResult is set only if the service call returns; if it throws, callResult
                // stays null and the flag is false.
                result = await CallService<SyncedFileResponce>(async (client) => {
                    callResult = ToResponce(client.GetSyncedFileByPath(account, filePath));
                    }, cancellationToken);
            }
            return new Result<SyncedFileResponce>(result, callResult);
        }

        public async Task<Result<SyncedFileResponce>> TryGetLastKnownSyncedFileByPath(string account, string filePath, CancellationToken cancellationToken)
        {
            // The version query runs first and opens its own client even when account or path is
            // blank.
            var serviceIsCompatible = await IsServiceCompatible(cancellationToken);
            bool result = false;
            SyncedFileResponce callResult = null;
            if (!string.IsNullOrWhiteSpace(account) && !string.IsNullOrWhiteSpace(filePath) && serviceIsCompatible)
            {
                result = await CallService<SyncedFileResponce>(async (client) => {
                    callResult = ToResponce(client.GetLastKnownSyncedFileByPath(account, filePath));
                    }, cancellationToken);
            }
            return new Result<SyncedFileResponce>(result, callResult);
        }

        public async Task<Result<SyncedFileResponce>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken)
        {
            bool result = false;
            SyncedFileResponce callResult = null;
            var serviceIsCompatible = await IsServiceCompatible(cancellationToken);
            if (!string.IsNullOrWhiteSpace(account) && !string.IsNullOrWhiteSpace(key) && serviceIsCompatible)
            {
                result = await CallService<SyncedFileResponce>(async (client) => {
                    callResult = ToResponce(client.GetSyncedFileByKey(account, key));
                    }, cancellationToken);
            }
            return new Result<SyncedFileResponce>(result, callResult);
        }

        public async Task<Result<ProfileResponce>> TryGetTelreZoProfile(CancellationToken cancellationToken)
        {
            ProfileResponce callResult = null;
            bool result = await CallService<ProfileResponce>(async (client) => {
                // A null GetUserData still counts as success, with a null SyncRoot.
                callResult = new ProfileResponce { SyncRoot = client.GetUserData()?.SyncRoot };
                },cancellationToken);
            return new Result<ProfileResponce>(result, callResult);
        }

        public async Task<Result<SyncPausedResponce>> TryGetTelreZoIsPaused(CancellationToken cancellationToken)
        {
            // Starts as a default object so a failed call still returns one. CallService skips the
            // action when IsSyncPaused is true, so a paused service gives a false result with this
            // default.
            SyncPausedResponce callResult = new SyncPausedResponce();
            bool result = await CallService<SyncPausedResponce>(async (client) => {
                callResult = new SyncPausedResponce { SyncPaused = client.IsSyncPaused() };
                },cancellationToken);
            return new Result<SyncPausedResponce>(result, callResult);
        }

        /// <summary>
        /// Tells the sync service of a change made to a drive file outside it (a restored revision); false when
        /// the call did not run.
        /// </summary>
        public Task<bool> SendNotification(string account, string fileKey, string name, long operationsCount, bool isDeleted, bool isRenamed, string oldName)
        {
            var notification = new SyncService.DataContracts.FileInfoNotification
            {
                Account = account, FileKey = fileKey, Name = name, OperationsCount = operationsCount,
                IsDeleted = isDeleted, IsRenamed = isRenamed, OldName = oldName,
            };
            // The async lambda discards the value of client.Send, so the returned bool only says
            // whether the action ran. CancellationToken.None makes the call uncancellable.
            return CallService<bool>(async (client) => client.Send(notification), CancellationToken.None);
        }

        public async Task<(bool IsSuccess, long Version)> TryGetVersion(CancellationToken cancellationToken)
        {
            // Stays -1 when the call does not run, which IsServiceCompatible rejects.
            long serviceVersion = -1L;
            bool isSuccess = await CallService<long>(async (client) => {
                    serviceVersion = client.GetVersion();
                },cancellationToken);
            return (isSuccess, serviceVersion);
        }

        public async Task<bool> IsServiceCompatible(CancellationToken cancellationToken)
        {
            var (isSuccess, version) = await TryGetVersion(cancellationToken);
            // Example: version 1 or 3 passes; 0, or -1 from a failed call, does not.
            if(isSuccess && 1L <= version)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Packaged and desktop installs of the drive app listen on different pipe addresses, so the
        /// deployment type picks the address.
        /// </summary>
        protected virtual SyncService.IServiceConguration GetServiceConfig()
        {
            SyncService.IServiceConguration config;
            if (DeploymentTypeDetector.DeploymentType.IsPackage())
            {
                config = new SyncService.UwpServiceConfiguration();
            }
            else
            {
                config = new SyncService.WpfServiceConfiguration();
            }
            return config;
        }

        /// <summary>
        /// The token is checked only before Open starts; Open and the service calls do not observe
        /// it. actionCalled becomes true only after the action finishes without throwing.
        /// </summary>
        async Task<bool> CallService<T>(Func<SyncService.TelreZoServiceClient, Task> action, CancellationToken cancellationToken)
        {
            using (var client = Create())
            {
                bool actionCalled = false;
                try
                {
                    await Task.Run(client.Open, cancellationToken);

                    // This pause check runs before every call, including GetVersion and Send.
                    if (!client.IsSyncPaused())
                    {
                        await action(client);
                        actionCalled = true;
                    }
                }
                catch (CommunicationException ex)
                {
                    Log.WriteDebug("TelreZoServiceWrapper", "Failed to call TelreZoService!",  ex);
                    // A faulted channel would throw again when the using block closes it.
                    client.Abort();
                }
                catch (Exception)
                {
                    // This also catches OperationCanceledException from a cancelled Task.Run and
                    // anything the action throws. Exceptions thrown after Create therefore never
                    // reach callers.
                    Log.WriteDebug("TelreZoServiceWrapper", "Failed to call TelreZoService!");
                    client.Abort();
                }
                return actionCalled;
            }
        }

        /// <summary>
        /// GetServiceConfig is virtual and read for each new client, so a subclass can supply
        /// another address.
        /// </summary>
        SyncService.TelreZoServiceClient Create()
        {
            return new SyncService.TelreZoServiceClient(GetServiceConfig());
        }

        /// <summary>
        /// The service's file as the other apps take it: its modification time as a Unix timestamp.
        /// </summary>
        static SyncedFileResponce ToResponce(SyncService.DataContracts.SyncedFile file)
        {
            // A null file from the service passes through as null.
            return file == null ? null : new SyncedFileResponce
            {
                Account = file.Account,
                Key = file.Key,
                Path = file.Path,
                HeadRevision = file.HeadRevision,
                Modified = OfficeSuite.BrivoVia.Conversions.UnixTimeConverter.ToUnixTimestamp(file.Modified),
                CloudPath = file.CloudPath,
            };
        }
    }
}
