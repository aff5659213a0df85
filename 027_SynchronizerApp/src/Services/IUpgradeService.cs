/*
 * Upgrade availability and pricing: it loads and caches whether plans can be offered, reports
 * whether that cache is valid, and exposes personal plans and in-app statuses.
 */
using OfficeSuite.BrivoVia.Data.InApps;
using OfficeSuite.TagManager.Data.Xml;

namespace SynchronizerApp.Services;

public interface IUpgradeService
{
    bool CalculateIsUpgradeAvailable();

    Task LoadAndCacheCanOfferPricingPlans(CancellationToken ct);

    (PlanInfo PlanTree, PlanInfo UpgradePlan) GetPersonalPlans();

    Dictionary<string, InAppStatus> GetInAppStatuses();

    bool IsCanOfferUpgradeCacheValid();
}
