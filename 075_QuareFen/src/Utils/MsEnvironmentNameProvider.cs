/*
 * Supplies an environment name string that is computed on first access and cached in a static
 * field.
 */
namespace QuareFen.Utils
{
    using System;
    using System.Collections.Generic;
    using BuildType = QuareFen.Constants.Environment.BuildType;

    public static class MsEnvironmentNameProvider
    {
        private const string EnvironmentNameDebug = "Debug";

        private static string? name;

        public static string Name
        {
            get
            {
                // The check is not locked, so concurrent first reads may each build the name; they
                // all produce the same string.
                if (name == null)
                {
                    name = CreateEnvironmentName();
                }

                return name;
            }
        }

        private static string CreateEnvironmentName()
        {
            // The lookup uses BuildType.Public, so Name yields "Production".
            return environmentName[BuildType.Public];
        }

        private static Dictionary<BuildType, string> environmentName = new ()
        {
            { BuildType.Public, "Production" },
            { BuildType.PublicTests, "Test" },
            { BuildType.Trial, "Experimental" },
            { BuildType.Dev, "Experimental" },
            { BuildType.Alpha, "Experimental" },
        };
    }
}
