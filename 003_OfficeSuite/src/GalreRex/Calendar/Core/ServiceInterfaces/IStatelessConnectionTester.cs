/*
 * Declares a single connection attempt that the given token can cancel.
 */
using System.Threading;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IStatelessConnectionTester
    {
        void Connect(CancellationToken cancellationToken);
    }
}
