/*
 * Adapts one installable package to a single install-or-open button for the UI. Its state,
 * progress, label and action id are all read live from the wrapped package, and any change event
 * from the package is re-raised for each of them. The same handler also refreshes the command's
 * enabled state. The one command then either opens the module through a protocol launcher shared
 * by all instances or starts a fire-and-forget install.
 */
using System.Windows.Input;
using QuareFen.Core.Contracts.Extensions;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Localization.Resources;
using QuareFen.Modules;
using MiraLor.Utils.UriProtocols;
using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.ViewModels.AppSwitcher;

public class AppSwitchDetailsViewModel : BindableBase
{
    /// <summary>
    /// Static, so every details view model shares this launcher.
    /// </summary>
    private static readonly ProtocolLauncher ProtocolLauncher = new ();
    private readonly InstallablePackage installablePackage;
    private readonly ILogger logger;
    private readonly DelegateCommand mainCommand;

    public AppSwitchDetailsViewModel(InstallablePackage installablePackage, ILogger logger)
    {
        this.installablePackage = installablePackage;
        this.logger = logger;
        mainCommand = new DelegateCommand(ExecuteMainCommand, CanExecuteMainCommand);
        MainCommand = mainCommand;
        installablePackage.PropertyChanged += OnInstallablePackageChanged;
    }

    // Basic info about the app:
    public string AppIdentifier { get; init; }
    public string AppIconMoniker { get; init; }
    public Modules Module { get; init; }

    // State related to get/install:
    public AppSwitcherAppStateEnum AppState => installablePackage.AppState;
    public uint InstallProgress => installablePackage.InstallProgress;
    /// <summary>
    /// Button label chosen from the current package state; for Installing, InstallProgress (for
    /// example 42) is passed as the format argument, so the label changes whenever the package
    /// raises a change.
    /// </summary>
    public string ActionText
    {
        get
        {
            return AppState switch
            {
                AppSwitcherAppStateEnum.Installed => SharedStrings.AppSwitcherOpenButton,
                AppSwitcherAppStateEnum.Installing => string.Format(SharedStrings.AppSwitcherInstallingButton, InstallProgress),
                AppSwitcherAppStateEnum.NotInstalled or AppSwitcherAppStateEnum.ErrorInstalling => SharedStrings.AppSwitcherGetButton,

                // We should never reach this, because UI should hide this button while in this state:
                _ => string.Empty,
            };
        }
    }

    /// <summary>
    /// Stable action identifier per state; Installing and Preparing both fall to "Unknown" here,
    /// while ActionText still gives Installing its progress label.
    /// </summary>
    public string ActionId
    {
        get
        {
            return AppState switch
            {
                AppSwitcherAppStateEnum.Installed => "Open",
                AppSwitcherAppStateEnum.NotInstalled or AppSwitcherAppStateEnum.ErrorInstalling => "Get",

                // We should never reach this, because UI should hide this button while in this state:
                _ => "Unknown",
            };
        }
    }

    public ICommand MainCommand { get; }

    /// <summary>
    /// The property name in the event is ignored: every derived property is re-raised together, so
    /// all of them stay in step with the package.
    /// </summary>
    private void OnInstallablePackageChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Any updates to the inner class should result in updated state for UI bindings:
        RaisePropertyChanged(nameof(AppState));
        RaisePropertyChanged(nameof(InstallProgress));
        RaisePropertyChanged(nameof(ActionText));
        RaisePropertyChanged(nameof(ActionId));
        // Without this the button would stay enabled or disabled across state transitions, since
        // CanExecuteMainCommand is only re-queried on this signal.
        mainCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Refreshing the install state first matters because the switch below re-reads AppState: a
    /// package found to be installed meanwhile is opened rather than fetched again.
    /// </summary>
    private void ExecuteMainCommand()
    {
        if (AppState == AppSwitcherAppStateEnum.NotInstalled ||
            AppState == AppSwitcherAppStateEnum.ErrorInstalling)
        {
            installablePackage.UpdateInstallState();
        }

        switch (AppState)
        {
            case AppSwitcherAppStateEnum.Installed:
                Open();
                break;
            case AppSwitcherAppStateEnum.NotInstalled:
            case AppSwitcherAppStateEnum.ErrorInstalling:
                // Started without awaiting; failures go to the logger through Forget rather than
                // back to the caller.
                installablePackage.GetAsync().Forget(logger);
                break;

            // The command should not be used in this case:
            case AppSwitcherAppStateEnum.Preparing:
            case AppSwitcherAppStateEnum.Installing:
            default:
                break;
        }
    }

    /// <summary>
    /// Enabled only in the three states that ExecuteMainCommand acts on, so Preparing and
    /// Installing leave the button disabled.
    /// </summary>
    private bool CanExecuteMainCommand()
    {
        return AppState == AppSwitcherAppStateEnum.Installed ||
               AppState == AppSwitcherAppStateEnum.NotInstalled ||
               AppState == AppSwitcherAppStateEnum.ErrorInstalling;
    }

    /// <summary>
    /// Starts the install with no state check, unlike the command path.
    /// </summary>
    public void RequestGet()
    {
        installablePackage.GetAsync().Forget(logger);
    }

    private void Open()
    {
        ProtocolLauncher.Launch(Module);
    }
}
