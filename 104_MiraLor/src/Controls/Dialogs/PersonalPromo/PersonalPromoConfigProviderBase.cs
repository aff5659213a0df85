/*
 * Base for promo config providers: subclasses implement Provide, and GetCorrespondingConfig picks
 * the config whose promotional days contain the number of days since the stored startup date.
 */
using MiraLor.FirstStartup;
using OfficeSuite.TagManager.PersonalPromo;
using System;
using System.Linq;

namespace MiraLor.Controls.Dialogs.PersonalPromo
{
    public abstract class PersonalPromoConfigProviderBase : IPersonalPromoConfigProvider
    {
        public abstract PersonalPromoConfiguration Provide();

        protected PersonalPromoConfiguration GetCorrespondingConfig(PersonalPromoConfiguration[] personalPromoConfigs, PersonalPromoConfiguration defaultConfig)
        {
            var startupDateStore = new StartupDateRegistryStore();

            if (startupDateStore.TryReadStartupDate(out DateTime startupDate))
            {
                // Counts whole days only, so 1 day 23 hours gives 1.
                var daysCountFromFirstStartup = (DateTime.UtcNow - startupDate).Days;
                var correspondingConfigs =
                    personalPromoConfigs.Where(config => config?.PromotionalDays?.Contains(daysCountFromFirstStartup) ?? false);

                // Zero matches or several matches both fall through to the default, as does an
                // unreadable startup date.
                if (correspondingConfigs.Count() == 1)
                {
                    return correspondingConfigs.First();
                }
            }

            return defaultConfig;
        }
    }
}
