/*
 * Supplies premium feature view models as a sequence through a single GetFeatures call.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.GoPremium.Features
{
    public interface IGeneralPremiumFeatures
    {
        IEnumerable<FeatureViewModel> GetFeatures();
    }
}
