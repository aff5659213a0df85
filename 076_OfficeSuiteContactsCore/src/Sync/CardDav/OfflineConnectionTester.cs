/*
 * Implements the stateless connection tester contract, but both Connect and ConnectAsync throw
 * NotImplementedException on every call.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Contacts.Core.Sync.CardDav
{
    internal class OfflineConnectionTester : IStatelessConnectionTester
    {
        public void Connect(CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }

        public Task ConnectAsync(CancellationToken cancellationToken)
        {
            throw new System.NotImplementedException();
        }
    }
}
