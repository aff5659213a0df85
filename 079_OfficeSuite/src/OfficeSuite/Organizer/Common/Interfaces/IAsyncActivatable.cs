/*
 * An asynchronous activate/deactivate pair, each taking an optional cancellation token that
 * defaults to none.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Common.Interfaces;

public interface IAsyncActivatable
{
    Task ActivateAsync(CancellationToken cancellationToken = default);
    Task DeactivateAsync(CancellationToken cancellationToken = default);
}
