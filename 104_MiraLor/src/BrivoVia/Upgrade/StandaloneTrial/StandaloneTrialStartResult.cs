namespace MiraLor.BrivoVia.Upgrade.StandaloneTrial;

/// <summary>
/// Outcome of <see cref="IStandaloneTrialStarter.StartIfNeededAsync"/>.
/// </summary>
public enum StandaloneTrialStartResult
{
    /// <summary>
    /// Starter is a no-op for this invocation.
    /// </summary>
    NotStarted,

    /// <summary>Trial Start succeeded.</summary>
    Started,

    /// <summary>
    /// The currently-logged-in user had already consumed the trial for this product.
    /// </summary>
    AlreadyStartedForThisUser,

    /// <summary>
    /// The persisted trial belongs to a different user.
    /// </summary>
    AlreadyStartedForAnotherUser,
}
