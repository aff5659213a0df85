using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// How the payment dialog closed without a purchase: whether a fallback promotion may be offered
    /// for the abandoned cart.
    /// </summary>
    public class PaymentDialogResult : IDialogResult
    {
        public PaymentDialogResult(bool isPromoAvailable)
        {
            IsPromoAvailable = isPromoAvailable;
        }

        public bool IsPromoAvailable { get; }
    }
}
