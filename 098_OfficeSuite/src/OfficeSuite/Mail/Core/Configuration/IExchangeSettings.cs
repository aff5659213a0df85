/*
 * Read-only settings that give two integer limits: one for Exchange workers and one for parallel
 * Exchange connections.
 */
namespace OfficeSuite.Mail.Core.Configuration;

public interface IExchangeSettings
{
    int MaxNumberOfExchangeWorkers { get; }
    int MaxNumberOfParallelExchangeConnections { get; }
}
