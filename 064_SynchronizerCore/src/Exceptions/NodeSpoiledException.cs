/*
 * Exception for a spoiled node, with an optional inner cause. IsSynchronizationSafeException
 * returns true for it.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    public class NodeSpoiledException : Exception
    {
        public NodeSpoiledException(string message)
            : base(message)
        {
        }

        public NodeSpoiledException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
