using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    public class ConvertOptionsResult : IDialogResult
    {
        /// <summary>
        /// selectedLanguages is null when ocrEnabled is false, and otherwise lists the chosen names
        /// in the order they were picked. limitedOcrEnabled asks for the older formats (doc, xls)
        /// that limited recognition produces.
        /// </summary>
        public ConvertOptionsResult(bool ocrEnabled, IReadOnlyCollection<string> selectedLanguages, bool limitedOcrEnabled = false)
        {
            this.OcrEnabled = ocrEnabled;
            this.SelectedLanguages = selectedLanguages;
            this.LimitedOcrEnabled = limitedOcrEnabled;
        }

        public bool OcrEnabled { get; }

        public bool LimitedOcrEnabled { get; }

        public IReadOnlyCollection<string> SelectedLanguages { get; }
    }
}
