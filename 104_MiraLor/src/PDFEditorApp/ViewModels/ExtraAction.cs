namespace PDFEditorApp.ViewModels
{
	/// <summary>
	/// Provides constants for extra actions.
	/// </summary>
	public enum ExtraAction
	{
		#region General extra actions.

		/// <summary>
		/// No action specified.
		/// </summary>
		None,

		#endregion

		#region Actions for editing.

		/// <summary>
		/// Represents the "text and images" editing extra action.
		/// </summary>
		EditTextAndImages,

		/// <summary>
		/// Represents the "fill form fields" editing extra action.
		/// </summary>
		EditForms,

		/// <summary>
		/// Represents the "fill and sign" editing extra action.
		/// </summary>
		FillAndSign,

		/// <summary>
		/// Represents the "compress pdf" editing extra action.
		/// </summary>
		Compress,

		#endregion

		#region Actions for conversion.

		/// <summary>
		/// Represents the "new blank pdf" conversion extra action.
		/// </summary>
		CreateBlankDocument,

		/// <summary>
		/// Represents the "new from scanner" conversion extra action.
		/// </summary>
		CreateFromScanner,

		/// <summary>
		/// Represents the "new from image" conversion extra action.
		/// </summary>
		CreateFromImage,

		/// <summary>
		/// Represents the "new from clipboad" conversion extra action.
		/// </summary>
		CreateFromClipboard,

		/// <summary>
		/// Represents the "combine files" conversion extra action.
		/// </summary>
		CombineFiles,

		#endregion

		#region Actions for pdf document.

		/// <summary>
		/// Represents the "review and annotate" action.
		/// </summary>
		ReviewAndAnnotate,

		/// <summary>
		/// Represents the "protect and secure" action.
		/// </summary>
		Protect,

		/// <summary>
		/// Represents the "print" action.
		/// </summary>
		GoToPrint,

		/// <summary>
		/// Represents the "word" conversion command.
		/// </summary>
		ConvertToWord,

		/// <summary>
		/// Represents the "excel" conversion command.
		/// </summary>
		ConvertToExcel,

		/// <summary>
		/// Represents the "e-Pub" conversion command.
		/// </summary>
		ConvertToEPub,

		/// <summary>
		/// Represents the convert to pdf from office documents command.
		/// </summary>
		ConvertFromOfficeDocuments,

		/// <summary>
		/// Represents the convert to image command.
		/// </summary>
		ConvertToImage,

		/// <summary>
		/// Represents the "Organize Pages" command.
		/// </summary>
		ShowOrganizePages,

		/// <summary>
		/// Represents the "Flatten" command.
		/// </summary>
		Flatten,

		/// <summary>
		/// Represents the convert to Html command.
		/// </summary>
		ConvertToHtml,

		/// <summary>
		/// Represents the "RTF" conversion command.
		/// </summary>
		ConvertToRtf,

		/// <summary>
		/// Represents the "read mode" command.
		/// </summary>
		ReadMode,

		/// <summary>
		/// Represents the "PowerPoint" conversion command.
		/// </summary>
		ConvertToPowerpoint,

		/// <summary>
		/// Members take implicit sequential values, so this one is 24. Inserting a member above it
		/// shifts every later value.
		/// </summary>
		RecognizeText,

		/// <summary>
		/// Represents translate PDF command.
		/// </summary>
		TranslatePDF,

		/// <summary>
		/// Represents the "Headers &amp; Footers" command.
		/// </summary>
		HeadersAndFooters,

		/// <summary>
		/// Represents the "AddPageNumbers" command.
		/// </summary>
		PageNumbers,

		/// <summary>
		/// Represents the "AddWatermark" command.
		/// </summary>
		Watermark,

		/// <summary>
		/// Represents the "PageBackground" command.
		/// </summary>
		PageBackground,

		/// <summary>
		/// Represents the "QuickInvoice" command.
		/// </summary>
		QuickInvoice,

		/// <summary>
		/// Represents the "DigitallySignPDF" command.
		/// </summary>
		DigitallySignPDFExtra,

		/// <summary>
		/// Represents "Share as Pdf" command.
		/// </summary>
		ShareAsPdf,

		#endregion
	}
}
