using QuareFen.Constants;
using MiraLor.Utils.FilesConversion;
using System;

namespace MiraLor.FileOpening;
/// <summary>
/// Maps the application to its conversion target and its accepted iWork extensions. Unknown
/// applications get empty values or null.
/// </summary>
public class OfficeConversionFormats(ApplicationID applicationID) : IConversionFormatsProvider
{
	private readonly ApplicationID applicationID = applicationID;

	public string ConvertedFileExtension
	{
		get => applicationID switch
		{
			ApplicationID.Word => ".docx",
			ApplicationID.Excel => ".xlsx",
			ApplicationID.PowerPoint => ".pptx",
			_ => string.Empty,
		};
	}
	public string[] AppleiWorkFileExtensions
	{
		get => applicationID switch
		{
			ApplicationID.Word => new string[] { ".pages", ".pages.zip" },
			ApplicationID.Excel => new string[] { ".numbers" },
			ApplicationID.PowerPoint => new string[] { ".key" },
			_ => Array.Empty<string>(),
		};
	}

	/// <summary>
	/// Only Word and Excel convert from PDF. A null here disables PDF conversion, including for
	/// PowerPoint.
	/// </summary>
	public PDFExportFormat? ConvertFromPdfFormat
	{ get => applicationID switch {
		ApplicationID.Word => PDFExportFormat.DOCX,
		ApplicationID.Excel => PDFExportFormat.XLSX,
		_ => null
	  };
	}

	public AppleIWorkFileExportFormat? AppleiWorkFileExportFormat
	{ get => applicationID switch {
			ApplicationID.Word => AppleIWorkFileExportFormat.DOCX,
			ApplicationID.Excel => AppleIWorkFileExportFormat.XLSX,
			ApplicationID.PowerPoint => AppleIWorkFileExportFormat.PPTX,
			_ => null
	} ;
	}
}
