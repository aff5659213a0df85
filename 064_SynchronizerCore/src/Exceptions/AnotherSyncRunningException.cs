/*
 * Exception signalling that another sync is already running. It is marked Serializable and has the
 * standard constructors, including a protected one that rebuilds it from SerializationInfo and
 * StreamingContext.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class AnotherSyncRunningException : Exception
    {
        public AnotherSyncRunningException()
        {
        }

        public AnotherSyncRunningException(string message)
            : base(message)
        {
        }

        public AnotherSyncRunningException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AnotherSyncRunningException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
