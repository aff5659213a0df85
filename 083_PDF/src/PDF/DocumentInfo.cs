namespace PDF
{
	/// <summary>
	/// A document's information dictionary (title, author, dates ...).
	/// </summary>
	public partial class DocumentInfo
	{
		private readonly Document mDocument;

		internal DocumentInfo(Document document)
		{
			mDocument = document;
		}
	}
}
