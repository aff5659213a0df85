/*
 * A no-op IStandaloneTrialStarter: StartIfNeededAsync ignores the token and returns a completed
 * task.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade.Partners
{
    internal class NullStandaloneTrialStarter : IStandaloneTrialStarter
    {
        public Task StartIfNeededAsync(CancellationToken ct) => Task.CompletedTask;
    }
}
