using System.Collections.Generic;
using System.Collections.Specialized;

namespace PDF
{
	// The half of Outline that builds its items from the engine's outline and follows the
	// document's outline events.
	public partial class Outline
	{
		internal unsafe Outline(Document document)
		{
			mDocument = document;
			m_pOutline = document.PdfDocument()->GetOutline();
			mItems = new List<PDF.Outline.Item>();
			mReloadedEventHandler = OnOutlineReloaded;
			mItemChangedEventHandler = OnOutlineItemChanged;
			mItemDeletedEventHandler = OnOutlineItemDeleted;
			mItemInsertedEventHandler = OnOutlineItemInserted;
			mItemMovedEventHandler = OnOutlineItemMoved;
			document.OutlineReloaded += mReloadedEventHandler;
			document.OutlineItemChanged += mItemChangedEventHandler;
			document.OutlineItemDeleted += mItemDeletedEventHandler;
			document.OutlineItemInserted += mItemInsertedEventHandler;
			document.OutlineItemMoved += mItemMovedEventHandler;
			LoadItems();
		}

		private unsafe void LoadItems()
		{
			ulong count = m_pOutline->GetItemCount();
			for (ulong i = 0; i < count; i++)
			{
				mItems.Add(new PDF.Outline.Item(this, m_pOutline->GetItem(i)));
			}
		}

		/// <summary>
		/// A one-entry path inserts a top-level item here; longer paths are forwarded down the tree
		/// starting at level 1.
		/// </summary>
		private unsafe void OnOutlineItemInserted(object sender, IndexPathEventArgs e)
		{
			IList<int> indexPath = e.IndexPath;
			int index = indexPath[0];
			if (indexPath.Count > 1)
			{
				mItems[index].InsertSuccessorItem(indexPath, 1, null);
				return;
			}
			var item = new PDF.Outline.Item(this, m_pOutline->GetItem((ulong)index));
			mItems.Insert(index, item);
			raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
		}

		/// <summary>
		/// The native outline belongs to the document; only the events are let go.
		/// </summary>
		private unsafe void lan()
		{
			if (m_pOutline != null)
			{
				Close();
				m_pOutline = null;
			}
		}

		public partial class Item
		{
			internal unsafe Item(PDF.Outline outline, CPdfOutlineItem* item)
			{
				mOutline = new System.WeakReference<PDF.Outline>(outline);
				m_pItem = item;
				mChildren = new List<PDF.Outline.Item>();
				ulong count = item->GetChildCount();
				for (ulong i = 0; i < count; i++)
				{
					mChildren.Add(new PDF.Outline.Item(outline, item->GetChild(i)));
				}
			}

			/// <summary>
			/// The item's title as the outline shows it.
			/// </summary>
			public unsafe string Text {
				get {
					string result = new string(m_pItem->GetTitle());
					System.GC.KeepAlive(this);
					return result;
				}
				set {
					fixed (char* title = value) {
						Error.ThrowIfError(m_pItem->SetTitle(title));
					}
					System.GC.KeepAlive(this);
				}
			}

			/// <summary>
			/// Whether the document opens this item with its children shown.
			/// </summary>
			public unsafe bool IsExpanded {
				get {
					bool result = m_pItem->IsOpen();
					System.GC.KeepAlive(this);
					return result;
				}
			}

			/// <summary>
			/// Walks the path from indexLevel down and inserts at the last entry, under this item's
			/// descendant there; a null item is read from the engine.
			/// </summary>
			internal unsafe void InsertSuccessorItem(IList<int> indexPath, int indexLevel, PDF.Outline.Item item)
			{
				int nSubIndex = indexPath[indexLevel];
				if (indexPath.Count > indexLevel + 1)
				{
					mChildren[nSubIndex].InsertSuccessorItem(indexPath, indexLevel + 1, item);
					return;
				}
				if (item == null)
				{
					item = new PDF.Outline.Item(Outline, m_pItem->GetChild((ulong)nSubIndex));
				}
				mChildren.Insert(nSubIndex, item);
				raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, nSubIndex));
			}

			/// <summary>
			/// The native item belongs to the outline; only the pointer is let go.
			/// </summary>
			private unsafe void las()
			{
				m_pItem = null;
			}
		}
	}
}
