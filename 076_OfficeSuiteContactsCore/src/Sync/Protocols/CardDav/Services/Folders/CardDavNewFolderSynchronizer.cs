/*
 * Pushes a locally created contacts folder to a CardDAV server. Synchronize loads the folder by id
 * and passes it to CreateFolder. CreateFolder builds a new collection address under the parent's
 * RemoteId, sends a create-collection request and, on success, stores the new path as RemoteId and
 * copies the server's address-book properties onto the entity. The shared database context then
 * either saves the folder with its New flag cleared, deletes it, or leaves it as it is, depending
 * on which failure occurred. The parent folder must already have a RemoteId before any request is
 * sent.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using Entities = OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework.Extensions;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.MkCol;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Exceptions;
using System.Linq;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Folders;

internal class CardDavNewFolderSynchronizer : INewFolderSynchronizer
{
    private readonly IHttpRequestExecutor requestExecutor;
    private readonly IContactsAccountDbContext dbContext;
    private readonly ILogger logger;
    private readonly IContactsAddressService addressService;

    public CardDavNewFolderSynchronizer(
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
        // A missing folder is only logged, so the caller sees a normal completion.
        var folder = dbContext.Folders.Find(folderId);
        if (folder != null)
        {
            await CreateFolder(folder, cancellationToken);
        }
        else
        {
            logger.LogWarn($"{nameof(CardDavNewFolderSynchronizer)}: Folder with Id {folderId} doesn't exist.");
        }
    }

    private async Task<bool> CreateFolder(Entities.Folder folder, CancellationToken cancellationToken)
    {
        // Reading ParentFolderId.Value throws if the folder has no parent id, so each folder
        // passed here must have one.
        var parentFolder = dbContext.Folders.Find(folder.ParentFolderId.Value);
        // A folder already flagged Deleted is never created on the server.
        if (folder == null || folder.FolderFlags.HasFlag(Organizer.Common.Enums.FolderFlags.Deleted))
        {
            return false;
        }

        // Without the parent's RemoteId there is no server path to build the new collection under,
        // so no request is sent.
        if (parentFolder == null || parentFolder.RemoteId == null)
        {
            logger.LogWarn($"CardDavNewFolderSynchronizer: Folder with Id {folder?.ParentFolderId} doesn't exist in our cache.");
            return false;
        }

        // saveSucceeded starts true, and each failure path sets it to false before the finally
        // block reads it.
        var saveSucceeded = true;
        // A fresh GUID becomes the last path segment, appended to the parent's RemoteId by
        // UrlCombine. The folder's display name is sent separately in the request.
        var directoryName = Guid.NewGuid().ToString();
        var remoteId = parentFolder.RemoteId.UrlCombine(directoryName);
        var folderUri = addressService.BuildResourceUri(remoteId);
        bool newFolderCreated = false;
        try
        {
            var response = await ExecuteCreateFolderRequest(folderUri, folder!.Name, cancellationToken);
            if (response.Succeeded)
            {
                // The stored RemoteId is the AbsolutePath of the built Uri rather than the
                // combined string.
                folder.RemoteId = folderUri.AbsolutePath;
                // Exceptions from this follow-up query reach the same catch blocks as the create
                // request.
                await UpdateFolderWithServerData(folder, folderUri, cancellationToken);
            }
            else
            {
                // A response that is not a success throws nothing, so the folder keeps its New
                // flag and its row is not written.
                saveSucceeded = false;
            }
        }
        catch (OperationCanceledException)
        {
            saveSucceeded = false;
            throw;
        }
        catch (RequestForbiddenException)
        {
            try
            {
                // A forbidden create removes the local folder and its subfolders. Database errors
                // here are swallowed so the forbidden exception still propagates.
                dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder!);
            }
            catch
            {
                // Ignore any DB errors
            }

            throw;
        }
        catch (ConnectionInterruptedException)
        {
            // Cancellation and interrupted connections keep the folder and its New
            // flag so a later run retries the create.
            saveSucceeded = false;
            throw;
        }
        catch (Exception)
        {
            saveSucceeded = false;
            // If this delete throws, its exception replaces the original one, because this call
            // has no inner try.
            dbContext.Folders.DeleteFolderAndAllSubfoldersResursive(folder!);
            throw;
        }
        finally
        {
            // Only when saving still counts as succeeded is the pending-create flag cleared and
            // the row written.
            if (saveSucceeded)
            {
                folder!.ClearFolderFlags(Organizer.Common.Enums.FolderFlags.New);
                dbContext.Folders.Update([folder]);
            }
        }

        return newFolderCreated;
    }

    /// <summary>
    /// Wraps the target Uri and display name in a collection-creation request and returns the
    /// executor's typed result.
    /// </summary>
    private async Task<CreateCollectionResult> ExecuteCreateFolderRequest(Uri uri, string name, CancellationToken cancellationToken)
    {
        var request = new CreateCollectionRequest(uri, name);
        return await requestExecutor.ExecuteAsync(request, cancellationToken);
    }

    private async Task UpdateFolderWithServerData(Entities.Folder folder, Uri newFolderUri, CancellationToken cancellationToken)
    {
        var request = new AddressbooksRequest(newFolderUri);
        var parseResult = await requestExecutor.ExecuteAsync(request, cancellationToken);
        // Only the first address book in the result is used. An empty result leaves the folder
        // unchanged.
        var addressBook = parseResult.FirstOrDefault();
        if (addressBook != null)
        {
            // The server data is converted into a folder entity for the same user principal and
            // then copied onto the tracked folder. The save happens in CreateFolder's finally
            // block.
            var addressBookData = addressBook.ToFolderEntity(folder.UserPrincipalId);
            folder.UpdateFrom(addressBookData);
        }
    }
}
