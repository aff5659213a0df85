using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Contacts.Core.Local;

/// <summary>
/// Synchronizer that does nothing and completes at once.
/// </summary>
public class LocalContactsSynchronizator : ISynchronizator
{
    public Task SynchronizeAsync(CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
