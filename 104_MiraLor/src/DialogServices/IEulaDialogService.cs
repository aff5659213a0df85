/*
 * Shows the EULA dialog, and the nullable callback receives the dialog result or can be passed as
 * null.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices;

public interface IEulaDialogService
{
    void ShowEulaDialog(IDialogParameters parameters, Action<IDialogResult>? closedCallback);
}
