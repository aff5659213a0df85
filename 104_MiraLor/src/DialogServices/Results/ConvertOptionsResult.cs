using System.Collections.Generic;
using MiraLor.Dialogs.ViewModels.ConvertPdf;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Results
{
    /// <summary>
    /// The conversion options chosen in the options dialog. Languages and LanguageCode are null for
    /// automatic language detection.
    /// </summary>
    public class ConvertOptionsResult : IDialogResult
    {
        public ConvertOptionsResult(IReadOnlyCollection<string> languages, ConvertOcrMode ocrMode, bool wysiwyg,
            PdfAnnotationsMode pdfAnnotations, bool includeFormatting, bool singleSheet, string languageCode)
        {
            Languages = languages;
            OcrMode = ocrMode;
            Wysiwyg = wysiwyg;
            PdfAnnotations = pdfAnnotations;
            IncludeFormatting = includeFormatting;
            SingleSheet = singleSheet;
            LanguageCode = languageCode;
        }

        public IReadOnlyCollection<string> Languages { get; }

        public ConvertOcrMode OcrMode { get; }

        public bool Wysiwyg { get; }

        public PdfAnnotationsMode PdfAnnotations { get; }

        public bool IncludeFormatting { get; }

        public bool SingleSheet { get; }

        public string LanguageCode { get; }
    }
}
