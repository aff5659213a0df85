/*
 * Exception for a failed sync command, built from a message alone.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    public class SyncCommandException : Exception
    {
        public SyncCommandException(string message)
            : base(message)
        {
        }
    }
}
