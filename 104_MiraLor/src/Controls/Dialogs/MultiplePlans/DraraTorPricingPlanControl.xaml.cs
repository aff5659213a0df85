/*
 * Pricing plan control that adds nothing to its base control's behaviour.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans;

public class DraraTorPricingPlanControl : OfficeSuitePricingPlanControl
{
}
