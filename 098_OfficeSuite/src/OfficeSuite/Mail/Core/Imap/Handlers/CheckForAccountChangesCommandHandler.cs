/*
 * Compares the server's folder list with the locally stored folders to decide whether the folder
 * tree needs a resync and which folders need a message sync. It lists folders under the first
 * personal namespace, plus the inbox, and matches them by full name against stored folders that
 * have a remote name and are not LocalOnly. A tree sync is flagged when a listed remote folder has
 * no stored match and is not excluded, or when a stored folder has no remote match. When the
 * server advertises CONDSTORE, a matched folder is queued only if its HIGHESTMODSEQ differs from
 * the stored value; otherwise every matched folder is queued.
 */
namespace OfficeSuite.Mail.Core.Imap.Handlers;

using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

using MailKit;
using MailKit.Net.Imap;
using System.Threading;
using System.Threading.Tasks;

internal class CheckForAccountChangesCommandHandler
    : ICommandHandler<
    CheckForAccountChangesCommand,
    ImapCommandExecutionContext,
    CheckForAccountChangesResult>
{
    private readonly IFolderDataService folderDataService;

    /// <summary>
    /// Remote full names that must not trigger a tree sync when they have no stored folder; the set
    /// is empty when the provider data or its list is null.
    /// </summary>
    private readonly HashSet<string> excludedFolders;

    public CheckForAccountChangesCommandHandler(IFolderDataService folderDataService, IMailProviderDataService mailProviderDataService)
    {
        this.folderDataService = folderDataService;
        var mailProviderData = mailProviderDataService.GetMailProviderData();
        this.excludedFolders = [.. mailProviderData?.ExcludeFolders ?? Enumerable.Empty<string>()];
    }

    public Task<CheckForAccountChangesResult> Execute(
        CheckForAccountChangesCommand command,
        ImapCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        var result = new CheckForAccountChangesResult();

        var client = context.ImapClient;
        List<IMailFolder> remoteFolders = null;

        // With CONDSTORE the listing also requests HIGHESTMODSEQ, so changed folders can be found
        // without syncing every folder.
        if (client.Capabilities.HasFlag(ImapCapabilities.CondStore))
        {
            remoteFolders = client.GetFolders(client.PersonalNamespaces[0], StatusItems.HighestModSeq, false, shutdownCancellationToken).ToList();
        }
        else
        {
            remoteFolders = client.GetFolders(client.PersonalNamespaces[0], StatusItems.None, false, shutdownCancellationToken).ToList();
        }

        // The inbox is appended explicitly. If the listing already holds it, it goes through the
        // checks twice, and the name map below keeps only the first entry.
        remoteFolders.Add(client.Inbox);

        // This is a deferred query over one GetAllFolders result. It is enumerated twice: once by
        // ToDictionary and once by the missing-remote-folder pass.
        IEnumerable<Folder> databaseFolders = folderDataService.GetAllFolders()
            .Where(f => !string.IsNullOrEmpty(f.RemoteName))
            .Where(f => !f.FolderFlags.HasFlag(FolderFlags.LocalOnly));

        // ToDictionary throws if two stored folders share a RemoteName.
        var databaseFoldersByRemoteName = databaseFolders
            .ToDictionary(f => f.RemoteName);

        Dictionary<string, IMailFolder> remoteFoldersByRemoteName = new ();

        foreach (var remoteFolder in remoteFolders)
        {
            // A folder left open is closed without expunging (false) before its status is queried.
            if (remoteFolder.IsOpen)
            {
                remoteFolder.Close(false);
            }

            if (!databaseFoldersByRemoteName.ContainsKey(remoteFolder.FullName))
            {
                if (!excludedFolders.Contains(remoteFolder.FullName))
                {
                    // non-existent cached folder
                    result.NeedFolderTreeSync = true;
                }
            }
            else
            {
                var databaseFolder = databaseFoldersByRemoteName[remoteFolder.FullName];

                if (client.Capabilities.HasFlag(ImapCapabilities.CondStore))
                {
                    // remote folders with invalid mailbox don't support highestmodseq
                    if (!remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect) &&
                        !remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
                    {
                        remoteFolder.Status(StatusItems.HighestModSeq, shutdownCancellationToken);
                    }

                    // Example: a stored value of 1200 and a server value of 1250 differ, so that
                    // folder's id is queued for sync.
                    if (databaseFolder.HighestModSeq != (long)remoteFolder.HighestModSeq)
                    {
                        result.FolderIdsForSync.Add((int)databaseFolder.Id);
                    }
                }
                else
                {
                    // Without CONDSTORE there is no cheap change check, so each matched folder is
                    // queued.
                    result.FolderIdsForSync.Add((int)databaseFolder.Id);
                }
            }

            if (!remoteFoldersByRemoteName.ContainsKey(remoteFolder.FullName))
            {
                remoteFoldersByRemoteName.Add(remoteFolder.FullName, remoteFolder);
            }
        }

        // Looks for stored folders that have gone from the server; this pass is skipped when a
        // tree sync is already needed and stops at the first missing folder.
        if (!result.NeedFolderTreeSync)
        {
            foreach (var databaseFolder in databaseFolders)
            {
                if (!remoteFoldersByRemoteName.ContainsKey(databaseFolder.RemoteName))
                {
                    // non-existent remote folder
                    result.NeedFolderTreeSync = true;
                    break;
                }
            }
        }
        
        // All the work runs synchronously through blocking MailKit calls; the result is wrapped in
        // an already completed task.
        return Task.FromResult(result);
    }
}
