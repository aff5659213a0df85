using System;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.BrivoVia;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.Utils.Analytics;

namespace MiraLor.BrivoVia.Upgrade;

/// <summary>
/// Takes a chosen plan to checkout: opens the payment dialog for the cart and, once it closes,
/// reads the account's purchase again. Any failure is logged and sent to telemetry, never rethrown.
/// </summary>
public class CartUpgrade
{
    private readonly IPaymentDialogService paymentDialogService;
    private readonly IBrivoViaService brivoViaService;

    public CartUpgrade(IPaymentDialogService paymentDialogService, IBrivoViaService brivoViaService)
    {
        this.paymentDialogService = paymentDialogService;
        this.brivoViaService = brivoViaService;
    }

    public Task Upgrade(CartParams cartParams, GA4UserFlowData userFlowData, WindowStartupLocation cartWindowStartupLocation)
    {
        return Upgrade(cartParams, userFlowData, null, cartWindowStartupLocation);
    }

    /// <summary>
    /// The close action runs only when checkout was closed before it finished; the payment dialog
    /// then tells whether a fallback offer exists for the cart, and that offer is shown next.
    /// </summary>
    public async Task Upgrade(CartParams cartParams, GA4UserFlowData userFlowData, Func<Task> closeAction = null,
        WindowStartupLocation cartWindowStartupLocation = WindowStartupLocation.CenterOwner)
    {
        try
        {
            IDialogResult dialogResult = null;
            // Modal: the callback has run when this returns.
            paymentDialogService.ShowPaymentDialog(new PaymentDialogParameters(cartParams, userFlowData),
                result => dialogResult = result, cartWindowStartupLocation);

            if (dialogResult is PaymentDialogResult closedResult)
            {
                if (closeAction != null)
                {
                    await closeAction();
                }

                if (closedResult.IsPromoAvailable)
                {
                    await paymentDialogService.ShowFallbackPaymentDialog(userFlowData);
                }
            }

            await brivoViaService.RefreshPurchase();
        }
        catch (Exception ex)
        {
            Log.WriteError(nameof(CartUpgrade), "Failed to upgrade with Cart: {0}", ex);
            MsTelemetry.Instance.SendException(ex);
        }
    }
}
