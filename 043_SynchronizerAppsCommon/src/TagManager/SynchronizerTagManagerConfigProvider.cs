/*
 * Forms the base for the synchronizer tag manager providers, reading plan lists, a web upgrade
 * flag and link templates out of the key-value tag manager proxy. Plans are stored as numbered key
 * groups counted by maxPlans, and TryGetPlans accepts the list only when every index below that
 * count parses. The two URL helpers format a configured template with the web language code, or
 * else build a fixed default address with it. Current-date updating is switched off through the
 * base constructor argument.
 */
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Data.Xml;
using OfficeSuite.TagManager.GarnoVia.Types;

namespace Synchronizer.Apps.Common.TagManager;

public class SynchronizerTagManagerConfigProvider(
    Func<Owned<ITagManagerProxy>> createGarnoVia,
    IDispatcher dispatcher)
    : TagManagerConfigProvider(createGarnoVia, dispatcher, updateCurrentDate: false)
{
    protected bool TryGetPlans(ITagManagerProxy tagManager, out List<PlanInfo> plans)
    {
        if (tagManager.TryGetInt("maxPlans", out var maxPlans))
        {
            var result = new List<PlanInfo>();

            // With maxPlans 3, keys planLevel0 through planLevel2 and their siblings are read; if
            // planType1 is missing, the loop stops after one plan, the count check fails and the
            // method returns false.
            for (int i = 0; i < maxPlans; i++)
            {
                string levelCode = $"planLevel{i}";
                string typeCode = $"planType{i}";
                string monthlyInAppCode = $"planMonthlyInApp{i}";
                string yearlyInAppCode = $"planYearlyInApp{i}";
                string isBestValueCode = $"planIsBestValue{i}";

                // Level, type and yearly id are required; the monthly id and best-value flag are
                // optional, and their lookups go unchecked.
                if (!tagManager.TryGetInt(levelCode, out int level) || !tagManager.TryGetString(typeCode, out string type) ||
                    !tagManager.TryGetString(yearlyInAppCode, out string yearlyInApp))
                {
                    break;
                }

                tagManager.TryGetString(monthlyInAppCode, out string monthlyInApp);
                tagManager.TryGetBool(isBestValueCode, out bool isBestValue);

                PlanInfo p = new PlanInfo()
                {
                    IsBestValue = isBestValue,
                    Level = level,
                    Type = type,
                    MonthlyInApp = monthlyInApp,
                    YearlyInApp = yearlyInApp
                };

                result.Add(p);
            }

            // This rejects partial lists left by the break; a maxPlans of 0 succeeds with an empty
            // list, which makes GetFeaturedInApp's Last throw, while a negative count fails.
            if (result.Count() == maxPlans)
            {
                plans = result;
                return true;
            }
        }

        // On failure callers get null, not an empty list.
        plans = null;
        return false;
    }

    protected void TryGetWebUpgradeAvailable(ITagManagerProxy tagManager, out bool webUpgradePlanAvailable)
    {
        tagManager.TryGetBool("webUpgradePlanAvailable", out webUpgradePlanAvailable);
    }

    protected string GetTelreZoPlansUrlOrDefault()
    {
        var localizedLanguageCode = GetWebSupportedLanguageCode();

        if (GarnoVia.TryGetString("telreZoPlansUrl", out string urlFormat))
        {
            // The stored template takes the language code as argument {0}; a malformed template
            // makes string.Format throw FormatException.
            return string.Format(urlFormat, localizedLanguageCode);
        }

        // This is the fallback address when the key is absent, with the language passed as a query
        // parameter.
        return $"https://storage-vendor.example/pricing-plans?lang={localizedLanguageCode}";
    }

    protected string GetOfficeSuiteDownloadUrlOrDefault()
    {
        var localizedLanguageCode = GetWebSupportedLanguageCode();

        if (GarnoVia.TryGetString("officeSuiteDownloadUrl", out string urlFormat))
        {
            return string.Format(urlFormat, localizedLanguageCode);
        }

        // This is the fallback when no template is configured, with the language placed as a path
        // segment.
        return $"https://docs-vendor.example/{localizedLanguageCode}/download?automatic=1";
    }
}
