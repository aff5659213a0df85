/*
 * Plan choices: Basic, plus Budget and Expensive tiers, each yearly or monthly.
 */
namespace SynchronizerApp.Upgrade.ViewModels;

public enum TelreZoPlan
{
    Basic,

    BudgetYearly,

    BudgetMonthly,

    ExpensiveYearly,

    ExpensiveMonthly
}
