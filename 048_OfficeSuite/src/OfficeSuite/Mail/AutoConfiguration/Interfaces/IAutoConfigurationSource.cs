/*
 * A source that asynchronously discovers candidate server configurations for an email address; it
 * may return several candidates.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration.Interfaces;

public interface IAutoConfigurationSource
{
    Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email, CancellationToken cancellationToken);
}
