/*
 * Base for the Store go-premium wizard: it holds the services its steps need and loads the three
 * purchasable plans, Premium, Ultimate and OneOff. The constructor reads the in-app tokens once
 * from the configuration provider. InitializeAddOns uses those tokens first against the backend
 * and then against the Store, and builds a plan object for each product the Store returns. The
 * plan properties and AreAddOnsLoaded raise change notifications through SetProperty, so bound
 * views update when loading ends.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.BrivoVia;
using QuareFen.BrivoVia;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using Windows.Services.Store;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.BrivoVia;
using OfficeSuite.BrivoVia.Data;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    public abstract class UwpPdfExtraGoPremiumWizardViewModelBase : WizardViewModel
    {
        protected readonly ITrialAvailability trialAvailability;
        protected readonly IGA4Analytics ga4Analytics;
        protected readonly IBrivoViaService brivoViaService;
        protected readonly UwpUpgrader upgrader;
        protected readonly IGeneralPremiumFeatures premiumFeatures;
        protected readonly ITagManagerBoolProvider tagManagerBoolProvider;
        protected readonly ILogger logger;

        private readonly IMicrosoftStore store;
        private readonly UwpInAppsConfiguration inApps;

        private UwpPdfExtraPlanInfo premium;
        private UwpPdfExtraPlanInfo ultimate;
        private UwpPdfExtraPlanInfo oneOff;
        private bool areAddonsLoaded;

        public UwpPdfExtraGoPremiumWizardViewModelBase(ILogger logger, ITrialAvailability trialAvailability, IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService, IMicrosoftStore store, IUwpInAppsConfigProvider inAppsConfigProvider, UwpUpgrader upgrader, IGeneralPremiumFeatures premiumFeatures, ITagManagerBoolProvider tagManagerBoolProvider)
        {
            this.brivoViaService = brivoViaService;
            this.store = store;
            this.logger = logger;
            this.trialAvailability = trialAvailability;
            this.ga4Analytics = ga4Analytics;
            this.upgrader = upgrader;
            this.premiumFeatures = premiumFeatures;
            this.tagManagerBoolProvider = tagManagerBoolProvider;

            // The in-app configuration is read only here, so later changes in the provider are not
            // seen by this wizard.
            inApps = inAppsConfigProvider.GetUwpInAppsConfig();
        }

        public UwpPdfExtraPlanInfo Premium
        {
            get => premium;
            private set => SetProperty(ref premium, value);
        }

        public UwpPdfExtraPlanInfo Ultimate
        {
            get => ultimate;
            private set => SetProperty(ref ultimate, value);
        }

        public UwpPdfExtraPlanInfo OneOff
        {
            get => oneOff;
            private set => SetProperty(ref oneOff, value);
        }

        public bool AreAddOnsLoaded
        {
            get => areAddonsLoaded;
            private set => SetProperty(ref areAddonsLoaded, value);
        }

        protected async Task InitializeAddOns()
        {
            // The flag is cleared first so that a reload shows the loading state again. If any
            // awaited call below throws, it stays false.
            AreAddOnsLoaded = false;

            var premiumInAppTask = brivoViaService.Api.GetFeaturesInapp(inApps.PremiumInApp, CancellationToken.None);
            var ultimateInAppTask = brivoViaService.Api.GetFeaturesInapp(inApps.UltimateInApp, CancellationToken.None);
            var oneOffInAppTask = brivoViaService.Api.GetFeaturesInapp(inApps.OneOffInApp, CancellationToken.None);
            // The three backend requests run at the same time, and all must finish before the
            // Store is queried.
            await Task.WhenAll(premiumInAppTask, ultimateInAppTask, oneOffInAppTask);

            // Using a set means two plans configured with the same token produce a single Store
            // lookup.
            var inAppTokens = new System.Collections.Generic.HashSet<string>
            {
                inApps.PremiumInApp,
                inApps.UltimateInApp,
                inApps.OneOffInApp
            };

            // Products are keyed by their in-app offer token; ToDictionary throws if the Store
            // returns two products with the same token.
            var products = (await store.GetSellableProductsAsync(inAppTokens)).ToDictionary(product => product.InAppOfferToken, product => product);

            // Premium
            if (products.ContainsKey(inApps.PremiumInApp))
            {
                Premium = new UwpPdfExtraPlanInfo(PdfExtraPricingPlan.yearly, products[inApps.PremiumInApp]);
            }

            // Ultimate
            if (products.ContainsKey(inApps.UltimateInApp))
            {
                // Only Ultimate gets a discount percentage of 47, which UwpPdfExtraPlanInfo uses
                // to compute a higher reference price next to the monthly one.
                Ultimate = new UwpPdfExtraPlanInfo(PdfExtraPricingPlan.ultimatePersonal, products[inApps.UltimateInApp], 47);
            }

            // OneOff
            if (products.ContainsKey(inApps.OneOffInApp))
            {
                OneOff = new UwpPdfExtraPlanInfo(PdfExtraPricingPlan.one_off, products[inApps.OneOffInApp]);
            }

            AreAddOnsLoaded = true;
        }
    }
}
