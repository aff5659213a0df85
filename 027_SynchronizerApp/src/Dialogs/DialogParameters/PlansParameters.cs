/*
 * Immutable dialog parameters holding five TelreZoPlanInfo values: a basic plan plus budget and
 * expensive plans, each in yearly and monthly form.
 */
using QuareFen.Framework.Wpf.DialogService;
using SynchronizerApp.Upgrade.ViewModels;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class PlansParameters : IDialogParameters
    {
        /// <summary>
        /// Arguments come in the order basic, budget yearly, budget monthly, expensive yearly,
        /// expensive monthly, which differs from the property order below, so callers must match
        /// this positional order.
        /// </summary>
        public PlansParameters(
            TelreZoPlanInfo basic,
            TelreZoPlanInfo budgetYearly,
            TelreZoPlanInfo budgetMonthly,
            TelreZoPlanInfo expensiveYearly,
            TelreZoPlanInfo expensiveMonthly)
        {
            Basic = basic;
            BudgetYearly = budgetYearly;
            ExpensiveYearly = expensiveYearly;
            ExpensiveMonthly = expensiveMonthly;
            BudgetMonthly = budgetMonthly;
        }

        public TelreZoPlanInfo Basic { get; }

        public TelreZoPlanInfo BudgetYearly { get; }

        public TelreZoPlanInfo ExpensiveYearly { get; }

        public TelreZoPlanInfo ExpensiveMonthly { get; }

        public TelreZoPlanInfo BudgetMonthly { get; }
    }
}
