/*
 * Event data for a finished sync: whether it succeeded and how many files remain pending.
 */
namespace Synchronizer.Core.EventArguments;

using System;
public class SyncFinishedEventArgs : EventArgs
{
    public SyncFinishedEventArgs(bool successful, int numberOfPendingFiles)
    {
        this.Successful = successful;
        this.NumberOfPendingFiles = numberOfPendingFiles;
    }

    public bool Successful { get; }

    public int NumberOfPendingFiles { get; }
}
