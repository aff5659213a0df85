/*
 * Sends a pending local folder deletion to the CardDAV server. Synchronize loads the folder, and
 * DeleteFolder acts only when the Deleted flag is set. A folder with no RemoteId is removed
 * locally without a request. Otherwise a DELETE is sent, and the local rows are removed only on a
 * 200, 204 or 202 response. The exception type decides what happens to the Deleted flag:
 * cancellation and interrupted connections keep it, while forbidden and other errors clear it so
 * the folder stays local. Only the other errors are swallowed after logging.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using Entities = OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Protocols.Http;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using System.Net;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders;

internal class CardDavRemovedFolderSynchronizer : IRemovedFolderSynchronizer
{
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly IContactsAccountDbContext dbContext;
    private readonly ILogger logger;
    private readonly IContactsAddressService addressService;

    public CardDavRemovedFolderSynchronizer(
        IHttpRequestExecutor requestExecutor,
        IContactsAccountDbContext dbContext,
        ILogger logger,
        IContactsAddressService addressService)
    {
        this.requestExecutor = requestExecutor;
        this.dbContext = dbContext;
        this.logger = logger;
        this.addressService = addressService;
    }

    public async Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        var folder = dbContext.Folders.Find(folderId);
        if (folder != null)
        {
            await DeleteFolder(folder, cancellationToken);
        }
        else
        {
            logger.LogWarn($"CardDavRemovedFolderSynchronizer: Folder with Id {folderId} was not found");
        }
    }

    private async Task DeleteFolder(Entities.Folder folder, CancellationToken cancellationToken)
    {
        try
        {
            // A folder without the Deleted flag is left untouched.
            if (folder.FolderFlags.HasFlag(FolderFlags.Deleted))
            {
                // A folder with no RemoteId was never created on the server, so it is only removed
                // locally.
                if (folder.RemoteId == null)
                {
                    logger.LogError("Folder doesn't have RemoteId");
                    dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder);
                    return;
                }

                // The relative RemoteId is turned into the absolute resource Uri for the request.
                var calendarUri = addressService.BuildResourceUri(folder.RemoteId);

                var response = await requestExecutor.ExecuteAsync(new DeleteHttpRequest(calendarUri), cancellationToken);
                // Any other status that throws no exception leaves the folder and its Deleted flag
                // as they are, so a later call sends the DELETE again.
                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.NoContent ||
                    response.StatusCode == HttpStatusCode.Accepted)
                {
                    dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown without changing any flags.
            throw;
        }
        catch (RequestForbiddenException)
        {
            try
            {
                // When the server forbids the delete, the Deleted flag is cleared so the folder
                // reappears locally; database errors are ignored so the forbidden error still
                // propagates.
                folder.ClearFolderFlags(OfficeSuite.Organizer.Common.Enums.FolderFlags.Deleted);
                dbContext.Folders.Update([folder]);
            }
            catch
            {
                // Ignore any DB errors
            }

            throw;
        }
        catch (ConnectionInterruptedException)
        {
            // An interrupted connection leaves the Deleted flag set so the delete is retried.
            throw;
        }
        catch (Exception e)
        {
            // The error is logged and swallowed: the folder is restored locally and the caller
            // sees success. A database failure in these two lines does propagate.
            logger.LogError(e);
            folder.ClearFolderFlags(OfficeSuite.Organizer.Common.Enums.FolderFlags.Deleted);
            dbContext.Folders.Update([folder]);
        }
    }
}
