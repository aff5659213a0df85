/*
 * Chooses the personal promo configuration whose promotional days include the days since first
 * startup, as read from registries, or else returns the default.
 */
using System.Linq;
using OfficeSuite.TagManager.PersonalPromo;
using MiraLor.Utils;

namespace MiraLor.TagManager.Providers;

public class PromoFilter : IPromoFilter
{
    private readonly QuarefenRegistries registries;

    public PromoFilter()
    {
        registries = new QuarefenRegistries();
    }

    public PersonalPromoConfiguration GetCorrespondingConfig(PersonalPromoConfiguration[] personalPromoConfigs, PersonalPromoConfiguration defaultConfig)
    {
        if (registries.TryGetDaysCountSinceFirstStartup(out var daysCountFromFirstStartup))
        {
            // The == true comparison skips null configs and configs without promotional days.
            var configs = personalPromoConfigs.Where(config => config?.PromotionalDays?.Contains(daysCountFromFirstStartup) == true);
            // Exactly one match is needed: if day 5 appears in two configs or in none, the default
            // is returned.
            if (configs.Count() == 1)
            {
                return configs.First();
            }
        }

        return defaultConfig;
    }
}
