using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Data;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Interfaces;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Sync.Protocols.Dav.Services
{
    /// <summary>
    /// Runs a CalDAV or CardDAV sync operation and turns any failure into a Failure state, while
    /// cancellations and interrupted connections are rethrown so callers can stop or retry.
    /// </summary>
    public class DavSynchronizationOperationExecutor : ISynchronizationOperationExecutor
    {
        private readonly ILogger logger;

        public DavSynchronizationOperationExecutor(ILogger logger)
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
            catch (ConnectionInterruptedException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Log(LogType.Debug, "Sync operation resulted in Failure!");
                logger.LogException(e);
            }

            return result;
        }
    }
}
