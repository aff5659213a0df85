/*
 * Dialog result read by InstallationGuard, which returns Continue only when ContinueRequest is
 * true.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogResults
{
    internal class UninstallMsixDialogResult : IDialogResult
    {
        public UninstallMsixDialogResult(bool continueRequest)
        {
            ContinueRequest = continueRequest;
        }

        public bool ContinueRequest { get; }
    }
}
