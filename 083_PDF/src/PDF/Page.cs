namespace PDF
{
	/// <summary>
	/// A page of a document, over the engine's page.
	/// </summary>
	public partial class Page
	{
		protected unsafe CPdfPage* m_pPage;

		internal unsafe CPdfPage* PdfPage()
		{
			return m_pPage;
		}
	}
}
