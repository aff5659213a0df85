/*
 * Wraps an inner exception under a message, adding no members beyond Exception.
 */
using System;

namespace Synchronizer.Drive.Exceptions
{
    public class HttpTransferException : Exception
    {
        public HttpTransferException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
