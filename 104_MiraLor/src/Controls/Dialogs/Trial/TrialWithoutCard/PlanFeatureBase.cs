/*
 * Empty common base for the cells shown per plan.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public abstract class PlanFeatureBase
{
}
