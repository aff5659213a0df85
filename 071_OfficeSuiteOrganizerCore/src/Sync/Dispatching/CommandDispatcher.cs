using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Exceptions;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Framework;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Organizer.Core.Sync.Priority;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching
{
  /// <summary>
  /// Runs posted command tasks one at a time on a background thread that is created on each
  /// activation. Derived classes supply the thread loop in ThreadWorker. PostInternal and
  /// deactivation pulse syncRoot to wake a worker that is waiting on it.
  /// </summary>
  public abstract class CommandDispatcher : ICommandDispatcher, IActivatable, IAsyncActivatable, IDisposable
  {
    /// <summary>
    /// The thread is created re-created everytime we activate the spooler.
    /// </summary>
    private Thread workerThread;

    /// <summary>
    /// This token is cancelled when SpoolerThread is told to Deactivate.
    /// </summary>
    protected CancellationTokenSource deactivationTokenSource;

    /// <summary>
    /// The name of this spooler. Lazy in order to prevent calls to GetName before the initialization of derived fields.
    /// </summary>
    protected Lazy<string> name;

    /// <summary>
    /// Signals that the dispatcher is activated.
    /// </summary>
    private AtomicBoolean activated = new AtomicBoolean(false);

    /// <summary>
    /// Activation and deactivation verify access through this dispatcher before changing any state.
    /// </summary>
    protected readonly IDispatcher uiDispatcher;

    /// <summary>
    /// Read and written only under syncRoot, so that PostInternal and deactivation can cancel the
    /// task that is running.
    /// </summary>
    private ICommandTask currentExecutionTask;

    /// <summary>
    /// Syncs access to current task and queue
    /// </summary>
    protected readonly object syncRoot = new object();

    protected readonly IPriorityQueue<ICommandTask> priorityQueue = new ConcurrentPriorityQueue<ICommandTask>();

    public CommandDispatcher(
      IDispatcher uiDispatcher,
      ILogger logger,
      ICommandBus commandBus)
    {
      this.uiDispatcher = uiDispatcher ?? throw new ArgumentNullException(nameof(uiDispatcher));
      this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
      this.commandBus = commandBus ?? throw new ArgumentNullException(nameof(commandBus));
      this.name = new Lazy<string>(this.GetName);
    }

    protected readonly ILogger logger;

    protected readonly ICommandBus commandBus;

    /// <summary>
    /// Valid only while the dispatcher is active. The source is null before the first activation
    /// and disposed after each deactivation.
    /// </summary>
    protected CancellationToken DeactivationToken => this.deactivationTokenSource.Token; 

    /// <summary>
    /// Returns the name of the dispatcher.
    /// </summary>
    /// <returns>The name of the dispatcher.</returns>
    protected abstract string GetName();

    [ExcludeFromCodeCoverage]
    protected abstract void OnAuthenticationError(AuthenticationErrorEventArgs eventArgs);

    /// <summary>
    /// Raised when <see cref="ConnectionAuthenticationException"/> is thrown while executing a <see cref="ICommandTask"/>.
    /// </summary>
    public event EventHandler<AuthenticationErrorEventArgs> AuthenticationError;

    /// <summary>
    /// Called when the dispatcher task queue is empty.
    /// </summary>
    protected virtual void OnTaskQueueEmpty()
    {
    }

    /// <summary>
    /// Called when the is connection disconnected during reqquests execution.
    /// </summary>
    protected virtual void OnConnectionDisconnected()
    {
    }

    /// <summary>
    /// Called when a task execution is interrupted by cancellation or disconnection.
    /// It can be used to cancel all registered callbacks in the task or create a copy of the task
    /// and reschedule that copy and dispose the orignal.
    /// </summary>
    protected virtual void OnTaskInterrupted(ICommandTask task, CancellationToken token)
    {
      // if the task is cancelled because of the dispatched deactivation and there is lower spooler active
      // reenqueue the task and will be executed again by the other spooler, otherwise the 
      // deactivated activates list item might be cancelled before being executed.
      if (task.IsCancelledByPriority && this.activated.Value)
      {
        // The clone goes to its own priority list. It goes second when its priority equals the
        // interrupting one, behind the new task, and first otherwise. Either way it runs again
        // before the rest of its level.
        this.priorityQueue.PrependDeprioritized(task.Clone(), task.CancellationPriority);
      }
      else
      {
        // The awaiter of the task observes cancellation.
        task.TrySetCanceled(token);
      }
    }

    /// <summary>
    /// Called when a task/command should be executed.
    /// </summary>
    /// <param name="queuedTask">The task/command the should execute.</param>
    protected virtual void ExecuteQueuedTask(ICommandTask queuedTask)
    {
      try
      {
        // ShutdownToken lets the command itself observe deactivation.
        queuedTask.Execute(this.commandBus, new CommandExecutionContext() { ShutdownToken = this.DeactivationToken }, this.DeactivationToken, this.DeactivationToken);
      }
      catch (OperationCanceledException exc)
      {
        // Cancellation is absorbed here, so the loop moves on to the next task or exits if
        // deactivation was requested.
        this.OnTaskInterrupted(queuedTask, exc.CancellationToken);
      }
      catch (ConnectionInterruptedException interruptionException)
      {
        this.OnTaskInterrupted(queuedTask, interruptionException.CancellationToken);
        // Rethrown after the task has been rescheduled or cancelled, so that ExecuteQueueTasks
        // decides whether to keep going.
        throw;
      }
    }

    /// <summary>
    /// Called when the task queue should be executed.
    /// </summary>
    protected void ExecuteQueueTasks()
    {
      // process the task queue as long as we are not asked to cancel
      while (!deactivationTokenSource.IsCancellationRequested)
      {
        // poll task from the queue and execute

        lock (syncRoot)
        {
          // Dequeued under syncRoot, so PostInternal never sees a task that has left the queue
          // without yet being current.
          currentExecutionTask = this.priorityQueue.Dequeue();

          // task queue is empty, allow derived classes to react on the event and wait for more tasks
          if (currentExecutionTask == null)
          {
            // Runs while syncRoot is still held.
            this.OnTaskQueueEmpty();
            break;
          }
        }

        try
        {
          // Runs outside the lock, so posts and deactivation can proceed and cancel this task
          // while it runs.
          ExecuteQueuedTask(currentExecutionTask);

          // we executed this task successfully, move on to the next one
          continue;
        }
        catch (ConnectionDisconnectedException)
        {
          // Processing stops, and the remaining tasks stay queued for the next call.
          OnConnectionDisconnected();
          break;
        }
        catch (ConnectionAuthenticationException)
        {
          // propagate authentication error to the application
          throw;
        }
        catch (RequestForbiddenException)
        {
          // Propagates like an authentication error. This method does not complete the task.
          throw;
        }
        catch (Exception exc)
        {
          // Any other failure is delivered to the task's awaiter as a CommandException, and the
          // queue keeps running.
          var commandInterruptedExcepion = new CommandException(exc);

          // Without this line the control will not get back to the UI 
          currentExecutionTask.TrySetException(commandInterruptedExcepion);

          // move on to the next one
          continue;
        }
        finally
        {
          lock (syncRoot)
          {
            // Cleared on every path, rethrows included, so later posts never cancel a task that
            // has finished.
            currentExecutionTask = null;
          }
        }
      }
    }

    /// <summary>
    /// Activate the dispatcher synchronously.
    /// </summary>
    public void Activate()
    {
      // Blocks the caller, although activation currently finishes synchronously.
      this.ActivateInternalAsync(runAsync: false).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Activate the dispatcher asynchronously.
    /// </summary>
    public Task ActivateAsync(CancellationToken cancellationToken = default)
    {
      return this.ActivateInternalAsync(runAsync: true);
    }

    /// <summary>
    /// Gets whether the dispatcher is activated.
    /// </summary>
    public bool Active
    {
      get
      {
        return this.activated.Value;
      }
    }

    /// <summary>
    /// Deactivate the dispatcher synchronously.
    /// </summary>
    public void Deactivate()
    {
      this.DeactivateInternalAsync(runAsync: false).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Deactivates the dispatcher asynchronously.
    /// </summary>
    /// <returns></returns>
    public Task DeactivateAsync(CancellationToken cancellationToken = default)
    {
      return this.DeactivateInternalAsync(runAsync: true);
    }

    private async Task DeactivateInternalAsync(bool runAsync)
    {
      this.uiDispatcher.VerifyAccess();

      // A second call while inactive does nothing.
      if (this.activated.Value)
      {
        this.logger.Log(LogType.Info, $"{name}: Deactivate...");

        lock (syncRoot)
        {
          // Both cancellations happen under the lock, so the worker cannot dequeue another task
          // between them.
          this.currentExecutionTask?.Cancel(); // cancel this so we exit possibly long running operations (e.g synchronization)                   
          this.deactivationTokenSource?.Cancel();

          // Wakes a worker that is waiting on syncRoot, so it can see the cancellation and exit.
          Monitor.Pulse(this.syncRoot);
        }

        // Join may take considerable time if the thread is aborted while it's in locked syncRoot
        // this may occur when Activation and Deactivation happen very quickly
        if (runAsync)
          await Task.Run(() => this.workerThread.Join());
        else
          this.workerThread.Join();

        // Runs only after the worker thread has ended.
        this.OnDeactivation();

        // activated stays true until the thread has joined. Tasks interrupted by priority during
        // shutdown are therefore still requeued rather than cancelled.
        activated.SetValue(false);

        // The field is not reset. DeactivationToken must not be read again until the next
        // activation replaces the source.
        this.deactivationTokenSource?.Dispose();

        this.logger.Log(LogType.Info, $"{name}: Deactivate completed");
      }
    }

    /// <summary>
    /// Called before the escheduler dispatcher deactivates.
    /// </summary>
    protected virtual void OnDeactivation()
    {
    }

    /// <summary>
    /// Gets whether the task queue is empty.
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected bool IsTaskQueueEmpty()
    {
      lock (syncRoot)
      {
        return this.priorityQueue.Count == 0;
      }
    }

    #region IDisposable Support
    private bool disposedValue = false; // To detect redundant calls

    [ExcludeFromCodeCoverage]
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        disposedValue = true;
      }
    }

    [ExcludeFromCodeCoverage]
    // This code added to correctly implement the disposable pattern.
    ~CommandDispatcher()
    {
      this.Dispose(false);
    }

    [ExcludeFromCodeCoverage]
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion

    private Task ActivateInternalAsync(bool runAsync)
    {
      this.uiDispatcher.VerifyAccess();

      // Does nothing when already active.
      if (!this.activated.Value)
      {
        // A new source is needed on each activation, because deactivation disposes the previous
        // one.
        this.deactivationTokenSource = new CancellationTokenSource();
        // Set before the thread starts, so posts are accepted as soon as the worker can run.
        this.activated.SetValue(true);

        this.logger.Log(LogType.Info, this.name.Value + ": Activating...");
        // Runs before the worker thread exists.
        this.OnActivation();

        this.workerThread = new Thread(new ParameterizedThreadStart(this.ThreadWorker));
        // A background thread does not keep the process alive on exit.
        this.workerThread.IsBackground = true;
        this.workerThread.Name = this.name.Value;
        this.workerThread.Start();
        // Set after Start, so the thread may briefly run at normal priority.
        this.workerThread.Priority = ThreadPriority.Lowest;

        this.logger.Log(LogType.Info, this.name.Value + ": Activation Completed");
      }

      // parameter runAsync is for future use when the method will become asynchronous
        return Task.CompletedTask;
    }

    /// <summary>
    /// Called before the spooler dispatcher thread activates
    /// </summary>
    [ExcludeFromCodeCoverage]
    protected virtual void OnActivation()
    {
    }

    /// <summary>
    /// Prepends a command task at the beginning of the dispatcher's task queue.
    /// </summary>
    /// <param name="SpoolerTask">The task to add.</param>
    internal virtual void Prepend(ICommandTask SpoolerTask)
    {
      // Index 0 of the task's own priority list, ahead of any tasks of that priority already
      // waiting.
      this.priorityQueue.InsertFirst(SpoolerTask);
    }

    /// <summary>
    /// Enqueues a command task at the end of the dispatcher's task queue.
    /// </summary>
    /// <param name="SpoolerTask">The task to enqueue.</param>
    internal virtual void Enqueue(ICommandTask SpoolerTask)
    {
      this.priorityQueue.Add(SpoolerTask);
    }

    /// <summary>
    /// Posts a command asynchronously to the dispatch queue for execution.
    /// </summary>
    /// <param name="command">The command to execute.</param>
    /// <param name="priority">The priority of the command task.</param>
    /// <param name="cancellationToken">The cancellation token used for external cancellation of the command.</param>
    /// <returns>A task.</returns>
    public Task PostAsync<TCommand>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default(CancellationToken)) where TCommand : ICommand
    {
      var result = Task.CompletedTask;
      // When inactive, the caller gets an already completed task and the command never runs. The
      // generic overload returns default(TResult).
      if (this.activated.Value)
      {
        var commandTask = this.CreateCommandTask(command, priority, cancellationToken, this.DeactivationToken);
        this.PostInternal(commandTask);
        result = commandTask.Task;
      }
      else
      {
        this.logger.Log(LogType.Error, $"A task was posted on CommandDispatcher while it was deactivated");
      }

      return result;
    }

    /// <summary>
    /// Posts a command asynchronously to the dispatch queue for execution. The command returns a result asynchronously.
    /// </summary>
    /// <typeparam name="TResult">The type of the result.</typeparam>
    /// <param name="command">The command to execute.</param>
    /// <param name="priority">The priority of the command task.</param>
    /// <param name="cancellationToken">The cancellation token used for external cancellation of the command.</param>
    /// <returns></returns>
    public Task<TResult> PostAsync<TCommand, TResult>(TCommand command, ExecutionPriority priority, CancellationToken cancellationToken = default(CancellationToken)) where TCommand : ICommand<TResult>
    {
      Task<TResult> result = Task.FromResult(default(TResult));
      if (activated.Value)
      {
        var commandTask = this.CreateCommandTask<TCommand, TResult>(command, priority, cancellationToken, this.DeactivationToken);
        this.PostInternal(commandTask);
        result = commandTask.Task;
      }
      else
      {
        this.logger.Log(LogType.Error, $"A task was posted on CommandDispatcher while it was deactivated");
      }

      return result;
    }

    /// <summary>
    /// Creates a command task that wraps a command, it's priotity and cancelation tokens.
    /// </summary>
    /// <typeparam name="TResult">The type of the result returned by the command.</typeparam>
    /// <param name="command">The command to be executed.</param>
    /// <param name="executionPriority">The execution priority of the command.</param>
    /// <param name="requestCancellationToken">The cancellation token propagated by the request.</param>
    /// <param name="deactivationToken">The cancellation token used during dispatcher deactivation.</param>
    /// <returns></returns>
    protected virtual ICommandTask<TCommand, TResult> CreateCommandTask<TCommand, TResult>(
      TCommand command,
      ExecutionPriority executionPriority,
      CancellationToken requestCancellationToken,
      CancellationToken deactivationToken) where TCommand : ICommand<TResult>
    {
      return new CommandTask<TCommand, TResult>(command, executionPriority, requestCancellationToken, this.DeactivationToken);
    }

    /// <summary>
    /// Creates a command task that wraps a command, it's priotity and cancelation tokens.
    /// </summary>
    /// <param name="command">The command to be executed.</param>
    /// <param name="executionPriority">The execution priority of the command.</param>
    /// <param name="requestCancellationToken">The cancellation token propagated by the request.</param>
    /// <param name="deactivationToken">The cancellation token used during dispatcher deactivation.</param>
    /// <returns></returns>
    protected virtual ICommandTask<TCommand> CreateCommandTask<TCommand>(
      TCommand command,
      ExecutionPriority executionPriority,
      CancellationToken requestCancellationToken,
      CancellationToken deactivationToken) where TCommand : ICommand
    {
      return new CommandTask<TCommand>(command, executionPriority, requestCancellationToken, this.DeactivationToken);
    }

    internal virtual void PostInternal(ICommandTask taskToExecute)
    {
      lock (syncRoot)
      {
        // Task enqueue order matters! If the task has immediate priority, prepend it after the existing immediate tasks
        if (taskToExecute.Priority == ExecutionPriority.Immediate)
        {
          // InsertFirst puts the task at index 0, ahead of any Immediate tasks already waiting.
          this.Prepend(taskToExecute);
        }
        else
        {
          this.Enqueue(taskToExecute);
        }

        // cancel the task that is currently executing if it was not queued
        // with high priority and the new one has higher priority
        if (currentExecutionTask != null)
        {
          // Immediate always interrupts, even another Immediate task. Otherwise only a larger enum
          // value interrupts: a running task at 1 stops for a post at 2, but not for one at 1.
          if (taskToExecute.Priority == ExecutionPriority.Immediate ||
              ((int)currentExecutionTask.Priority) < ((int)taskToExecute.Priority))
          {
            currentExecutionTask.CancelByPriority(taskToExecute.Priority);
          }
        }

        // wake up the spooler thread when it is in a Wait state
        Monitor.Pulse(syncRoot);
      }
    }

    [ExcludeFromCodeCoverage]
    private bool CheckAccess()
    {
      return workerThread.ManagedThreadId == Thread.CurrentThread.ManagedThreadId;
    }

    [ExcludeFromCodeCoverage]
    private void VerifyAccess()
    {
      if (!this.CheckAccess())
      {
        throw new InvalidOperationException();
      }
    }

    protected abstract void ThreadWorker(object data);
    
    /// <summary>
    /// The local copy keeps a handler that unsubscribes after the null check from causing a
    /// NullReferenceException. Handlers run on the calling thread.
    /// </summary>
    protected void RaiseAuthenticationError(AuthenticationErrorEventArgs eventArgs)
    {
      // Copy to a temporary variable to be thread-safe.
      EventHandler<AuthenticationErrorEventArgs> handler = AuthenticationError;
      handler?.Invoke(this, eventArgs);
    }
  }
}
