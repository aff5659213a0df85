/*
 * Exception for running out of retries, wrapping an inner exception.
 * IsSynchronizationSafeException returns true for it.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;

    public class RetryLimitExceededException : Exception
    {
        public RetryLimitExceededException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
