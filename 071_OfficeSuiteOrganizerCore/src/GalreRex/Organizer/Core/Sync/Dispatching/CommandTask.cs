/*
 * Wraps one command as a schedulable unit of work whose outcome is exposed as a Task through a
 * TaskCompletionSource. CommandTaskBase owns the cancellation plumbing: a graceful token linking
 * the request token, the dispatcher token and a private priority source, so any of the three stops
 * the work. Execute checks its arguments, links that graceful token with the caller's, and hands
 * off to ExecuteInternal. In the two subclasses, ExecuteInternal runs the command on the command
 * bus, blocks until it finishes, and completes the task with its result, or with null when the
 * command has none.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Execution;
using System.Runtime.CompilerServices;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching;

public abstract class CommandTaskBase : IDisposable
{
  /// <summary>
  /// Linked over the request, dispatcher and priority tokens; it is cancelled directly by Cancel
  /// and also whenever any of those three is cancelled.
  /// </summary>
  protected readonly CancellationTokenSource gracefulCancelationTokenSource;
  /// <summary>
  /// Cancelled only by CancelByPriority, which lets IsCancelledByPriority tell a priority
  /// preemption apart from the other causes of cancellation.
  /// </summary>
  protected readonly CancellationTokenSource priorityCancellationTokenSource = new CancellationTokenSource();
  protected readonly CancellationToken requestCancellationToken;
  protected internal readonly CancellationToken dispatcherCancellationToken;

  /// <summary>
  /// Volatile so that a value written by CancelByPriority on one thread is seen by readers on other
  /// threads without a lock; it starts equal to Priority.
  /// </summary>
  private volatile ExecutionPriority cancellationPriority;

  private bool disposed;

  protected CommandTaskBase(ExecutionPriority priority, CancellationToken requestCancellationToken, CancellationToken dispatcherCancellationToken)
  {
    Priority = priority;
    this.requestCancellationToken = requestCancellationToken;
    this.dispatcherCancellationToken = dispatcherCancellationToken;
    CancellationPriority = priority;

    // The field initializer for priorityCancellationTokenSource has already run before the
    // constructor body starts, so its token is available to link here.
    this.gracefulCancelationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(
      [
      requestCancellationToken,
      dispatcherCancellationToken,
      priorityCancellationTokenSource.Token
      ]
    );
  }

  public ExecutionPriority CancellationPriority
  {
    get => this.cancellationPriority;
    private set => this.cancellationPriority = value;
  }

  public ExecutionPriority Priority { get; }

  protected internal CancellationToken PriorityCancelationToken => priorityCancellationTokenSource.Token;

  protected internal CancellationToken GracefulCancelationToken => gracefulCancelationTokenSource.Token;

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public virtual void Cancel()
  {
    // Cancels only the linked source and not the priority source, so IsCancelledByPriority stays
    // false after this call.
    this.gracefulCancelationTokenSource.Cancel();
  }

  public virtual void CancelByPriority(ExecutionPriority cancellationPriority)
  {
    // Set before cancelling because callbacks registered on the token run synchronously inside
    // Cancel and will then read the new priority; each later call overwrites the value.
    this.CancellationPriority = cancellationPriority;
    this.priorityCancellationTokenSource.Cancel();
  }

  /// <summary>
  /// True only when the priority source was cancelled while neither the request token nor the
  /// dispatcher token was; for example, if the request is cancelled after a priority cancel, this
  /// turns false again.
  /// </summary>
  public bool IsCancelledByPriority => false == this.dispatcherCancellationToken.IsCancellationRequested
    && false == this.requestCancellationToken.IsCancellationRequested
    && this.priorityCancellationTokenSource.IsCancellationRequested;

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public abstract bool TrySetCanceled(CancellationToken cancellationToken);

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public abstract void TrySetException(Exception exception);

  /// <summary>
  /// Subclasses run the command here and must finish before returning, because Execute disposes its
  /// linked token source as soon as this call ends.
  /// </summary>
  protected abstract void ExecuteInternal<TContext>(ICommandBus commandBus, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken);
  public abstract ICommandTask Clone();
  ~CommandTaskBase()
  {
    // Runs without disposing, so it only sets the flag; the token sources are released only
    // through Dispose().
    Dispose(disposing: false);
  }

  public void Dispose()
  {
    // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }

  public void Execute<TContext>(ICommandBus commandBus, TContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    where TContext : CommandExecutionContext
  {
    if (commandBus is null)
    {
      throw new ArgumentNullException(nameof(commandBus));
    }

    if (context is null)
    {
      throw new ArgumentNullException(nameof(context));
    }

    // This could throw ObjectDisposedException
    using var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(GracefulCancelationToken, gracefulCancellationToken);
    // The caller's graceful token is replaced by one that fires when either it or this task's own
    // graceful token fires; the linked source lives until ExecuteInternal returns.
    gracefulCancellationToken = linkedCancellationTokenSource.Token;

    // Exceptions from the command bus propagate out of here unchanged; the completion source is
    // not faulted on this path.
    this.ExecuteInternal(commandBus, context, gracefulCancellationToken, shutdownCancellationToken);
  }

  protected virtual void Dispose(bool disposing)
  {
    // Guards against a second call, so repeated Dispose calls do nothing more.
    if (!this.disposed)
    {
      if (disposing)
      {
        this.gracefulCancelationTokenSource.Dispose();
        priorityCancellationTokenSource.Dispose();
      }

      this.disposed = true;
    }
  }
}

/// <summary>
/// Result-returning variant: the task completes with the value produced by the command's handler.
/// </summary>
public class CommandTask<TCommand, TResult> : CommandTaskBase, ICommandTask<TCommand, TResult>
  where TCommand : ICommand<TResult>
{
  /// <summary>
  /// Shared with clones, so every copy of one task completes the same Task that the original caller
  /// holds.
  /// </summary>
  protected readonly TaskCompletionSource<TResult> taskCompletionSource;

  protected CommandTask(TCommand command,
    ExecutionPriority priority,
    CancellationToken requestCancellationToken,
    CancellationToken dispatcherCancellationToken,
    TaskCompletionSource<TResult> taskCompletionSource
    ) : base(priority, requestCancellationToken, dispatcherCancellationToken)
  {
    this.Command = command;
    this.taskCompletionSource = taskCompletionSource;
  }

  /// <summary>
  /// RunContinuationsAsynchronously keeps awaiters' continuations off the thread that calls
  /// TrySetResult, which is the thread executing the command.
  /// </summary>
  public CommandTask(TCommand command,
    ExecutionPriority priority,
    CancellationToken requestCancellationToken,
    CancellationToken dispatcherCancellationToken
    ) : this(command, priority, requestCancellationToken, dispatcherCancellationToken,
    new TaskCompletionSource<TResult>(TaskCreationOptions.RunContinuationsAsynchronously)
    )
  {

  }

  #region IBaseCommandTask<TCommand> Members

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  protected internal virtual bool TrySetResult(TResult result)
  {
    // Returns false and changes nothing if the task was already completed, faulted or cancelled,
    // for example by a clone sharing the same source.
    return this.taskCompletionSource.TrySetResult(result);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override bool TrySetCanceled(CancellationToken cancellationToken)
  {
    return this.taskCompletionSource.TrySetCanceled(cancellationToken);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override void TrySetException(Exception exception)
  {
    // The bool from TrySetException is discarded, so a call on an already finished task is
    // silently ignored.
    this.taskCompletionSource.TrySetException(exception);
  }

  public virtual Task<TResult> Task => this.taskCompletionSource.Task;

  #endregion IBaseCommandTask<TCommand> Members

  #region ICommandTask Members

  protected override void ExecuteInternal<TContext>(ICommandBus commandBus,
    TContext context,
    CancellationToken gracefulCancellationToken,
    CancellationToken shutdownCancellationToken)
  {
    // GetAwaiter().GetResult() blocks this thread until the handler's task finishes and rethrows
    // its exception directly rather than wrapped in an AggregateException.
    var result = commandBus.Execute<TCommand, TContext, TResult>
            (this.Command, context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
    TrySetResult(result);
  }

  #endregion ICommandTask Member


  #region ICommandTask<TCommand,TResult> Members

  public TCommand Command { get; }

  #endregion ICommandTask<TCommand,TResult> Members

  #region IPriorityItem Members

  public override ICommandTask Clone()
  {
    // The copy reuses the command, the priority, both external tokens and the completion source.
    // The base constructor gives it fresh priority and graceful sources, so an earlier Cancel or
    // CancelByPriority on this instance does not carry over, and CancellationPriority resets to
    // Priority.
    return new CommandTask<TCommand, TResult>(this.Command,
      Priority,
      requestCancellationToken,
      dispatcherCancellationToken,
       this.taskCompletionSource);
  }

  #endregion
}

/// <summary>
/// Variant for commands without a result: the task completes with null once the handler finishes.
/// </summary>
public class CommandTask<TCommand> : CommandTaskBase, ICommandTask<TCommand>
  where TCommand : ICommand
{
  /// <summary>
  /// Typed as object because TaskCompletionSource needs a type argument; ExecuteInternal sets null,
  /// and Task is exposed as a plain Task.
  /// </summary>
  protected readonly TaskCompletionSource<object> taskCompletionSource;

  protected CommandTask(TCommand command,
    ExecutionPriority priority,
    CancellationToken requestCancellationToken,
    CancellationToken dispatcherCancellationToken,
    TaskCompletionSource<object> taskCompletionSource
    ) : base(priority, requestCancellationToken, dispatcherCancellationToken)
  {
    this.Command = command;
    this.taskCompletionSource = taskCompletionSource;
  }

  public CommandTask(TCommand command,
    ExecutionPriority priority,
    CancellationToken requestCancellationToken,
    CancellationToken dispatcherCancellationToken
    ) : this(command, priority, requestCancellationToken, dispatcherCancellationToken, new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously))
  {

  }

  #region IBaseCommandTask<TCommand> Members

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  protected internal virtual bool TrySetResult(object result)
  {
    return this.taskCompletionSource.TrySetResult(result);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override bool TrySetCanceled(CancellationToken cancellationToken)
  {
    return this.taskCompletionSource.TrySetCanceled(cancellationToken);
  }

  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public override void TrySetException(Exception exception)
  {
    this.taskCompletionSource.TrySetException(exception);
  }

  public virtual Task Task => this.taskCompletionSource.Task;

  #endregion IBaseCommandTask<TCommand> Members

  #region ICommandTask Members

  protected override void ExecuteInternal<TContext>(ICommandBus commandBus,
    TContext context,
    CancellationToken gracefulCancellationToken,
    CancellationToken shutdownCancellationToken)
  {
    // Blocks until the handler's task finishes; null is set as the result only after that
    // succeeds.
    commandBus.Execute<TCommand, TContext>(this.Command, context, gracefulCancellationToken, shutdownCancellationToken).GetAwaiter().GetResult();
    TrySetResult(null);
  }

  #endregion ICommandTask Member


  #region ICommandTask<TCommand> Members

  public TCommand Command { get; }

  #endregion ICommandTask<TCommand> Members

  #region IPriorityItem Members

  public override ICommandTask Clone()
  {
    // Follows the same sharing rules as the result-returning Clone: shared completion source and
    // tokens, fresh cancellation sources.
    return new CommandTask<TCommand>(this.Command,
      Priority,
      requestCancellationToken,
      dispatcherCancellationToken,
       this.taskCompletionSource);
  }
  #endregion
}
