/*
 * Lists document extensions, dot included. Its ".pdf" entry resolves to Pdf, since the PDF list is
 * checked first.
 */
namespace WordApp.Utils
{
	public static class DocumentsSupportedExtensions
	{
		public static readonly string[] AllSupportedExtensions = new[]
		{
			".docx",
			".doc",
			".rtf",
			".odt",
			".txt",
			".docm",
			".dotx",
			".dot",
			".dotm",
			".ott",
			".pdf",
			".pages"
		};

	}
}
