using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the plans dialog: what opened it, the analytics flow, the discount code for the prices
    /// and which of its sign-in, onboarding, close and activate-with-key parts it shows.
    /// </summary>
    public class OfficeSuiteMultiplePlansDialogParameters : IDialogParameters
    {
        public OfficeSuiteMultiplePlansDialogParameters(string clickedBy, bool signInToEdit, GA4UserFlowData userFlowData, string discountCode,
            bool showOnboarding, bool isClosable, bool showPaywallActivate)
        {
            ClickedBy = clickedBy;
            SignInToEdit = signInToEdit;
            UserFlowData = userFlowData;
            DiscountCode = discountCode;
            ShowOnboarding = showOnboarding;
            IsClosable = isClosable;
            ShowPaywallActivate = showPaywallActivate;
        }

        public string ClickedBy { get; }

        public bool SignInToEdit { get; }

        public GA4UserFlowData UserFlowData { get; }

        public string DiscountCode { get; }

        public bool ShowOnboarding { get; }

        public bool IsClosable { get; }

        public bool ShowPaywallActivate { get; }
    }
}
