/*
 * Keeps one flat, observable list of embedded files drawn from two sources. One is entries in the
 * document name dictionary's "EmbeddedFiles" category, keyed by Name. The other is file attachment
 * annotations on pages, keyed by PageId and AnnotationId. Setting Pages drives the whole setup: it
 * hooks the page collection and each page's annotation events, then assigns Document, whose setter
 * assigns NameDictionary and loads the named entries. Every insert, removal or replacement in the
 * list raises CollectionChanged with the item's current index. Close sets Pages to null so that
 * every subscription is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using PDF;

namespace PDF.Controls.Collections
{
	public class EmbeddedFilesCollection : IReadOnlyList<EmbeddedFileInfo>, INotifyCollectionChanged
	{
		private List<EmbeddedFileInfo> mItems = new List<EmbeddedFileInfo>();
		private PagesCollection mPages;
		/// <summary>
		/// Set when some pages were still null while Pages was being assigned; a later Replace
		/// clears it once no null page remains.
		/// </summary>
		private bool mScanPages;
		protected Document Document 
		{
			get => mDocument;
			set
			{
				// The early return stops the same document being hooked twice; a real change moves
				// the PropertyChanged handler and then reloads the named entries through
				// NameDictionary.
				if (mDocument == value)
					return;
				if (mDocument != null)
					mDocument.PropertyChanged -= OnDocumentPropertyChanged;
				mDocument = value;
				if (mDocument != null)
					mDocument.PropertyChanged += OnDocumentPropertyChanged;
				NameDictionary = value?.NameDictionary;
			}
		}

		protected NameDictionary NameDictionary
		{
			get => mNameDictionary;
			// Has no equality check, so assigning the same dictionary again drops its named
			// entries and reloads them.
			set
			{
				if (mNameDictionary != null)
				{
					mNameDictionary.ItemInserted -= OnItemInserted;
					mNameDictionary.ItemRemoved -= OnItemRemoved;
					mNameDictionary.ItemModified -= OnItemModified;

					// Only named entries are dropped; annotation entries have a null Name and
					// stay. The walk runs backwards so each RemoveAt leaves earlier indices
					// intact. For example, [A(named), p1, B(named)] removes index 2, then index 0.
					for (int i = mItems.Count - 1; i >= 0; i--)
					{
						var oldItem = mItems[i];
						if (oldItem.Name == null)
							continue;
						mItems.RemoveAt(i);
						CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, oldItem, i));
					}
				}

				mNameDictionary = value;

				if (mNameDictionary != null)
				{
					mNameDictionary.ItemInserted += OnItemInserted;
					mNameDictionary.ItemRemoved += OnItemRemoved;
					mNameDictionary.ItemModified += OnItemModified;

					IReadOnlyDictionary<string, FileSpecification> files = null;
					// If reading the embedded files throws, the list simply holds no named entries
					// until the dictionary changes.
					try
					{
						files = NameDictionary?.GetEmbeddedFiles();
					}
					catch (Exception)
					{ }

					if (files != null)
						foreach (var item in files)
						{
							EmbeddedFileInfo info = new EmbeddedFileInfo();
							info.Name = item.Key;
							info.FileSpecification = item.Value;
							mItems.Add(info);
							// The new item was just appended, so its index is Count - 1.
							CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, info, (mItems.Count - 1)));
						}
				}
			}
		}
		public PagesCollection Pages 
		{
			get => mPages;
			set
			{
				if (ReferenceEquals(mPages, value))
					return;

				if (mPages != null)
				{
					mPages.CollectionChanged -= OnPagesChanged;
					foreach (var oldPage in mPages)
					{
						if (oldPage == null)
							continue;
						oldPage.AnnotationChanged -= OnPageAnnotationChanged;
						oldPage.AnnotationInserted -= OnPageAnnotationChanged;
						oldPage.AnnotationRemoved -= OnPageAnnotationRemoved;
					}
				}

				// Clears entries from both sources with a single Reset. When Document is then set
				// to null, the named-entry removal finds an empty list and raises nothing.
				mItems.Clear();
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

				Document = null;
				mPages = value;

				if (mPages != null)
				{
					mPages.CollectionChanged += OnPagesChanged;
					// Assigned before pages are scanned, so named entries come before annotation
					// entries in the list.
					Document = mPages.Document;

					int found = 0;
					foreach (var page in mPages)
					{
						if (page == null)
							continue;

						page.AnnotationChanged += OnPageAnnotationChanged;
						page.AnnotationInserted += OnPageAnnotationChanged;
						page.AnnotationRemoved += OnPageAnnotationRemoved;
						AddPageComments(page);
						found++;
					}

					// For example, 5 pages with 2 still null gives found = 3, so the flag is set.
					mScanPages = found < mPages.Count;
				}
			}
		}

		private void OnDocumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a replaced name dictionary matters here; other document properties are ignored.
			if (e.PropertyName == nameof(PDF.Document.NameDictionary))
			{
				NameDictionary = Document.NameDictionary;
				return;
			}
		}

		private NameDictionary mNameDictionary;
		private Document mDocument;

		public EmbeddedFileInfo this[int index] => mItems[index];

		public int Count => mItems.Count;

		/// <summary>Lets go of the pages' and the name dictionary's events.</summary>
		public void Close() => Pages = null;

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Boxes the list's struct enumerator, which implements
		/// IEnumerator&lt;EmbeddedFileInfo&gt;.
		/// </summary>
		public IEnumerator<EmbeddedFileInfo> GetEnumerator() => (IEnumerator<EmbeddedFileInfo>)mItems.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => mItems.GetEnumerator();

		private void OnItemModified(object sender, NameDictionaryEventArgs e)
		{
			// Other name-dictionary categories are ignored by all three dictionary handlers.
			if (e.Category != "EmbeddedFiles")
				return;

			var nameDictionary = (NameDictionary)sender;
			int index = 0;
			foreach (var embeddedFile in mItems)
			{
				// Only the first entry with the matching name is replaced by a fresh info object,
				// and the change is reported as a Replace at that index.
				if (e.Name == embeddedFile.Name)
				{
					EmbeddedFileInfo info = new EmbeddedFileInfo();
					info.Name = e.Name;
					info.FileSpecification = nameDictionary.GetEmbeddedFile(e.Name);
					mItems[index] = info;
					CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, info, embeddedFile, index));
					break;
				}
				index++;
			}
		}

		private void OnItemRemoved(object sender, NameDictionaryEventArgs e)
		{
			if (e.Category != "EmbeddedFiles")
				return;

			var nameDictionary = (NameDictionary)sender;
			int index = 0;
			foreach (var embeddedFile in mItems)
			{
				// The loop breaks at once, so the enumerator is never advanced after the RemoveAt.
				if (e.Name == embeddedFile.Name)
				{
					mItems.RemoveAt(index);
					CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, embeddedFile, index));
					break;
				}
				index++;
			}
		}

		private void OnItemInserted(object sender, NameDictionaryEventArgs e)
		{
			if (e.Category != "EmbeddedFiles")
				return;

			var nameDictionary = (NameDictionary)sender;

			try
			{
				// New named entries always go at the end of the list.
				int index = Count;
				EmbeddedFileInfo info = new EmbeddedFileInfo();
				info.Name = e.Name;
				info.FileSpecification = nameDictionary.GetEmbeddedFile(e.Name);
				mItems.Insert(index, info);
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, info, index));
			}
			catch (Exception)
			{ }
		}

		~EmbeddedFilesCollection()
		{
		}

		private void OnPagesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Replace:
					// Each slot unhooks its old page and drops that page's entries, then hooks the
					// new page. The new page's entries are appended at the end, not placed at the
					// old page's position.
					for (int i = 0; i < e.NewItems.Count; i++)
					{ 
						if (e.OldItems[i] != null)
						{
							Page oldPage = (Page)e.OldItems[i];
							oldPage.AnnotationChanged -= OnPageAnnotationChanged;
							oldPage.AnnotationInserted -= OnPageAnnotationChanged;
							oldPage.AnnotationRemoved -= OnPageAnnotationRemoved;
							RemovePageComments(oldPage.Id);
						}

						if (e.NewItems[i] != null)
						{
							Page newPage = (Page)e.NewItems[i];
							newPage.AnnotationChanged += OnPageAnnotationChanged;
							newPage.AnnotationInserted += OnPageAnnotationChanged;
							newPage.AnnotationRemoved += OnPageAnnotationRemoved;
							AddPageComments(newPage);
						}
					}

					if (!mScanPages)
						break;

					foreach (var item in mPages)
					{
						// A null page still remains, so the method returns and the flag stays set.
						if (item == null)
							return;
					}

					mScanPages = false;

					break;

				case NotifyCollectionChangedAction.Remove:
					for (int i = 0; i < e.OldItems.Count; i++)
					{
						var page = e.OldItems[i] as Page;
						if (page != null)
						{
							page.AnnotationChanged -= OnPageAnnotationChanged;
							page.AnnotationInserted -= OnPageAnnotationChanged;
							page.AnnotationRemoved -= OnPageAnnotationRemoved;
							RemovePageComments(page.Id);
						}
					}
					break;

				case NotifyCollectionChangedAction.Add:
					for (int i = 0; i < e.NewItems.Count; i++)
					{
						var page = e.NewItems[i] as Page;
						if (page != null)
						{
							page.AnnotationChanged += OnPageAnnotationChanged;
							page.AnnotationInserted += OnPageAnnotationChanged;
							page.AnnotationRemoved += OnPageAnnotationRemoved;
							AddPageComments(page);
						}
					}
					break;

				// Reset, Move and any other action throw NotImplementedException.
				default:
					throw new NotImplementedException();
			}
		}

		private void RemovePageComments(ObjectId id)
		{
			int index = 0;
			// The index does not advance after a removal, because the next item shifts into the
			// same slot. For example, [p1, p1, p2] removes slot 0 twice, then steps past p2.
			while (index < mItems.Count)
			{
				var embeddedFile = mItems[index];
				if (embeddedFile.PageId == id)
				{
					mItems.RemoveAt(index);
					CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, embeddedFile, index));
				}
				else
				{
					index++;
				}
			}
		}

		private void AddPageComments(Page page)
		{
			foreach (var item in page.Annotations)
			{
				var attachment = item as FileAttachmentAnnotation;
				// Skips annotations that are not file attachments, that have no specification, or
				// whose id is not valid.
				if (attachment == null || attachment.FileSpecification == null || !attachment.Id.IsValid())
					continue;

				EmbeddedFileInfo info = new EmbeddedFileInfo();
				info.PageId = page.Id;
				info.AnnotationId = item.Id;
				info.FileSpecification = attachment.FileSpecification;
				int index = mItems.Count;
				mItems.Insert(index, info);
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, info, index));
			}
		}

		private void OnPageAnnotationRemoved(object sender, AnnotationEventArgs e)
		{
			// Annotations without a reserved id are ignored; otherwise the first entry with the
			// same AnnotationId is removed.
			if(!e.Annotation.HasReservedId)
				return;

			var page = (Page)sender;

			int index = 0;
			foreach (var embeddedFile in mItems)
			{
				if (embeddedFile.AnnotationId == e.Annotation.Id)
				{
					mItems.RemoveAt(index);
					CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, embeddedFile, index));
					break;
				}
				index++;
			}
		}

		/// <summary>
		/// Handles both changed and inserted annotations, since the Pages setter and OnPagesChanged
		/// hook this handler to both events.
		/// </summary>
		private void OnPageAnnotationChanged(object sender, AnnotationEventArgs e)
		{
			if (!e.Annotation.Id.IsValid())
				return;

			var page = (Page)sender;
			int index = 0;

			FileAttachmentAnnotation attachment = e.Annotation as FileAttachmentAnnotation;
			if (attachment == null)
				return;


			EmbeddedFileInfo info;

			foreach (var item in mItems)
			{
				if (item.AnnotationId == e.Annotation.Id)
				{
					// A tracked attachment that lost its specification is removed. One that still
					// has a specification is updated in place, which raises only PropertyChanged
					// on the item.
					if (attachment.FileSpecification == null)
					{
						mItems.RemoveAt(index);
						CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
					}
					else
						item.FileSpecification = attachment.FileSpecification;

					return;
				}
				index++;
			}
			// After a full loop with no match, index equals Count, so a new entry is appended at
			// the end.
			if (attachment.FileSpecification == null)
				return;

			info = new EmbeddedFileInfo();
			info.PageId = page.Id;
			info.AnnotationId = e.Annotation.Id;
			info.FileSpecification = attachment.FileSpecification;
			mItems.Insert(index, info);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, info, index));
			
		}
	}
}
