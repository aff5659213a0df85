/*
 * EventArgs payload listing names of deleted local nodes; the sequence is stored as given, so it
 * may be lazy.
 */
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.EventArguments
{
    public class LocalNodesDeletedEventArgs : EventArgs
    {
        public LocalNodesDeletedEventArgs(IEnumerable<string> nodeNames)
        {
            NodeNames = nodeNames;
        }

        public IEnumerable<string> NodeNames { get; }
    }
}
