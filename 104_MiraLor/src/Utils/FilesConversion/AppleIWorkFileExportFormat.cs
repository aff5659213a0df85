/*
 * Lists three export targets, DOCX, XLSX and PPTX, valued 0 to 2.
 */
namespace MiraLor.Utils.FilesConversion
{
    public enum AppleIWorkFileExportFormat
    {
        DOCX,
        XLSX,
        PPTX,
    }
}
