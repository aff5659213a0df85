using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Logging;
using QuareFen.Telemetry;

namespace MiraLor.Automation
{
    // Serves the additional sentry tags read from config.
    public class ConfigSentryDataProvider : ISentryDataProvider
    {
        private const string LogTag = nameof(ConfigSentryDataProvider);

        // Read lazily so the provider can be registered before AppConfiguration is
        // available (tags still take effect if the config loads later, as long as
        // nothing is reported before that).
        private readonly Func<IReadOnlyDictionary<string, string>> tagsReader;

        public ConfigSentryDataProvider(Func<IReadOnlyDictionary<string, string>> tagsReader = null)
        {
            this.tagsReader = tagsReader ?? (() => AppConfiguration.SentryTagsFromConfig);
        }

        /// <summary>
        /// Copies the tags so the app can never mutate the provider's state.
        /// </summary>
        public IReadOnlyDictionary<string, string> GetAdditionalTags()
        {
            // Invoked on every call, so a later config reload is picked up without re-registering
            // the provider.
            var tags = tagsReader();

            // Null or empty input yields a new empty dictionary, never null.
            if (tags is null || tags.Count is 0)
                return new Dictionary<string, string>(0);

            var copy = tags.ToDictionary(tag => tag.Key, tag => tag.Value);

            foreach (var tag in copy)
            {
                // Whitespace-only values are still returned, only left out of the release log.
                if (!string.IsNullOrWhiteSpace(tag.Value))
                    Log.WriteRelease(LogTag, $"Sentry additional tag '{tag.Key}' = '{tag.Value}'.");
            }

            return copy;
        }
    }
}
