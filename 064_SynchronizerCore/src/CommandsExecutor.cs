/*
 * Executes one sync iteration's command sequences in order. A sequence that supports parallel
 * execution runs with at most five commands in flight, and the others run their commands one by
 * one. All commands share a single CommandsContext seeded with the engine context's operations
 * count. After every sequence finishes, the context's last write operations count is copied to
 * NewOperationsCount unless a command flagged it as incorrect. An AnotherSyncRequestedException
 * ends the run early with Error set, and any other exception propagates to the caller.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Core.Data;
using Synchronizer.Core.Exceptions;
using Synchronizer.Core.Synchronization;

namespace Synchronizer.Core
{
    public class CommandsExecutor : ICommandsExecutor
    {
        private readonly ILogger logger;
        /// <summary>
        /// Size of the sliding window of commands running at once within one parallel sequence.
        /// </summary>
        private const int MaxCountOfParallelExecutingCommands = 5;

        /// <summary>
        /// Rejects a second Start while one is running; it is reset in finally, so the executor can
        /// be started again after success or failure.
        /// </summary>
        private bool started;

        public CommandsExecutor(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task Start(IEnumerable<CommandsSequence> commandsSequences, EngineContext engineContext, CancellationToken ct)
        {
            if (this.started)
            {
                throw new InvalidOperationException("CommandsExecutor is already started");
            }

            this.logger.LogInfo("SynchronizerExecutor started");

            try
            {
                this.started = true;

                // One context for all sequences; commands read and update LastWriteOperationsCount
                // and the flags, starting from the count the iteration began with.
                var commandsContext = new CommandsContext()
                {
                    LastWriteOperationsCount = engineContext.OperationsCount
                };

                try
                {
                    foreach (var commandsSequence in commandsSequences)
                    {
                        // A parallel sequence completes entirely, with its queue and in-flight
                        // tasks both empty, before the next sequence starts.
                        if (commandsSequence.SupportsParallelExecution)
                        {
                            await ExecuteParallelCommandsAsync(commandsSequence.Commands, commandsContext, ct);
                        }
                        else
                        {
                            foreach (var cmd in commandsSequence.Commands)
                            {
                                await ExecuteCommandAsync(cmd, commandsContext, ct);
                            }
                        }
                    }
                }
                catch (AnotherSyncRequestedException)
                {
                    // expected, return
                    engineContext.Error = true;
                    // Returning here skips the count update, so NewOperationsCount keeps its
                    // earlier value, which both EngineContext constructors set to -1.
                    return;
                }

                // OP count was successfully updated, that is validated in the ExecuteCommandAsync
                // It should be possible to Start fetching discoveries for changes caused by the current execution
                // Since the above call didn't throw
                if (!commandsContext.IncorrectWriteOperationsCountEncountered)
                {
                    // Publishes the count reached after this run's writes.
                    engineContext.NewOperationsCount = commandsContext.LastWriteOperationsCount;
                }
            }
            finally
            {
                this.started = false;
                this.logger.LogInfo("SynchronizerExecutor stopped");
            }
        }

        /// <summary>
        /// Sliding window: with 12 commands, 5 start, each completion starts the next queued one,
        /// and the loop ends when queue and task list are both empty. The first failure cancels the
        /// rest, waits for them, and rethrows that failure.
        /// </summary>
        private async Task ExecuteParallelCommandsAsync(IEnumerable<ISyncCommand> commands, CommandsContext context, CancellationToken ct)
        {
            // Private source cancelled only on failure; linked with the caller's token so either
            // one reaches every started command.
            var cts = new CancellationTokenSource();
            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(ct, cts.Token))
            {
                var parallelCommandsQueue = new Queue<ISyncCommand>(commands);
                var tasks = new List<Task>();

                while (parallelCommandsQueue.Any() || tasks.Any())
                {
                    while (tasks.Count < MaxCountOfParallelExecutingCommands && parallelCommandsQueue.Any())
                    {
                        var command = parallelCommandsQueue.Dequeue();
                        var task = ExecuteCommandAsync(command, context, linkedCts.Token);
                        tasks.Add(task);
                    }

                    if (tasks.Any())
                    {
                        // WhenAny returns the completed task without throwing; awaiting it next
                        // surfaces its exception, if any.
                        var finishedTask = await Task.WhenAny(tasks);
                        try
                        {
                            await finishedTask;
                            // Removed only on success, so after a failure the failed task stays in
                            // the list.
                            tasks.Remove(finishedTask);
                        }
                        catch (Exception e)
                        {
                            this.logger.LogInfo("Commands execution failed with: ", e);
                            // Running commands see cancellation through the linked token, and
                            // commands still in the queue are never started.
                            cts.Cancel();
                            try
                            {
                                // Waits so that no command is still running when the exception
                                // leaves this method; because the failed task is still in the
                                // list, this always throws.
                                await Task.WhenAll(tasks);
                            }
                            catch (Exception ex)
                            {
                                // The rethrow below raises the first failure's exception, not the
                                // one caught here.
                                this.logger.LogInfo("Commands execution failed with: ", ex);
                            }
                            // then throw
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the start and the elapsed milliseconds; if the command throws, the exception passes
        /// through with no Finished entry.
        /// </summary>
        private async Task ExecuteCommandAsync(ISyncCommand command, CommandsContext context, CancellationToken cancellationToken)
        {
            this.logger.LogInfo(string.Format("Start: {0}", command));
            var sw = Stopwatch.StartNew();
            await command.ExecuteAsync(context, cancellationToken);
            sw.Stop();

            this.logger.LogInfo(string.Format("Finished: {0}, took: {1} ms", command, sw.ElapsedMilliseconds));
        }
    }
}
