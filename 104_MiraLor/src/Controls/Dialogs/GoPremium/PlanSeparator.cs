/*
 * Plan-column separator that carries one read-only flag, set at construction.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    public class PlanSeparator : PlanFeatureBase
    {
        public PlanSeparator(bool partOfPremium)
        {
            PartOfPremium = partOfPremium;
        }

        public bool PartOfPremium { get; }
    }
}
