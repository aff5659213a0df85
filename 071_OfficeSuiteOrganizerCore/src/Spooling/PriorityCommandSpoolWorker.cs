/*
 * Runs queued commands one at a time in priority order on the spool's worker loop, and lets a
 * newly queued command preempt the one running. Callers use ExecuteCommandAsync, which wraps the
 * command in a task object and places it in the priority queue according to the ordering behavior.
 * It may then cancel the running command's priority token, and it wakes the loop. DoWorkAsync
 * dequeues one task per pass and runs it through Execute; after a preemption it puts a clone back
 * in the queue instead of cancelling the caller. The queue, the current execution context and the
 * preemption counters are guarded by syncRoot.
 */
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Spooling;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Spooling
{
    /// <summary>
    /// Command Spool Worker that handles commands with different priorities.
    /// </summary>
    /// <typeparam name="TContext">The context of the spool in which is executed</typeparam>
    public abstract class PriorityCommandSpoolWorker<TContext> : SpoolWorker
    {
        /// <summary>
        /// Pairs the running task with a token source of its own, so a preempting command can
        /// cancel just this execution through Cancel, separately from the shutdown token.
        /// </summary>
        private class TaskExecutionContext : IDisposable
        {
            private readonly System.Threading.CancellationTokenSource priorityCancellationTokenSource = new System.Threading.CancellationTokenSource();
            private readonly ICommandTask commandTask;

            public TaskExecutionContext(ICommandTask commandTask)
            {
                this.commandTask = commandTask;
            }

            public ICommand Command => commandTask.Command;
            public ExecutionPriority ExecutionPriority => commandTask.Priority;
            public CancellationToken PriorityCancellationToken => priorityCancellationTokenSource.Token;

            public void Cancel()
            {
                priorityCancellationTokenSource.Cancel();
            }

            #region IDisposable Support
            private bool disposedValue = false;

            /// <summary>
            /// Disposes the token source on the first call; later calls do nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (!disposedValue)
                {
                    if (disposing)
                    {
                        priorityCancellationTokenSource.Dispose();
                    }

                    disposedValue = true;
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
            #endregion
        }

        /// <summary>
        /// Counts, per priority, the queued commands that triggered cancellation of the running
        /// command. DoWorkAsync reads the count at the preempted command's priority to choose where
        /// its clone goes back. The counts are cleared after every executed command and on
        /// deactivation.
        /// </summary>
        private class NumCommandsQueuedAfterCancellationRequest
        {
            private readonly object locker;
            /// <summary>
            /// One slot per ExecutionPriority value; the cast in Record assumes the enum values run from 0.
            /// </summary>
            private readonly int[] numCommands = new int[Enum.GetValues(typeof(ExecutionPriority)).Length];

            public NumCommandsQueuedAfterCancellationRequest(object locker)
            {
                this.locker = locker;
            }

            /// <summary>
            /// Every caller holds syncRoot; this class does no locking of its own.
            /// </summary>
            public void Record(ExecutionPriority executionPriority)
            {
                numCommands[(int)executionPriority]++;
            }

            public int GetCommandsCount(ExecutionPriority executionPriority)
            {
                return numCommands[(int)executionPriority];
            }

            public void Reset()
            {
                for (int i = 0; i < numCommands.Length; i++)
                {
                    numCommands[i] = 0;
                }
            }
        }

        /// <summary>
        /// {0} receives the worker's runtime type in ExecuteCommandAsync.
        /// </summary>
        private const string SpoolIsNotRunningErrorMsg = "Cannot execute command. Spool {0} is not running";

        private readonly ICommandBus commandBus;
        private readonly QuareFen.Telemetry.ITelemetry telemetry;
        /// <summary>
        /// Set when a task is dequeued and cleared in DoWorkAsync's finally block; null means no
        /// command is running, so AddToQueue has nothing to preempt.
        /// </summary>
        private TaskExecutionContext executionContext;

        private readonly NumCommandsQueuedAfterCancellationRequest numCommandsQueuedAfterCancellationRequest;

        /// <summary>
        /// Guards priorityQueue, executionContext and the preemption counters between the worker
        /// loop and threads that queue commands.
        /// </summary>
        private object syncRoot = new object();

        private readonly CommandPriorityQueue priorityQueue = new CommandPriorityQueue();

        public PriorityCommandSpoolWorker(ILogger logger, QuareFen.Telemetry.ITelemetry telemetry, ICommandBus commandBus, IThreadExecutionContext executionContext)
            : base(logger, executionContext)
        {
            this.telemetry = telemetry;
            this.commandBus = commandBus;
            // The counter object is given the same syncRoot that its callers hold.
            this.numCommandsQueuedAfterCancellationRequest = new NumCommandsQueuedAfterCancellationRequest(syncRoot);
        }

        /// <summary>
        /// Runs at most one command per call and returns whether more are queued; the base loop
        /// sleeps only when this returns false.
        /// </summary>
        protected sealed override async Task<bool> DoWorkAsync(CancellationToken shutdownCancellationToken)
        {
            bool itemsAvailable;
            lock (syncRoot)
            {
                itemsAvailable = priorityQueue.Count > 0;
            }

            // The hook runs before the queue is checked again because it may queue work itself,
            // such as the stateful worker's authentication command.
            await OnNextDoWorkAsync(shutdownCancellationToken);
            // Shutdown ends the pass here; the base loop catches the OperationCanceledException.
            shutdownCancellationToken.ThrowIfCancellationRequested();

            lock (syncRoot)
            {
                itemsAvailable = priorityQueue.Count > 0;
            }

            if (itemsAvailable)
            {
                ICommandTask commandTask = null;
                lock (syncRoot)
                {
                    // Dequeuing and creating the execution context happen under one lock, so
                    // AddToQueue sees the new running command as soon as it leaves the queue.
                    if (itemsAvailable = priorityQueue.TryDequeue(out commandTask))
                    {
                        this.executionContext = new TaskExecutionContext(commandTask);
                    }
                }

                // The command runs with the per-execution token when a context exists, and with
                // CancellationToken.None otherwise.
                CancellationToken priorityCancellationToken = executionContext?.PriorityCancellationToken ?? CancellationToken.None;
                try
                {
                    await Execute(commandTask, priorityCancellationToken, shutdownCancellationToken);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation from shutdown or from the caller cancels the caller's task;
                    // cancellation caused only by preemption requeues the command instead.
                    if (ShouldCancelClientTask(priorityCancellationToken, shutdownCancellationToken, commandTask))
                    {
                        commandTask.TrySetCanceled();
                    }
                    else
                    {
                        lock (syncRoot)
                        {
                            int numCommandsCanceled = numCommandsQueuedAfterCancellationRequest.GetCommandsCount(commandTask.Priority);
                            int numCommandsWithSamePriorityInQueue = priorityQueue.GetCount(commandTask.Priority);
                            // The clone's index is the number of preempting commands recorded at
                            // this command's priority, capped at how many of that priority are
                            // queued. For example, 2 recorded with 1 queued gives index 1, and 0
                            // recorded gives index 0.
                            priorityQueue.Insert(Math.Min(numCommandsCanceled, numCommandsWithSamePriorityInQueue), commandTask.Clone());
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (ex is HttpException httpException)
                    {
                        // HTTP 500 and 524 are logged at info level and not sent to telemetry;
                        // other HTTP errors and non-HTTP failures are logged as errors and
                        // reported.
                        if (httpException.ErrorCode == 500 ||
                            httpException.ErrorCode == 524)
                        {
                            logger.LogInfo($"{this.GetType().Name}.Execute: {ex.Message}");
                        }
                        else
                        {
                            logger.LogError(ex);
                            telemetry.SendException(ex, false);
                        }

                    }
                    else
                    {
                        logger.LogError(ex);
                        telemetry.SendException(ex, false);
                    }
                    // In every failure case the caller's task faults with a SpoolerException
                    // wrapping the original exception.
                    commandTask.TrySetException(new SpoolerException(ex.Message, ex));
                }
                finally
                {
                    // Runs after success, failure and requeue alike; a requeue puts the result of
                    // Clone in the queue, not this instance.
                    commandTask.Dispose();

                    lock (syncRoot)
                    {
                        // The preemption counts belong to the command that just finished, so they
                        // start from zero for the next one.
                        numCommandsQueuedAfterCancellationRequest.Reset();

                        executionContext?.Dispose();
                        executionContext = null;
                    }
                }
            }

            lock (syncRoot)
            {
                // True makes the base loop run another pass at once instead of sleeping.
                return priorityQueue.Count > 0;
            }
        }

        protected abstract TContext GetContext();

        protected abstract Task OnNextDoWorkAsync(CancellationToken shutdownCancellationToken);

        /// <summary>
        /// Gets the context once and passes that same value to both hooks and to the command.
        /// OnCommandExecuted is skipped when either token was cancelled, even if ExecuteAsync
        /// returned normally.
        /// </summary>
        private async Task ExecuteInternalAsync(ICommandTask spoolerTask, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken)
        {
            var context = GetContext();

            OnCommandExecuting(spoolerTask.Command, context);
            await spoolerTask.ExecuteAsync(commandBus, context, priorityCancellationToken, shutdownCancellationToken);
            if (!priorityCancellationToken.IsCancellationRequested && !shutdownCancellationToken.IsCancellationRequested)
            {
                OnCommandExecuted(spoolerTask.Command, context);
            }
        }

        /// <summary>
        /// Returns the command at the head of the queue without removing it, or null when Peek
        /// returns null.
        /// </summary>
        internal ICommand PeekNextCommand()
        {
            lock (syncRoot)
            {
                return priorityQueue.Peek()?.Command;
            }
        }


        /// <summary>
        /// Puts a clone of the task at the front of the queue; unlike AddToQueue it neither runs
        /// the added-to-queue hook nor wakes the loop.
        /// </summary>
        protected void ReturnToQueue(ICommandTask task)
        {
            lock (syncRoot)
            {
                this.priorityQueue.InsertFirst(task.Clone());
            }
        }

        /// <summary>
        /// Runs after the worker loop has stopped. Queued tasks are taken out under the lock, then
        /// cancelled and disposed outside it, so anyone awaiting them sees cancellation.
        /// </summary>
        protected override async Task OnDeactivatedAsync(CancellationToken cancellationToken)
        {
            await base.OnDeactivatedAsync(cancellationToken).ConfigureAwait(false);

            IList<ICommandTask> queuedTasks = null;

            lock (syncRoot)
            {
                this.numCommandsQueuedAfterCancellationRequest.Reset();

                queuedTasks = this.priorityQueue.ToList();
                this.priorityQueue.Clear();
            }

            foreach (ICommandTask commandTask in queuedTasks)
            {
                commandTask.TrySetCanceled();
                commandTask.Dispose();
            }
        }

        /// <summary>
        /// Overridable factory that wraps the command, its priority and the caller's token into the
        /// task object that gets queued.
        /// </summary>
        protected virtual ICommandTask<TResult> SpoolerTaskFactory<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
            where TCommand : class, ICommand<TResult>
        {
            return new CommandTask<TCommand, TResult>(command, priority, cancellationToken);
        }
        protected virtual ICommandTaskNoResult SpoolerTaskFactory<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken)
            where TCommand : class, ICommand
        {
            return new CommandTask<TCommand>(command, priority, cancellationToken);
        }

        /// <summary>
        /// Returns false only when the priority token fired, shutdown was not requested and the
        /// caller did not cancel; every other combination cancels the caller's task.
        /// </summary>
        private bool ShouldCancelClientTask(CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken, ICommandTask spoolerTask)
        {
            bool shouldCancelClientTask = true;
            if (priorityCancellationToken.IsCancellationRequested == true &&
                shutdownCancellationToken.IsCancellationRequested == false &&
                spoolerTask.IsClientCancellationRequested == false)
            {
                shouldCancelClientTask = false;
            }

            return shouldCancelClientTask;
        }

        private ICommandTask<TResult> AddToQueue<TCommand, TResult>(TCommand command,
                                                                    ExecutionPriority priority,
                                                                    OrderingBehavior orderingBehavior,
                                                                    CancellationToken cancellationToken)
                                                                    where TCommand : class, ICommand<TResult>
        {
            var spoolerTask = SpoolerTaskFactory<TCommand, TResult>(command, priority, cancellationToken);
            this.AddToQueue(spoolerTask, orderingBehavior);

            return spoolerTask;
        }

        private ICommandTaskNoResult AddToQueue<TCommand>(TCommand command,
                                                          ExecutionPriority priority,
                                                          OrderingBehavior orderingBehavior,
                                                          CancellationToken cancellationToken)
                                                          where TCommand : class, ICommand
        {
            var spoolerTask = this.SpoolerTaskFactory<TCommand>(command, priority, cancellationToken);
            this.AddToQueue(spoolerTask, orderingBehavior);

            return spoolerTask;
        }

        /// <summary>
        /// Both prepend behaviors put the task first. ReplacePending swaps it for a pending entry
        /// when Replace succeeds and otherwise appends. Any other behavior appends.
        /// </summary>
        private void AddToQueue(ICommandTask commandTask, OrderingBehavior orderingBehavior)
        {
            lock (syncRoot)
            {
                if (orderingBehavior == OrderingBehavior.PrependAndCancelExecutingWithTheSamePriority ||
                    orderingBehavior == OrderingBehavior.Prepend)
                {
                    priorityQueue.InsertFirst(commandTask);
                }
                else if (orderingBehavior != OrderingBehavior.ReplacePending || !priorityQueue.Replace(commandTask))
                {
                    priorityQueue.Enqueue(commandTask);
                }

                // Preemption is checked against the running command after the new task is queued.
                // Each qualifying add is recorded at the new task's priority, so two adds during
                // one execution record two.
                if(executionContext != null && 
                    ShouldCancelExecutingCommand(executionContext.Command, executionContext.ExecutionPriority,
                                                 orderingBehavior, commandTask.Command, commandTask.Priority))
                {
                    executionContext.Cancel();
                    numCommandsQueuedAfterCancellationRequest.Record(commandTask.Priority);
                }
            }

            // Called after the lock is released, so the hook runs without holding syncRoot before
            // the loop is signalled.
            OnCommandAddedToQueueInternal();
        }

        /// <summary>
        /// Preempts when the new priority's enum value is greater than the running one. It also
        /// preempts when the priorities are equal and the behavior is
        /// PrependAndCancelExecutingWithTheSamePriority.
        /// </summary>
        protected virtual bool ShouldCancelExecutingCommand(ICommand executingCommand, ExecutionPriority executingCommandPriority, 
                                                            OrderingBehavior orderingBehavior, ICommand commandAddedToQueue, ExecutionPriority commandAddedToQueuePriority)
        {
            return executingCommandPriority < commandAddedToQueuePriority ||
                   (orderingBehavior == OrderingBehavior.PrependAndCancelExecutingWithTheSamePriority &&
                   commandAddedToQueuePriority == executingCommandPriority);
        }

        public bool IsCommandPending<TCommand>(TCommand command)
            where TCommand : class, ICommand
        {
            lock (syncRoot)
            {
                // Checks only the pending queue, under syncRoot.
                return priorityQueue.Contains(command);
            }
        }

        public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
            where TCommand : class, ICommand<TResult>
        {
            // Immediate priority maps to PrependAndCancelExecutingWithTheSamePriority: the task
            // goes first and preempts a running Immediate command. Any other priority is appended
            // with AddLast.
            return ExecuteCommandAsync<TCommand, TResult>(command,
                                                          priority,
                                                          priority == ExecutionPriority.Immediate ? OrderingBehavior.PrependAndCancelExecutingWithTheSamePriority : OrderingBehavior.AddLast,
                                                          cancellationToken);
        }

        public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default)
            where TCommand : class, ICommand
        {
            return ExecuteCommandAsync(command,
                                       priority,
                                       priority == ExecutionPriority.Immediate ? OrderingBehavior.PrependAndCancelExecutingWithTheSamePriority : OrderingBehavior.AddLast,
                                       cancellationToken);
        }

        public Task<TResult> ExecuteCommandAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, OrderingBehavior orderingBehavior, CancellationToken cancellationToken = default)
                                                                    where TCommand : class, ICommand<TResult>
        {
            // Throws InvalidOperationException while the worker is inactive; otherwise returns the
            // queued task's Task.
            if (IsActive)
            {
                return this.AddToQueue<TCommand, TResult>(command, priority, orderingBehavior, cancellationToken).Task;
            }

            throw new InvalidOperationException(string.Format(SpoolIsNotRunningErrorMsg, this.GetType()));
        }

        public Task ExecuteCommandAsync<TCommand>(TCommand command, ExecutionPriority priority, OrderingBehavior orderingBehavior, CancellationToken cancellationToken = default)
                                                  where TCommand : class, ICommand
        {
            if (IsActive)
            {
                return this.AddToQueue<TCommand>(command, priority, orderingBehavior, cancellationToken).Task;
            }

            throw new InvalidOperationException(string.Format(SpoolIsNotRunningErrorMsg, this.GetType()));
        }

        /// <summary>
        /// Runs the subclass hook, then signals the worker loop so a sleeping loop picks up the new
        /// command.
        /// </summary>
        private void OnCommandAddedToQueueInternal()
        {
            OnCommandAddedToQueue();
            WakeUp();
        }

        protected virtual void OnCommandAddedToQueue() { }

        protected virtual void OnCommandExecuted(ICommand command, TContext context)
        {
        }

        protected virtual void OnCommandExecuting(ICommand command, TContext context)
        {
        }

        /// <summary>
        /// Overridable entry point that DoWorkAsync calls for every dequeued task; the default
        /// forwards to ExecuteInternalAsync.
        /// </summary>
        protected virtual Task Execute(ICommandTask spoolerTask, CancellationToken priorityCancellationToken, CancellationToken shutdownCancellationToken) 
        {
            return ExecuteInternalAsync(spoolerTask, priorityCancellationToken, shutdownCancellationToken);
        }
    }
}
