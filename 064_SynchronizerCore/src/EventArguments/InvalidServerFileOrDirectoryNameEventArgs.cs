/*
 * Event data listing the server file or directory names that were found invalid, stored as given.
 */
using System;
using System.Collections.Generic;

namespace Synchronizer.Core.EventArguments
{
    public class InvalidServerFileOrDirectoryNameEventArgs : EventArgs
    {
        public InvalidServerFileOrDirectoryNameEventArgs(IEnumerable<string> names)
        {
            this.Names = names;
        }

        public IEnumerable<string> Names { get; }
    }
}
