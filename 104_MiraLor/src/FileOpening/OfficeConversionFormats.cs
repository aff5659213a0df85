/*
 * Maps the application kind given at construction to the formats its converter uses: the converted
 * file extension, the iWork extensions accepted, and the target formats for PDF and iWork
 * conversion. Any other application ID yields an empty string, an empty array or null, which turns
 * the matching conversion off.
 */
using QuareFen.Constants;
using MiraLor.Utils.FilesConversion;
using System;

namespace MiraLor.FileOpening;
public class OfficeConversionFormats(ApplicationID applicationID) : IConversionFormatsProvider
{
	private readonly ApplicationID applicationID = applicationID;

	public string ConvertedFileExtension
	{
		get => applicationID switch
		{
			ApplicationID.Documents => ".docx",
			ApplicationID.Sheets => ".xlsx",
			ApplicationID.Slides => ".pptx",
			_ => string.Empty,
		};
	}
	public string[] AppleiWorkFileExtensions
	{
		// A new array is built on each read.
		get => applicationID switch
		{
			ApplicationID.Documents => new string[] { ".pages", ".pages.zip" },
			ApplicationID.Sheets => new string[] { ".numbers" },
			ApplicationID.Slides => new string[] { ".key" },
			_ => Array.Empty<string>(),
		};
	}

	/// <summary>
	/// Slides has no entry here, so a null result turns off PDF conversion for presentations.
	/// </summary>
	public PDFExportFormat? ConvertFromPdfFormat
	{ get => applicationID switch {
		ApplicationID.Documents => PDFExportFormat.DOCX,
		ApplicationID.Sheets => PDFExportFormat.XLSX,
		_ => null
	  };
	}

	public AppleIWorkFileExportFormat? AppleiWorkFileExportFormat
	{ get => applicationID switch {
			ApplicationID.Documents => AppleIWorkFileExportFormat.DOCX,
			ApplicationID.Sheets => AppleIWorkFileExportFormat.XLSX,
			ApplicationID.Slides => AppleIWorkFileExportFormat.PPTX,
			_ => null
	} ;
	}
}
