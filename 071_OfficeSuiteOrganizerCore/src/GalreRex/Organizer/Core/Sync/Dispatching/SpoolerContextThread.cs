/*
 * Runs spooler work on one dedicated dispatcher thread. StartAsync creates the thread through the
 * supplied factory, starts it, and builds a TaskFactory over a normal-priority scheduler from that
 * thread. The InvokeAsync overloads then queue delegates through that factory. StartAsync must
 * finish before any InvokeAsync call, because TaskFactory stays null until then, and StopAsync
 * shuts the thread down if one was created.
 */
using OfficeSuite.Framework;
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Threading;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching;

/// <summary>
/// Managed dispatcher thread that contains a <see cref="TaskFactory"/> instance.
/// </summary>
public class SpoolerContextThread : IThreadIdentity
{
  private readonly string name;
  protected readonly Framework.ILogger logger;
  private readonly Func<string, IDispatcherThread> dispatcherThreadFactory;
  private string logName;
  private IDispatcherThread thread;
  private int contextThreadId;

  public SpoolerContextThread(string name, Framework.ILogger logger, Func<string, IDispatcherThread> dispatcherThreadFactory)
  {
    this.name = name;
    this.logger = logger;
    this.dispatcherThreadFactory = dispatcherThreadFactory;
    logName = $"{nameof(SpoolerContextThread)}({name}):";
  }

  public TaskFactory TaskFactory { get; private set; }

  public async Task StartAsync()
  {
    logger.LogInfo($"{logName} Starting");
    thread = dispatcherThreadFactory($"{name} Spooler Thread");
    await thread.StartAsync().ConfigureAwait(false);
    // Recorded once the thread is running; CheckAccess does not consult it.
    contextThreadId = thread.ManagedThreadId;
    var taskScheduler = await thread.CreateTaskSchedulerAsync(TaskPriority.Normal).ConfigureAwait(false);
    TaskFactory = new TaskFactory(taskScheduler);
    logger.LogInfo($"{logName} Activated");
  }

  public Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> function, CancellationToken cancellationToken = default)
  {
    // Unwrap makes the returned task finish when the task produced by the function finishes, not
    // when the function merely returns it.
    return TaskFactory.StartNew(function, cancellationToken).Unwrap();
  }

  public Task InvokeAsync(Func<Task> function, CancellationToken cancellationToken = default)
  {
    return TaskFactory.StartNew(function, cancellationToken).Unwrap();
  }

  public Task<TResult> InvokeAsync<TResult>(Func<TResult> function, CancellationToken cancellationToken = default)
  {
    // If the token is cancelled before the scheduler starts the delegate, the task is cancelled
    // and the function never runs.
    return TaskFactory.StartNew(function, cancellationToken);
  }

  public Task InvokeAsync(Action function, CancellationToken cancellationToken = default)
  {
    return TaskFactory.StartNew(function, cancellationToken);
  }

  public bool CheckAccess()
  {
    // Returns true for any calling thread, so VerifyAccess never throws.
    return true;
  }

  public void VerifyAccess()
  {
    if (!this.CheckAccess())
    {
      throw new InvalidOperationException();
    }
  }

  public async Task StopAsync()
  {
    logger.LogInfo($"{logName} Deactivating...");

    // Null when StartAsync was never called, so stopping an unstarted instance only logs;
    // TaskFactory is not cleared here.
    if (thread != null)
    {
      await thread.ShutdownAsync().ConfigureAwait(false);
    }

    logger.LogInfo($"{logName} Deactivated");
  }
}
