/*
 * Declares a worker that executes dispatching command tasks under graceful and shutdown tokens and
 * accepts cancel requests by priority. It reports network and operation status through properties
 * and change events. ExecutingCommandPriority is nullable, so it can also report no priority.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching
{
    public interface ISpoolWorker
    {
        Task Execute(ICommandTask commandTask, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);

        void RequestCancel(ExecutionPriority priority);

        event EventHandler<EventArgs> NetworkStatusChanged;
        event EventHandler<EventArgs> OperationStatusChanged;

        OfficeSuite.Organizer.Common.NetworkStatus NetworkStatus { get; }

        OperationStatus OperationStatus { get; }

        ExecutionPriority? ExecutingCommandPriority { get; }
    }
}
