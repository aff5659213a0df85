/*
 * Runs a user-requested update check through the shared AutoUpdateViewModel instance and, when
 * that check reports no update, shows an updates info dialog through the injected dialog service.
 * The showUpdatesInfoDialog flag links the two steps. CheckUpdates sets it before starting the
 * check, and the finished handler reads it and then clears it. As a result, only the first
 * finished event after a manual request can open the dialog.
 */
using MiraLor.AutoUpdate;
using MiraLor.DialogServices;

using Prism.Commands;
using Prism.Mvvm;

using System;
using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.About.ViewModels
{
    public class CheckForUpdatesViewModel : BindableBase
    {
        private readonly IUpdateInfoDialogService updateInfoDialogService;
        private bool showUpdatesInfoDialog;

        public CheckForUpdatesViewModel(IUpdateInfoDialogService updateInfoDialogService)
        {
            AutoUpdateViewModel.Instance.CheckForUpdatesFinished += Instance_CheckForUpdatesFinished;

            // The command is enabled only while the singleton reports its update button as
            // enabled.
            CheckUpdatesCommand = new DelegateCommand(
                CheckUpdates,
                () => AutoUpdateViewModel.Instance.UpdateButtonEnabled);

            this.updateInfoDialogService = updateInfoDialogService;
        }

        public ICommand CheckUpdatesCommand { get; private set; }

        private void Instance_CheckForUpdatesFinished(object sender, CheckForUpdatesEventArgs e)
        {
            if (showUpdatesInfoDialog && !e.UpdateFound)
            {
                // No updates available.
                var updatePendingMessage = e.UpdatesInfo;
                // A non-empty version in the event args is treated as a skipped update and passed
                // to the dialog service as the skipped flag.
                var isUpdateSkipped = !string.IsNullOrEmpty(e.Version);

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    updateInfoDialogService.ShowUpdateInfoDialog(isUpdateSkipped, updatePendingMessage);
                }));
            }

            // Cleared on every finished event, whether or not a dialog was shown, so later checks
            // stay silent until CheckUpdates runs again.
            showUpdatesInfoDialog = false;
        }

        private void CheckUpdates()
        {
            showUpdatesInfoDialog = true;
            if (AutoUpdateViewModel.Instance.CheckForUpdatesCommand.CanExecute(null))
                AutoUpdateViewModel.Instance.CheckForUpdatesCommand.Execute(null);
        }
    }
}
