/*
 * Plan dialogs. ShowPlansDialog is async and takes the caller plus analytics flow data. The
 * onboarding variant is synchronous and also takes flags for sign-in-to-edit, closability and
 * paywall activation.
 */
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.MultiplePlans;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices
{
    public interface IMultiplePlansDialogService
    {
        Task ShowPlansDialog(string clickedBy, GA4UserFlowData ga4UserFlowData);
        void ShowWpfOnboardingPlansDialog(string clickedBy, bool signInToEdit, bool isClosable, bool showPaywallActivate, GA4UserFlowData userFlowData);
    }
}
