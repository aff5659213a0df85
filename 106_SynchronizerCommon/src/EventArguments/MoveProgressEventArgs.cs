/*
 * Immutable event data reporting move progress as a current count out of a total.
 */
using System;

namespace Synchronizer.Common.EventArguments
{
    public class MoveProgressEventArgs : EventArgs
    {
        public MoveProgressEventArgs(int current, int total)
        {
            this.Current = current;
            this.Total = total;
        }

        public int Current { get; }

        public int Total { get; }
    }
}
