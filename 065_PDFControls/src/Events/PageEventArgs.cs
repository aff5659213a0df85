/*
 * Reports the outcome for one page; a non-null Exception marks the page as faulted.
 */
using System;

namespace PDF.Controls.Events;

public class PageEventArgs : EventArgs
{
    public int PageNumber;
    public Exception? Exception;
    
    public PageEventArgs(int pageNumber, Exception? exception)
    {
        PageNumber = pageNumber;
        Exception = exception;
    }

    public bool IsFaulted { get => Exception != null; }
}
