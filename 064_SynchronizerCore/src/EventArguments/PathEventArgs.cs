/*
 * Event data carrying a single path string, stored as given.
 */
using System;

namespace Synchronizer.Core.EventArguments
{
    public class PathEventArgs : EventArgs
    {
        public PathEventArgs(string path)
        {
            this.Path = path;
        }

        public string Path { get; }
    }
}
