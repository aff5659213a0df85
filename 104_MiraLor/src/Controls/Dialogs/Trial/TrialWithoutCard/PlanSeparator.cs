/*
 * Plan cell for a separator, flagged as premium or not.
 */
namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class PlanSeparator(bool partOfPremium) : PlanFeatureBase
{
    public bool PartOfPremium { get; } = partOfPremium;
}
