using System;

namespace MiraLor.EventArguments
{
    /// <summary>How far an upload or download has come, in percent.</summary>
    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(int progressPercentage)
        {
            ProgressPercentage = progressPercentage;
        }

        public int ProgressPercentage { get; }
    }
}
