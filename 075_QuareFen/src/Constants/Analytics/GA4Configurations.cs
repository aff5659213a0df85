using System.Collections.Generic;

namespace QuareFen.Constants.Analytics
{
    /// <summary>
    /// Stand-in for the analytics service's project table: the analytics projects by product nickname and
    /// environment. The maker's project ids and secrets are not known here, so every entry is empty and
    /// the analytics client has nowhere to send (the telemetry service is not rebuilt).
    /// </summary>
    public static class GA4Configurations
    {
        private static readonly GA4Configuration None = new GA4Configuration(string.Empty, string.Empty);

        public static readonly IReadOnlyDictionary<string, IReadOnlyDictionary<EnvironmentType, GA4Configuration>> GA4ConfigurationMap =
            new Dictionary<string, IReadOnlyDictionary<EnvironmentType, GA4Configuration>>
            {
                ["quarefen"] = new Dictionary<EnvironmentType, GA4Configuration>
                {
                    [EnvironmentType.Production] = None,
                    [EnvironmentType.Test] = None,
                    [EnvironmentType.Experimental] = None,
                },
            };
    }
}
