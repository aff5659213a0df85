/*
 * Handles the checkout step of the PayPro payment wizard once the embedded checkout redirects.
 * Redirected receives either a numeric order id or a URL whose query carries the order result. A
 * numeric order id is saved to the backend together with the cart's in-app item and the tracking
 * GUID. For a URL, a processed order moves the wizard to the success step with the trial end,
 * email, storage and a mobile-devices flag, and any other result finishes the wizard. The GUID is
 * the same one the cart URL carried as its track parameter.
 */
using QuareFen.Logging;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Data.SavePayment;
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace MiraLor.PayPro
{
    public class PayProPaymentCheckoutViewModel : PaymentCheckoutViewModel
    {
        private readonly bool isUserLoggedIn;
        private readonly Guid guid;
        private readonly IBrivoViaService brivoViaService;
        private readonly PayProCartParams cartParams;

        public PayProPaymentCheckoutViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, string cartUrl, string redirectAddress,
            IGA4Analytics ga4Analytics, bool isUserLoggedIn, Guid guid, IBrivoViaService brivoViaService, PayProCartParams cartParams, GA4UserFlowData userFlowData, Uri loadingAnimation, IActivateKeyDialogService dialogService, string label)
            : base(stepTransition, defaultNavigateBackStep, cartUrl, redirectAddress, ga4Analytics, cartParams, userFlowData, loadingAnimation, dialogService, label)
        {
            this.isUserLoggedIn = isUserLoggedIn;
            this.guid = guid;
            this.brivoViaService = brivoViaService;
            this.cartParams = cartParams;
        }

        public override bool IsFennoVex { get; } = false;

        protected override void Redirected(string parameter)
        {
            //Checkout closed with a purchase
            if (long.TryParse(parameter, out var orderId))
            {
                // The returned task is not awaited, so Redirected returns at once. Failures are
                // only logged inside SavePayment, and this branch makes no step transition.
                this.SavePayment(orderId.ToString());
            }
            else
            {
                ShowSuccess(parameter);
            }
        }

        private void ShowSuccess(string url)
        {
            try
            {
                // Going through Uri and UriBuilder gives the query with its leading '?', which
                // ParseQueryString accepts. A malformed URL throws and finishes the wizard through
                // the outer catch.
                var uriBuilder = new UriBuilder(new Uri(url).AbsoluteUri);
                var queryParams = HttpUtility.ParseQueryString(uriBuilder.Query);
                NameValueCollection query = queryParams;
                var orderStatus = query.Get("ORDER_STATUS") ?? string.Empty;
                // The status is compared with the enum member name, so it must match "Processed"
                // exactly, including case.
                if (orderStatus == PayProOrderStatus.Processed.ToString())
                {
                    var userEmail = query.Get("CUSTOMER_EMAIL") ?? string.Empty;
                    // The trial end is read from the first order item only.
                    var trialEndDate = query.Get("ORDER_ITEMS[0][TRIAL_PERIOD_TILL]") ?? string.Empty;
                    try
                    {
                        // The expected format is month/day/year with 24-hour time. The parsed
                        // value has Unspecified kind, so DateTimeOffset treats it as local time
                        // before converting it to Unix seconds.
                        trialEndDate = new DateTimeOffset(DateTime.ParseExact(trialEndDate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture)).ToUnixTimeSeconds().ToString();
                    }
                    catch (Exception ex)
                    {
                        // A missing or malformed trial date falls back to the current time, and
                        // the success screen still appears.
                        trialEndDate = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        Log.WriteError(nameof(PaymentCheckoutViewModel), "Parse Trial End date failed with ex: {0}", ex);
                    }

                    // The mobile device count becomes a flag that is true for any count above
                    // zero.
                    var paymentTransitionArguments = new PaymentTransitionArguments(trialEndDate, userEmail, long.Parse(this.cartParams.StorageInBytes.ToString()), (this.cartParams.MobileDevices > 0));
                    stepTransition.GoToState(Consts.Name.Success, paymentTransitionArguments);
                }
                else
                {
                    // Any status other than Processed, including a missing one, closes the wizard
                    // without a success screen.
                    stepTransition.Finish();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(PayProPaymentCheckoutViewModel), "Failed to show success screen with ex: {0}", ex.Message);
                stepTransition.Finish();
            }
        }

        private async Task SavePayment(string orderId)
        {
            // Order and Track link the saved payment to the PayPro order and to the tracking GUID
            // that was sent in the cart URL.
            var paymentData = new Payment
            {
                InAppItemId = this.cartParams.InApp,
                Origin = "paypro",
                Payload = new PaymentPayload
                {
                    Order = orderId,
                    Track = this.guid.ToString()
                }
            };

            try
            {
                // The flag is fixed when this view model is created, so a user who signs in during
                // checkout still gets the anonymous call.
                if (this.isUserLoggedIn)
                {
                    await brivoViaService.Api.SavePayment(this.brivoViaService.User.Account, this.brivoViaService.User.Token, paymentData, CancellationToken.None);
                }
                else
                {
                    await brivoViaService.Api.SavePayment(paymentData, CancellationToken.None);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(PaymentCheckoutViewModel), "SavePayment call failed with ex: {0}", ex);
            }
        }
    }
}
