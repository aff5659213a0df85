using System.Threading.Tasks;
using System.Windows;
using MiraLor.Utils.Analytics;

namespace MiraLor.LockedFeatures;

/// <summary>
/// Shows the dialog of a feature that the user's plan locks, and tells the caller whether it was
/// shown and whether the user may go on with the feature.
/// </summary>
public interface ILockedFeatureDialogService
{
    LockedFeatureDialogResult ShowLockedFeatureDialogIfNeeded(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature);

    Task<LockedFeatureDialogResult> ShowLockedFeatureDialogIfNeededAsync(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature);

    LockedFeatureDialogResult ShowLockedFeatureDialog(string featureId,
        Window parentWindow = null, TriggeredBySource triggeredBy = TriggeredBySource.PremiumFeature);
}
