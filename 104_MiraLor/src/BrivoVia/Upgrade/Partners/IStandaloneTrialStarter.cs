/*
 * Contract for starting a trial only when needed, with cancellation through a token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade.Partners;

public interface IStandaloneTrialStarter
{
    Task StartIfNeededAsync(CancellationToken ct);
}
