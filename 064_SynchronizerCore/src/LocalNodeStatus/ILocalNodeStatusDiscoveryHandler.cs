/*
 * Disposable listener contract that starts with Listen and ends with StopListening.
 */
using System;

namespace Synchronizer.Core.LocalNodeStatus
{
    public interface ILocalNodeStatusDiscoveryHandler : IDisposable
    {
        void Listen();

        void StopListening();
    }
}
