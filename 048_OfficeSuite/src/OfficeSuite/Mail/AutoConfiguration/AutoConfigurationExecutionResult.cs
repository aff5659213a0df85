/*
 * Immutable outcome of running one discovery source: flags for success and cancellation, plus the
 * connectable configurations found. The two-argument constructor supplies an empty list, so that
 * path never leaves ServerConfigurations null.
 */
using System.Collections.Generic;
namespace OfficeSuite.Mail.AutoConfiguration;

public class AutoConfigurationExecutionResult
{
    public AutoConfigurationExecutionResult(bool isSuccessful, bool isCancelled)
        : this(isSuccessful, isCancelled, new List<ServerConfiguration>())
    {
    }

    public AutoConfigurationExecutionResult(bool isSuccessful, bool isCancelled, IReadOnlyList<ServerConfiguration> serverConfigurations)
    {
        IsSuccessful = isSuccessful;
        IsCancelled = isCancelled;
        ServerConfigurations = serverConfigurations;
    }

    public bool IsSuccessful { get; }

    public bool IsCancelled { get; }

    public IReadOnlyList<ServerConfiguration> ServerConfigurations { get; }
}
