using System;
using System.Diagnostics;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Measures the time from its creation to its disposal and writes it to the log as a debug line.
    /// </summary>
    public sealed class PerformanceMonitor : IDisposable
    {
        private readonly ILogger logger;
        private readonly string description;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public PerformanceMonitor(ILogger logger, string description)
        {
            this.logger = logger;
            this.description = description;
        }

        public void Dispose()
        {
            if (stopwatch.IsRunning)
            {
                stopwatch.Stop();
                logger.LogDebug($"{description}: {stopwatch.ElapsedMilliseconds} ms");
            }
        }
    }
}
