/*
 * Creates on the Exchange server a contacts folder that so far exists only in the local cache,
 * then links the cache row to it. Synchronize looks up the cached folder and goes on only when the
 * folder has a parent. CreateFolder binds the parent's remote folder and saves a new
 * ContactsFolder under it. If the server answers that the folder already exists, it searches the
 * parent for a folder with the same display name: it adopts that folder, or deletes the cache row
 * when nothing usable is found. On success the remote id is written back, the New flag is cleared
 * and the row is updated.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Helpers;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Services.Folders
{
    internal class ExchangeNewFolderSynchronizer : INewFolderSynchronizer
    {
        private readonly IContactsAccountDbContext dbContext;
        private readonly ExchangeService serviceClient;

        private readonly ILogger logger;

        public ExchangeNewFolderSynchronizer(
            IContactsAccountDbContext dbContext,
            ExchangeService serviceClient,
            ILogger logger)
        {
            this.dbContext = dbContext;
            this.serviceClient = serviceClient;
            this.logger = logger;
        }

        public Task Synchronize(ulong folderId, CancellationToken cancellationToken)
        {
            Folder cacheFolder = dbContext.Folders.Find(folderId);
            // A cached folder with no ParentFolderId is never created remotely; it falls into the
            // warning branch below, like a missing folder.
            if (cacheFolder != null && cacheFolder.ParentFolderId != null)
            {
                CreateFolder(cacheFolder, serviceClient, cancellationToken);
            }
            else
            {
                logger.LogWarn($"{nameof(ExchangeNewFolderSynchronizer)}: Cache folder with Id {folderId} doesn't exist in our cache");
            }

            // All server calls block, so the returned task is always already completed, and
            // exceptions from CreateFolder are thrown directly from this call rather than through
            // the task.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns true only when the cache folder ends up linked to a remote folder, whether newly
        /// saved or adopted; returns false when the parent is missing from the cache or has no
        /// remote id.
        /// </summary>
        private bool CreateFolder(Folder folderToCreate, ExchangeService exchangeService, CancellationToken gracefulToken)
        {
            Folder parentCacheFolder = dbContext.Folders.Find(folderToCreate.ParentFolderId.Value);
            bool createFolderSuccess = false;
            if (parentCacheFolder != null)
            {
                Microsoft.Exchange.WebServices.Data.Folder remoteFolder = new ContactsFolder(exchangeService);
                Exception lastError = null;
                FolderId parentFolderId = null;
                try
                {
                    remoteFolder.DisplayName = folderToCreate.Name;
                    // When the parent has an empty RemoteId, nothing is saved and no error is
                    // recorded, so the method returns false and leaves the cache row unchanged.
                    if (!string.IsNullOrEmpty(parentCacheFolder.RemoteId))
                    {
                        parentFolderId = new FolderId(parentCacheFolder.RemoteId);
                        var parentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(exchangeService, parentFolderId, ExchangeHelper.MailFolderPropertySet, gracefulToken);
                        if (parentFolder != null)
                        {
                            remoteFolder.Save(parentFolder.Id, gracefulToken);
                            createFolderSuccess = true;
                        }
                        else
                        {
                            logger.LogWarn($"CreateFolder: remote folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id}. CreateFolder operation aborted");
                        }
                    }
                }
                catch (ServiceResponseException sre) when (sre.ErrorCode == ServiceError.ErrorFolderExists)
                {
                    lastError = sre;
                    logger.LogInfo($"CreateFolder: Failed1 creating folder: {sre.Message}");
                }

                if (lastError != null)
                {
                    // The search is shallow, so it looks only at direct children, returns at most
                    // 10 results, and only the first match by display name is used.
                    FolderView folderView = new FolderView(10);
                    folderView.PropertySet = ExchangeHelper.MailFolderPropertySet;
                    folderView.Traversal = FolderTraversal.Shallow;
                    SearchFilter.IsEqualTo filter = new SearchFilter.IsEqualTo(FolderSchema.DisplayName, folderToCreate.Name);

                    FindFoldersResults searchResult;
                    if (parentCacheFolder.IsRoot || parentFolderId == null)
                    {
                        searchResult = exchangeService.FindFolders(WellKnownFolderName.MsgFolderRoot, filter, folderView, gracefulToken);
                    }
                    else
                    {
                        searchResult = exchangeService.FindFolders(parentFolderId, filter, folderView, gracefulToken);
                    }

                    Microsoft.Exchange.WebServices.Data.Folder existingRemoteFolder = searchResult.FirstOrDefault();
                    if (existingRemoteFolder != null)
                    {
                        // Checks whether another cached folder already maps to the found remote
                        // id. If none does, the remote folder is adopted. If one does, the new
                        // cache row is a duplicate and is deleted.
                        Folder availableFolder = (from folder in dbContext.Folders.Find(FolderColumn.RemoteId, existingRemoteFolder.Id.UniqueId) select folder).FirstOrDefault();
                        if (availableFolder == null)
                        {
                            remoteFolder = existingRemoteFolder;
                        }
                        else
                        {
                            remoteFolder = null;
                            dbContext.Folders.Delete(folderToCreate);
                            logger.LogInfo($"CreateFolder: User attempted to create a folder '{folderToCreate.Name}' that already exists in the database");
                        }
                    }
                    else
                    {
                        dbContext.Folders.Delete(folderToCreate);
                        logger.LogInfo($"CreateFolder: Could not find folder with name: '{parentCacheFolder?.Name}" + "\\" + $"{folderToCreate.Name}' on the server.");
                    }

                    if (remoteFolder != null)
                    {
                        createFolderSuccess = true;
                        logger.LogInfo("CreateFolder: Remote folder already exists on server: '" + remoteFolder?.GetRemotePath() + "'");
                    }
                    else
                    {
                        logger.LogInfo("CreateFolder: The attempt to create a new folder failed with message: " + lastError?.Message);
                        // By this point the cache row has already been deleted, so the "folder
                        // exists" exception reaches the caller after that cleanup.
                        throw lastError;
                    }
                }

                if (createFolderSuccess)
                {
                    // The folder is loaded with the contacts property set before its Id is read;
                    // this step covers both a freshly saved folder and an adopted one.
                    remoteFolder.Load(ExchangeHelper.ContactsFolderPropertySet, gracefulToken);
                    folderToCreate.RemoteId = remoteFolder.Id.UniqueId;
                    // New is cleared only after the RemoteId is set, so the folder counts
                    // as created only when it is linked.
                    folderToCreate.ClearFolderFlags(FolderFlags.New);
                    dbContext.Folders.Update(new Folder[] { folderToCreate });
                    logger.LogInfo($"CreateFolder: New remote folder created: '{parentCacheFolder?.Name}" + "\\" + $"{folderToCreate.Name}'");
                }
            }
            else
            {
                logger.LogWarn($"CreateFolder: parent folder not found for cache folder name = {folderToCreate?.Name}, id = {folderToCreate?.Id} with parent folder id = {folderToCreate?.ParentFolderId}. CreateFolder operation aborted");
            }

            return createFolderSuccess;
        }
    }
}
