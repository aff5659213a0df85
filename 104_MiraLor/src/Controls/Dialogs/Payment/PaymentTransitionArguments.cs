/*
 * Immutable set of purchase details passed as transition arguments between dialog steps. Every
 * value is fixed by the constructor and exposed through get-only properties, with the trial end
 * date stored exactly as given.
 */
using System;
using MiraLor.Controls.Dialogs.DialogStepTransitions;

namespace MiraLor.Controls.Dialogs.Payment
{
    public class PaymentTransitionArguments : ITransitionArguments
    {
        public PaymentTransitionArguments(
            DateTime trialEndDateUtc,
            string cartEmail,
            long storageSize,
            bool supportMobileDevices,
            string purchaseProduct
            )
        {
            TrialEndDateUtc = trialEndDateUtc;
            CartEmail = cartEmail;
            StorageSize = storageSize;
            SupportMobileDevices = supportMobileDevices;
            PurchaseProduct = purchaseProduct;
        }

        public DateTime TrialEndDateUtc { get; }
        public string CartEmail { get; }
        public long StorageSize { get; }
        public bool SupportMobileDevices { get; }
        public string PurchaseProduct { get; }
    }
}
