/*
 * Builds the PayPro payment wizard, which starts at the checkout step and can move to a success
 * step. The constructor reads the user's alias and login state from the backend service once for
 * the base dialog. It also stores the cart parameters, the service and the tracking GUID that the
 * checkout step needs. CreateStepViewModel turns a step id into its view model and passes this
 * instance as the step transition, so the checkout step can move the wizard to success or finish
 * it.
 */
using MiraLor.Account;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.Controls.Dialogs.Payment.Checkout;
using MiraLor.Controls.Dialogs.Payment.Success;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.TagManager.Providers.PurchaseNotification;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System;
using System.Web;

namespace MiraLor.PayPro
{
    public class PayProPaymentDialogViewModel : PaymentDialogViewModel
    {
        private readonly PayProCartParams cartParams;
        private readonly IBrivoViaService brivoViaService;
        private readonly Guid guid;

        public PayProPaymentDialogViewModel(string cartUrl, string redirectAddress, IManageAccount manageAccount, IDialogsService dialogService,
            PayProCartParams cartParams, GA4UserFlowData userFlowData, IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService,
            Guid guid, ISharedSettingsRepository settingsRepository, IAbandonedPurchaseConfigProvider abandonedPurchaseConfigProvider, string abTestGroup, string label = null)
            : base(cartUrl, redirectAddress, brivoViaService.User.CurrentAlias, manageAccount, dialogService, ga4Analytics, cartParams, userFlowData, brivoViaService.User.IsLogged, settingsRepository, abandonedPurchaseConfigProvider, abTestGroup, label)
        {
            this.cartParams = cartParams;
            this.brivoViaService = brivoViaService;
            this.guid = guid;

            // Runs last in the constructor, after the fields that the checkout step uses have been
            // assigned.
            InitializeFirstStep(Consts.Name.Checkout);
        }

        protected override IWizardStep CreateStepViewModel(string stepId)
        {
            IWizardStep stepViewModel = null;

            switch (stepId)
            {
                case Consts.Name.Checkout:
                    var loadingAnimation = GetAnimationUri();
                    stepViewModel = new PayProPaymentCheckoutViewModel(this, null, this.cartUrl, this.redirectAddress,
                        this.ga4Analytics, this.isUserLoggedIn, this.guid, this.brivoViaService,
                        this.cartParams, this.userFlowData, loadingAnimation, this.dialogService, this.label);
                    break;

                case Consts.Name.Success:
                    // The success step takes the user alias and login state captured at
                    // construction, plus the cart's trial availability.
                    stepViewModel = new PaymentSuccessViewModel(this, null, this.userAlias, this.manageAccount, dialogService, this.cartParams.IsTrialAvailable, isUserLoggedIn);
                    break;

                default:
                    // Any step id other than Checkout or Success throws.
                    throw new ArgumentException("Not supported Step");
            }

            return stepViewModel;
        }
    }
}
