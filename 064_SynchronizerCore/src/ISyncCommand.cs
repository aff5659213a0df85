/*
 * Contract for one asynchronous sync step run against a shared commands context.
 */
using System.Threading;
using System.Threading.Tasks;

using Synchronizer.Core.Data;

namespace Synchronizer.Core
{
    public interface ISyncCommand
    {
        Task ExecuteAsync(CommandsContext context, CancellationToken cancellationToken);
    }
}
