/*
 * Lists sheet extensions, dot included. Its ".pdf" entry still resolves to Pdf, because the PDF
 * list is checked first.
 */
namespace Spreadsheet.Utils
{
	public static class SheetsSupportedExtensions
	{
		public static readonly string[] AllSupportedExtensions = new[]
		{
			".xlsx",
			".xls",
			".csv",
			".ods",
			".pdf",
			".xlsm",
			".xltx",
			".xlt",
			".xltm",
			".numbers"
		};
	}
}
