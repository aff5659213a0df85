/*
 * Exception signalling that another sync was requested. Its four constructors follow the standard
 * exception pattern, including the protected one that restores it from SerializationInfo. Unlike
 * AnotherSyncRunningException, this class carries no Serializable attribute.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    using System.Runtime.Serialization;

    public class AnotherSyncRequestedException : Exception
    {
        public AnotherSyncRequestedException()
        {
        }

        public AnotherSyncRequestedException(string message)
            : base(message)
        {
        }

        public AnotherSyncRequestedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AnotherSyncRequestedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
