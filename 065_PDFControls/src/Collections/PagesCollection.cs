using System;
using System.Collections.Specialized;

namespace PDF.Controls.Collections
{
	/// <summary>
	/// The pages of a PagedDocument: their count, and the changes to them that the document
	/// reports (pages inserted, removed or reloaded, page labels changed).
	/// </summary>
	public class PagesCollection : INotifyCollectionChanged
	{
		private readonly Document mDocument;

		public PagesCollection(Document document)
		{
			mDocument = document;
			document.PagesInserted += (sender, e) => RaiseReset();
			document.PagesRemoved += (sender, e) => RaiseReset();
			document.PagesReloaded += (sender, e) => RaiseReset();
			document.PagesRestored += (sender, e) => RaiseReset();
			document.PageLabelsChanged += (sender, e) => LabelsChanged?.Invoke(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event EventHandler<PageRangeEventArgs> LabelsChanged;

		public Document Document => mDocument;

		public int Count => mDocument.PageCount;

		private void RaiseReset()
		{
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
