using System;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;

namespace OfficeSuite.Organizer.Exchange.Synchronization;

/// <summary>
/// Runs an Exchange sync operation: a failure of the operation is logged and reported as its state; a cancellation
/// or a server that cannot be reached ends the whole synchronization.
/// </summary>
internal class ExchangeSynchronizationOperationExecutor : ISynchronizationOperationExecutor
{
    private readonly ILogger logger;

    public ExchangeSynchronizationOperationExecutor(ILogger logger)
    {
        this.logger = logger;
    }

    public async Task<SyncOperationState> ExecuteAsync(Func<Task> syncOperation)
    {
        SyncOperationResult<bool> result = await ExecuteAsync(async () =>
        {
            await syncOperation();
            return true;
        });

        return result.State;
    }

    public async Task<SyncOperationResult<TData>> ExecuteAsync<TData>(Func<Task<TData>> syncOperation)
    {
        if (syncOperation == null)
        {
            throw new ArgumentNullException(nameof(syncOperation));
        }

        var result = new SyncOperationResult<TData> { State = SyncOperationState.Failure };

        try
        {
            result.Data = await syncOperation();
            result.State = SyncOperationState.Success;
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (ServiceRequestException)
        {
            throw;
        }
        catch (Exception e)
        {
            logger.Log(LogType.Debug, "Exchange sync operation resulted in Failure!");
            logger.LogException(e);
        }

        return result;
    }
}
