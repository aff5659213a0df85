using System;
using System.Windows.Input;
using MiraLor.Cloud;
using MiraLor.DialogServices;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// Tip shown when the drive client is installed but not running for a drive file: Set up starts
    /// the drive client, Not now closes the tip.
    /// </summary>
    public class SetupTelreZoTipOfTheDayViewModel : DialogAware
    {
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly IMessageBoxDialogService dialogService;
        private readonly ILogger logger;

        public SetupTelreZoTipOfTheDayViewModel(ITelreZoIntegration telreZoIntegration, IMessageBoxDialogService dialogService, ILogger logger)
        {
            this.telreZoIntegration = telreZoIntegration;
            this.dialogService = dialogService;
            this.logger = logger;
            SetupTelreZoCommand = new DelegateCommand(SetupTelreZo);
            NotNowCommand = new DelegateCommand(() => RaiseRequestClose(null));
        }

        public ICommand SetupTelreZoCommand { get; }

        public ICommand NotNowCommand { get; }

        private async void SetupTelreZo()
        {
            // The tip closes first; a failed start is logged and shown as the generic error.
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
}
