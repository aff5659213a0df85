using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Constants;

namespace QuareFen.Configuration
{
    /// <summary>
    /// Provides conveniently-typed access to configuration values from the install configuration metadata file.
    /// </summary>
    public static class TestConfigurationExtensions
    {
        /// <summary>
        /// The name of the element containing the values relevant to <see cref="AutomationTestModeConfiguration"/>.
        /// </summary>
        private const string AutomationTestModeElementName = "AutomationTestMode";

        /// <summary>
        /// The name of the element containing the values relevant to the <see cref="TagManagerOverrideValuesConverter"/>.
        /// </summary>
        private const string TagManagerOverrideValuesElementName = "TagManagerOverrideValues";

        /// <summary>
        /// Mappings of <see cref="EnvironmentType"/>, by name.
        /// </summary>
        private static readonly Dictionary<string, EnvironmentType> environmentStringToEnvironmentType = new(StringComparer.OrdinalIgnoreCase)
        {
            { "Production", EnvironmentType.Production },
            { "Test", EnvironmentType.Test },
            { "Experimental", EnvironmentType.Experimental },
        };

        /// <summary>
        /// Provides a converter for reading <see cref="AutomationTestModeConfiguration"/>.
        /// </summary>
        private static readonly IValueConverter<AutomationTestModeConfiguration> automationTestModeConfigurationConverter = new AutomationTestModeConfigurationConverter();

        /// <summary>
        /// Provides a converter for reading <see cref="TagManagerOverrideVariable"/>.
        /// </summary>
        private static readonly IValueConverter<IReadOnlyList<TagManagerOverrideVariable>> tagManagerOverrideValuesConverter = new TagManagerOverrideValuesConverter();

        /// <summary>
        /// The default lifetime refresh token, in minutes.
        /// </summary>
        private const int DefaultRefreshTokenInMinutes = 24 * 60;

        /// <summary>
        /// The members in this block appear as properties on any ITestConfiguration.
        /// </summary>
        extension(ITestConfiguration testConfiguration)
        {
            /// <summary>
            /// Gets the AutomationTestMode configuration, if it exists. Otherwise, returns <see cref="AutomationTestModeConfiguration.Disabled"/>.
            /// </summary>
            public AutomationTestModeConfiguration AutomationTestMode
            {
                get
                {
                    // If the section cannot be read, test automation mode is reported as off.
                    if (!testConfiguration.TryReadValue<AutomationTestModeConfiguration>(
                        key: AutomationTestModeElementName,
                        valueConverter: automationTestModeConfigurationConverter,
                        value: out var ans))
                    {
                        ans = AutomationTestModeConfiguration.Disabled;
                    }

                    return ans;
                }
            }

            /// <summary>
            /// Gets the lifetime of the refresh token, in minutes
            /// </summary>
            public int RefreshTokenInMinutes
            {
                get
                {
                    // Missing, unreadable, zero or negative values fall back to 1440 minutes,
                    // which is 24 × 60, one day.
                    if (!testConfiguration.TryReadValue<int>("RefreshTokenInMinutes", out var ans) || ans <= 0)
                    {
                        ans = DefaultRefreshTokenInMinutes;
                    }

                    return ans;
                }
            }

            /// <summary>
            /// Gets the list of Extra PDF Subscription ids of the configurations.
            /// </summary>
            public string[] SupportedPdfExtraSubscriptionIds
            {
                get
                {
                    if (!testConfiguration.TryReadValue<string>("SupportedPdfExtraSubscriptionIds", out var rawValue))
                    {
                        return [];
                    }

                    // The value is split on commas, and entries are trimmed with empty ones
                    // dropped, so " a, ,b " gives ["a", "b"]. A missing key gives an empty array.
                    return rawValue.Split(',').Select(entry => entry.Trim()).Where(entry => entry.Length > 0).ToArray();
                }
            }
        }

        /// <summary>
        /// Attempts to read the TagManagerOverrideValues configuration.
        /// </summary>
        /// <param name="testConfiguration">The <see cref="ITestConfiguration"/> to use.</param>
        /// <param name="overrideValues">The <see cref="IReadOnlyList{TagManagerOverrideVariable}"/>, or <see langword="null"/>.</param>
        public static bool TryGetTagManagerOverrideValues(this ITestConfiguration testConfiguration, out IReadOnlyList<TagManagerOverrideVariable> overrideValues)
        {
            // The element is read through the converter, which turns each child element into one
            // key/value pair.
            return testConfiguration.TryReadValue<IReadOnlyList<TagManagerOverrideVariable>>(TagManagerOverrideValuesElementName, tagManagerOverrideValuesConverter, out overrideValues);
        }

        /// <summary>
        /// Gets the <see cref="EnvironmentType"/> from the configuration values.
        /// </summary>
        /// <param name="testConfiguration">The <see cref="ITestConfiguration"/> to use.</param>
        /// <param name="keyName">The value's key name.</param>
        /// <returns>The requested value.</returns>
        public static EnvironmentType GetEnvironmenTypeOrDefault(this ITestConfiguration testConfiguration, string keyName)
        {
            // The lookup ignores case, so "test" maps to Test. A missing key or an unlisted name
            // such as "Staging" falls back to Production.
            if (testConfiguration.TryReadValue<string>(keyName, out var value)
                && environmentStringToEnvironmentType.TryGetValue(value, out var environmentType))
            {
                return environmentType;
            }

            return EnvironmentType.Production;
        }
    }
}
