using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

/// <summary>
/// Starts the standalone trial and reports the outcome as a
/// <see cref="StandaloneTrialStartResult"/>.
/// </summary>
public interface IStandaloneTrialStarter
{
    /// <summary>
    /// Starts a standalone trial if it has not been consumed yet.
    /// </summary>
    Task<StandaloneTrialStartResult> StartIfNeededAsync(CancellationToken ct);

    /// <summary>
    /// Per-user trial gate. Returns <c>true</c> when the trial for this product
    /// has already been consumed.
    /// </summary>
    bool IsTrialConsumed();
}
