/*
 * Sends analytics events through a CSharpAnalytics WpfAutoMeasurement and mirrors each one to a
 * debug log. The constructor only creates the measurement object. Init starts it with the
 * configured account, application name and the given version, and TrackEvent then uses its Client.
 * Each event first sets its enum-keyed custom dimensions on the client, then sends the event, then
 * logs a readable summary. Every public call returns at once when analytics are disabled in the
 * config, and tracking errors are logged rather than thrown.
 */
using System;
using System.Text;
using System.Collections.Generic;
using CSharpAnalytics;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Utils.Analytics
{
    public class GoogleAnalytics
    {
        private readonly IMSAnalyticsConfig config;
        private readonly ILogger logger;
        private WpfAutoMeasurement wpfAutoMeasurement;

        public GoogleAnalytics(IMSAnalyticsConfig config, ILogger logger, string sessionStorageName, string queueStorageName)
        {
            this.wpfAutoMeasurement = new WpfAutoMeasurement(sessionStorageName, queueStorageName);
            this.config = config;
            this.logger = logger;
        }

        public void Init(string applicationVersion)
        {
            // When disabled, Start is skipped, and TrackEventCore returns early for the same flag,
            // so the client is never used.
            if (!config.AreAnalyticsEnabled)
            {
                return;
            }

            wpfAutoMeasurement.Start(new MeasurementConfiguration(config.AccountId, config.ApplicationName, applicationVersion));
        }

        public void Init(string applicationVersion, string clientId)
        {
            if (!config.AreAnalyticsEnabled)
            {
                return;
            }

            // Same as the other overload, but passes an explicit client id to Start.
            wpfAutoMeasurement.Start(new MeasurementConfiguration(config.AccountId, config.ApplicationName, applicationVersion), 
                                        clientId: clientId);
        }


        public void TrackEvent<T>(string action, string category, string label = null, IReadOnlyDictionary<T, string> custom = null, int? value = null, bool nonInteraction = false) where T : Enum
        {
            TrackEventCore<T>(action, category, label, custom, value, nonInteraction);
        }

        private void TrackEventCore<T>(string action, string category, string label = null, IReadOnlyDictionary<T, string> custom = null, int? value = null, bool nonInteraction = false) where T : Enum
        {
            if (!config.AreAnalyticsEnabled)
            {
                return;
            }

            try
            {
                // Dimensions go onto the client before TrackEvent is called for this event.
                var customStr = SetCustomDimensons(custom);
                wpfAutoMeasurement.Client.TrackEvent(action, category, label, value, nonInteraction);

                LogEvent(action, category, customStr, label, value, nonInteraction);
            }
            catch (Exception e)
            {
                // Any exception from setting dimensions, sending or logging ends up here and is
                // not rethrown.
                logger.LogError("Could not track event. Error:{0}", e);
            }
        }

        private void LogEvent(string action, string category, string customStr, string label = null, int? value = null,
            bool nonInteraction = false)
        {
            // Example: category "File", action "Open", no dimensions, no label, value 3 gives
            // "Event: File/Open  label: <no label> value: 3 nonInteraction: False", with a double
            // space where the empty dimension text sits.
            logger.LogDebug(
                $"Event: {category}/{action} {customStr} label: {(string.IsNullOrEmpty(label) ? "<no label>" : label)} value: {(value.HasValue ? value.Value.ToString() : "<no value>")} nonInteraction: {nonInteraction}");
        }

        private string SetCustomDimensons<T>(IReadOnlyDictionary<T, string> custom) where T : Enum
        {
            var customStr = string.Empty;

            if (custom != null)
            {
                StringBuilder customBuilder = new StringBuilder();

                foreach (var c in custom)
                {
                    wpfAutoMeasurement.Client.SetCustomDimension(c.Key, c.Value);

                    // The key is written with its enum ToString text.
                    customBuilder.Append(c.Key.ToString());
                    customBuilder.Append(": ");
                    customBuilder.Append(c.Value);
                    customBuilder.Append(", ");
                }

                // An empty dictionary leaves the builder empty, so the result stays an empty
                // string.
                customStr = this.FormatCustomString(customBuilder);
            }

            return customStr;
        }

        private string FormatCustomString(StringBuilder customBuilder)
        {
            string customStr = string.Empty;

            // A length over 1 means at least one "key: value, " entry was added. The trailing ", "
            // is cut, so {A: "x"} becomes "params: (A: x)".
            if (customBuilder.Length > 1)
            {
                customBuilder.Length -= 2;
                customBuilder.Insert(0, "params: (");
                customBuilder.Append(")");
                customStr = customBuilder.ToString();
            }

            return customStr;
        }
    }
}
