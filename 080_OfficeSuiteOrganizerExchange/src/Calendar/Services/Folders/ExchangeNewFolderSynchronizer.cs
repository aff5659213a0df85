/*
 * Creates on the Exchange server a calendar folder that so far exists only in the local cache,
 * then links the cache row to that server folder. Synchronize loads the cache row and hands it to
 * CreateFolder. CreateFolder resolves the parent through its cached RemoteId, saves a new
 * CalendarFolder beneath it and, on success, stores the server UniqueId and clears the New flag.
 * When the server reports that the folder already exists, CreateFolder searches for a folder with
 * the same name and either adopts it or deletes the cache row and rethrows.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Exchange.Helpers;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Calendar.Services.Folders;

internal class ExchangeNewFolderSynchronizer(
    ICalendarAccountDbContext dbContext,
    ExchangeService serviceClient,
    ILogger logger) :
    INewFolderSynchronizer
{
    /// <summary>
    /// All work runs synchronously and a completed task is returned. The boolean from CreateFolder
    /// is discarded, and exceptions that CreateFolder does not handle escape to the caller.
    /// </summary>
    public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
    {
        var folderToCreate = dbContext.Folders.Find(folderId);
        // A missing row and a row with no ParentFolderId both take the warning branch, so a folder
        // without a parent is never created here.
        if (folderToCreate?.ParentFolderId != null)
            CreateFolder(folderToCreate, serviceClient, cancellationToken);
        else
            logger.LogWarn(
                $"{nameof(ExchangeNewFolderSynchronizer)}: Cache folder with Id {folderId} doesn't exist in our cache");

        return System.Threading.Tasks.Task.CompletedTask;
    }

    private bool CreateFolder(Folder folderToCreate, ExchangeService exchangeService,
        CancellationToken gracefulToken)
    {
        var parentFolder = dbContext.Folders.Find((ulong)folderToCreate.ParentFolderId!);
        var serverFolderFound = false;

        if (parentFolder is not null)
        {
            Microsoft.Exchange.WebServices.Data.Folder? newFolder = new CalendarFolder(exchangeService);

            Exception? createFolderException = null;
            FolderId? parentFolderId = null;

            try
            {
                newFolder.DisplayName = folderToCreate.Name;
                // With an empty parent RemoteId nothing is saved and serverFolderFound stays
                // false, so the cache row keeps its New flag.
                if (!string.IsNullOrEmpty(parentFolder.RemoteId))
                {
                    // This is assigned before Bind so that the duplicate-name search below can
                    // look under this parent.
                    parentFolderId = new FolderId(parentFolder.RemoteId);

                    var parentF = Microsoft.Exchange.WebServices.Data.Folder.Bind(exchangeService, parentFolderId,
                        ExchangeHelper.MailFolderPropertySet, gracefulToken);

                    if (parentF is not null)
                    {
                        // Save creates the folder on the server under the bound parent's id; a
                        // name clash there raises ErrorFolderExists.
                        newFolder.Save(parentF.Id, gracefulToken);
                        serverFolderFound = true;
                    }
                    else
                    {
                        logger.LogWarn(
                            $"{nameof(CreateFolder)}: remote folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id}. {nameof(CreateFolder)} operation aborted");
                    }
                }
            }
            catch (ServiceResponseException ex) when (ex.ErrorCode == ServiceError.ErrorFolderExists)
            {
                createFolderException = ex;

                logger.LogInfo($"{nameof(CreateFolder)}: Failed1 creating folder: {ex.Message}");
            }

            // A folder with such a name already exists, so we ignore the ErrorFolderExists.
            // Since the Description of the exception doesn't have much details, we need to check folders on the server :(
            if (createFolderException is not null)
            {
                // A shallow traversal searches only the direct children of the chosen folder, with
                // a page size of 10, and only the first match is used.
                var traversalView = new FolderView(10)
                {
                    PropertySet = ExchangeHelper.MailFolderPropertySet,
                    Traversal = FolderTraversal.Shallow
                };
                var searchFilter =
                    new SearchFilter.IsEqualTo(FolderSchema.DisplayName, folderToCreate.Name);

                FindFoldersResults folders;
                // The search falls back to the mailbox root when the parent is the root or no
                // server parent id was resolved.
                if (parentFolder.IsRoot || parentFolderId is null)
                    folders = exchangeService.FindFolders(WellKnownFolderName.MsgFolderRoot, searchFilter,
                        traversalView, gracefulToken);
                else
                    folders = exchangeService.FindFolders(parentFolderId, searchFilter, traversalView,
                        gracefulToken);

                var serverFolder = folders.FirstOrDefault();

                if (serverFolder is not null)
                {
                    //checking to see if a folder with same UniqueId already exists
                    var usersMailDbContext = dbContext;
                    // If another cache row already carries this server UniqueId, the folder is
                    // already tracked, so the pending duplicate row is dropped rather than linked
                    // a second time.
                    var existingMailFolder = usersMailDbContext.Folders
                        .Find(FolderColumn.RemoteId, serverFolder.Id.UniqueId).FirstOrDefault()!;

                    if (existingMailFolder is not null)
                    {
                        newFolder = null;
                        dbContext.Folders.Delete(folderToCreate);
                        logger.LogInfo(
                            $"{nameof(CreateFolder)}: User attempted to create a folder '{folderToCreate.Name}' that already exists in the database");
                    }
                    else
                    {
                        // Example: creating 'Team' under a parent that already holds 'Team' on the
                        // server. Save fails, the search returns the existing folder, and no cache
                        // row has its UniqueId, so this row adopts it below.
                        newFolder = serverFolder;
                    }
                }
                else
                {
                    newFolder = null;
                    dbContext.Folders.Delete(folderToCreate);
                    logger.LogInfo(
                        $"{nameof(CreateFolder)}: Could not find folder with name: '{parentFolder?.Name}\\{folderToCreate.Name}' on the server.");
                }

                if (newFolder is not null)
                {
                    serverFolderFound = true;
                    logger.LogInfo(
                        $"{nameof(CreateFolder)}: Remote folder already exists on server: '{newFolder?.GetRemotePath()}'");
                }
                else
                {
                    logger.LogInfo(
                        $"{nameof(CreateFolder)}: The attempt to create a new folder failed with message: {createFolderException?.Message}");
                    // This is reached only after the cache row has been deleted, and the caller
                    // receives the caught ErrorFolderExists exception.
                    throw createFolderException!;
                }
            }

            if (serverFolderFound)
            {
                // Load fetches properties from the server so that Id is populated before its
                // UniqueId is copied into the cache row.
                newFolder!.Load(ExchangeHelper.CalendarFolderPropertySet, gracefulToken);

                folderToCreate.RemoteId = newFolder.Id.UniqueId;
                // Clearing New marks the row as linked to a server folder, and the change is
                // written back in a single Update call.
                folderToCreate.ClearFolderFlags(FolderFlags.New);

                dbContext.Folders.Update([folderToCreate]);

                logger.LogInfo(
                    $"{nameof(CreateFolder)}: New remote folder created: '{parentFolder?.Name}\\{folderToCreate.Name}'");
            }
        }
        else
        {
            logger.LogWarn(
                $"{nameof(CreateFolder)}: parent folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id} with parent folder id = {folderToCreate?.ParentFolderId}. {nameof(CreateFolder)} operation aborted");
        }

        // True only when a server folder was created or adopted and the cache row was updated.
        return serverFolderFound;
    }
}
