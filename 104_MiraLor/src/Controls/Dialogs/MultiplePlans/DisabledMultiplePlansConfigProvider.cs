/*
 * Supplies a multiple-plans configuration with empty lists, false for its boolean argument and an
 * empty string, whatever the remote settings say.
 */
using System.Linq;
using MiraLor.TagManager.Providers.MonetizationPlans;
using OfficeSuite.TagManager.MultiplePlans;

namespace MiraLor.Controls.Dialogs.MultiplePlans
{
    public class DisabledMultiplePlansConfigProvider : IMultiplePlansConfigProvider
    {
        public MultiplePlansConfiguration GetMultiplePlansConfig()
        {
            return new MultiplePlansConfiguration(Enumerable.Empty<string>(), false, Enumerable.Empty<string>(), string.Empty);
        }
    }
}
