/*
 * Immutable dialog parameters holding two PlanInfo values, a budget and an expensive plan, plus
 * GA4 user flow data passed along with them for analytics.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.Data.Xml;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class GoPremiumParameters : IDialogParameters
    {
        public GoPremiumParameters(PlanInfo budgetPlan, PlanInfo expensivePlan, GA4UserFlowData userFlowData)
        {
            BudgetPlan = budgetPlan;
            ExpensivePlan = expensivePlan;
            UserFlowData = userFlowData;
        }

        public PlanInfo BudgetPlan { get; }

        public PlanInfo ExpensivePlan { get; }

        public GA4UserFlowData UserFlowData { get; }
    }
}
