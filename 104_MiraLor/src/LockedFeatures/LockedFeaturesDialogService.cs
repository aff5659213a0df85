/*
 * Shows the locked-feature dialog when a feature is locked and reports what the user did.
 * IFeatureLocker decides locking, ILockedFeatures supplies the view model, and
 * ILockedFeatureDialogFactory builds the window, shown modally over a chosen owner. The result
 * comes from the dialog's IContinuable data context; the async variant also awaits any upgrade the
 * user started and then asks the locker again.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using QuareFen.Logging;
using MiraLor.Utils.Analytics;

namespace MiraLor.LockedFeatures;

public class LockedFeaturesDialogService : ILockedFeatureDialogService
{
    private readonly ILockedFeatures lockedFeatures;
    private readonly IFeatureLocker featureLocker;
    private readonly ILockedFeatureDialogFactory lockedFeatureDialogFactory;

    public LockedFeaturesDialogService(
        ILockedFeatures lockedFeatures,
        IFeatureLocker featureLocker,
        ILockedFeatureDialogFactory lockedFeatureDialogFactory)
    {
        this.lockedFeatures = lockedFeatures;
        this.featureLocker = featureLocker;
        this.lockedFeatureDialogFactory = lockedFeatureDialogFactory;
    }

    public LockedFeatureDialogResult ShowLockedFeatureDialogIfNeeded(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature)
    {
        if (featureLocker.ShouldLock(featureId))
            return ShowLockedFeatureDialog(featureId, parentWindow, triggeredBy);

        // Unlocked features get the same result as an unregistered id, without any dialog being
        // created.
        return new LockedFeatureDialogResult(false, false);
    }

    public async Task<LockedFeatureDialogResult> ShowLockedFeatureDialogIfNeededAsync(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature)
    {
        var result = ShowLockedFeatureDialogIfNeeded(featureId, parentWindow, triggeredBy);

        // Nothing to wait for when no dialog appeared or the user chose to continue.
        if (!result.IsDisplayed || result.Continue)
            return result;

        try
        {
            await result.UpgradeFlow;
        }
        catch (Exception ex)
        {
            // A failed upgrade is logged, not rethrown, so the lock is still rechecked below.
            Log.WriteError(nameof(LockedFeaturesDialogService), "The upgrade started from the locked feature dialog failed.", ex);
        }

        // Continue is decided by the lock state after the upgrade: if the upgrade unlocked the
        // feature, the caller may proceed.
        return new LockedFeatureDialogResult(true, !featureLocker.ShouldLock(featureId), result.UpgradeFlow);
    }

    public LockedFeatureDialogResult ShowLockedFeatureDialog(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature)
    {
        if (lockedFeatures.TryGetFeature(featureId, out var featureViewModel))
            return ShowLockedFeatureDialog(featureViewModel, triggeredBy, parentWindow);

        return new LockedFeatureDialogResult(false, false);
    }

    protected virtual LockedFeatureDialogResult ShowLockedFeatureDialog(LockedFeatureViewModel featureViewModel,
        TriggeredBySource triggeredBy, Window parentWindow = null)
    {
        var lockedFeaturesDialog = lockedFeatureDialogFactory.Create(featureViewModel, triggeredBy);

        if (parentWindow == null)
        {
            // first try active window
            var activeWindowHandle = GetActiveWindow();
            // GetActiveWindow returns the active window attached to the calling thread, so a zero
            // handle means none of this thread's windows is active; a handle that matches no WPF
            // Window here leaves the dialog unowned.
            if (activeWindowHandle != IntPtr.Zero)
                parentWindow = Application.Current.Windows.OfType<Window>()
                    .SingleOrDefault(window => new WindowInteropHelper(window).Handle == activeWindowHandle);

            // fallback to main window (in case active window was another application)
            else
                parentWindow = Application.Current.MainWindow;
        }
        if (parentWindow != null)
            lockedFeaturesDialog.Owner = parentWindow;

        // Blocks until the dialog closes, so the data context below holds the user's final choice.
        lockedFeaturesDialog.ShowDialog();

        // A data context that is not IContinuable gives a not-continued result with no upgrade
        // flow.
        var featureDialogViewModel = lockedFeaturesDialog.DataContext as IContinuable;
        return new LockedFeatureDialogResult(true, featureDialogViewModel?.IsContinued ?? false,
            featureDialogViewModel?.UpgradeFlow ?? null);
    }

    [DllImport("user32.dll")]
    private static extern IntPtr GetActiveWindow();
}
