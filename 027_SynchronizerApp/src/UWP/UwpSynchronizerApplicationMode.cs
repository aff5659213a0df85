/*
 * Specialises the UWP application mode for this app. It hands every dependency straight to the
 * base class and changes only one thing: which of two purchases the base logic goes on to use.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia.Data;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.AppMode.Purchases;
using MiraLor.TagManager;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.WindowsStore.AppMode;
using MiraLor.WindowsStore.SubscriptionFeaturesProvider;
using OfficeSuite.TagManager.Data.Xml;

namespace SynchronizerApp.UWP;

internal class UwpSynchronizerApplicationMode : UwpApplicationMode
{
    public UwpSynchronizerApplicationMode(
        IApplicationModeSettings appModeSettings,
        IViewModeConfigurationProvider viewModeProvider,
        ITagManagerSetup tagManagerSetup,
        IPurchaseVerifier purchaseVerifier,
        IDispatcher dispatcher)
        : base(
            appModeSettings,
            viewModeProvider,
            tagManagerSetup,
            purchaseVerifier,
            dispatcher)
    {
    }
    
    /// <summary>
    /// Always returns the first argument, the Microsoft purchase, and ignores the store purchase,
    /// whatever either holds, including null.
    /// </summary>
    protected override IPurchaseInfo GetPurchaseToUse(IPurchaseInfo msPurchase, IPurchaseInfo storePurchase)
        => msPurchase;
}
