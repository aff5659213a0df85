using System.Threading.Tasks;

namespace MiraLor.LockedFeatures;

/// <summary>
/// What a locked-feature dialog ended with: whether it was shown, whether the user may go on,
/// and the upgrade that the dialog started (a completed task when none).
/// </summary>
public class LockedFeatureDialogResult
{
    public LockedFeatureDialogResult(bool isDisplayed, bool @continue, Task upgradeFlow = null)
    {
        IsDisplayed = isDisplayed;
        Continue = @continue;
        UpgradeFlow = upgradeFlow ?? Task.CompletedTask;
    }

    public bool IsDisplayed { get; }

    public bool Continue { get; }

    public Task UpgradeFlow { get; }
}
