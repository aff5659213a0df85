using MiraLor.Controls.Dialogs.DialogStepTransitions;
using OfficeSuite.BrivoVia.Data.SavePayment;

namespace MiraLor.Controls.Dialogs.Login.AssociateSubscription
{
    /// <summary>
    /// Hands the next step the service's answer to tying a purchase to the signed-in account.
    /// </summary>
    public class AssociationResultArguments : ITransitionArguments
    {
        public AssociationResultArguments(SavePaymentResult savePaymentResult, string alias)
        {
            SavePaymentResult = savePaymentResult;
            ProfileAlias = alias;
        }

        public SavePaymentResult SavePaymentResult { get; }

        public string ProfileAlias { get; }
    }
}
