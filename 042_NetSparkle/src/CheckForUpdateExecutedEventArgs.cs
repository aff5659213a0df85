using System;

namespace NetSparkle
{
    /// <summary>
    /// Raised after each look at the update feed, found or not: when it was made.
    /// </summary>
    public class CheckForUpdateExecutedEventArgs : EventArgs
    {
        public CheckForUpdateExecutedEventArgs(DateTime dateTimeUtc)
        {
            DateTimeUtc = dateTimeUtc;
        }

        public DateTime DateTimeUtc { get; }
    }
}
