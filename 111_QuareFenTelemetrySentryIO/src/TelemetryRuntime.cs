using System;
using System.Collections.Generic;
using Sentry;

namespace QuareFen.Telemetry.SentryIO
{
    /// <summary>
    /// The telemetry of one program for as long as it lives: <see cref="Init"/> starts Sentry with
    /// the parameters' service name, host and environment (and the tags of their data provider),
    /// <see cref="Dispose"/> stops it.
    /// </summary>
    public class TelemetryRuntime : IDisposable
    {
        private readonly TelemetryRuntimeParameters parameters;

        public TelemetryRuntime(TelemetryRuntimeParameters parameters)
        {
            this.parameters = parameters;
        }

        public void Init()
        {
            SentryIOTelemetry.Init(new Options
            {
                Host = parameters.Host,
                Environment = parameters.Environment,
                ApplicationName = parameters.ServiceName,
                SampleRate = 1.0f,
                SendFilter = parameters.ShouldSendExceptions,
            });

            IReadOnlyDictionary<string, string> tags = parameters.SentryDataProvider?.GetAdditionalTags();
            if (tags != null && tags.Count > 0)
            {
                SentrySdk.ConfigureScope(scope =>
                {
                    foreach (var tag in tags)
                        scope.SetTag(tag.Key, tag.Value);
                });
            }
        }

        public void Dispose()
        {
            SentryIOTelemetry.Shutdown();
        }
    }

    public class TelemetryRuntimeParameters
    {
        public TelemetryRuntimeParameters(string serviceName, string host, string environment, Func<SentryLevel, bool> shouldSendExceptions)
        {
            ServiceName = serviceName;
            Host = host;
            Environment = environment;
            ShouldSendExceptions = shouldSendExceptions;
        }

        public string ServiceName { get; }

        public string Host { get; }

        public string Environment { get; }

        /// <summary>
        /// Decides for each Sentry level whether events at that level are sent.
        /// </summary>
        public Func<SentryLevel, bool> ShouldSendExceptions { get; }

        /// <summary>
        /// Tags added to every event; none when null.
        /// </summary>
        public ISentryDataProvider SentryDataProvider { get; set; }

        /// <summary>
        /// The program's handler for release-health session updates. The Sentry client here tracks
        /// no sessions, so it is kept and not called.
        /// </summary>
        public Action<SessionUpdate> SessionSent { get; set; }
    }
}
