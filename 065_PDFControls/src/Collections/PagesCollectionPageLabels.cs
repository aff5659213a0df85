namespace PDF
{
	using PDF.Controls.Collections;

	/// <summary>
	/// The page labels that the page labels dialog (119's PageLabelsViewModel) reads and sets through the
	/// document's pages.
	/// </summary>
	public static class PagesCollectionPageLabels
	{
		public static PageLabelStyle PageLabelStyle(this PagesCollection pages, int page) => pages.Document.GetPageLabelStyle(page);

		public static void SetPageLabelRange(this PagesCollection pages, int firstPage, int lastPage, string prefix, int startNumber, PageLabelStyle style) =>
			pages.Document.SetPageLabelRange(firstPage, lastPage, prefix, startNumber, style);

		public static void ExtendPrecedingPageLabelRange(this PagesCollection pages, int firstPage, int lastPage) =>
			pages.Document.ExtendPrecedingPageLabelRange(firstPage, lastPage);
	}
}
