/*
 * Shows the update dialog with release notes text and a callback for the result.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices
{
    public interface IUpdateDialogService
    {
        void ShowUpdateDialog(string releaseNotes, Action<IDialogResult> closedCallback);
    }
}
