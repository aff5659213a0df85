using System;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;

namespace MiraLor.DialogServices
{
    public interface IPaymentDialogService
    {
        /// <summary>
        /// The callback is optional; the window is centred on its owner unless told otherwise.
        /// </summary>
        void ShowPaymentDialog(
            IDialogParameters parameters,
            Action<IDialogResult> closeCallback = null,
            WindowStartupLocation windowStartupLocation = WindowStartupLocation.CenterOwner);

        /// <summary>
        /// Shows a narrow Retail-only paywall - empty window whose SwitchPaywallVariant activates the first instant-pass candidate
        /// sku, and closes on completion or dismissal. Falls back to the regular payment dialog with a console error if no candidate
        /// exists. Used by the partner EditProtection banderol.
        /// </summary>
        Task ShowFallbackPaymentDialog(GA4UserFlowData userFlowData);
    }
}
