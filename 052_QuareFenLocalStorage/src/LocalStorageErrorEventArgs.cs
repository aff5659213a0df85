using System;
namespace QuareFen.LocalStorage;

/// <summary>
/// Event argument defining the exception that occurred.
/// </summary>
public class LocalStorageErrorEventArgs : EventArgs
{
    /// <summary>
    /// Constructor for LocalStorageErrorEventArgs
    /// </summary>
    /// <param name="exception">Exception that occurred</param>
    public LocalStorageErrorEventArgs(Exception exception)
    {
        // The exception is passed on as caught. Handlers receive the original error object.
        Exception = exception;
    }

    /// <summary>
    /// The exception that occurred
    /// </summary>
    public Exception Exception { get; }
}
