/*
 * Account-wide command queue that also exposes its command types. Tasks are enqueued, and a worker
 * is offered to TryProcessCommandAsync with separate graceful and shutdown tokens.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap;

internal interface ISynchronizationAccount : ICommandTypesContainer, IDisposable
{
    Task<bool> TryProcessCommandAsync(IImapSpoolWorker worker, CancellationToken gracefullToken, CancellationToken shutdownToken);
    void Enqueue(IBaseCommandTask<ICommand> task);
}
