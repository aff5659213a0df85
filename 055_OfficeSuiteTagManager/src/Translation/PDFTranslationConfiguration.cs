namespace OfficeSuite.TagManager.Translation
{
	/// <summary>
	/// PDF Translation configuration class
	/// </summary>
	public class PDFTranslationConfiguration
	{
		/// <summary>
		/// Constructor with the limits
		/// </summary>
		/// <param name="fileSizeLimit">PDF files size limit</param>
		/// <param name="pagesCountLimit">PDF pages count limit</param>
		public PDFTranslationConfiguration(long fileSizeLimit, int pagesCountLimit)
		{
			this.FileSizeLimit = fileSizeLimit;
			this.PagesCountLimit = pagesCountLimit;
		}

		/// <summary>
		/// Default Instance
		/// </summary>
		public static PDFTranslationConfiguration Default => new PDFTranslationConfiguration(40L * 1024 * 1024, 100);

		/// <summary>
		/// PDF Formats file size limit in bytes
		/// </summary>
		public long FileSizeLimit { get; }

		/// <summary>
		/// PDF Formats page count limit
		/// </summary>
		public int PagesCountLimit { get; }
	}
}
