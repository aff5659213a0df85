using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    public class ConvertOptionsResult : IDialogResult
    {
        /// <summary>
        /// selectedLanguages is null when ocrEnabled is false, and otherwise lists the chosen names
        /// in the order they were picked.
        /// </summary>
        public ConvertOptionsResult(bool ocrEnabled, IReadOnlyCollection<string> selectedLanguages)
        {
            this.OcrEnabled = ocrEnabled;
            this.SelectedLanguages = selectedLanguages;
        }

        public bool OcrEnabled { get; }

        public IReadOnlyCollection<string> SelectedLanguages { get; }
    }
}
