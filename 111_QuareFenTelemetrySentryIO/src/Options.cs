using System;
using Sentry;

namespace QuareFen.Telemetry.SentryIO
{
    /// <summary>
    /// What <see cref="SentryIOTelemetry.Init"/> sets Sentry up with. An empty host leaves
    /// Sentry off, so nothing is sent.
    /// </summary>
    public class Options
    {
        public string Host { get; set; }

        public string Environment { get; set; }

        public string ApplicationName { get; set; }

        public string Platform { get; set; }

        public string OSPlatform { get; set; }

        public string ProcessPlatform { get; set; }

        public float SampleRate { get; set; }

        public double TracesSampleRate { get; set; }

        public bool SendPersonalInformation { get; set; }

        /// <summary>
        /// Decides for each level whether its events are sent; null sends every level.
        /// </summary>
        public Func<SentryLevel, bool> SendFilter { get; set; }
    }
}
