/*
 * Adapts the shared main-window view model to the WPF desktop build. Upgrade, extend and see-plans
 * requests open WPF dialogs or the web upgrade page in place of the base behaviour. Each dialog is
 * held in a window field that is set when it is shown and cleared in its close callback, so a
 * repeated request only brings the open window forward. While a cart upgrade from the go-premium
 * dialog runs, a flag keeps the upgrade command disabled. Module launches go through the protocol
 * launcher only when DraraTor is reported installed; otherwise a promo window appears.
 */
using System;
using System.Threading.Tasks;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Firebase.Listener;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Modules;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Login;
using OfficeSuite.TagManager.Data.Xml;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.AppMode;
using MiraLor.Authentication;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.UserProfile;
using MiraLor.SingleSign;
using MiraLor.Utils.Analytics;
using Prism.Commands;
using Synchronizer.Common.Events;
using Synchronizer.Core;
using Synchronizer.Core.SelectiveSync;
using Synchronizer.Core.Synchronization;
using Synchronizer.Core.Threading;
using Synchronizer.FileSystem;
using Synchronizer.Ipc.Services;
using Synchronizer.Storage;
using Synchronizer.Storage.Contracts;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.DialogServices;
using SynchronizerApp.Extensions;
using SynchronizerApp.Services;
using SynchronizerApp.SystemIntegration;
using SynchronizerApp.SystemRegistry;
using SynchronizerApp.Web;

namespace SynchronizerApp.ViewModels;

public class WpfMainWindowViewModel : MainWindowViewModel
{
    /// <summary>
    /// Runs the purchase with the cart parameters returned by the go-premium dialog.
    /// </summary>
    private readonly CartUpgrade cartUpgrade;
    private readonly InstallationChecker installatiоnChecker = new();
    private readonly IAutoStart autoStart;
    /// <summary>
    /// True only while a cart upgrade started from the go-premium dialog is in progress;
    /// CanExecuteUpgrade reads it.
    /// </summary>
    private bool isPaymentProceeded;
    /// <summary>
    /// Open another-store subscription window, or null; its close callback resets it.
    /// </summary>
    private IWindow extendPremiumWindow;
    /// <summary>
    /// Open see-plans window, or null; its close callback resets it, and sign-out closes it.
    /// </summary>
    private IWindow seePlansWindow;

    /// <summary>
    /// Every dependency except cartUpgrade goes to the base, autoStart included; only cartUpgrade
    /// is kept here.
    /// </summary>
    public WpfMainWindowViewModel(
        IFileSystemFacade fileSystem,
        IBrivoViaService brivoViaService,
        Func<ISyncUser, MainSyncFolder> mainSyncFolderFactory,
        Func<ISyncUser, RecentFilesViewModel> recentFilesViewModelFactory,
        Mover mover,
        ISettingsRepository settingsRepository,
        IAccountInfoRepository accountInfoRepository,
        IDispatcher mainDispatcher,
        IDialogService dialogService,
        SyncTaskRunner syncTaskRunner,
        ICloudStorageRepository cloudStorageRepository,
        IDBCleaner dbCleaner,
        IApplicationMode appMode,
        IMessenger messenger,
        IToastNotificationsService toastNotificationsService,
        INotifyIconProvider notifyIconProvider,
        ILogger logger,
        ServicesHost serviceHost,
        IExplorerIntegration explorerIntegration,
        ShellCommandsService shellCommandsService,
        Func<SingleSign> singleSignFactory,
        IBrivoViaNotificationListener mscNotificationListener,
        IUpgradeService upgradeService,
        ITrialAvailability trialAvailability,
        ISelectiveSyncService selectiveSyncService,
        CartUpgrade cartUpgrade,
        AppRunner synchronizerUrls,
        Func<User, UserProfileViewModel> userProfileFactory,
        Func<BrivoViaReauthenticationService> brivoViaReauthenticationServiceFactory,
        IAutoStart autoStart)
        : base(fileSystem,
            brivoViaService,
            mainSyncFolderFactory,
            recentFilesViewModelFactory,
            mover,
            settingsRepository,
            accountInfoRepository,
            mainDispatcher,
            dialogService,
            syncTaskRunner,
            cloudStorageRepository,
            dbCleaner,
            appMode,
            messenger,
            toastNotificationsService,
            notifyIconProvider,
            logger,
            serviceHost,
            explorerIntegration,
            shellCommandsService,
            singleSignFactory,
            mscNotificationListener,
            upgradeService,
            trialAvailability,
            selectiveSyncService,
            synchronizerUrls,
            userProfileFactory,
            brivoViaReauthenticationServiceFactory,
            autoStart)
    {
        this.cartUpgrade = cartUpgrade;
    }

    protected override void ShowGoPremium(
        PlanInfo budgetPlan,
        PlanInfo expensivePlan,
        GA4UserFlowData ga4UserFlowData)
    {
        // A go-premium window that is already open is brought to the front instead of a second one
        // being opened.
        if (goPremiumWindow != null)
        {
            goPremiumWindow.BringWindowToFront();
            return;
        }

        var parameters =
            new GoPremiumParameters(budgetPlan, expensivePlan, ga4UserFlowData);

        goPremiumWindow = dialogService.ShowWpfGoPremium(parameters, async dialogResult =>
        {
            // The callback runs when the dialog closes. Clearing the field first lets the next
            // request open a fresh dialog, whatever the result was.
            goPremiumWindow = null;

            if (dialogResult is Dialogs.DialogResults.WpfGoPremiumDialogResult result)
            {
                // Setting the flag and raising CanExecuteChanged before the await disables the
                // upgrade command, so no second payment can start during this one.
                isPaymentProceeded = true;
                upgradeCommand.RaiseCanExecuteChanged();
                try
                {
                    await cartUpgrade.Upgrade(
                        result.CartParams,
                        ga4UserFlowData,
                        System.Windows.WindowStartupLocation.CenterScreen);
                }
                finally
                {
                    // The finally block restores the flag even when Upgrade throws; without it the
                    // upgrade command would stay disabled.
                    isPaymentProceeded = false;
                    upgradeCommand.RaiseCanExecuteChanged();
                }
            }
        });
    }

    /// <summary>
    /// Upgrade is allowed only when the base rules allow it and no cart payment is running.
    /// </summary>
    protected override bool CanExecuteUpgrade(Analytics.UpgradeSource? arg)
    {
        return base.CanExecuteUpgrade(arg) && isPaymentProceeded == false;
    }

    /// <summary>
    /// Ignores the in-app id, best-value flag and flow data, and opens the web upgrade page for the
    /// given source.
    /// </summary>
    protected override async Task ShowExtendViaSimpleSell(
        string monthlyInApp,
        bool isBestValue,
        Analytics.UpgradeSource source,
        GA4UserFlowData userFlowData)
    {
        await OpenWeb(source);
    }

    protected override async Task ShowExtendAnotherStorePremium(
        string originStore,
        string originStoreName,
        Analytics.UpgradeSource source,
        GA4UserFlowData userFlowData)
    {
        // A window that is already open is brought forward instead of a duplicate being shown.
        if (extendPremiumWindow != null)
        {
            extendPremiumWindow.BringWindowToFront();
            return;
        }

        var parameters =
            new WpfAnotherStoreSubscriptionParamenters(originStore, originStoreName);
        // The dialog result is ignored; the callback only clears the field so the window can be
        // reopened.
        extendPremiumWindow =
            dialogService.ShowWpfAnotherStoreSubscriptionWindow(parameters, _ => { extendPremiumWindow = null; });

        // The method does not wait for the window to close, so it completes right after showing
        // it.
        await Task.CompletedTask;
    }

    protected override async Task ShowExtendPremium(
        Analytics.UpgradeSource source,
        GA4UserFlowData userFlowData)
    {
        // Takes the same web route as ShowExtendViaSimpleSell and drops the flow data.
        await OpenWeb(source);
    }

    protected override void ShowUpgradeDialog()
    {
        // Upgrade-dialog requests from the base are routed to the see-plans window.
        ShowSeePlans();
    }

    protected override async Task SignOutCore()
    {
        // Closes any open see-plans window before the base sign-out, so it does not stay open for
        // a signed-out user.
        seePlansWindow?.Close();
        await base.SignOutCore();
    }

    protected override async Task OpenNew(Modules module)
    {
        // Launches the module by protocol only when the checker finds DraraTor installed;
        // otherwise it shows the promo window.
        if (installatiоnChecker.IsDraraTorInstalled())
        {
            await protocolLauncher.Launch(module);
        }
        else
        {
            ShowPromoWindow();
        }
    }

    private async Task OpenWeb(Analytics.UpgradeSource source)
    {
        try
        {
            var upgradeSource = source.GetLabelByUpgradeSource();
            // Turns the source into its label and opens the upgrade URL with the current user's
            // account and token. Any failure, including a missing user, is caught here.
            await appRunner.OpenUpgradeUrl(brivoViaService.User.Account, brivoViaService.User.Token, upgradeSource);
        }
        catch (Exception e)
        {
            // The error is shown and logged, not rethrown, so callers awaiting OpenWeb never see
            // an exception.
            dialogService.ShowGenericError();
            logger.LogError("Upgrade failed!", e);
        }
    }

    private void ShowSeePlans()
    {
        // Only one see-plans window exists at a time; a repeated request brings it to the front.
        if (seePlansWindow != null)
        {
            seePlansWindow.BringWindowToFront();
            return;
        }

        seePlansWindow = dialogService.ShowSeePlans(async x =>
        {
            // The field is cleared before the result is read, so plans can be reopened even if the
            // upgrade below fails.
            seePlansWindow = null;

            // An upgrade starts only when the result asks for it. It uses the current user's
            // account and token, the SeePlans source and the result's flow data.
            if (x is Dialogs.DialogResults.SeePlansDialogResult result && result.ShouldUpgrade)
            {
                await Upgrade(brivoViaService.User.Account, brivoViaService.User.Token, Analytics.UpgradeSource.SeePlans, result.UserFlowData);
            }
        });
    }
}
