/*
 * Implements the stateless connection tester contract for offline use.
 */
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services;

internal class OfflineConnectionTester : IStatelessConnectionTester
{
    public Task ConnectAsync(CancellationToken cancellationToken)
    {
        // The exception is thrown synchronously, so no task is ever returned.
        throw new NotImplementedException();
    }
}
