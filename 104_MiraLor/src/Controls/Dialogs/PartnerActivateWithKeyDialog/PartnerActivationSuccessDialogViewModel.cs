/*
 * Backs the partner activation success dialog with one command whose only action is to request
 * close; each read of ContinueCommand creates a new command.
 */
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.PartnerActivateWithKeyDialog;

public class PartnerActivationSuccessDialogViewModel : DialogAware
{
    public ICommand ContinueCommand => new DelegateCommand(Continue);

    private void Continue()
    {
        RaiseRequestClose();
    }
}
