using System.Threading;

namespace PDF
{
	// The half of the wrapper's PageImporter that imports a source document's pages one at a time
	// (inserting a file's pages, combining files): each page goes in through the destination's
	// ImportPages, and Commit records the import as one undo state.

	public partial class PageImporter
	{
		public PageImporter(Document dstDocument, Document srcDocument)
		{
			mDstDocument = dstDocument;
			mSrcDocument = srcDocument;
		}

		/// <summary>Imports the source's page srcIndex (zero-based) at dstIndex of the destination.</summary>
		public void ImportPage(int dstIndex, int srcIndex, bool extendPageLabelsRange = false, CancellationToken cancellationToken = default)
		{
			mDstDocument.ImportPages(mSrcDocument, new[] { new System.Windows.Controls.PageRange(srcIndex + 1, srcIndex + 1) }, dstIndex, extendPageLabelsRange, cancellationToken);
		}
	}
}
