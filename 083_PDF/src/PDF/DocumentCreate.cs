namespace PDF
{
	// The half of Document that makes a new, empty document in an environment, as the editor's new
	// file (PagedDocument.Create) asks for.
	public partial class Document
	{
		public static unsafe Document Create(DocumentEnvironment environment)
		{
			CPdfDocument* document = null;
			Error.ThrowIfError(Module1.DocumentCreate(environment.PdfEnvironment(), &document));
			return new Document(document);
		}
	}
}
