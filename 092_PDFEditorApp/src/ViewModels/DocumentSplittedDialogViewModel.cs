/*
 * Reuses the export dialog after a split, replacing its message with the file name from the split
 * parameters and reporting how the dialog ended. explicitClose starts true, so every close reports
 * "close". The exception is a close started by open-containing-folder, which reports its own event
 * and clears the flag first so the close is not reported twice.
 */
using Cloud = MiraLor.Cloud;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.Parameters;
using OfficeSuite.Localization;
using Prism.Commands;
using System.Diagnostics.CodeAnalysis;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFEditorApp.ViewModels
{
    internal class DocumentSplittedDialogViewModel : DocumentExportedDialogViewModel
    {
        #region Construction and initialization
        private readonly IGA4Analytics ga4Analytics;

        public DocumentSplittedDialogViewModel(
            Cloud.IProcessStarter processStarter,
            IGA4Analytics ga4Analytics)
            : base(processStarter)
        {
            this.ga4Analytics = ga4Analytics;
            explicitClose = true;
        }

        public override void OnDialogOpened(IDialogParameters dialogParameters)
        {
            base.OnDialogOpened(dialogParameters);
            // Only split parameters replace the message and supply the flow data used by the
            // tracking calls.
            if (dialogParameters is DocumentSplittedDialogParameters parameters)
            {
                userFlowData = parameters.UserFlowData;
                MessageText = string.Format(LocalizersRegistry.Localize("DocumentExportedAndSavedMessage"), parameters.FileName);
            }
        }

        #endregion

        #region Private methods
        private bool explicitClose;
        private SplitDocumentUserFlowData userFlowData;

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
            if (explicitClose)
            {
                ga4Analytics.TrackSplitFinish(userFlowData.TrackingId, userFlowData.TriggeredBy, userFlowData.Option, userFlowData.OptionValue, "close");
            }
        }

        protected override void OpenFolder()
        {
            // Cleared before the close request, so that OnDialogClosed skips its own tracking.
            explicitClose = false;
            ga4Analytics.TrackSplitFinish(userFlowData.TrackingId, userFlowData.TriggeredBy, userFlowData.Option, userFlowData.OptionValue, "open_containing_folder");
            RaiseRequestClose(null);
            processStarter.ShowSelectedFileOrFolderInWindowsExplorer(filePath);
        }
        #endregion
    }
}
