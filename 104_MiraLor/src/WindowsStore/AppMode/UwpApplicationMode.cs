using System.Collections.Generic;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.TagManager.Providers.ViewMode;
using QuareFen;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.Save;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia.Data;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.WindowsStore.AppMode
{
    /// <summary>
    /// The application mode of the store edition: keeps the account's purchase and the store's
    /// apart, as each arrives on its own, and applies the one that GetPurchaseToUse picks from the
    /// two (by default both joined).
    /// </summary>
    public class UwpApplicationMode : ApplicationMode, IStorePurchaseUpdater
    {
        private readonly PurchaseConsolidator purchaseConsolidator;
        private IPurchaseInfo msPurchase = new PurchaseInfoModel();
        private IPurchaseInfo storePurchase = new PurchaseInfoModel();
        private IEnumerable<SubscriptionResult> msSubscriptions;

        public UwpApplicationMode(
            IApplicationModeSettings appModeSettings,
            IViewModeConfigurationProvider viewModeProvider,
            ITagManagerSetup tagManagerSetup,
            IPurchaseVerifier purchaseVerifier,
            IDispatcher dispatcher)
            : base(appModeSettings, viewModeProvider, tagManagerSetup, purchaseVerifier, dispatcher, new DateTimeProvider(), new DefaultSaveConfigurationProvider())
        {
            purchaseConsolidator = new PurchaseConsolidator(purchaseVerifier);
        }

        public override void UpdateBrivoViaPurchase(IPurchaseInfo purchaseInfo, bool isUserLogged, IEnumerable<SubscriptionResult> subscriptions)
        {
            msPurchase = purchaseInfo ?? new PurchaseInfoModel();
            msSubscriptions = subscriptions;
            base.UpdateBrivoViaPurchase(GetPurchaseToUse(msPurchase, storePurchase), isUserLogged, subscriptions);
        }

        public void UpdateStorePurchase(IPurchaseInfo purchase, bool isUserLogged)
        {
            storePurchase = purchase ?? new PurchaseInfoModel();
            base.UpdateBrivoViaPurchase(GetPurchaseToUse(msPurchase, storePurchase), isUserLogged, msSubscriptions);
        }

        protected virtual IPurchaseInfo GetPurchaseToUse(IPurchaseInfo msPurchase, IPurchaseInfo storePurchase)
        {
            return purchaseConsolidator.Consolidate(msPurchase, storePurchase);
        }
    }
}
