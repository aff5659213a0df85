namespace PDF.Controls
{
	// The new, empty document that the editor's document view model starts a new file with: the
	// wrapper's Document makes it.
	public partial class PagedDocument
	{
		public static PagedDocument Create(DocumentEnvironment environment)
		{
			return new PagedDocument(Document.Create(environment));
		}
	}
}
