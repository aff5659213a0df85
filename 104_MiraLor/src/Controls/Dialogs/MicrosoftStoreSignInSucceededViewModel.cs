/*
 * A dialog view model that passes all four constructor dependencies straight to
 * AccountCreatedViewModel and changes nothing but the identifier it reports.
 */
using MiraLor.Partners;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs
{
    public class MicrosoftStoreSignInSucceededViewModel : AccountCreatedViewModel
    {
        public MicrosoftStoreSignInSucceededViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IPartnerProvider partnerProvider, IBrivoViaService brivoVia) : base(stepTransition, defaultNavigateBackStep, partnerProvider, brivoVia)
        {
        }

        /// <summary>
        /// This override is this subclass's only behavioural difference from its base.
        /// </summary>
        public override string Id
        {
            get
            {
                return "UwpSignInSucceeded";
            }
        }
    }
}
