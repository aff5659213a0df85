/*
 * Removes from the Exchange server the remote folder that matches a cached folder. Synchronize
 * looks up the cached row by id, and DeleteFolder binds to the remote folder through the row's
 * RemoteId, fetching only its id, then hard-deletes it. Exceptions for which
 * IsSpoolerHandledException is true are rethrown. Other errors raised during the delete are
 * logged, sent to telemetry and swallowed. This code never changes the cache row itself.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Folders
{
    internal class ExchangeRemovedFolderSynchronizer : IRemovedFolderSynchronizer
    {
        private readonly IContactsAccountDbContext dbContext;
        private readonly ILogger logger;
        private readonly ExchangeService serviceClient;
        private readonly ITelemetry telemetry;

        public ExchangeRemovedFolderSynchronizer(
            IContactsAccountDbContext dbContext,
            ILogger logger,
            ExchangeService serviceClient,
            ITelemetry telemetry)
        {
            this.dbContext = dbContext;
            this.logger = logger;
            this.serviceClient = serviceClient;
            this.telemetry = telemetry;
        }

        public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
        {
            Folder cacheFolder = dbContext.Folders.Find(folderId);
            if (cacheFolder != null)
            {
                DeleteFolder(cacheFolder, serviceClient, cancellationToken);
            }
            else
            {
                logger.LogWarn($"DeleteFolderCommand: Cache folder with Id {folderId} doesn't exist in our cache");
            }

            // The work is synchronous; the returned task is always already completed, and any
            // exception raised by DeleteFolder is thrown directly from this call.
            return Task.CompletedTask;
        }

        private void DeleteFolder(Folder cacheFolder, ExchangeService exchangeService, CancellationToken gracefulToken)
        {
            // Bind sits outside the try, so a bind failure, such as a remote folder that no longer
            // exists, propagates to the caller instead of being logged here. IdOnly avoids
            // fetching properties that the delete does not need.
            Microsoft.Exchange.WebServices.Data.Folder remoteFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exchangeService, new FolderId(cacheFolder.RemoteId), PropertySet.IdOnly, gracefulToken);
            if (remoteFolder != null)
            {
                try
                {
                    // HardDelete removes the folder permanently instead of moving it to Deleted
                    // Items.
                    remoteFolder.Delete(DeleteMode.HardDelete, gracefulToken);
                }
                catch (Exception ex) when (ex.IsSpoolerHandledException())
                {
                    throw;
                }
                catch (ServiceResponseException ex)
                {
                    logger.LogError($"DeleteFolderCommand: Remote folder with name '{cacheFolder.RemoteId}' failed to delete. Exception:");
                    logger.LogServiceResponseException(ex);
                    telemetry.SendServiceResponseException(ex, nameof(DeleteFolder));
                    // Returning here skips the success log below, so a failed delete is reported
                    // only as an error.
                    return;
                }
                catch (Exception ex)
                {
                    logger.LogError($"DeleteFolderCommand: Remote folder with name '{cacheFolder.RemoteId}' failed to delete. Exception:", ex);
                    telemetry.SendException(ex, false);
                    return;
                }

                // Runs only after a successful delete, since the catches above return.
                logger.LogInfo($"DeleteFolderCommand: Deleted remote folder '{cacheFolder.Name}', UniqueId '{remoteFolder.Id.UniqueId}'");
            }
            else
            {
                logger.LogInfo($"DeleteFolderCommand: Server folder '{cacheFolder?.Name}' not found. Delete op aborted");
            }
        }
    }
}
