namespace System.Threading.Tasks
{
    /// <summary>
    /// The non-generic TaskCompletionSource of later frameworks, which net48 lacks: a task that
    /// completes without a result, on a TaskCompletionSource of object.
    /// </summary>
    public class TaskCompletionSource
    {
        private readonly TaskCompletionSource<object> source;

        public TaskCompletionSource()
        {
            source = new TaskCompletionSource<object>();
        }

        public TaskCompletionSource(TaskCreationOptions creationOptions)
        {
            source = new TaskCompletionSource<object>(creationOptions);
        }

        public Task Task => source.Task;

        public void SetResult() => source.SetResult(null);

        public bool TrySetResult() => source.TrySetResult(null);

        public void SetCanceled() => source.SetCanceled();

        public void SetException(Exception exception) => source.SetException(exception);
    }
}
