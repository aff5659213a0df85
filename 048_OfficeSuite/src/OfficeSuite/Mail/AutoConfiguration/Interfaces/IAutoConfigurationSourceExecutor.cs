/*
 * Runs one discovery source for an email address, limited to the requested server types, and
 * returns its execution result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

public interface IAutoConfigurationSourceExecutor
{
    Task<AutoConfigurationExecutionResult> ExecuteAsync(IAutoConfigurationSource autoConfigurationSource, EmailAddress emailAddress, IEnumerable<ServerType> serverTypesToDiscover, CancellationToken cancellationToken);
}
