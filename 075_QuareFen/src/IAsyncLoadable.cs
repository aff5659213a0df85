/*
 * Declares cancellable asynchronous load contracts, one without a result and one returning T.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen;

public interface IAsyncLoadable
{
    Task LoadAsync(CancellationToken cancellationToken);
}

public interface IAsyncLoadable<T>
{
    Task<T> LoadAsync(CancellationToken cancellationToken);
}
