namespace QuareFen.Telemetry.SentryIO
{
    /// <summary>
    /// Starts and stops the one Sentry client of the process.
    /// </summary>
    public class SentryIOTelemetry
    {
        private static readonly SentryRuntime runtime = new SentryRuntime();

        public static void Init(Options options) => runtime.Init(options);

        public static void Shutdown() => runtime.Shutdown();
    }
}
