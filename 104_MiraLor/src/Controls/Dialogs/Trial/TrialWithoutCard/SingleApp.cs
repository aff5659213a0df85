/*
 * App item for one module with a description key. The Synchronizer module is compared by storage
 * amount between the plans, and every other module is compared by access only.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class SingleApp(Module applicationId, string descriptionKey): AppItemBase
{
    /// <summary>
    /// The long literals keep the product out of int range: 5 × 1024³ is 5,368,709,120 bytes (5
    /// GiB), and the premium value is 53,687,091,200 bytes.
    /// </summary>
    private const long FreeStorageBytes = 5L * 1024L * 1024L * 1024L;
    private const long PremiumStorageBytes = 50L * 1024L * 1024L * 1024L;

    public Module ApplicationId { get; } = applicationId;

    public string DescriptionKey { get; } = descriptionKey;

    public override PlanFeatureBase ToFreePlanFeature()
    {
        return ApplicationId switch
        {
            Module.Synchronizer => new StorageFeature(FreeStorageBytes, false),
            _ => new AccessFeature(false)
        };
    }

    public override PlanFeatureBase ToPremiumPlanFeature()
    {
        return ApplicationId switch
        {
            Module.Synchronizer => new StorageFeature(PremiumStorageBytes, true),
            _ => new AccessFeature(true)
        };
    }
}
