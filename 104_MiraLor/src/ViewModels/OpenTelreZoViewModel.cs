using System;
using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;

namespace MiraLor.ViewModels;

/// <summary>
/// Asked when a drive file is shown in its folder while the drive client's sync is paused: Open
/// starts the drive client (which resumes the sync), Cancel only closes.
/// </summary>
public class OpenTelreZoViewModel : DialogAware
{
    private readonly ITelreZoIntegration telreZoIntegration;
    private readonly IMessageBoxDialogService dialogService;
    private readonly ILogger logger;
    private string applicationName;

    public OpenTelreZoViewModel(ITelreZoIntegration telreZoIntegration, IMessageBoxDialogService dialogService, ILogger logger)
    {
        this.telreZoIntegration = telreZoIntegration;
        this.dialogService = dialogService;
        this.logger = logger;
        OpenTelreZoCommand = new DelegateCommand(OpenTelreZo);
        CancelCommand = new DelegateCommand(() => RaiseRequestClose(null));
    }

    public ICommand OpenTelreZoCommand { get; }

    public ICommand CancelCommand { get; }

    public string CancelText => SharedStrings.GeneralDialog_Cancel;

    /// <summary>
    /// The application that asks, named in the dialog's text.
    /// </summary>
    public string ApplicationName
    {
        get => applicationName;
        private set => SetProperty(ref applicationName, value);
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        ApplicationName = (parameters as OpenTelreZoDialogParameters)?.ApplicationName;
    }

    private async void OpenTelreZo()
    {
        RaiseRequestClose(null);
        try
        {
            await telreZoIntegration.StartTelreZo();
        }
        catch (Exception ex)
        {
            logger.LogError("Cannot start the drive client.", ex);
            dialogService.ShowGenericError();
        }
    }
}
