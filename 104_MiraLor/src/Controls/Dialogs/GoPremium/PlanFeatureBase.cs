/*
 * Empty abstract base for the items in the plan columns; it declares no members.
 */
namespace MiraLor.Controls.Dialogs.GoPremium
{
    public abstract class PlanFeatureBase
    {
        protected PlanFeatureBase()
        {
        }
    }
}
