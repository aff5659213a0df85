using System;

namespace PDF.Controls
{
  /// <summary>
  /// Markup Document security permissions
  /// </summary>
  [Flags]
  public enum Permissions : ulong
  {
    /// <summary>
    /// No permissions
    /// </summary>
    None = 0,
    /// <summary>
    /// Save the whole document
    /// </summary>
    DocumentFullSave = 1 << 0,
    /// <summary>
    /// Create annotations
    /// </summary>
    AnnotationsCreate = 1 << 1,
    /// <summary>
    /// Delete annotations
    /// </summary>
    AnnotationsDelete = 1 << 2,
    /// <summary>
    /// Modify annotations
    /// </summary>
    AnnotationsModify = 1 << 3,
    /// <summary>
    /// Copy annotations
    /// </summary>
    AnnotationsCopy = 1 << 4,
    /// <summary>
    /// Import markup from bookmarks or import annotations from a Markup Document
    /// </summary>
    AnnotationsImport = 1 << 5,
    /// <summary>
    /// Export Annotations to a Markup Document
    /// </summary>
    AnnotationsExport = 1 << 6,
    /// <summary>
    /// Export and Import Annotations from a remote server
    /// </summary>
    AnnotationsOnline = 1 << 7,
    /// <summary>
    /// View summary in Annotations UI page
    /// </summary>
    AnnotationsSummaryView = 1 << 8,
    /// <summary>
    /// Add form fields
    /// </summary>
    FormAdd = 1 << 9,
    /// <summary>
    /// Delete form fields
    /// </summary>
    FormDelete = 1 << 10,
    /// <summary>
    /// Fill In already existing from fields
    /// </summary>
    FormFillIn = 1 << 11,
    /// <summary>
    /// Import form data from an external file
    /// </summary>
    FormImport = 1 << 12,
    /// <summary>
    /// Export form data to an external file
    /// </summary>
    FormExport = 1 << 13,
    /// <summary>
    /// Submit form data not bound to the Markup Document.
    /// </summary>
    SubmitStandalone = 1 << 14,
    /// <summary>
    /// Create new pages dynamically based on form processing.
    /// </summary>
    SpawnTemplate = 1 << 15,
    /// <summary>
    /// Open documents containing barcodes
    /// </summary>
    BarkodePlaintext = 1 << 16,
    /// <summary>
    /// Import form data from remote server sources
    /// </summary>
    FormOnline = 1 << 17,
    /// <summary>
    /// Clear signatures from fields
    /// </summary>
    SignatureClear = 1 << 18,
    /// <summary>
    /// Create embedded files
    /// </summary>
    EFCreate = 1 << 19,
    /// <summary>
    /// Delete embedded files
    /// </summary>
    EFDelete = 1 << 20,
    /// <summary>
    /// Modify embedded files
    /// </summary>
    EFModify = 1 << 21,
    /// <summary>
    /// Import embedded files from another pdf file
    /// </summary>
    EFImport = 1 << 22,
    /// <summary>
    /// Print the PDF document in low quality
    /// </summary>
    PrintLowQuality = 1 << 23,
    /// <summary>
    /// Print the PDF document in high quality
    /// </summary>
    PrintHighQuality = 1 << 24,
    /// <summary>
    /// Extract content from documents
    /// </summary>
    Extract = 1 << 25,
    /// <summary>
    /// Extract content from documents for accessibility reasons
    /// </summary>
    ExtractForDisability = 1 << 26,
    /// <summary>
    /// Assemble documents by inserting/deleting/reordering pages
    /// </summary>
    Assemble = 1 << 27,
    /// <summary>
    /// Sign form fields
    /// </summary>
    SignatureSign = 1 << 28,
    /// <summary>
    /// Modify special areas in a document such as article threads, bookmarks and thumbnails
    /// </summary>
    GeneralModify = 1 << 29,
    /// <summary>
    /// Modify form contents
    /// </summary>
    FormModify = 1 << 30,
    /// <summary>
    /// Allow signing the document, changing security permissions, and certifying the document
    /// </summary>
    SecurityChange = 1ul << 31,
    /// <summary>
    /// Retrieve individual document pages and create a new PDF document containing these pages
    /// </summary>
    ExtractPages = 1ul << 32,
    /// <summary>
    /// Grants all permissions
    /// </summary>
    All = 0xFFFFFFFFFFFFFFFF,
    /// <summary>
    /// Viewing, printing and extracting content without modifying the document
    /// </summary>
    ReadOnly = AnnotationsExport | AnnotationsSummaryView | FormExport | PrintLowQuality | PrintHighQuality | Extract | ExtractForDisability | ExtractPages,
  }
}
