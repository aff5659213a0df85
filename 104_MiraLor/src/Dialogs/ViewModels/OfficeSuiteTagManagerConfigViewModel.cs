/*
 * Fills a test configuration list with named actions that print the tag manager configurations the
 * app currently receives. PopulateConfigs asks IUwpIdentifier which platform is active and
 * resolves the matching provider from the service locator into a field. It then registers one
 * action per configuration section for that platform and finally hands the provider to
 * InitSetupVariables. Each Show method only builds a closure, so the provider is queried when the
 * action runs, not when the list is built. Most actions also pass whether the fetched value equals
 * a default, compared with ==.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

using QuareFen.Logging;

using MiraLor.Controls.Dialogs.GoPremium.GoPremiumConfigProvider;
using MiraLor.Controls.Dialogs.Payment;
using MiraLor.RateService;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.TagManager.Providers.Collaboration;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.MailTranslations;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.UWP;

using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.TagManager.AIAssistant;
using OfficeSuite.TagManager.Collaboration;
using OfficeSuite.TagManager.GoPremium;
using OfficeSuite.TagManager.Mail;
using OfficeSuite.TagManager.OneStep;
using OfficeSuite.TagManager.PersonalPromo;
using OfficeSuite.TagManager.PurchaseNotification;
using OfficeSuite.TagManager.RateProduct;
using OfficeSuite.TagManager.RateUs;
using OfficeSuite.TagManager.StartupLogin;
using OfficeSuite.TagManager.StoreInApp;
using OfficeSuite.TagManager.Translation;
using OfficeSuite.TagManager.Trial;
using OfficeSuite.TagManager.ViewMode;
using OfficeSuite.TagManager.WinBack;

namespace MiraLor.Dialogs.ViewModels
{
    public class OfficeSuiteTagManagerConfigViewModel : TestConfigsBaseViewModel
    {
        private readonly IUwpIdentifier _uwpIdentifier;
        /// <summary>
        /// Assigned only in the desktop branch of PopulateConfigs. The desktop-only closures read
        /// it when they run and rely on that branch having set it.
        /// </summary>
        private DraraTorTagManagerConfigProvider _wpfProvider;
        /// <summary>
        /// Assigned only in the UWP branch, and read only by ShowUwpMultiInAppsConfig.
        /// </summary>
        private UwpTagManagerConfigProvider _uwpProvider;

        public OfficeSuiteTagManagerConfigViewModel(IUwpIdentifier uwpIdentifier)
        {
            _uwpIdentifier = uwpIdentifier;
        }

        protected override void PopulateConfigs()
        {
            TagManagerConfigProvider provider;
            // One of the two provider fields is assigned per call. The two lists differ in both
            // membership and order; for example, only the desktop list has trial, win-back,
            // personal promo and export entries.
            if (_uwpIdentifier.IsRunningAsUwp())
            {
                _uwpProvider = global::CommonServiceLocator.ServiceLocator.Current
                    .GetInstance<UwpTagManagerConfigProvider>();
                provider = _uwpProvider;

                AddConfiguration(new NameActionPair("GetAutoSaveConfig",
                    ShowAutoSaveConfig(_uwpProvider)));
                AddConfiguration(new NameActionPair("ABTestGroup",
                    ShowAbTestGroup(_uwpProvider)));
                AddConfiguration(new NameActionPair("GetViewModeConfig",
                    ShowViewModeConfig(_uwpProvider)));
                AddConfiguration(new NameActionPair("GetGoPremiumConfig",
                    ShowGoPremiumConfig(_uwpProvider)));
                // The rate default used for comparison depends on the platform: the Microsoft
                // Store default here and the Amazon Store default in the desktop list.
                AddConfiguration(new NameActionPair("GetRateConfig",
                    ShowRateConfig(_uwpProvider, RateProductConfiguration.MicrosoftStoreDefault)));
                AddConfiguration(new NameActionPair("GetMailTranslationsConfig",
                    ShowMailTranslationConfig(_uwpProvider)));
                AddConfiguration(new NameActionPair("TranslationConfiguration",
                    ShowTranslationConfig(_uwpProvider)));
                // UWP compares the one-step config with DefaultUwp, while the desktop list uses
                // Default.
                AddConfiguration(new NameActionPair("GetOneStepConfig",
                    ShowOneStepConfig(_uwpProvider, OneStepConfiguration.DefaultUwp)));
                AddConfiguration(new NameActionPair("GetAnalyticsConfig",
                    ShowAnalitycsConfig(_uwpProvider)));
                // This action reads _uwpProvider directly, which was set at the top of this
                // branch.
                AddConfiguration(new NameActionPair("GetUwpMultiInAppsConfig",
                    ShowUwpMultiInAppsConfig()));
            }
            else
            {
                _wpfProvider = global::CommonServiceLocator.ServiceLocator.Current
                    .GetInstance<DraraTorTagManagerConfigProvider>();
                provider = _wpfProvider;

                // The actions below that take no provider argument read _wpfProvider when they
                // run, which was set just above.
                AddConfiguration(new NameActionPair("GetAbandonedPurchaseConfig",
                    ShowAbandonedPurchaseConfig()));
                AddConfiguration(new NameActionPair("GetAutoSaveConfig",
                    ShowAutoSaveConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("TranslationConfiguration",
                    ShowTranslationConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("GetMailTranslationsConfig",
                    ShowMailTranslationConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("GetAnalyticsConfig",
                    ShowAnalitycsConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("GetStartupLoginConfig",
                    ShowStartupLoginConfig()));
                AddConfiguration(new NameActionPair("GetWinBackConfig",
                    ShowWinBackConfig()));
                AddConfiguration(new NameActionPair("GetPersonalPromoConfig",
                    ShowPersonalPromoConfig()));
                AddConfiguration(new NameActionPair("GetRateConfig",
                    ShowRateConfig(_wpfProvider, RateProductConfiguration.AmazonStoreDefault)));
                AddConfiguration(new NameActionPair("GetGoPremiumConfig",
                    ShowGoPremiumConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("GetTrialConfig",
                    ShowTrialConfig()));
                AddConfiguration(new NameActionPair("GetViewModeConfig",
                    ShowViewModeConfig(_wpfProvider)));
                AddConfiguration(new NameActionPair("GetExportToExcelFormat",
                    ShowExportToExelFormat()));
                AddConfiguration(new NameActionPair("GetExportToWordFormat",
                    ShowExportToWordFormat()));
                AddConfiguration(new NameActionPair("ABTestGroup",
                    ShowAbTestGroup(_wpfProvider)));
                AddConfiguration(new NameActionPair("IsTrialEnabled",
                    ShowIsTrialEnabled()));
                AddConfiguration(new NameActionPair("AIAssistantConfiguration",
                    ShowAIAssistantConfig()));
                AddConfiguration(new NameActionPair("GetRateUsConfig",
                    ShowRateUsConfig()));
                AddConfiguration(new NameActionPair("GetOneStepConfig",
                    ShowOneStepConfig(_wpfProvider, OneStepConfiguration.Default)));
            }

            // Runs after every action for the chosen platform is registered, with the provider
            // resolved in that branch.
            InitSetupVariables(provider);
        }

        private Action ShowUwpMultiInAppsConfig()
        {
            return () =>
            {
                // Reads the field at run time and compares the result with the office suite
                // default of UwpMultiInAppsConfiguration.
                var config = _uwpProvider.GetUwpMultiInAppsConfig();
                SendToOutput(config,
                    config == UwpMultiInAppsConfiguration.DefaultOfficeSuite);
            };
        }

        /// <summary>
        /// The default is passed in because the two platforms register this action with different
        /// one-step defaults.
        /// </summary>
        private Action ShowOneStepConfig(IOneStepConfigProvider provider,
            OneStepConfiguration defaultConfig)
        {
            return () =>
            {
                var config = provider.GetOneStepConfig();
                SendToOutput(config, config == defaultConfig);
            };
        }

        private Action ShowRateUsConfig()
        {
            return () =>
            {
                // Desktop-only, and compared with RateUsConfiguration.Default.
                var config = _wpfProvider.GetRateUsConfig();
                SendToOutput(config, config == RateUsConfiguration.Default);
            };
        }

        private Action ShowAIAssistantConfig()
        {
            return () =>
            {
                // Read as a property, not through a Get method. The output holds only the
                // AIAssistantEnabled flag, while the default check compares the whole
                // configuration object with DefaultWpf.
                var config = _wpfProvider.AIAssistantConfiguration;
                var sb = new StringBuilder();
                Append(sb, nameof(config.AIAssistantEnabled), config.AIAssistantEnabled);
                SendToOutput(sb, config == AIAssistantConfiguration.DefaultWpf);
            };
        }

        private Action ShowIsTrialEnabled()
        {
            return () =>
            {
                var sb = new StringBuilder();
                // A single name-value line, sent with the SendToOutput overload that takes no
                // default flag.
                Append(sb, nameof(_wpfProvider.IsTrialEnabled), _wpfProvider.IsTrialEnabled);
                SendToOutput(sb);
            };
        }

        private Action ShowAbTestGroup(IABTestGroup provider)
        {
            return () =>
            {
                var sb = new StringBuilder();
                // Read through the IABTestGroup interface, so the same action serves both the UWP
                // and desktop providers.
                Append(sb, nameof(provider.ABTestGroup), provider.ABTestGroup);
                SendToOutput(sb);
            };
        }

        private Action ShowExportToWordFormat()
        {
            return () =>
            {
                // Export formats are plain strings printed under fixed keys, with no default
                // comparison.
                string config = _wpfProvider.GetExportToWordFormat();
                var sb = new StringBuilder();
                Append(sb, "exportToWordFormat", config);
                SendToOutput(sb);
            };
        }

        private Action ShowExportToExelFormat()
        {
            return () =>
            {
                // Same pattern as the Word format, printed under the key exportToExcelFormat.
                string config = _wpfProvider.GetExportToExcelFormat();
                var sb = new StringBuilder();
                Append(sb, "exportToExcelFormat", config);
                SendToOutput(sb);
            };
        }

        /// <summary>
        /// Shared by both platforms, and each compares with ViewModeConfiguration.Default.
        /// </summary>
        private Action ShowViewModeConfig(IViewModeConfigurationProvider provider)
        {
            return () =>
            {
                var config = provider.GetViewModeConfig();
                SendToOutput(config, config == ViewModeConfiguration.Default);
            };
        }

        private Action ShowTrialConfig()
        {
            return () =>
            {
                // Desktop-only, and compared with TrialConfiguration.Default.
                var config = _wpfProvider.GetTrialConfig();
                SendToOutput(config, config == TrialConfiguration.Default);
            };
        }

        /// <summary>
        /// Shared by both platforms, and compared with GoPremiumConfiguration.Default.
        /// </summary>
        private Action ShowGoPremiumConfig(IGoPremiumConfigurationProvider provider)
        {
            return () =>
            {
                var config = provider.GetGoPremiumConfig();
                SendToOutput(config, config == GoPremiumConfiguration.Default);
            };
        }

        /// <summary>
        /// As with one-step, the caller supplies the default for its platform.
        /// </summary>
        private Action ShowRateConfig(IRateProductConfigurationProvider provider,
            RateProductConfiguration defaultConfig)
        {
            return () =>
            {
                var config = provider.GetRateConfig();
                SendToOutput(config, config == defaultConfig);
            };
        }

        private Action ShowPersonalPromoConfig()
        {
            return () =>
            {
                // Desktop-only, and compared with PersonalPromoConfiguration.Default.
                var config = _wpfProvider.GetPersonalPromoConfig();
                SendToOutput(config, config == PersonalPromoConfiguration.Default);
            };
        }

        private Action ShowWinBackConfig()
        {
            return () =>
            {
                // Desktop-only, and compared with WinBackConfiguration.Default.
                var config = _wpfProvider.GetWinBackConfig();
                SendToOutput(config, config == WinBackConfiguration.Default);
            };
        }

        private Action ShowStartupLoginConfig()
        {
            return () =>
            {
                // Desktop-only, and compared with StartupLoginConfiguration.Default.
                var config = _wpfProvider.GetStartupLoginConfig();
                SendToOutput(config, config == StartupLoginConfiguration.Default);
            };
        }

        private Action ShowMailTranslationConfig(IMailTranslationsConfigurationProvider provider)
        {
            return () =>
            {
                // Shared by both platforms, and compared with
                // MailTranslationsConfiguration.Default.
                var config = provider.GetMailTranslationsConfig();
                SendToOutput(config, config == MailTranslationsConfiguration.Default);
            };
        }

        private Action ShowTranslationConfig(ITranslationConfigProvider provider)
        {
            return () =>
            {
                // The provider yields only a bool, so a TranslationConfiguration is built from it
                // before comparing. The default flag therefore depends on how that type's ==
                // operator treats a newly built instance.
                var config = new TranslationConfiguration(provider.GetIsTranslationEnabled());
                SendToOutput(config, config == TranslationConfiguration.Default);
            };
        }

        private Action ShowAutoSaveConfig(IAutoSaveConfigurationProvider provider)
        {
            return () =>
            {
                // Shared by both platforms, and compared with AutoSaveConfiguration.Default.
                var config = provider.GetAutoSaveConfig();
                SendToOutput(config, config == AutoSaveConfiguration.Default);
            };
        }

        private Action ShowAbandonedPurchaseConfig()
        {
            return () =>
            {
                // Desktop-only, registered first in that list, and compared with
                // AbandonedPurchaseConfiguration.Default.
                var config = _wpfProvider.GetAbandonedPurchaseConfig();
                SendToOutput(config, config == AbandonedPurchaseConfiguration.Default);
            };
        }
    }
}
