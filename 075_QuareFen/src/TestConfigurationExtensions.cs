using QuareFen.Constants;
using System;
using System.Collections.Generic;
using QuareFen.Configuration;

namespace QuareFen;

public static class TestConfigurationExtensions
{
    /// <summary>
    /// Lookup ignores case, so "production", "TEST" and "Experimental" all match; any other text is
    /// treated as unknown.
    /// </summary>
    private static readonly Dictionary<string, EnvironmentType> environmentStringToEnvironmentType =
        new(StringComparer.OrdinalIgnoreCase)
        {
            { "Production", EnvironmentType.Production },
            { "Test", EnvironmentType.Test },
            { "Experimental", EnvironmentType.Experimental }
        };

    public static EnvironmentType GetEnvironmenTypeOrDefault(this ITestConfiguration testConfiguration, string keyName)
    {
        if (testConfiguration.TryReadValue<string>(keyName, out var environmentString) &&
            environmentStringToEnvironmentType.TryGetValue(environmentString, out var environment))
        {
            return environment;
        }

        // A missing key or unknown text yields the enum's default value rather than throwing.
        return default;
    }
}
