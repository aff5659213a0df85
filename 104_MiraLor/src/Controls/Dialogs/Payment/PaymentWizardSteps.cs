/*
 * Step identifiers that CreateStepViewModel switches on; any other string makes it throw.
 */
namespace MiraLor.Controls.Dialogs.Payment
{
    public class PaymentWizardSteps
    {
        public const string Checkout = "Checkout";
        public const string Success = "Success";
        public const string ActiveSubscription = "ActiveSubscription";
        public const string WebCheckout = "WebCheckout";
    }
}
