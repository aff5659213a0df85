/*
 * EventArgs payload holding the last exception from an exhausted retry loop, for handlers to
 * inspect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Synchronizer.Core.EventArguments
{
    public class RetryLimitExceededEventArgs : EventArgs
    {
        public RetryLimitExceededEventArgs(Exception lastError)
        {
            LastError = lastError;
        }

        public Exception LastError { get; }
    }
}
