/*
 * Bridges a callback-driven library progress tracker to a Task. Execute creates a fresh completion
 * source, runs the action that starts the library operation, and returns a task that Finish or
 * Cancel settles later. The reporting callbacks return false once the task is canceled, which is
 * how cancellation reaches the library. Execute must run before members that read the source,
 * since nothing else creates it.
 */
using System.Threading.Tasks;
using ExcelLibInterop;

namespace Spreadsheet;

public class LibAsyncProgressTrackerBase : AsyncProgressTracker
{
    private TaskCompletionSource<bool> source;

    public Task<bool> Execute(System.Action action)
    {
        source = new TaskCompletionSource<bool>();

        action();

        return source.Task;
    }

    public bool IsCanceled => source.Task.IsCanceled;

    public bool IsCompleted => source.Task.IsCompleted;

    /// <summary>
    /// The library is told to cancel before the task is; waiting on a canceled task throws
    /// AggregateException, which is swallowed.
    /// </summary>
    public void Cancel()
    {
        if (!source.Task.IsCompleted)
        {
            try
            {
                ExcelLib.SetOperationCancelled();
                source.SetCanceled();
                source.Task.Wait();
            }
            catch (System.AggregateException)
            {
            }

            OnFinished();
        }
    }

    public override bool Detail(string value)
    {
        return !source.Task.IsCanceled;
    }

    /// <summary>
    /// Settles the task only if Cancel has not already done so, and always returns true.
    /// </summary>
    public override bool Finish(bool succeeded)
    {
        if (!source.Task.IsCompleted)
        {
            source.SetResult(succeeded);
        }

        OnFinished();

        return true;
    }

    public override bool Start(AsyncOperationType operation)
    {
        return !source.Task.IsCanceled;
    }

    public override void Track(uint value)
    {

    }

    public override bool Increase(uint value)
    {
        return !source.Task.IsCanceled;
    }

    public override bool Track()
    {
        return !source.Task.IsCanceled;
    }

    public override bool Track(double value)
    {
        return !source.Task.IsCanceled;
    }

    protected virtual void OnFinished()
    {
    }
}
