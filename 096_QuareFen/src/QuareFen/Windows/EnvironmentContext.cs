using QuareFen.Configuration;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows
{
    /// <summary>
    /// Reads the environment from the test configuration's "UpdateChannel" value, as the update and
    /// app URI providers do; without one it is Production.
    /// </summary>
    public class EnvironmentContext : IEnvironmentContext
    {
        private readonly ITestConfiguration testConfiguration;

        public EnvironmentContext(ITestConfiguration testConfiguration)
        {
            this.testConfiguration = testConfiguration;
        }

        public EnvironmentType GetEnvironment() => testConfiguration.GetEnvironmenTypeOrDefault("UpdateChannel");
    }
}
