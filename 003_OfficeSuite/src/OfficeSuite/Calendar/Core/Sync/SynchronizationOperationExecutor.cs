/*
 * Wraps sync operations so that ordinary failures are logged and reported as
 * SyncOperationState.Failure instead of being thrown. OperationCanceledException and
 * ConnectionInterruptedException are rethrown, so cancellation and connection loss still stop the
 * caller. One overload runs an operation without data and returns only the state. The generic
 * overload returns a SyncOperationResult that holds both the state and the operation's value.
 */
using OfficeSuite.Calendar.Core.Sync.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync
{
    internal class SynchronizationOperationExecutor : ISynchronizationOperationExecutor
    {
        private readonly ILogger logger;

        public SynchronizationOperationExecutor(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task<SyncOperationState> ExecuteAsync(Func<Task> syncOperation)
        {
            if (syncOperation == null)
            {
                throw new ArgumentNullException(nameof(syncOperation));
            }

            try
            {
                await syncOperation.Invoke();
                return SyncOperationState.Success;
            }
            catch (OperationCanceledException)
            {
                // Rethrown unchanged; TaskCanceledException derives from
                // OperationCanceledException, so cancelled HTTP tasks take this path too.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Every other exception type, including argument and parsing errors thrown inside
                // the operation, is swallowed here after logging.
                var result = SyncOperationState.Failure;

                this.logger.Log(LogType.Debug, "EventCommandHandler.SyncOperation resulted in SyncOperationState.Failure!");
                this.logger.LogException(e);

                return result;
            }
        }

        public async Task<SyncOperationResult<TData>> ExecuteAsync<TData>(Func<Task<TData>> syncOperation)
        {
            if (syncOperation == null)
            {
                throw new ArgumentNullException(nameof(syncOperation));
            }

            this.logger.Log("Beginning Sync operation execution");

            // Data stays default (null for reference types) when the operation throws; Success
            // with null Data is still possible if the operation itself returns null.
            TData operationResult = default;

            var operationState = SyncOperationState.Failure;

            try
            {
                operationResult = await syncOperation.Invoke();
                operationState = SyncOperationState.Success;
                this.logger.Log("Sync operation executed successfully");
            }
            catch (OperationCanceledException)
            {
                this.logger.Log(LogType.Debug, "Sync operation interrupted, because of OperationCanceledException");
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                this.logger.Log(LogType.Debug, "Sync operation interrupted, because of ConnectionInterruptedException");
                throw;
            }
            catch (Exception e)
            {
                this.logger.Log(LogType.Debug, "Sync operation resulted in Failure!");
                this.logger.LogException(e);
            }

            // The result is built on both Success and Failure paths, so callers must check State
            // before trusting Data.
            var syncResult = new SyncOperationResult<TData>
            {
                State = operationState,
                Data = operationResult
            };

            return syncResult;
        }
    }
}
