/*
 * Maps between locally stored folders and server folders. GetRemoteFolder resolves a stored folder
 * by its remote name, turning not-found, command and disconnection errors into log entries and,
 * for the first two, activity notifications, and returns null. GetRemoteFolderNoCache walks a name
 * path down from the first personal namespace. GetRemoteParentFolder and GetFolder go through the
 * account database context to turn an id into a server folder, or a server folder into a stored
 * one.
 */
namespace OfficeSuite.Mail.Core.Imap.Utils;

using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;

using System.Threading;
using MailKit;
using MailKit.Net.Imap;

public class ImapFolderUtils
{
    private readonly ILogger logger;

    private readonly IObserver<ActivityInfo> activityObserver;

    private readonly IMailAccountDbContext mailAccountDbContext;

    public ImapFolderUtils(
        ILogger logger,
        IObserver<ActivityInfo> activityObserver,
        IMailAccountDbContext mailAccountDbContext)
    {
        this.logger = logger;
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
    }
    
    /// <summary>
    /// Returns null when cachedFolder is null, when it has no remote name (logged as an error), or
    /// when one of the three caught exceptions occurs; any other exception propagates.
    /// </summary>
    public IMailFolder? GetRemoteFolder(ImapClient imapClient, Folder? cachedFolder, CancellationToken cancellationToken = default)
    {
        var folderRemoteName = string.Empty;
        IMailFolder? remoteFolder = null;

        try
        {
            folderRemoteName = cachedFolder?.RemoteName;
            if (folderRemoteName is not null)
            {
                remoteFolder = imapClient.GetFolder(folderRemoteName, cancellationToken);
            }
            else
            {
                logger.LogError($"Folder doesn't have remote name {cachedFolder?.Name}");
            }
        }
        catch (FolderNotFoundException e)
        {
            logger.LogInfo($"Folder with Remote Path={folderRemoteName} was not found on the server");
            // The not-found activity carries the remote name, using an empty string when it is
            // null.
            activityObserver.OnNext(new ActivityInfo(Activity.RemoteFolderNotFound, ActivityType.Error, new[] { folderRemoteName ?? "" }, e.Message ?? ""));
        }
        catch (ImapCommandException e)
        {
            logger.LogWarn($"GetRemoteFolder:{e.Message}");
            activityObserver.OnNext(new ActivityInfo(Activity.FolderOpenFailed, ActivityType.Error, e.Message ?? ""));
        }
        catch (ServiceNotConnectedException e)
        {
            // A lost connection is only logged; no activity is reported.
            logger.LogWarn($"GetRemoteFolder:{e.Message}");
        }

        return remoteFolder;
    }

    /// <summary>
    /// Descends one level per token. The first token is compared with the namespace folder's own
    /// name, and each later token with the children of the previous match. SingleOrDefault throws
    /// if two children share a name, and the walk stops with null at the first token that has no
    /// match.
    /// </summary>
    public IMailFolder? GetRemoteFolderNoCache(ImapClient imapClient, IEnumerable<string> pathTokens)
    {
        var baseFolder = imapClient.GetFolder(imapClient.PersonalNamespaces[0]);
        IEnumerable<IMailFolder> folderSet = new[] { baseFolder };
        IMailFolder? remoteFolder = null;
        foreach (var pathToken in pathTokens)
        {
            remoteFolder = folderSet.SingleOrDefault(f => f.Name == pathToken);
            if (remoteFolder == null)
                break;
            // Children are listed with UIDVALIDITY status and without restricting to subscribed
            // folders, so the final folder's UidValidity is filled in.
            folderSet = remoteFolder.GetSubfolders(StatusItems.UidValidity, false);
        }

        // The NoSelect and NonExistent filter applies only when UidValidity is positive; a match
        // with UidValidity 0 is returned as found.
        if (remoteFolder != null &&
            remoteFolder.UidValidity > 0)
        {
            if (remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect)
             || remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
            {
                remoteFolder = null;
            }
        }

        return remoteFolder;
    }
    
    internal IRemoteFolder? GetRemoteFolder(IImapClient imapClient, Folder? cachedFolder, CancellationToken cancellationToken = default)
        => imapClient is ImapClient client ? GetRemoteFolder(client, cachedFolder, cancellationToken) as IRemoteFolder : null;

    /// <summary>
    /// The server folder of a local folder, where a new or moved folder goes: the account's top level (its first
    /// personal namespace) where there is no local folder or it has no server name of its own, as the root has.
    /// </summary>
    internal IMailFolder GetRemoteParentFolder(OfficeSuite.Mail.Core.Imap.IImapClient imapClient, ulong? folderId, CancellationToken cancellationToken)
    {
        // A null id, or an id with no stored folder, leads to the namespace root below.
        var folder = folderId == null ? null : mailAccountDbContext.Folders.Find(folderId.Value);
        // The cancellation token is passed only on the lookup by remote name.
        return string.IsNullOrEmpty(folder?.RemoteName)
            ? imapClient.GetFolder(imapClient.PersonalNamespaces[0])
            : imapClient.GetFolder(folder.RemoteName, cancellationToken);
    }

    /// <summary>
    /// Narrows by UidValidity first, then requires an exact full-name match. Example: two stored
    /// folders with UidValidity 5 but different remote names give only the one matching FullName,
    /// or null if neither matches.
    /// </summary>
    internal Folder? GetFolder(IMailFolder remoteFolder)
        => mailAccountDbContext.Folders
            .Find(FolderColumn.UidValidity, remoteFolder.UidValidity)
            .Where(f => f.RemoteName == remoteFolder.FullName)
            .FirstOrDefault();
}
