/*
 * Shows the file versions dialog with parameters and a callback that receives its IDialogResult.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices
{
    public interface IShowFileVersionsDialog
    {
        void ShowFileVersionsDialog(IDialogParameters parameters, Action<IDialogResult> closedCallback);
    }
}
