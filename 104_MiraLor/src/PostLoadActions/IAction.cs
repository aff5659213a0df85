/*
 * Cancellable asynchronous action whose Task yields a bool result.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PostLoadActions
{
    public interface IAction
    {
        Task<bool> ExcecuteAsync(CancellationToken token);
    }
}
