using System.Collections.Generic;

namespace PDF.Controls
{
	// What the viewer's window, document view model and signature menu ask of the open document:
	// its info entries, undo and redo, page mode, version and whether it can take a signature.
	public partial class PagedDocument
	{
		public bool IsSaveInProgress => Document.IsSaveInProgress;

		/// <summary>Whether the document has no form fields (a document without a form has none).</summary>
		public bool IsFormEmpty => Document.Form?.IsEmpty ?? true;

		public bool CanUndo => Document.CanUndo;

		public bool CanRedo => Document.CanRedo;

		public void Undo() => Document.Undo();

		public void Redo() => Document.Redo();

		public PageMode PageMode => Document.PageMode;

		public string Version => Document.Version;

		/// <summary>The zero-based number of the page with the given object id.</summary>
		public int GetPageNumber(ObjectId pageId) => Document.GetPageNumberById(pageId);

		public void SetTitle(string title) => Document.DocumentInfo.SetTitle(title);

		public void SetSubject(string subject) => Document.DocumentInfo.SetSubject(subject);

		public void SetKeywords(string keywords) => Document.DocumentInfo.SetKeywords(keywords);

		public void SetAuthors(List<string> authors) => Document.DocumentInfo.SetAuthors(authors);
	}
}
