/*
 * Two parameterless calls: one shows the partner key activation dialog and the other its success
 * dialog.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices;

public interface IKeyRequiredRetailDialogService
{
    void ShowPartnerActivateWithKeyDialog();

    void ShowPartnerActivateWithKeySuccessDialog();
}
