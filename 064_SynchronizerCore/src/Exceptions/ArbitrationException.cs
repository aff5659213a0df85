/*
 * Exception for an arbitration failure, built from a message alone.
 */
namespace Synchronizer.Core.Exceptions
{
    using System;
    public class ArbitrationException : Exception
    {
        public ArbitrationException(string message)
            : base(message)
        {
        }
    }
}
