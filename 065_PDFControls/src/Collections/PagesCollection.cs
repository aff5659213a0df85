using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace PDF.Controls.Collections
{
	/// <summary>
	/// The pages of a PagedDocument: their count, and the changes to them that the document
	/// reports (pages inserted, removed or reloaded, page labels changed). A page is loaded from
	/// the engine the first time it is asked for; one that the engine cannot give is null.
	/// </summary>
	public class PagesCollection : INotifyCollectionChanged, IEnumerable<Page>
	{
		private readonly Document mDocument;
		private readonly Dictionary<int, Page> mLoaded = new Dictionary<int, Page>();

		public PagesCollection(Document document)
		{
			mDocument = document;
			document.PagesInserted += (sender, e) => OnPagesInserted(e.FromPage, e.ToPage);
			document.PagesRemoved += (sender, e) => OnPagesRemoved(e.FromPage, e.ToPage);
			document.PagesReloaded += (sender, e) => RaiseReset();
			document.PagesRestored += (sender, e) => RaiseReset();
			document.PageLabelsChanged += (sender, e) => LabelsChanged?.Invoke(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public event EventHandler<PageRangeEventArgs> LabelsChanged;

		public Document Document => mDocument;

		public int Count => mDocument.PageCount;

		/// <summary>The page at the zero-based index, loaded now if it was not; null when the engine can't load it.</summary>
		public Page this[int index]
		{
			get
			{
				if (!mLoaded.TryGetValue(index, out Page page))
				{
					try
					{
						page = mDocument.LoadPage(index);
					}
					catch (Error)
					{
						page = null;
					}
					mLoaded[index] = page;
				}
				return page;
			}
		}

		public bool IsLoaded(int index) => mLoaded.ContainsKey(index);

		/// <summary>Turns the pages of the zero-based ranges by degrees (a multiple of 90, clockwise).</summary>
		public Task RotatePages(IEnumerable<System.Windows.Controls.PageRange> ranges, int degrees)
		{
			return RotatePagesOperation.Run(this, ranges, degrees);
		}

		/// <summary>The page of the zero-based number, as the indexer gives it.</summary>
		public Page GetPage(int number) => this[number];

		/// <summary>Removes the pages of the zero-based ranges.</summary>
		public void RemovePages(IEnumerable<System.Windows.Controls.PageRange> ranges)
		{
			mDocument.RemovePages(ranges);
		}

		/// <summary>The index of a loaded page, or -1.</summary>
		public int IndexOf(Page page)
		{
			foreach (var item in mLoaded)
				if (item.Value != null && item.Value == page)
					return item.Key;
			return -1;
		}

		/// <summary>The zero-based number of the page whose label is the given one, or -1.</summary>
		public int GetPageNumber(string label)
		{
			for (int i = 0; i < Count; i++)
				if (mDocument.GetPageLabel(i) == label)
					return i;
			return -1;
		}

		/// <summary>Inserts a page made of the layout at index; CollectionChanged follows from the document.</summary>
		public void InsertPage(int index, FormContentLayout layout, bool extendEndingPagesRange)
			=> mDocument.InsertPage(index, layout, extendEndingPagesRange);

		public IEnumerator<Page> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
				yield return this[i];
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		/// <summary>
		/// New pages are not loaded yet: they come as null items; the loaded pages after them move on.
		/// </summary>
		private void OnPagesInserted(int fromPage, int toPage)
		{
			int count = toPage - fromPage + 1;
			MoveLoaded(fromPage, count);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new Page[count], fromPage));
		}

		/// <summary>
		/// The removed pages go as the removed items (null where a page was not loaded); the loaded
		/// pages after them move back.
		/// </summary>
		private void OnPagesRemoved(int fromPage, int toPage)
		{
			int count = toPage - fromPage + 1;
			var removed = new Page[count];
			for (int i = 0; i < count; i++)
			{
				mLoaded.TryGetValue(fromPage + i, out removed[i]);
				mLoaded.Remove(fromPage + i);
			}
			MoveLoaded(toPage + 1, -count);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed, fromPage));
		}

		private void MoveLoaded(int fromPage, int by)
		{
			var moved = new List<KeyValuePair<int, Page>>();
			foreach (var item in mLoaded)
				if (item.Key >= fromPage)
					moved.Add(item);
			foreach (var item in moved)
				mLoaded.Remove(item.Key);
			foreach (var item in moved)
				mLoaded[item.Key + by] = item.Value;
		}

		private void RaiseReset()
		{
			// The document's pages were reloaded or restored: loaded pages are looked up again.
			mLoaded.Clear();
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
