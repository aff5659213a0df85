using System;
using System.Diagnostics;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Times the work done between its creation and its disposal, and logs how long the described
    /// work took when it took at least thresholdMilliseconds.
    /// </summary>
    public sealed class PerformanceMonitor : IDisposable
    {
        private readonly ILogger logger;
        private readonly string description;
        private readonly int thresholdMilliseconds;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public PerformanceMonitor(ILogger logger, string description, int thresholdMilliseconds = 0)
        {
            this.logger = logger;
            this.description = description;
            this.thresholdMilliseconds = thresholdMilliseconds;
        }

        public void Dispose()
        {
            if (stopwatch.IsRunning)
            {
                stopwatch.Stop();
                if (stopwatch.ElapsedMilliseconds >= thresholdMilliseconds)
                {
                    logger.LogDebug($"{description}: {stopwatch.ElapsedMilliseconds} ms");
                }
            }
        }
    }
}
