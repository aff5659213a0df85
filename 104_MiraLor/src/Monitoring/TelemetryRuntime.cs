/*
 * Starts and stops Sentry-backed telemetry for the process. Init configures the Sentry client from
 * the caller's parameters, the build type, the detected deployment type and the OS and process
 * bitness, then registers a Sentry telemetry sink with MsTelemetry. Shutdown first registers a
 * NullTelemetry sink and then shuts the Sentry client down. TelemetryRuntimeParameters carries the
 * application name, host and send filter as immutable values.
 */
using QuareFen.Telemetry;
using QuareFen.Telemetry.SentryIO;
using QuareFen.Windows;
using Sentry;
using System;

namespace MiraLor.Monitoring
{
    public static class TelemetryRuntime
    {
        private const string DesktopPlatform = "Desktop";
        private const string MicrosoftStorePlatform = "MicrosoftStore";
        private const string SideLoadingPlatform = "SideLoading";

        private const string X64Bit = "x64";
        private const string X86Bit = "x86";

        public static void Init(TelemetryRuntimeParameters parameters)
        {
            var buildType = AppConfiguration.BuildType;
            var deploymentType = DeploymentTypeDetector.DeploymentType;
            SentryIOTelemetry.Init(new Options()
            {
                Host = parameters.Host,
                SampleRate = 1.0f,
                ApplicationName = parameters.ApplicationName,
                Platform = deploymentType.IsMicrosoftStore() ? MicrosoftStorePlatform :
                           deploymentType.IsSideLoading() ? SideLoadingPlatform :
                           DesktopPlatform,
                OSPlatform = Environment.Is64BitOperatingSystem ? X64Bit : X86Bit,
                ProcessPlatform = Environment.Is64BitProcess ? X64Bit : X86Bit,
                SendFilter = parameters.SendFilter,
                TracesSampleRate = 0.001f,
                Environment = buildType.ToString(),
                SendPersonalInformation = true,
            });

            MsTelemetry.Register(new SentryIOTelemetry());
        }

        public static void Shutdown()
        {
            MsTelemetry.Register(new NullTelemetry());
            SentryIOTelemetry.Shutdown();
        }
    }

    public class TelemetryRuntimeParameters
    {
        public TelemetryRuntimeParameters(string applicationName,
                                          string host,
                                          Func<SentryLevel, bool> sendFilter)
        {
            ApplicationName = applicationName;
            Host = host;
            SendFilter = sendFilter;
        }

        public string ApplicationName
        {
            get;
        }

        public string Host
        {
            get;
        }

        /// <summary>
        /// Predicate over the event severity level, handed to the Sentry client as its send filter.
        /// </summary>
        public Func<SentryLevel, bool> SendFilter
        {
            get;
        }
    }
}
