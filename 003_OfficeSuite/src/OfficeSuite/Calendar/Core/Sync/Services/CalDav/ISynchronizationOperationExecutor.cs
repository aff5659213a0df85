/*
 * Runs a synchronization operation and reports its outcome as a SyncOperationState. Operations
 * that return data get a SyncOperationResult carrying that data.
 */
namespace OfficeSuite.Calendar.Core.Sync.Services.CalDav
{
    using System;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Core.Sync.Data;
    using OfficeSuite.Organizer.Core.Sync.Enums;

    public interface ISynchronizationOperationExecutor
    {
        Task<SyncOperationState> ExecuteAsync(Func<Task> syncOperation);

        Task<SyncOperationResult<TData>> ExecuteAsync<TData>(Func<Task<TData>> syncOperation);
    }
}
