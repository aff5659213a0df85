/*
 * Immutable input for the PDF conversion dialog: source and target paths plus optional languages,
 * page count, OCR flag and cloud save details, all fixed at construction.
 * PdfDialogService.ShowConvertDialog takes the dialog title from SourceFilePath and passes the
 * whole object to the conversion view model.
 */
using System.Collections.Generic;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;

namespace PDFCommon.DialogServices.Parameters
{
    public class ConvertDialogParameters : IDialogParameters
    {
        public ConvertDialogParameters(
            string sourceFilePath,
            string targetFilePath,
            IReadOnlyCollection<string> languages = null,
            int? numberOfPages = null,
            bool useOcr = false,
            SaveAsCloudFileParameters cloudParameters = null)
        {
            SourceFilePath = sourceFilePath;
            TargetFilePath = targetFilePath;
            // A null languages argument becomes an empty array, so Languages is never null and
            // callers can enumerate it without a check.
            Languages = languages == null ? new string[0] : languages;
            NumberOfPages = numberOfPages;
            UseOcr = useOcr;
            CloudParameters = cloudParameters;
        }

        public string SourceFilePath { get; }
        public string TargetFilePath { get; }
        public IReadOnlyCollection<string> Languages { get; }
        public int? NumberOfPages { get; }
        public bool UseOcr { get; }
        public SaveAsCloudFileParameters CloudParameters { get; }
    }
}
