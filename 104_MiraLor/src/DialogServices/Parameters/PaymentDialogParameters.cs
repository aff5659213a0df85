using QuareFen.Framework.Wpf.DialogService;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices.Parameters
{
    /// <summary>
    /// Opens the payment dialog on one cart: what is bought and how, and the analytics flow.
    /// </summary>
    public class PaymentDialogParameters : IDialogParameters
    {
        public PaymentDialogParameters(CartParams cartParams, GA4UserFlowData userFlowData)
        {
            CartParams = cartParams;
            UserFlowData = userFlowData;
        }

        public CartParams CartParams { get; }

        public GA4UserFlowData UserFlowData { get; }
    }
}
