/*
 * Result of choosing a scanner: whether a selection was made, the chosen scanner view model, and
 * settings for text recognition.
 */
using System.Collections.Generic;

using QuareFen.Framework.Wpf.DialogService;
using PDFEditorApp.WIAScanners;

namespace PDFEditorApp.Dialogs.Results
{
    public class SelectScannerResult : IDialogResult
    {
        /// <summary>
        /// Unless passed, text recognition is off and the language list is null. A caller should
        /// check HasSelection and the language list before use. Only SelectedScanner can be
        /// reassigned later.
        /// </summary>
        public SelectScannerResult(
            bool hasSelection,
            ScannerViewModel selectedScanner,
            bool shouldRecognizeText = false,
            IEnumerable<string> selectedOcrLanguages = null)
        {
            this.HasSelection = hasSelection;
            this.SelectedScanner = selectedScanner;
            this.ShouldRecognizeText = shouldRecognizeText;
            this.SelectedOcrLanguages = selectedOcrLanguages;
        }

        public bool HasSelection { get; }

        public ScannerViewModel SelectedScanner { get; set; }

        public bool ShouldRecognizeText { get; }

        public IEnumerable<string> SelectedOcrLanguages { get; }
    }
}
