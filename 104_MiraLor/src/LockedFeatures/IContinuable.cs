namespace MiraLor.LockedFeatures;

public interface IContinuable
{
    /// <summary>
    /// Determines if the flow has been continued.
    /// </summary>
    public bool IsContinued { get; }

    /// <summary>
    /// Upgrade flow that should be executed and finished before the showing anything from the flow is allowed to start
    /// (Task.CompletedTask when there is none).
    /// </summary>
    public Task UpgradeFlow { get; }
}
