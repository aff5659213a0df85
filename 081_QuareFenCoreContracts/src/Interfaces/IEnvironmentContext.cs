using QuareFen.Constants;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The back-end environment that the program talks to.
    /// </summary>
    public interface IEnvironmentContext
    {
        EnvironmentType GetEnvironment();
    }
}
