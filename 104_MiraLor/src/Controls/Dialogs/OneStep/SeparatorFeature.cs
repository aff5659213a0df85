/*
 * Defines the separator cell, and the separator row that GetPlanFeatures maps to it; the row is
 * free and has an empty description and no keys.
 */
using System.Linq;
using MiraLor.Controls.Dialogs.GoPremium.Features;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public class SeparatorFeature : FeatureSupport
    {
    }

    public class SeparatorFeatureViewModel : MiraLor.Controls.Dialogs.GoPremium.Features.FeatureViewModel
    {
        public SeparatorFeatureViewModel() : base(string.Empty, true, Enumerable.Empty<string>(), OneStepFeatureType.Separator)
        {
        }
    }
}
