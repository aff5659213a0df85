using System;
using System.Diagnostics;

namespace QuareFen.Diagnostics
{
    /// <summary>
    /// How long this process has been running, for the start-up checkpoints.
    /// </summary>
    public static class ProcessStartupInfo
    {
        public static TimeSpan TimeSinceProcessStart
        {
            get
            {
                using var process = Process.GetCurrentProcess();
                return DateTime.Now - process.StartTime;
            }
        }
    }
}
