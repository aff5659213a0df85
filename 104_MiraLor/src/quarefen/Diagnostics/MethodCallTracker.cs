using System;
using System.Collections.Generic;
using QuareFen.Telemetry;

namespace QuareFen.Diagnostics
{
    /// <summary>
    /// Counts the calls of each named method of one service and tells telemetry, once a minute at
    /// most, of a method called more than ten times within that minute (a web service asked in a
    /// loop).
    /// </summary>
    public class MethodCallTracker
    {
        private const int MaxCallsPerMinute = 10;

        private readonly ITelemetry telemetry;
        private readonly Dictionary<string, (DateTime Start, int Count)> calls = new Dictionary<string, (DateTime Start, int Count)>();

        public MethodCallTracker(ITelemetry telemetry)
        {
            this.telemetry = telemetry;
        }

        public void SendTelemetryIfOverused(string methodName)
        {
            DateTime now = DateTime.UtcNow;
            int count;
            lock (calls)
            {
                count = calls.TryGetValue(methodName, out var window) && now - window.Start < TimeSpan.FromMinutes(1)
                    ? window.Count + 1
                    : 1;
                calls[methodName] = (count == 1 ? now : window.Start, count);
            }

            if (count == MaxCallsPerMinute + 1)
            {
                telemetry.SendMessage($"{methodName} called more than {MaxCallsPerMinute} times in a minute", SeverityLevel.Warning, false);
            }
        }
    }
}
