/*
 * Backs the dialog shown after a scan that asks whether to keep scanning. The title and the
 * starting ContinueScanning value come from ScanningDialogsParameters when the dialog receives
 * that type. Any other parameter type leaves both unchanged. Finishing closes the dialog with the
 * current ContinueScanning value, while cancelling always reports false, so a cancel never
 * continues scanning.
 */
using MiraLor.Localization;
using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.Dialogs.Results;
using Prism.Commands;
using System.Windows.Input;

namespace PDFEditorApp.WIAScanners
{
    public class FinishScanningViewModel : DialogAware
    {
        private bool continueScanning;

        public FinishScanningViewModel()
        {
            FinishScanningCommand = new DelegateCommand(FinishScanning);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            if (parameters is ScanningDialogsParameters scanningDialogsParameters)
            {
                Title = scanningDialogsParameters.Title;
                ContinueScanning = scanningDialogsParameters.ContinueScanning;
            }
        }

        public ICommand FinishScanningCommand { get; }
        public ICommand CancelCommand { get; }

        public bool ContinueScanning
        {
            get => continueScanning;
            set => SetProperty(ref continueScanning, value);
        }

        private void FinishScanning()
        {
            RaiseRequestClose(new FinishScanningResult(ContinueScanning));
        }

        private void Cancel()
        {
            RaiseRequestClose(new FinishScanningResult(false));
        }
    }
}
