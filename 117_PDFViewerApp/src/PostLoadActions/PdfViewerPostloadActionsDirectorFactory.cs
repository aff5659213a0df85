/*
 * Creates the director that runs the PDF viewer's actions after the app has loaded. The factory is
 * built once with its dependencies, and DependencyConfig registers it only on the non-UWP path.
 * Each call to Create builds fresh per-language actions, namely what's-new, promotions, partner
 * activation, tip of the day, auto login and auto activation. It reads the current monetization
 * configuration and partner, then hands all of these to a new PostLoadActionsDirector together
 * with the stored services. Nothing is cached between calls, so each director gets its own action
 * instances.
 */
using System.Windows.Threading;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Banderols.UI;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.PersonalPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Monetization;
using MiraLor.NewFeatures;
using MiraLor.Partners;
using MiraLor.Promotions;
using MiraLor.Promotions.UI;
using MiraLor.PostLoadActions;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.Monetization;

namespace PDFViewerApp.PostLoadActions
{
    public class PdfViewerPostloadActionsDirectorFactory : IPostLoadActionsDirectorFactory
    {
        /// <summary>
        /// Most of these fields are only forwarded unchanged to the director. The settings,
        /// whatIsNewFeatures, promotion, partner and monetization providers, and appMode are also
        /// used while building the actions.
        /// </summary>
        private readonly ApplicationMode appMode;
        private readonly BanderolsViewModel banderolsViewModel;
        private readonly WhatIsNewFeatures whatIsNewFeatures;
        private readonly PromotionsAdmission promotionsAdmission;
        private readonly IPromotionsPanelViewModel promotionsViewModel;
        private readonly Dispatcher dispatcher;
        private readonly IPartnerProvider partnerProvider;
        private readonly IPostLoadActionsDirectorSettings settings;
        private readonly BanderolsPresenter banderolsPresenter;
        private readonly IGeneralPremiumFeatures premiumFeatures;
        private readonly IGoPremiumConfigurationProvider goPremiumConfigurationProvider;
        private readonly ITrialConfigurationProvider trialConfigurationProvider;
        private readonly IPersonalPromoConfigProvider personalPromoConfigProvider;
        private readonly IAnalytics analytics;
        private readonly ITrialAvailability trialAvailability;
        private readonly IUpgrader upgrader;
        private readonly IPersonalPromoFeatures personalPromoFeatures;
        private readonly PersonalPromoAdmission personalPromoAdmission;
        private readonly IFirstStartUpDateProvider firstStartUpDateProvider;
        private readonly IMonetizationConfigProvider monetizationConfigProvider;

        /// <summary>
        /// The constructor only stores its arguments and does no work, so any ordering or
        /// availability checks happen later, in Create.
        /// </summary>
        public PdfViewerPostloadActionsDirectorFactory(
            ApplicationMode appMode,
            BanderolsViewModel banderolsViewModel,
            WhatIsNewFeatures whatIsNewFeatures,
            PromotionsAdmission promotionsAdmission,
            IPromotionsPanelViewModel promotionsViewModel,
            IPartnerProvider partnerProvider,
            Dispatcher dispatcher,
            IPostLoadActionsDirectorSettings settings,
            BanderolsPresenter banderolsPresenter,
            IGeneralPremiumFeatures premiumFeatures,
            IGoPremiumConfigurationProvider goPremiumConfigurationProvider,
            ITrialConfigurationProvider trialConfigurationProvider,
            IPersonalPromoConfigProvider personalPromoConfigProvider,
            IAnalytics analytics,
            ITrialAvailability trialAvailability,
            IUpgrader upgrader,
            IPersonalPromoFeatures personalPromoFeatures,
            PersonalPromoAdmission personalPromoAdmission,
            IFirstStartUpDateProvider firstStartUpDateProvider,
            IMonetizationConfigProvider monetizationConfigProvider)
        {
            this.appMode = appMode;
            this.banderolsViewModel = banderolsViewModel;
            this.whatIsNewFeatures = whatIsNewFeatures;
            this.promotionsAdmission = promotionsAdmission;
            this.promotionsViewModel = promotionsViewModel;
            this.partnerProvider = partnerProvider;
            this.dispatcher = dispatcher;
            this.settings = settings;
            this.banderolsPresenter = banderolsPresenter;
            this.premiumFeatures = premiumFeatures;
            this.goPremiumConfigurationProvider = goPremiumConfigurationProvider;
            this.trialConfigurationProvider = trialConfigurationProvider;
            this.personalPromoConfigProvider = personalPromoConfigProvider;
            this.analytics = analytics;
            this.trialAvailability = trialAvailability;
            this.upgrader = upgrader;
            this.personalPromoFeatures = personalPromoFeatures;
            this.personalPromoAdmission = personalPromoAdmission;
            this.firstStartUpDateProvider = firstStartUpDateProvider;
            this.monetizationConfigProvider = monetizationConfigProvider;
        }

        /// <summary>
        /// The language code is given to the what's-new and promotions actions so that their
        /// content matches the UI language.
        /// </summary>
        public IPostLoadActionDirector Create(string twoLetterISOLanguageName)
        {
            var whatIsNew = new WhatIsNewAction(whatIsNewFeatures, twoLetterISOLanguageName);
            // When the settings do not subscribe to promotions, the director receives null in
            // place of this action.
            PromotionsAction promotionsAction = settings.SubscribeForPromotions
                ? new PromotionsAction(promotionsViewModel, promotionsAdmission, twoLetterISOLanguageName)
                : null;
            var partnerActivation = new PartnerActivationAction();

            // The provider is queried on every Create call, so each director gets the
            // configuration that is current at that moment.
            MonetizationConfiguration monetizationConfig = monetizationConfigProvider.Provide();

            // The tip can show only if editing is supported and the view limit from this
            // configuration has not been reached. For example, a limit of 0 means it never shows.
            var tipOfTheDay =
                new PdfViewerTipOfTheDayAction(appMode.IsPdfEditingSupported,
                    monetizationConfig.PdfModule_TipOldPremium_MaxCountOfViews);
            var autoLogin = new AutoLoginAction();
            var autoActivation = new AutoActivationAction();
            // The partner name comes from the out value of TryProvide.
            partnerProvider.TryProvide(out PartnerName partnerName);

            // Arguments are positional, so their order must match the director's constructor.
            return new PostLoadActionsDirector(appMode,
                partnerName,
                dispatcher,
                whatIsNew,
                promotionsAction,
                partnerActivation,
                tipOfTheDay,
                autoLogin,
                autoActivation,
                premiumFeatures,
                banderolsViewModel,
                banderolsPresenter,
                goPremiumConfigurationProvider,
                trialConfigurationProvider,
                personalPromoConfigProvider,
                analytics,
                trialAvailability,
                upgrader,
                personalPromoFeatures,
                personalPromoAdmission,
                firstStartUpDateProvider);
        }
    }
}
