/*
 * Lists pricing plan names as lowercase members, so ToString yields lowercase text, with ordinal
 * values from personal=0 through ultimate=5.
 */
namespace MiraLor.Controls.Dialogs.MultiplePlans;

public enum OfficeSuitePricingPlan
{
    personal,
    family,
    home,
    standard,
    premium,
    ultimate
}
