/*
 * Lists five document and spreadsheet file formats as enum values.
 */
namespace MiraLor.Utils.FilesConversion {
    public enum PDFExportFormat {
        DOC, XLS, EPUB, DOCX, XLSX
    }
}
