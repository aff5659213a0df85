/*
 * Exception for synchronization engine failures, with a message and an optional inner exception;
 * one constructor also records whether a full cloud discovery is required.
 */
using System;

namespace Synchronizer.Core.Exceptions
{
    public class SyncEngineException : Exception
    {
        public SyncEngineException(string message) : base(message)
        {
        }

        public SyncEngineException(string message, Exception inner) : base(message, inner)
        {
        }

        public SyncEngineException(string message, Exception inner, bool fullCloudDiscoveryRequired) : base(message, inner)
        {
            FullCloudDiscoveryRequired = fullCloudDiscoveryRequired;
        }

        /// <summary>
        /// False unless the three-argument constructor receives true.
        /// </summary>
        public bool FullCloudDiscoveryRequired { get; }
    }
}
