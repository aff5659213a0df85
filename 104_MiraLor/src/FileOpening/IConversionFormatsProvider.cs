/*
 * Supplies the extension given to converted files, the recognised Apple iWork extensions, and
 * optional export formats for PDF and iWork conversion.
 */
using MiraLor.Utils.FilesConversion;

namespace MiraLor.FileOpening
{
    public interface IConversionFormatsProvider
    {
        string ConvertedFileExtension { get; }
        string[] AppleiWorkFileExtensions { get; }

        /// <summary>
        /// Both export formats are nullable, so an implementation may leave either one unset.
        /// </summary>
        PDFExportFormat? ConvertFromPdfFormat { get; }
        AppleIWorkFileExportFormat? AppleiWorkFileExportFormat { get; }
    }
}
