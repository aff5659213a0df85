/*
 * Holds the lowercase extensions, dot included, that route to the PDF module.
 */
namespace PDFCommon.Utils
{
	public static class PdfSupportedExtensions
	{
		public static readonly string[] AllSupportedExtensions = new[]
		{
			".pdf"
		};
	}
}
