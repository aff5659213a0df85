// Stand-in for the CSharpAnalytics measurement client (an outside analytics service, not rebuilt): only the members that
// 104's GoogleAnalytics calls. It keeps the started configuration and the custom dimensions set, and sends nothing.
using System;
using System.Collections.Generic;

namespace CSharpAnalytics
{
    /// <summary>The analytics property, application name and version that a measurement session reports under.</summary>
    public class MeasurementConfiguration
    {
        public MeasurementConfiguration(string accountId, string applicationName, string applicationVersion)
        {
            AccountId = accountId;
            ApplicationName = applicationName;
            ApplicationVersion = applicationVersion;
        }

        public string AccountId { get; }

        public string ApplicationName { get; }

        public string ApplicationVersion { get; }
    }

    /// <summary>The client that events are tracked through; custom dimensions set on it travel with the next event.</summary>
    public class MeasurementAnalyticsClient
    {
        private readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();

        public void SetCustomDimension(Enum index, string value) => customDimensions[Convert.ToInt32(index)] = value;

        /// <summary>Takes the event and its dimensions; no analytics service is reached, so it is not sent.</summary>
        public void TrackEvent(string action, string category, string label = null, int? value = null, bool nonInteraction = false)
        {
            customDimensions.Clear();
        }
    }

    /// <summary>A measurement session of a WPF application.</summary>
    public class WpfAutoMeasurement
    {
        public WpfAutoMeasurement(string sessionStorageName, string queueStorageName)
        {
        }

        public MeasurementConfiguration Configuration { get; private set; }

        public string ClientId { get; private set; }

        public MeasurementAnalyticsClient Client { get; } = new MeasurementAnalyticsClient();

        public void Start(MeasurementConfiguration configuration, string clientId = null)
        {
            Configuration = configuration;
            ClientId = clientId ?? Guid.NewGuid().ToString();
        }
    }
}
