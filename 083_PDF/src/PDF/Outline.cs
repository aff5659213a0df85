/*
 * Mirrors a document's outline tree as managed lists and keeps them in step with the native
 * outline. Outline holds the top-level items, and each Item holds its children plus a weak
 * reference back to its Outline. The document reports outline changes as index paths; for example,
 * [2, 0] means the first child of the third top-level item. The Outline handlers use the first
 * index and pass the rest of the path to Item methods, which go down one level per call. The list
 * that actually changed raises CollectionChanged, or the named item raises PropertyChanged.
 * Select, delete, move and revert go to native code through Module1 calls and do not change the
 * lists here.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using vc.cppcli;

namespace PDF
{
	public partial class Outline : IEnumerable, INotifyCollectionChanged, IDisposable
	{
		private Document mDocument;
		private unsafe CPdfOutline* m_pOutline;
		private NotifyCollectionChangedEventHandler collectionChangedHandler;
		private EventHandler mReloadedEventHandler;
		private EventHandler<IndexPathEventArgs> mItemChangedEventHandler;
		private EventHandler<IndexPathEventArgs> mItemDeletedEventHandler;
		private EventHandler<IndexPathEventArgs> mItemInsertedEventHandler;
		private EventHandler<IndexPathMoveEventArgs> mItemMovedEventHandler;
		/// <summary>
		/// Top-level items in outline order. The handlers below use the first entry of each index
		/// path as an index into this list, so it must match the native order.
		/// </summary>
		private List<PDF.Outline.Item> mItems;
		/// <summary>
		/// Clears the list and raises Reset before LoadItems refills it, so bound views drop every
		/// old item before any new one appears.
		/// </summary>
		internal void Reload() {
			mItems.Clear();
			raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			LoadItems();
		}
		private void RunFinalizer()
		{
			lan();
		}
		public Document Document
		{
			get
			{
				return mDocument;
			}
		}
		/// <summary>
		/// The number of top-level items.
		/// </summary>
		public int ChildCount => mItems.Count;
		public unsafe void SelectItem(PDF.Outline.Item item) {
			// A null item throws NullReferenceException when its native pointer is read.
			// GC.KeepAlive here and in the members below keeps the wrapper reachable until the
			// native call returns.
			Error.ThrowIfError(Module1.jeg(m_pOutline, item.PdfOulineItem));
			GC.KeepAlive(this);
		}
		public unsafe void DeleteSelectedItems() {
			Error.ThrowIfError(Module1.jef(m_pOutline));
			GC.KeepAlive(this);
		}
		public unsafe void MoveSelectedItems(PDF.Outline.Item parent, int index) {
			CPdfOutlineItem* parentItem;
			// A null parent sends a null container pointer, which targets the top level rather
			// than an item.
			parentItem = ((parent != null) ? parent.PdfOulineItem : null);
			Error.ThrowIfError(Module1.jee(m_pOutline, (CPdfOutlineContainer*)parentItem, (ulong)index));
			GC.KeepAlive(this);
		}
		public unsafe virtual IEnumerator GetEnumerator() {
			IEnumerator enumerator;
			enumerator = mItems.GetEnumerator();
			GC.KeepAlive(this);
			return enumerator;
		}
		public unsafe void RevertChanges() {
			Error.ThrowIfError(Module1.jed(m_pOutline));
			GC.KeepAlive(this);
		}
		public virtual event NotifyCollectionChangedEventHandler CollectionChanged
		{
			// Add and remove are synchronized on this instance, so two concurrent subscribers
			// cannot overwrite each other's Delegate.Combine result.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				collectionChangedHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(collectionChangedHandler, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				collectionChangedHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(collectionChangedHandler, value);
				GC.KeepAlive(this);
			}
		}
		[SpecialName]
		protected virtual void raise_CollectionChanged(object value0, NotifyCollectionChangedEventArgs value1)
		{
			// Copying the handler to a local first means a remove that runs between the null test
			// and the call cannot leave a null delegate to invoke.
			NotifyCollectionChangedEventHandler handler = collectionChangedHandler;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}
		/// <summary>
		/// Detaches the five stored handlers from the document, so later outline events no longer
		/// reach this outline.
		/// </summary>
		internal void Close()
		{
			mDocument.OutlineReloaded -= mReloadedEventHandler;
			mDocument.OutlineItemChanged -= mItemChangedEventHandler;
			mDocument.OutlineItemDeleted -= mItemDeletedEventHandler;
			mDocument.OutlineItemInserted -= mItemInsertedEventHandler;
			mDocument.OutlineItemMoved -= mItemMovedEventHandler;
			GC.KeepAlive(this);
		}
		private void OnOutlineReloaded(object sender, EventArgs e)
		{
			Reload();
		}
		/// <summary>
		/// Source and destination are index paths. Each branch below leaves mItems and the affected
		/// child list matching the native tree, and raises the notification on the list that
		/// changed.
		/// </summary>
		private void OnOutlineItemMoved(object sender, IndexPathMoveEventArgs e)
		{
			IList<int> source = e.Source;
			IList<int> destination = e.Destination;
			int sourceIndex = source[0];
			int destinationIndex = destination[0];
			Outline.Item item = mItems[sourceIndex];
			// Paths of equal length with the same parent describe a move within one list and are
			// reported as Move. Every other case becomes a remove followed by an insert.
			if (source.Count == destination.Count)
			{
				int count = source.Count;
				// Top-level move. For example, source [2] and destination [0] remove item 2,
				// insert it at 0, and raise Move with new index 0 and old index 2.
				if (count == 1)
				{
					mItems.RemoveAt(sourceIndex);
					mItems.Insert(destinationIndex, item);
					raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, destinationIndex, sourceIndex));
					return;
				}
				// Compares every entry except the last. For example, source [1, 3] and destination
				// [1, 0] share parent [1], so item 1 moves its child 3 to position 0 through
				// MoveSuccessorItem, starting at level 1.
				bool sameParent = true;
				for (int i = 0; i < count - 1; i++)
				{
					if (source[i] != destination[i])
					{
						sameParent = false;
						break;
					}
				}
				if (sameParent)
				{
					item.MoveSuccessorItem(source, destination[count - 1], 1);
					GC.KeepAlive(this);
					return;
				}
			}
			// For a nested source, item is replaced by the descendant that DeleteSuccessorItem
			// removed, so the reinserted object is the one that moved. For example, with source
			// [0, 2] and destination [3], child 2 of item 0 is removed and then inserted at
			// top-level index 3.
			if (source.Count > 1) {
				item = item.DeleteSuccessorItem(source, 1);
			}
			else {
				mItems.RemoveAt(sourceIndex);
				raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, sourceIndex));
			}
			// destinationIndex is applied to mItems after the removal above, so the destination
			// path is read against the tree without the moved item.
			if (destination.Count > 1) {
				mItems[destinationIndex].InsertSuccessorItem(destination, 1, item);
			}
			else {
				mItems.Insert(destinationIndex, item);
				raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, destinationIndex));
			}
		}
		/// <summary>
		/// A one-entry path removes a top-level item and raises Remove here. A longer path lets
		/// that top-level item walk down from level 1, and the list that loses the child raises the
		/// event.
		/// </summary>
		private void OnOutlineItemDeleted(object sender, IndexPathEventArgs e)
		{
			IList<int> indexPath;
			int index;
			indexPath = e.IndexPath;
			index = indexPath[0];
			PDF.Outline.Item item;
			item = mItems[index];
			if (indexPath.Count > 1)
			{
				item.DeleteSuccessorItem(indexPath, 1);
			}
			else
			{
				mItems.RemoveAt(index);
				raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			}
		}
		/// <summary>
		/// The walk starts at level 1 of the top-level item. With path [4], item 4 itself raises
		/// PropertyChanged; with [4, 1], its child 1 does.
		/// </summary>
		private unsafe void OnOutlineItemChanged(object sender, IndexPathEventArgs e)
		{
			IList<int> indexPath;
			int index;
			indexPath = e.IndexPath;
			index = indexPath[0];
			mItems[index].RefreshSuccessorItem(indexPath, 1);
			GC.KeepAlive(this);
		}
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
		bool disposing) {
			lan();
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
			System.GC.KeepAlive(this);
		}

		public partial class Item : IEnumerable, INotifyCollectionChanged, INotifyPropertyChanged, IDisposable
		{
			/// <summary>
			/// Child items in outline order, indexed by the path entries that lie below this item.
			/// </summary>
			private List<PDF.Outline.Item> mChildren;
			/// <summary>
			/// Weak, so an item does not keep its outline alive. Outline and SetActionSequence must
			/// therefore handle an outline that has already been collected.
			/// </summary>
			private WeakReference<PDF.Outline> mOutline;
			private unsafe CPdfOutlineItem* m_pItem;
			private PropertyChangedEventHandler propertyChangedHandler;
			private NotifyCollectionChangedEventHandler itemCollectionChangedHandler;
			private void RunFinalizer()
			{
				las();
			}
			public virtual event PropertyChangedEventHandler PropertyChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Combine(propertyChangedHandler, value);
					GC.KeepAlive(this);
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					propertyChangedHandler = (PropertyChangedEventHandler)Delegate.Remove(propertyChangedHandler, value);
					GC.KeepAlive(this);
				}
			}
			[SpecialName]
			protected virtual void raise_PropertyChanged(object value0, PropertyChangedEventArgs value1)
			{
				PropertyChangedEventHandler handler = propertyChangedHandler;
				if (handler != null)
				{
					handler(value0, value1);
				}
			}
			/// <summary>
			/// Returns null once the owning outline has been collected.
			/// </summary>
			public PDF.Outline Outline
			{
				get
				{
					PDF.Outline outline = null;
					if (mOutline.TryGetTarget(out outline)) {
						GC.KeepAlive(this);
						return outline;
					}
					return null;
				}
			}
			public unsafe virtual IEnumerator GetEnumerator() {
				IEnumerator enumerator;
				enumerator = mChildren.GetEnumerator();
				GC.KeepAlive(this);
				return enumerator;
			}
			public unsafe PDF.Action Action {
				get {
					// Builds a new managed Action from the native action each time the property is
					// read.
					PDF.Action result = PDF.Action.FromNative(m_pItem->GetAction());
					GC.KeepAlive(this);
					return result;
				}
				set {
					CPdfAction* pdfAction;
					// A null value passes a null pointer to jel.
					pdfAction = ((value != null) ? value.PdfAction : null);
					Error.ThrowIfError(Module1.jel(m_pItem, pdfAction));
					GC.KeepAlive(this);
				}
			}
			public unsafe bool Bold {
				[return:MarshalAs(UnmanagedType.U1)]
				get {
					bool result = m_pItem->IsBold();
					GC.KeepAlive(this);
					return result;
				}
				[param:MarshalAs(UnmanagedType.U1)]
				set {
					Error.ThrowIfError(Module1.jek(m_pItem, value));
					GC.KeepAlive(this);
				}
			}
			public unsafe bool Italic {
				[return:MarshalAs(UnmanagedType.U1)]
				get {
					bool result = m_pItem->IsItalic();
					GC.KeepAlive(this);
					return result;
				}
				[param:MarshalAs(UnmanagedType.U1)]
				set {
					Error.ThrowIfError(Module1.jej(m_pItem, value));
					GC.KeepAlive(this);
				}
			}
			public unsafe uint Color {
				get {
					uint result = m_pItem->GetColor();
					GC.KeepAlive(this);
					return result;
				}
				set {
					Error.ThrowIfError(Module1.jei(m_pItem, value));
					GC.KeepAlive(this);
				}
			}
			public unsafe CPdfOutlineItem* PdfOulineItem {
				get {
					return m_pItem;
				}
			}
			/// <summary>
			/// A null sequence passes null to jel. Otherwise the sequence is built into one
			/// composite action for the owning outline's document, so that outline must still be
			/// reachable.
			/// </summary>
			public unsafe void SetActionSequence(PDF.ActionSequence actionSequence) {
				CPdfAction* pdfAction;
				PDF.Action action;
				PDF.Outline outline;
				PDF.Outline owner;
				if (actionSequence == null)
				{
					Error.ThrowIfError(Module1.jel(m_pItem, null));
					GC.KeepAlive(this);
				}
				else
				{
					// If the outline has been collected, InvalidOperationException is thrown.
					outline = null;
					if (mOutline.TryGetTarget(out outline)) {
						GC.KeepAlive(this);
						owner = outline;
					}
					else {
						throw new InvalidOperationException("The outline that owns this item is no longer available.");
					}
					action = actionSequence.CreateCompositeAction(owner.Document);
					pdfAction = ((action != null) ? action.PdfAction : null);
					Error.ThrowIfError(Module1.jel(m_pItem, pdfAction));
					GC.KeepAlive(this);
				}
				GC.KeepAlive(this);
			}
			public unsafe void Click() {
				Error.ThrowIfError(Module1.jeh(m_pItem));
				GC.KeepAlive(this);
			}
			public virtual event NotifyCollectionChangedEventHandler CollectionChanged
			{
				[MethodImpl(MethodImplOptions.Synchronized)]
				add
				{
					itemCollectionChangedHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(itemCollectionChangedHandler, value);
					GC.KeepAlive(this);
				}
				[MethodImpl(MethodImplOptions.Synchronized)]
				remove
				{
					itemCollectionChangedHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(itemCollectionChangedHandler, value);
					GC.KeepAlive(this);
				}
			}
			[SpecialName]
			protected virtual void raise_CollectionChanged(object value0, NotifyCollectionChangedEventArgs value1)
			{
				NotifyCollectionChangedEventHandler handler = itemCollectionChangedHandler;
				if (handler != null)
				{
					handler(value0, value1);
				}
			}
			/// <summary>
			/// indexLevel is the path entry that indexes this item's children. While entries remain
			/// below it, the call recurses. At the last entry it removes that child, raises Remove
			/// with the child's index, and returns the child back up through every level. For
			/// example, path [0, 2, 1] reaching item 0 at level 1 recurses into child 2 at level 2,
			/// which removes its child 1.
			/// </summary>
			internal PDF.Outline.Item DeleteSuccessorItem(IList<int> indexPath, int indexLevel)
			{
				PDF.Outline.Item item;
				int nSubIndex;
				nSubIndex = indexPath[indexLevel];
				item = mChildren[nSubIndex];
				if (indexPath.Count > indexLevel + 1)
				{
					PDF.Outline.Item deletedItem = item.DeleteSuccessorItem(indexPath, indexLevel + 1);
					GC.KeepAlive(this);
					return deletedItem;
				}
				mChildren.RemoveAt(nSubIndex);
				raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, nSubIndex));
				return item;
			}
			/// <summary>
			/// Walks down like DeleteSuccessorItem. At the last source entry it removes the child
			/// and reinserts it at dstIndex in the same list, raising Move with the new and old
			/// index. dstIndex is applied after the removal, because List.Insert indexes the
			/// shortened list.
			/// </summary>
			internal void MoveSuccessorItem(IList<int> srcIndexPath, int dstIndex, int indexLevel)
			{
				PDF.Outline.Item item;
				int nSubIndex;
				nSubIndex = srcIndexPath[indexLevel];
				item = mChildren[nSubIndex];
				if (srcIndexPath.Count > indexLevel + 1)
				{
					item.MoveSuccessorItem(srcIndexPath, dstIndex, indexLevel + 1);
				}
				else
				{
					mChildren.RemoveAt(nSubIndex);
					mChildren.Insert(dstIndex, item);
					raise_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, dstIndex, nSubIndex));
				}
			}
			/// <summary>
			/// Unlike the delete and move walks, this one stops when indexLevel reaches the path
			/// length, so the item named by the last entry raises the event itself. A null property
			/// name tells WPF bindings that every property may have changed.
			/// </summary>
			internal void RefreshSuccessorItem(IList<int> indexPath, int indexLevel)
			{
				int nSubIndex;
				if (indexPath.Count > indexLevel)
				{
					nSubIndex = indexPath[indexLevel];
					mChildren[nSubIndex].RefreshSuccessorItem(indexPath, indexLevel + 1);
				}
				else
				{
					raise_PropertyChanged(this, new PropertyChangedEventArgs(null));
				}
			}
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]
			bool disposing) {
				las();
			}
			public void Dispose()
			{
				Dispose(true);
				System.GC.SuppressFinalize(this);
				System.GC.KeepAlive(this);
			}
		}
	}
}
