/*
 * Exception for an invalid sync state. It has the standard constructor set, including the
 * protected one that restores it from SerializationInfo and StreamingContext.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    public class InvalidSyncStateException : Exception
    {
        public InvalidSyncStateException()
        {
        }

        public InvalidSyncStateException(string message)
            : base(message)
        {
        }

        public InvalidSyncStateException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected InvalidSyncStateException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
