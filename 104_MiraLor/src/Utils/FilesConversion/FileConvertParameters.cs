/*
 * Carries the settings for one file conversion. The source and destination paths are fixed in the
 * constructor, while page count, OCR, layout, annotation, formatting, sheet and language options
 * stay settable afterwards.
 */
using System.Collections.Generic;
using MiraLor.Dialogs.ViewModels.ConvertPdf;

namespace MiraLor.Utils.FilesConversion
{
    public class FileConvertParameters
    {
        /// <summary>
        /// Nullable, so a caller can leave it unset.
        /// </summary>
        public int? NumberOfPages { get; set; }

        public ConvertOcrMode ConvertOcrMode { get; set; }

        public bool Wysiwyg { get; set; }

        public PdfAnnotationsMode PdfAnnotations { get; set; }

        public bool IncludeFormatting { get; set; }

        public bool SingleSheet { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// Starts as an empty collection, so it can be enumerated without a null check unless a
        /// caller assigns null.
        /// </summary>
        public IReadOnlyCollection<string> Languages { get; set; } = [];

        public FileConvertParameters(string sourceFilePath, string destinationFilePath)
        {
            SourceFilePath = sourceFilePath;
            DestinationFilePath = destinationFilePath;
        }

        public string SourceFilePath { get; }

        public string DestinationFilePath { get; }
    }
}
