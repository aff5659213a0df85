/*
 * Static entry point that forwards exceptions and messages to whichever ITelemetry was registered
 * last, beginning with a NullTelemetry until Register is called.
 */
using QuareFen.Telemetry;

namespace MiraLor.Monitoring
{
    public static class Telemetry
    {
        /// <summary>
        /// Volatile so that an instance swapped in by Register on one thread is seen by callers on
        /// other threads.
        /// </summary>
        private static volatile ITelemetry instance = new NullTelemetry();

        // telemetry registered instance
        public static ITelemetry Instance
        {
            get 
            {
                return instance;    
            }
        }

        public static EventId SendException(System.Exception ex)
        {
            return instance.SendException(ex);
        }

        /// <summary>
        /// When no severity is given, the message is sent as Information.
        /// </summary>
        public static EventId SendMessage(string message, SeverityLevel severityLevel = SeverityLevel.Information)
        {
            return instance.SendMessage(message, severityLevel);
        }

        public static void Register(ITelemetry telemetry)
        {
            instance = telemetry;
        }
    }
}
