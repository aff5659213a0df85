/*
 * Sends a locally removed calendar folder's deletion to a CalDAV server. Synchronize loads the
 * folder by id, and DeleteFolder sends a delete request to the folder's RemoteId. The folder and
 * its subfolders are dropped from the local store only on a 200, 204 or 202 reply. Cancellation
 * and interrupted connections propagate and leave the local row untouched. A forbidden reply and
 * any other error both change the folder and save it, but only the forbidden case rethrows.
 */
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.Services.Folders
{
    /// <summary>
    /// Deletes on the server a locally removed calendar, then removes it locally; failures flag it
    /// New (not on the server) instead of deleting.
    /// </summary>
    internal class CalDavRemovedFolderSynchronizer : IRemovedFolderSynchronizer
    {
        private readonly IHttpRequestExecutor requestExecutor;
        private readonly ICalendarAccountDbContext dbContext;
        private readonly ILogger logger;
        private readonly ICalendarAddressService addressService;

        public CalDavRemovedFolderSynchronizer(IHttpRequestExecutor requestExecutor, ICalendarAccountDbContext dbContext, ILogger logger, ICalendarAddressService addressService)
        {
            this.requestExecutor = requestExecutor;
            this.dbContext = dbContext;
            this.logger = logger;
            this.addressService = addressService;
        }

        /// <summary>
        /// An unknown id is only logged, and the call returns normally.
        /// </summary>
        public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
        {
            var removedFolder = dbContext.Folders.Find(folderId);

            if (removedFolder != null)
            {
                await DeleteFolder(removedFolder, cancellationToken);
            }
            else
            {
                logger.LogWarn($"{nameof(CalDavRemovedFolderSynchronizer)}: Folder with Id {folderId} was not found");
            }
        }

        private async Task DeleteFolder(Folder folder, CancellationToken cancellationToken)
        {
            try
            {
                // A folder still flagged New, never created on the server, is left untouched here.
                if (!folder.FolderFlags.HasFlag(FolderFlags.New))
                {
					// A folder without a RemoteId cannot be addressed on the server, so it is
					// deleted locally right away after an error is logged.
					if(folder.RemoteId == null)
					{
						logger.LogError("Folder doesn't have RemoteId");
						dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder);
						return;
					}

					var uri = addressService.BuildResourceUri(folder.RemoteId);

					// The result is judged only by its status code.
					var result = await requestExecutor.ExecuteAsync(new DeleteHttpRequest(uri), cancellationToken);

                    // Any other status code that comes back without an exception leaves the folder
                    // in place, and nothing is logged.
                    if(result.StatusCode == HttpStatusCode.OK
                        || result.StatusCode == HttpStatusCode.NoContent
                        || result.StatusCode == HttpStatusCode.Accepted)
                         dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder);
                }
            }
            catch (OperationCanceledException)
            {
                // Cancellation rethrows before the generic handler can catch it, so the folder is
                // neither flagged nor saved.
                throw;
            }
            catch (RequestForbiddenException)
            {
                try
                {
                    // Errors while flagging and saving are swallowed so that the forbidden
                    // exception still reaches the caller.
                    folder.SetFolderFlags(FolderFlags.New);
                    dbContext.Folders.Update(folder);
                }
                catch (Exception)
                {
                    // Do Nothing
                }
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                // An interrupted connection, like cancellation, propagates with the folder
                // unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Unlike the cases above, any other error is logged and not rethrown, so the
                // caller sees success. The flag update that follows is not guarded, so an error
                // from it does propagate.
                logger.LogError(ex);
                folder.SetFolderFlags(FolderFlags.New);
                dbContext.Folders.Update(folder);
            }
        }
    }
}
