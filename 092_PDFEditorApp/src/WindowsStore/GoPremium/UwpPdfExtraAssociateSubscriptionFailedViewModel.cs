/*
 * Adapts the shared subscription-association failure step for the Store wizard. It forwards the
 * step transition, the back step and the logger to the base. It also resolves the help center from
 * the global service locator during construction, so the locator must already be configured.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login.AssociateSubscription;
using MiraLor.OfficeSuiteUrl;
using QuareFen.Core.Contracts.Interfaces;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public class UwpPdfExtraAssociateSubscriptionFailedViewModel : AssociateSubscriptionFailedViewModel
    {
        public UwpPdfExtraAssociateSubscriptionFailedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IOfficeSuiteUrlBuilder officeUrlBuilder, ILogger logger, string language)
            : base(stepTransition, defaultNavigateBackStep, logger, CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Help.HelpCenter>())
        {
        }
    }
}
