/*
 * Reuses the account-created view model unchanged except for its Id, passing every constructor
 * argument straight to the base.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs
{
    public class MicrosoftStoreAccountCreatedViewModel : AccountCreatedViewModel
    {
        public MicrosoftStoreAccountCreatedViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, MiraLor.Partners.IPartnerProvider partnerProvider, QuareFen.BrivoVia.IBrivoViaService brivoVia)
            : base(stepTransition, defaultNavigateBackStep, partnerProvider, brivoVia)
        {
        }

        /// <summary>
        /// This distinct Id is what separates this view model from its base.
        /// </summary>
        public override string Id => "UwpAccountCreatedSuccessfully";
    }
}
