/*
 * Runs an asynchronous sync operation and reports its outcome. Operations without data yield a
 * SyncOperationState, and operations with data yield a SyncOperationResult that carries the
 * returned value.
 */
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Sync.Interfaces
{
    public interface ISynchronizationOperationExecutor
    {
        Task<SyncOperationState> ExecuteAsync(Func<Task> syncOperation);
        Task<SyncOperationResult<TData>> ExecuteAsync<TData>(Func<Task<TData>> syncOperation);
    }
}
