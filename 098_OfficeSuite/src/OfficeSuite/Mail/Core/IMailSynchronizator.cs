using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// Runs one synchronization pass of a mail account with its server.
/// </summary>
public interface IMailSynchronizator
{
    Task SynchronizeAsync(CancellationToken cancellationToken = default);
}
