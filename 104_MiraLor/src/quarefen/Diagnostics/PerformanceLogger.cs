using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common;
using QuareFen.Logging;

namespace QuareFen.Diagnostics
{
    /// <summary>
    /// Logs the checkpoints that AppStartupInfo recorded, one line each, off the UI thread.
    /// </summary>
    public class PerformanceLogger : IPerformanceLogger
    {
        public Task LogStartupCheckpointsAsync()
        {
            IEnumerable<KeyValuePair<string, System.TimeSpan>> checkpoints = AppStartupInfo.Checkpoints;
            return Task.Run(() =>
            {
                StringBuilder text = new StringBuilder("Startup checkpoints:");
                foreach (KeyValuePair<string, System.TimeSpan> checkpoint in checkpoints)
                {
                    text.AppendLine().Append($"{checkpoint.Value.TotalMilliseconds,10:F1} ms  {checkpoint.Key}");
                }

                Log.WriteRelease(nameof(PerformanceLogger), text.ToString());
            });
        }
    }
}
