/*
 * Exposes one synchronous check that returns whether a connection is present.
 */
using System.Net.NetworkInformation;

namespace Synchronizer.Drive
{
    public interface IConnectionChecker
    {
        bool IsConnected();
    }
}
