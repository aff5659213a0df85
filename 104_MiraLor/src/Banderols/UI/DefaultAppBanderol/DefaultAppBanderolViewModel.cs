/*
 * View model for the banderol that offers to make the app the default for a file extension. One
 * command starts setting the default through DefaultAppExtensionAssociationService, and the other
 * persists the suppression flag. Each records which choice was made and then asks the banderols
 * panel to close this banderol. OnClosed turns the recorded choice into a popup-clicked analytics
 * event, and a close without either command is reported as a plain dismiss. The shown event is
 * sent separately by SendBanderolShownAnalytics.
 */
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.AppMode;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using System;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.DefaultAppBanderol;

public class DefaultAppBanderolViewModel : BanderolViewModel
{
    private readonly IBanderolsViewModel banderolsViewModel;
    private readonly IApplicationSettingsRepository applicationSettingsRepository;
    private readonly IGA4Analytics gA4Analytics;
    private readonly IApplicationMode premiumState;
    private readonly PopupShownUserFlowData userFlowData;

    /// <summary>
    /// Starting as Closed means a banderol closed any other way than through the two commands is
    /// reported as a dismiss with no action.
    /// </summary>
    private UserActionResult userActionResult = UserActionResult.Closed;

    public string BanderolMessage { get; }
    public string DefaultExtension { get; }
    public bool ShowDoNotShowAgainOption { get; }

    public ICommand SetAsDefaultCommand { get; }
    public ICommand DoNotShowAgainCommand { get; }

    public DefaultAppBanderolViewModel(
        string banderolMessage,
        string fileExtension,
        string triggeredBy,
        bool showDoNotShowAgainOption,
        IBanderolsViewModel banderolsViewModel,
        IApplicationSettingsRepository applicationSettingsRepository,
        IGA4Analytics gA4Analytics,
        IApplicationMode premiumState)
    {
        BanderolMessage = banderolMessage ?? throw new ArgumentNullException(nameof(banderolMessage));
        DefaultExtension = fileExtension ?? throw new ArgumentNullException(nameof(fileExtension));
        ShowDoNotShowAgainOption = showDoNotShowAgainOption;
        this.banderolsViewModel = banderolsViewModel ?? throw new ArgumentNullException(nameof(banderolsViewModel));
        this.applicationSettingsRepository = applicationSettingsRepository ?? throw new ArgumentNullException(nameof(applicationSettingsRepository));
        this.gA4Analytics = gA4Analytics;
        this.premiumState = premiumState;
        SetAsDefaultCommand = new DelegateCommand(_ => SetAsDefault());
        DoNotShowAgainCommand = new DelegateCommand(_ => DoNotShowAgain());
        // The flow data is built once, so the shown and clicked events share the same trigger
        // name, popup name and mode.
        userFlowData = new(triggeredBy, "DefaultAppInstructionsBanderole", premiumState);
    }

    internal void SendBanderolShownAnalytics()
    {
        gA4Analytics.TrackPopupShown(userFlowData);
    }

    public override void OnClosed()
    {
        var popupAction = string.Empty;
        string popupState;
        // DefaultAppDialogShown gives state Settings with an empty action.
        // ClosedWithDoNotShowAgain gives Dismiss with action DoNotShowAgain, and Closed gives
        // Dismiss with an empty action.
        if (userActionResult == UserActionResult.DefaultAppDialogShown)
        {
            popupState = "Settings";
        }
        else
        {
            popupState = "Dismiss";
            if (userActionResult == UserActionResult.ClosedWithDoNotShowAgain)
            {
                popupAction = "DoNotShowAgain";
            }
        }

        gA4Analytics.TrackPopupClicked(userFlowData, popupState, popupAction);

        base.OnClosed();
    }

    private void SetAsDefault()
    {
        var service = new DefaultAppExtensionAssociationService();
        service.SetDefaultApp(DefaultExtension);
        // The result is recorded before Close is requested, so it is already set when OnClosed
        // reads it.
        userActionResult = UserActionResult.DefaultAppDialogShown;

        Close();
    }

    private void DoNotShowAgain()
    {
        ((ISettingsRepository)applicationSettingsRepository).Write((IFileAssociationSettings settings) =>
        {
            settings.SuppressFileAssociationsPrompt = true;
        });
        // Same order as in SetAsDefault: the flag is persisted and the result recorded, then the
        // close is requested.
        userActionResult = UserActionResult.ClosedWithDoNotShowAgain;

        Close();
    }

    private void Close()
    {
        // This instance is passed as the command parameter, so the panel knows which banderol to
        // close.
        banderolsViewModel.CloseBanderolCommand.Execute(this);
    }

    private enum UserActionResult
    {
        Closed,
        ClosedWithDoNotShowAgain,
        DefaultAppDialogShown
    }
}
