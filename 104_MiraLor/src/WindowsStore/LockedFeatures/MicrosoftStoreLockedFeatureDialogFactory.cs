/*
 * Builds the locked-feature dialog for the Microsoft Store build. The factory holds injected
 * services, and on each Create call it pulls the current multi-in-app configuration and featured
 * in-app from their providers. It passes them with the remaining services into a new wizard view
 * model and returns a fresh dialog bound to it. The factory keeps no state between calls other
 * than its readonly dependencies, so every dialog gets its own view model.
 */
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.LockedFeatures;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using MiraLor.TagManager.Providers.InApps;
using MiraLor.TagManager.Providers.ViewMode;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using MiraLor.DialogServices;
using MiraLor.Help;
using MiraLor.AppMode;

namespace MiraLor.WindowsStore.LockedFeatures;

public class MicrosoftStoreLockedFeatureDialogFactory : ILockedFeatureDialogFactory
{
    private readonly IMicrosoftStoreMultiInAppsConfigProvider multiInAppsConfigProvider;
    private readonly ITelemetry telemetry;
    private readonly IFeaturedInApp featuredInApp;
    private readonly IMicrosoftStore store;
    private readonly UwpUpgrader upgrader;
    private readonly ITrialAvailability trialAvailability;
    private readonly IGA4Analytics ga4Analytics;
    private readonly IBrivoViaService brivoViaService;
    private readonly IViewModeConfigurationProvider viewModeConfigurationProvider;
    private readonly IDialogsService dialogsService;
    private readonly HelpCenter helpCenter;
    private readonly IApplicationMode applicationMode;

    public MicrosoftStoreLockedFeatureDialogFactory(IMicrosoftStoreMultiInAppsConfigProvider multiInAppsConfigProvider, ITelemetry telemetry,
        IFeaturedInApp featuredInApp, IMicrosoftStore store, UwpUpgrader upgrader, ITrialAvailability trialAvailability,
        IGA4Analytics ga4Analytics, IBrivoViaService brivoViaService, IViewModeConfigurationProvider viewModeConfigurationProvider,
        IDialogsService dialogsService, HelpCenter helpCenter, IApplicationMode applicationMode)
    {
        this.multiInAppsConfigProvider = multiInAppsConfigProvider;
        this.telemetry = telemetry;
        this.featuredInApp = featuredInApp;
        this.store = store;
        this.upgrader = upgrader;
        this.trialAvailability = trialAvailability;
        this.ga4Analytics = ga4Analytics;
        this.brivoViaService = brivoViaService;
        this.viewModeConfigurationProvider = viewModeConfigurationProvider;
        this.dialogsService = dialogsService;
        this.helpCenter = helpCenter;
        this.applicationMode = applicationMode;
    }

    /// <summary>
    /// The config and featured in-app are fetched at call time rather than in the constructor, so a
    /// dialog reflects provider values as of when it is opened. Each call returns a new window that
    /// the caller owns.
    /// </summary>
    public TileWindow Create(LockedFeatureViewModel lockedFeature, TriggeredBySource triggeredBy)
    {
        var viewModel = new MicrosoftStoreLockedFeatureWizardViewModel(
                        lockedFeature,
                        multiInAppsConfigProvider.GetUwpMultiInAppsConfig(),
                        telemetry,
                        featuredInApp.GetFeaturedInApp(),
                        store,
                        upgrader,
                        trialAvailability,
                        ga4Analytics,
                        brivoViaService,
                        viewModeConfigurationProvider,
                        dialogsService,
                        triggeredBy,
                        helpCenter,
                        applicationMode);
        
        // The view model goes in through DataContext, which is what the dialog's XAML bindings
        // resolve against; the window gets no other setup here.
        return new MicrosoftStoreLockedFeatureDialog
        {
            DataContext = viewModel
        };
    }
}
