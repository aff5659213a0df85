/*
 * Contract for an asynchronous ping that callers can cancel with a token.
 */
using System.Threading.Tasks;

namespace Synchronizer.Core
{
    public interface IPinger
    {
        Task Ping(System.Threading.CancellationToken cancellationToken);
    }
}
