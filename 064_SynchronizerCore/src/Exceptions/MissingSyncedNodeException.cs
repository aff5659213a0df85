/*
 * Exception for a synced node that is missing by key or by file index. The suffix follows the
 * period with no space: key "a1" and message "x" give "Missing syncedNode with key: a1.x".
 */
using System;

namespace Synchronizer.Core.Exceptions
{
    public class MissingSyncedNodeException : Exception
    {
        public MissingSyncedNodeException(string key, string message = "")
            : base("Missing syncedNode with key: " + key + "." + message)
        {
        }

        public MissingSyncedNodeException(ulong index, string message = "")
            : base($"Missing syncedNode with fileIndex: {index}.{message}")
        {
        }
    }
}
