/*
 * Contract for a sync engine that is started with a context and cancellation and reports whether
 * it is running.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Core.Synchronization
{
    public interface ISyncEngine
    {
        bool Running { get; }

        Task Start(EngineContext context, CancellationToken ct);
    }
}
