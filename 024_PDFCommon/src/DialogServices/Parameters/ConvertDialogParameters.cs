/*
 * Immutable settings for a file conversion: source and target paths, OCR languages and flag, an
 * optional page count, the output format and optional cloud save parameters.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using System.Collections.Generic;
using System.IO;

namespace PDFCommon.DialogServices.Parameters
{
    public class ConvertDialogParameters : IDialogParameters
    {
        public ConvertDialogParameters(string sourceFilePath, string targetFilePath, IReadOnlyCollection<string> languages = null, int? numberOfPages = null,
            bool useOcr = false, string targetFormat = null, SaveAsCloudFileParameters cloudParameters =null)
        {
            SourceFilePath = sourceFilePath;
            TargetFilePath = targetFilePath;
            // Null languages become an empty array, so readers of Languages need no null check.
            Languages      = languages ?? System.Array.Empty<string>();
            NumberOfPages  = numberOfPages;
            UseOcr         = useOcr;
            // Without an explicit format, the target extension without its dot is used. E.g.
            // "out.docx" gives "docx", and a path with no extension gives an empty string.
            TargetFormat = targetFormat ?? Path.GetExtension(targetFilePath).TrimStart('.');
            CloudParameters = cloudParameters;
        }

        public string SourceFilePath { get; }
        public string TargetFilePath { get; }
        public string TargetFormat { get; }
        public IReadOnlyCollection<string> Languages { get;  }
        public int? NumberOfPages { get; }
        public bool UseOcr { get; }
        public SaveAsCloudFileParameters CloudParameters { get; }
    }
}
