/*
 * Read-only settings that give two integer limits: one for Graph workers and one for parallel
 * Graph connections.
 */
namespace OfficeSuite.Mail.Core.Configuration;

public interface IGraphSettings
{
    int MaxNumberOfGraphWorkers { get; }
    int MaxNumberOfParallelGraphConnections { get; }
}
