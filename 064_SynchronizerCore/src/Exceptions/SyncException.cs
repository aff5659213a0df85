/*
 * General sync failure exception, built from a message alone.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;

    public class SyncException : Exception
    {
        public SyncException(string message)
            : base(message)
        {
        }
    }
}
