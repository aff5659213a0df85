/*
 * Per-folder counterpart to the account queue. Folder command tasks are enqueued, and the command
 * types for each folder can be queried. A worker is offered either to folder processing or to
 * starting IMAP IDLE, each with graceful and shutdown tokens. The selected and inbox folder ids
 * are read-write, and an event reports operation status changes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;

namespace OfficeSuite.Mail.Core.Imap;

internal interface ISynchronizationFolders : ICommandTypesContainer, IDisposable
{
    event EventHandler<EventArgs> OperationStatusChanged;

    OperationStatus OperationStatus { get; }
    int SelectedFolderId { get; set; }
    int InboxFolderId { get; set; }
    void Enqueue(IBaseCommandTask<IFolderCommand> task);
    HashSet<ImapCommandTypes> GetCommandTypes(int folderId);

    Task<bool> TryProcessFolderAsync(IImapSpoolWorker worker, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

    Task<bool> TryStartImapIdleAsync(IImapSpoolWorker worker, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

}
