namespace QuareFen.LocalStorage;

public partial class KeyValueService
{
    /// <summary>
    /// Stops the background workers, which first drain what is queued and fire a pending
    /// cross-process trigger, then closes the storage.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposedValue)
        {
            return;
        }

        disposedValue = true;
        if (!disposing)
        {
            return;
        }

        EnsureInitialized();
        if (dataStoreHasChangedEvent != null)
        {
            dataStoreHasChangedEvent.Signaled -= DataStoreHasChangedEvent_Signaled;
        }

        keyChangedEventLoopCancellationTokenSource.Cancel();
        memorySyncAndRaiseEventWorkersComplete?.GetAwaiter().GetResult();
        cancellationTokenSource.Cancel();

        ownedDataStoreHasChangedEvent?.Dispose();
        dataCommands.Dispose();
        dataStorage.Dispose();
        keyChangedEventLoopCancellationTokenSource.Dispose();
        cancellationTokenSource.Dispose();
        initializationCompleted.Dispose();
    }
}
