/*
 * Reports a finished purchase when the response headers give an order status of Processed, passing
 * the order id header to the browser's OnRedirected.
 */
using MiraLor.PayPro;

using CefSharp;
using CefSharp.Handler;
using MiraLor.Controls.Dialogs.Login.WebLogin;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class ThankYouPageResourceHandler : ResourceRequestHandler
    {
        protected override bool OnResourceResponse(IWebBrowser chromiumWebBrowser, IBrowser browser,
            IFrame frame, IRequest request, IResponse response)
        {
            var headers = response.Headers;
            var status = headers["ppg-order-status"];
            var orderId = headers["ppg-order-id"];

            // The header must match the enum name exactly. Any other status, or a missing header,
            // which reads as null, leaves the browser untouched.
            if (status == PayProOrderStatus.Processed.ToString())
            {
                ((WebRedirectBrowser)chromiumWebBrowser).OnRedirected(orderId);
            }

            return base.OnResourceResponse(chromiumWebBrowser, browser, frame, request, response);
        }
    }
}
