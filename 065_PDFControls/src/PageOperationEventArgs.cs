/*
 * Reports the outcome of an operation on a page presentation. IsFaulted is true exactly when
 * Exception is not null, and since both fields are public, a handler can change that result.
 */
using System;

namespace PDF.Controls
{
    public class PageOperationEventArgs : EventArgs
    {
        public PagePresentation         Presentation;
        public Exception                Exception;

        public PageOperationEventArgs(PagePresentation presentation, Exception exception)
        {
            Presentation = presentation;
            Exception = exception;
        }

        public bool IsFaulted
        {
            get { return Exception != null; }
        }
    }
}
