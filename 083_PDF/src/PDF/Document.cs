/*
 * Wraps a native PDF engine document in a managed object that exposes its pages, outline,
 * permissions, scripting, undo states, saving and closing. Most members call through the
 * m_pDocument pointer, turn nonzero engine results into exceptions with Error.ThrowIfError, and
 * end with GC.KeepAlive. That keeps the object reachable, so its finalizer, which runs
 * Dispose(false), cannot run while a native call is under way. The nested Observer takes engine
 * notifications and forwards them through a weak reference to the Raise methods, which fire the
 * public events. Saving and closing share state: OnSaveSuccess or OnSaveFailure consume the
 * recorded save paths, and the close task source keeps Close and CloseAsync from starting a second
 * close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Permissions = PDF.Controls.Permissions;

namespace PDF
{
	public partial class Document : INotifyPropertyChanged, IDisposable
	{
		/// <summary>
		/// Native engine document that almost every member dereferences; IsModified, IsSigned,
		/// IsTagged, HasAnyIdsMarkedAsQuickSign and Form check it for null first.
		/// </summary>
		protected unsafe CPdfDocument* m_pDocument;
		protected unsafe IPdfDocumentObserver* m_pObserver;
		protected DocumentEnvironment mEnvironment = null;
		protected Outline mOutline = null;
		protected NameDictionary mNameDictionary = null;
		protected OptionalContent mOptionalContent = null;
		protected string mPassword = null;
		protected DocumentInfo mDocumentInfo = null;
		/// <summary>
		/// Native handle for the locked file.
		/// </summary>
		protected unsafe CPdfFile* m_pLockFile = null;

		/// <summary>
		/// Null until CloseAsync first runs; once set, Close does nothing and later CloseAsync
		/// calls return the same task.
		/// </summary>
		protected TaskCompletionSource<object> mCloseTaskCompletionSource = null;

		protected EventHandler mClosedEventHandler = null;

		/// <summary>
		/// Receives engine notifications and forwards each one to its Document, if that Document is
		/// still alive.
		/// </summary>
		public class Observer
		{
			/// <summary>
			/// Weak, so the observer never keeps the Document alive; once the Document is
			/// collected, notifications are dropped silently.
			/// </summary>
			WeakReference<Document> mDocument;

			public Observer(Document document)
			{
				mDocument = new WeakReference<Document>(document);
			}

			public void RaisePagesReloaded()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePagesReloaded();

				// Keeps the observer itself reachable until the forwarded call has returned.
				GC.KeepAlive(this);
			}

			public void RaisePagesRemoved(PageRangeIdsEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePagesRemoved(args);

				GC.KeepAlive(this);
			}

			public void RaisePagesInserted(PageRangeEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePagesInserted(args);

				GC.KeepAlive(this);
			}

			public void RaisePageLabelsChanged(PageRangeEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePageLabelsChanged(args);

				GC.KeepAlive(this);
			}

			public void RaisePagesRestored(PagesRestoredEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePagesRestored(args);

				GC.KeepAlive(this);
			}

			public void RaiseOutlineReloaded()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseOutlineReloaded();

				GC.KeepAlive(this);
			}

			public void RaiseOutlineItemMoved(IndexPathMoveEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseOutlineItemMoved(args);

				GC.KeepAlive(this);
			}

			public void RaiseOutlineItemInserted(IndexPathEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseOutlineItemInserted(args);

				GC.KeepAlive(this);
			}

			public void RaiseOutlineItemDeleted(IndexPathEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseOutlineItemDeleted(args);

				GC.KeepAlive(this);
			}

			public void RaiseOutlineItemChanged(IndexPathEventArgs args)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseOutlineItemChanged(args);

				GC.KeepAlive(this);
			}

			public void RaiseDocumentInfoChanged()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaisePropertyChanged(document, new PropertyChangedEventArgs("DocumentInfo"));

				GC.KeepAlive(this);
			}

			public void RaiseSignaturesChanged()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseSignaturesChanged(document, EventArgs.Empty);

				GC.KeepAlive(this);
			}

			public void RaiseEffectivePermissionsChanged()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
				{
					// Listeners hear the change twice, first as a PropertyChanged for
					// EffectivePermissions, then through EffectivePermissionsChanged with null
					// arguments.
					document.RaisePropertyChanged(document, new PropertyChangedEventArgs("EffectivePermissions"));
					document.EffectivePermissionsChanged?.Invoke(document, null);
				}

				GC.KeepAlive(this);
			}

			public void RaiseErrorOccurred(int err)
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseErrorOccurred(document, new ErrorOccurredEventArgs((ErrorCode)err));

				GC.KeepAlive(this);
			}

			public void RaiseClosed()
			{
				Document document = null;
				if (mDocument.TryGetTarget(out document))
					document.RaiseClosed(document, EventArgs.Empty);

				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// When the engine reports the document as read-only, only the bits in Permissions.ReadOnly
		/// survive; otherwise the input is returned unchanged.
		/// </summary>
		private unsafe Permissions GetEffectivePermissions(Permissions permissions)
		{
			if (m_pDocument->IsReadOnly() != 0)
			{
				GC.KeepAlive(this);
				return permissions & Permissions.ReadOnly;
			}

			return permissions;
		}

		protected bool mIsNew = false;

		/// <summary>
		/// Path that the parameterless LockFile locks again.
		/// </summary>
		internal string mPath = null;
		/// <summary>
		/// Paths recorded for a save in progress; OnSaveSuccess and OnSaveFailure choose which one
		/// to lock and then clear both.
		/// </summary>
		internal string mSaveDestPath = null;
		internal string mSaveSrcPath = null;

		void Release()
		{
			DisposeInternal();
		}

		public event EventHandler OutlineReloaded;
		protected void RaiseOutlineReloaded()
		{
			if (OutlineReloaded != null)
				OutlineReloaded(this, EventArgs.Empty);
		}

		public event EventHandler<IndexPathMoveEventArgs> OutlineItemMoved;
		protected void RaiseOutlineItemMoved(IndexPathMoveEventArgs args)
		{
			if (OutlineItemMoved != null)
				OutlineItemMoved(this, args);
		}

		public event EventHandler<IndexPathEventArgs> OutlineItemInserted;
		protected void RaiseOutlineItemInserted(IndexPathEventArgs args)
		{
			if (OutlineItemInserted != null)
				OutlineItemInserted(this, args);
		}

		public event EventHandler<IndexPathEventArgs> OutlineItemDeleted;
		protected void RaiseOutlineItemDeleted(IndexPathEventArgs args)
		{
			if (OutlineItemDeleted != null)
				OutlineItemDeleted(this, args);
		}

		public event EventHandler<IndexPathEventArgs> OutlineItemChanged;
		protected void RaiseOutlineItemChanged(IndexPathEventArgs args)
		{
			if (OutlineItemChanged != null)
				OutlineItemChanged(this, args);
		}

		public event EventHandler PagesReloaded;
		protected void RaisePagesReloaded()
		{
			if (PagesReloaded != null)
				PagesReloaded(this, EventArgs.Empty);
		}

		public event EventHandler<PageRangeIdsEventArgs> PagesRemoved;
		protected void RaisePagesRemoved(PageRangeIdsEventArgs args)
		{
			if (PagesRemoved != null)
				PagesRemoved(this, args);
		}

		public event EventHandler<PageRangeEventArgs> PagesInserted;
		protected void RaisePagesInserted(PageRangeEventArgs args)
		{
			if (PagesInserted != null)
				PagesInserted(this, args);
		}

		public event EventHandler<PageRangeEventArgs> PageLabelsChanged;
		protected void RaisePageLabelsChanged(PageRangeEventArgs args)
		{
			if (PageLabelsChanged != null)
				PageLabelsChanged(this, args);
		}

		public event EventHandler<PagesRestoredEventArgs> PagesRestored;
		protected void RaisePagesRestored(PagesRestoredEventArgs args)
		{
			if (PagesRestored != null)
				PagesRestored(this, args);
		}

		public event EventHandler<StateChangeEventArgs> StateRestored;
		protected void RaiseStateRestored(StateChangeEventArgs args)
		{
			if (StateRestored != null)
				StateRestored(this, args);
		}

		public virtual event PropertyChangedEventHandler PropertyChanged;
		protected virtual void RaisePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (PropertyChanged != null)
				PropertyChanged(sender, args);
		}

		public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;
		protected void RaiseErrorOccurred(object sender, ErrorOccurredEventArgs args)
		{
			if (ErrorOccurred != null)
				ErrorOccurred(sender, args);
		}

		public event EventHandler SignaturesChanged;

		/// <summary>Raised when the permissions that the document grants changed (as its security handler changed).</summary>
		public event EventHandler<object> EffectivePermissionsChanged;

		protected void RaiseSignaturesChanged(object sender, EventArgs args)
		{
			SignaturesChanged?.Invoke(sender, args);
		}

		public event EventHandler Closed;

		protected void RaiseClosed(object sender, EventArgs args)
		{
			Closed?.Invoke(sender, args);
		}

		/// <summary>
		/// Wraps the engine's user data in a managed Dictionary, or passes null when the state
		/// carried none, before StateRestored fires with the direction flag.
		/// </summary>
		protected unsafe void OnStateRestored(CPdfDictionary* userData, bool backward)
		{
			Dictionary userDataDictionary;
			if (userData != null)
				userDataDictionary = new Dictionary(userData);
			else
				userDataDictionary = null;

			RaiseStateRestored(new StateChangeEventArgs(userDataDictionary, backward));
		}

		/// <summary>
		/// These overloads forward with no user data, and those without the flag leave undo enabled
		/// (disableUndo false).
		/// </summary>
		public void PushState(bool disableUndo)
		{
			PushState(null, disableUndo);
		}

		public void PushState()
		{
			PushState(null, false);
		}

		public void PushState(Dictionary userData)
		{
			PushState(userData, false);
		}

		public unsafe void RestoreLastStableState()
		{
			Error.ThrowIfError(m_pDocument->RestoreLastStableState());
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The engine's state id is cast to int.
		/// </summary>
		public unsafe int CurrentStateId
		{
			get
			{
				int ret = (int)m_pDocument->GetCurrentStateId();
				GC.KeepAlive(this);
				return ret;
			}
		}

		public event EventHandler SaveChanges;
		protected void RaiseSaveChanges(object sender, EventArgs args)
		{
			SaveChanges?.Invoke(sender, args);
		}

		/// <summary>
		/// Reads the delegate into a local once, so a handler removed on another thread between the
		/// check and the call cannot make the call fail.
		/// </summary>
		public void RequestSaveChanges()
		{
			EventHandler handler;
			EventArgs args = EventArgs.Empty;

			handler = SaveChanges;
			if (handler != null)
				handler(this, args);
		}

		public DocumentEnvironment Environment
		{
			get
			{
				return mEnvironment;
			}
		}

		public unsafe string Password
		{
			get
			{
				// Builds the managed string from the engine's password characters on every read.
				var ret = new string(m_pDocument->GetPasswordString());
				GC.KeepAlive(this);
				return ret;
			}
		}

		public Outline Outline
		{
			get
			{
				// Created on first access and cached, so every later read returns the same
				// Outline.
				if (mOutline == null)
					mOutline = new Outline(this);
				return mOutline;
			}
		}

		public DocumentInfo DocumentInfo
		{
			get
			{
				if (mDocumentInfo == null)
					mDocumentInfo = new DocumentInfo(this);
				return mDocumentInfo;
			}
		}

		public unsafe void EnableModifications()
		{
			m_pDocument->EnableModifications();
			GC.KeepAlive(this);
		}

		public unsafe void DisableModifications()
		{
			m_pDocument->DisableModifications();
			GC.KeepAlive(this);
		}

		public unsafe Permissions Permissions
		{
			get
			{
				ulong retval = m_pDocument->GetPermissions();

				if (mContainsXFA)
				{
					// With XFA content, the bits of this mask are cleared from what the engine
					// grants.
					retval &= ~0xA8000600UL;
				}

				return (Permissions)retval;
			}
		}

		public unsafe Permissions FullAccessPermissions
		{
			get
			{
				// Both branches read the engine's full-access permissions; only the XFA branch
				// masks them.
				if (mContainsXFA)
				{
					ulong retval = m_pDocument->GetFullAccessPermissions();
					GC.KeepAlive(this);

					// The XFA case clears the same bits from the full-access permissions as
					// Permissions does.
					retval &= ~0xA8000600UL;

					return (Permissions)retval;
				}

				ulong ret = m_pDocument->GetFullAccessPermissions();
				GC.KeepAlive(this);
				return (Permissions)ret;
			}
		}

		public unsafe Permissions EffectivePermissions
		{
			get
			{
				// Same masking as Permissions; the read-only step below then narrows the result
				// further.
				ulong retval = m_pDocument->GetPermissions();

				if (mContainsXFA)
				{
					retval &= ~0xA8000600UL;
				}

				if (m_pDocument->IsReadOnly() != 0)
				{
					GC.KeepAlive(this);
					// Remove all non read-only permissions
					return (Permissions)(retval & 0x107802140UL);
				}

				return (Permissions)retval;
			}
		}

		public unsafe Permissions FullAccessEffectivePermissions
		{
			get
			{
				// Starts from FullAccessPermissions, so the XFA masking has already been applied
				// before the read-only filter.
				Permissions permissions = FullAccessPermissions;

				if (m_pDocument->IsReadOnly() != 0)
				{
					GC.KeepAlive(this);
					// Remove all non read-only permissions
					return permissions & Permissions.ReadOnly;
				}

				return permissions;
			}
		}

		public unsafe Form Form
		{
			get
			{
				// The pointer is copied to a local before the null check, and a new Form wrapper
				// is built on every read.
				var document = m_pDocument;

				if (document == null)
					return null;

				var pdfForm = document->GetForm();

				if (pdfForm == null)
				{
					GC.KeepAlive(this);
					return null;
				}

				return new Form(this, pdfForm);
			}
		}

		public unsafe NameDictionary NameDictionary
		{
			get
			{
				// Built from the native pointer on first access and cached afterwards.
				if (mNameDictionary == null)
					mNameDictionary = new NameDictionary(m_pDocument);
				return mNameDictionary;
			}
		}

		private int mRotation;

		/// <summary>
		/// The rotation of the document's view, in degrees: the one last set, which the engine is handed.
		/// </summary>
		public unsafe int Rotation
		{
			get
			{
				return mRotation;
			}
			set
			{
				// ThrowIfError runs before the store, so a rejected value leaves mRotation
				// unchanged and RotationChanged is not raised.
				Error.ThrowIfError(m_pDocument->SetRotation(value));
				mRotation = value;
				RotationChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler RotationChanged;
		protected void RaiseRotationChanged(object sender, EventArgs args)
		{
			RotationChanged?.Invoke(sender, args);
		}

		public unsafe void ClearFocus()
		{
			m_pDocument->ClearFocus();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Each InsertPage overload inserts a count of 1; those without a unit pass 1.0, and those
		/// without the flag extend the ending page labels range.
		/// </summary>
		public void InsertPage(int position, Rect boundingBox, double userUnit, bool extendEndingPageLabelsRange)
		{
			InsertPages(position, 1, boundingBox, userUnit, extendEndingPageLabelsRange);
		}

		public void InsertPage(int position, Rect boundingBox, float userUnit)
		{
			InsertPages(position, 1, boundingBox, userUnit, true);
		}

		public void InsertPage(int position, Rect boundingBox, bool extendEndingPageLabelsRange)
		{
			InsertPages(position, 1, boundingBox, extendEndingPageLabelsRange);
		}

		public void InsertPage(int position, Rect boundingBox)
		{
			InsertPages(position, 1, boundingBox, 1.0, true);
		}

		public void InsertPages(int position, int count, Rect boundingBox, bool extendEndingPageLabelsRange)
		{
			InsertPages(position, count, boundingBox, 1.0, extendEndingPageLabelsRange);
		}

		public void ImportPages(Document srcDocument, IEnumerable<System.Windows.Controls.PageRange> srcRanges, int dstIndex, bool extendPageLabelsRange, CancellationToken cancellationToken)
		{
			ImportPages(srcDocument, srcRanges, dstIndex, extendPageLabelsRange, cancellationToken, null);
		}

		public void ImportPages(Document srcDocument, IEnumerable<System.Windows.Controls.PageRange> srcRanges, int dstIndex, bool extendPageLabelsRange)
		{
			// A default CancellationToken can never be cancelled, so this overload runs the import
			// to the end.
			CancellationToken cancellationToken = new CancellationToken();
			ImportPages(srcDocument, srcRanges, dstIndex, extendPageLabelsRange, cancellationToken, null);
		}

		public Task EmbedAnnotationsAsync(ISet<ObjectId> annotations, CancellationToken cancellationToken, IProgress<float> progress)
		{
			// Forwards with the flag set to true.
			return EmbedAnnotationsAsync(annotations, true, cancellationToken, progress);
		}

		public unsafe void SetCurrentPage(Page page)
		{
			// A null page, or a page without a native page behind it, is ignored and raises no
			// error.
			if (page != null)
			{
				var pdfPage = page.PdfPage();
				if (pdfPage != null)
					m_pDocument->SetCurrentPage(pdfPage);
			}
			GC.KeepAlive(this);
		}

		public unsafe void SetCurrentPage(int page)
		{
			// The index is cast to ulong before it reaches the engine.
			m_pDocument->SetCurrentPage((ulong)page);
			GC.KeepAlive(this);
		}

		public void EvaluateScript(string script)
		{
			// Runs the script with the JavaScript media type as the default language.
			EvaluateScript(script, "application/javascript");
		}

		public unsafe void Post(Event @event)
		{
			Error.ThrowIfError(m_pDocument->PostEvent(@event.PdfEvent()));
			GC.KeepAlive(this);
		}

		public unsafe void PauseScripts()
		{
			m_pDocument->PauseScripts();
			GC.KeepAlive(this);
		}

		public unsafe void ResumeScripts()
		{
			m_pDocument->ResumeScripts();
			GC.KeepAlive(this);
		}

		public unsafe bool IsProcessingScript
		{
			get
			{
				bool ret = m_pDocument->IsProcessingScript();
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe bool IsEventQueueEmpty
		{
			get
			{
				bool ret = m_pDocument->IsEventQueueEmpty();
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe bool CanSaveWritableForm
		{
			get
			{
				bool ret = m_pDocument->CanSaveWritableForm();
				GC.KeepAlive(this);
				return ret;
			}
		}

		public unsafe bool InteractiveFeaturesEnabled
		{
			get
			{
				bool ret = m_pDocument->InteractiveFeaturesEnabled();
				GC.KeepAlive(this);
				return ret;
			}
			set
			{
				if (value)
					m_pDocument->EnableInteractiveFeatures();
				else
					m_pDocument->DisableInteractiveFeatures();

				GC.KeepAlive(this);
			}
		}

		public unsafe void OnSaveSuccess()
		{
			// Engine result 0 means success, and the destination file is locked. On any other
			// result the source is locked again if a path was recorded. Both paths are cleared
			// before the error is thrown, so a failed save leaves no stale paths.
			int result = m_pDocument->OnSaveSuccess();
			if (result == 0)
				LockFile(mSaveDestPath);
			else if (mSaveSrcPath != null)
				LockFile(mSaveSrcPath);

			mSaveSrcPath = null;
			mSaveDestPath = null;
			Error.ThrowIfError(result);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Call once after a save failed: the source, if a source path was recorded, is locked again and both save
		/// paths are cleared.
		/// </summary>
		public void OnSaveFailure()
		{
			if (mSaveSrcPath != null)
				LockFile(mSaveSrcPath);

			mSaveSrcPath = null;
			mSaveDestPath = null;
		}

		internal void LockFile()
		{
			// Does nothing for a document that has no recorded path.
			if (mPath != null)
				LockFile(mPath);
		}

		public unsafe void Close()
		{
			// Skipped once CloseAsync has created its task source, so a synchronous close never
			// overlaps an asynchronous one.
			if (mCloseTaskCompletionSource == null)
			{
				CPdfDocument.Close(m_pDocument, false);
				GC.KeepAlive(this);
			}
		}

		public unsafe Task CloseAsync()
		{
			var closeTaskCompletionSource = mCloseTaskCompletionSource;
			if (closeTaskCompletionSource != null)
			{
				Task task = closeTaskCompletionSource.Task;
				GC.KeepAlive(this);
				return task;
			}

			mCloseTaskCompletionSource = new TaskCompletionSource<object>();

			// While the engine reports a save in progress, the task completes at once and no close
			// is issued here.
			if (m_pDocument->IsBeingSaved() != 0)
			{
				mCloseTaskCompletionSource.SetResult(null);
			}
			else
			{
				// When the engine reports the document still open, an asynchronous close is
				// started (second argument true); in this branch the returned task is not
				// completed by this method.
				if (m_pDocument->IsClosed() == 0)
					CPdfDocument.Close(m_pDocument, true);
			}

			Task ret = mCloseTaskCompletionSource.Task;
			GC.KeepAlive(this);
			return ret;
		}

		internal unsafe CPdfDocument* PdfDocument()
		{
			return m_pDocument;
		}

		internal unsafe IPdfDocumentObserver* PdfObserver()
		{
			return m_pObserver;
		}

		protected ulong MemoryPressure
		{
			get
			{
				// Example: with an environment whose XObjectCacheSize is 50,000,000, the result is
				// 150,000,000; without an environment it is 100,000,000.
				var cacheSize = 100000000L;
				var pEnvironment = mEnvironment;
				if (pEnvironment != null)
					cacheSize = (long)pEnvironment.Environment.XObjectCacheSize + 100000000L;
				GC.KeepAlive(this);
				return (ulong)cacheSize;
			}
		}

		public unsafe int PageCount
		{
			get
			{
				int ret = (int)m_pDocument->GetPageCount();
				GC.KeepAlive(this);
				return ret;
			}
		}

		/// <summary>
		/// Adds a new stream object with the dictionary as its header and the data as its
		/// content, compressed when asked; gives the new object's id.
		/// </summary>
		public unsafe ObjectId AddObject(Dictionary header, byte[] data, bool compress)
		{
			ObjectId id;
			// Pins the array so the engine can read it in place; the object and generation numbers
			// are written straight into the new id.
			fixed (byte* pData = data)
				Error.ThrowIfError(Module1.DocumentAddObject(m_pDocument, header.PdfDictionary(), pData, (uint)data.Length, compress, &id.mObject, &id.mGeneration));
			GC.KeepAlive(this);
			return id;
		}

		/// <summary>
		/// Adds a new stream object whose content is read from the input stream.
		/// </summary>
		public ObjectId AddObject(Dictionary header, Windows.Storage.Streams.IInputStream data, bool compress)
		{
			var content = new System.IO.MemoryStream();
			// Copies the whole input into memory and then reuses the byte array overload.
			System.IO.WindowsRuntimeStreamExtensions.AsStreamForRead(data).CopyTo(content);
			return AddObject(header, content.ToArray(), compress);
		}

		/// <summary>
		/// Replaces the object of that id with a stream object made as AddObject makes it; gives the id.
		/// </summary>
		public unsafe ObjectId SetObject(ObjectId id, Dictionary header, byte[] data, bool compress)
		{
			// The caller's id is returned unchanged; the engine writes no new id.
			fixed (byte* pData = data)
				Error.ThrowIfError(Module1.DocumentSetObject(m_pDocument, id.mObject, id.mGeneration, header.PdfDictionary(), pData, (uint)data.Length, compress));
			GC.KeepAlive(this);
			return id;
		}

		/// <summary>
		/// Loads the page at the zero-based index from the engine.
		/// </summary>
		public unsafe Page LoadPage(int index)
		{
			CPdfPage* page = null;
			// The index is cast to uint, and the native page the engine writes out is wrapped in a
			// new Page.
			Error.ThrowIfError(Module1.DocumentLoadPage(m_pDocument, (uint)index, &page));
			GC.KeepAlive(this);
			return new Page(this, page);
		}

		/// <summary>
		/// The zero-based number of the page whose object the id names.
		/// </summary>
		public unsafe int GetPageNumberById(ObjectId id)
		{
			// Starts at -1 before the engine fills in the page number.
			int page = -1;
			Error.ThrowIfError(Module1.DocumentGetPageNumberById(m_pDocument, id.mObject, id.mGeneration, &page));
			GC.KeepAlive(this);
			return page;
		}

		public unsafe void ExtendPrecedingPageLabelRange(int firstPage, int lastPage)
		{
			// Both bounds checks throw ArgumentOutOfRangeException; only firstPage is checked
			// against PageCount.
			if (firstPage > lastPage)
				throw new ArgumentOutOfRangeException();

			if (firstPage < 0 || firstPage >= PageCount)
				throw new ArgumentOutOfRangeException();

			// The engine takes a start and a count: firstPage 2 and lastPage 5 give count 5 - 2 +
			// 1 = 4.
			int error = m_pDocument->ExtendPrecedingPageLabelRange((uint)firstPage, (uint)(lastPage - firstPage + 1));
			// An engine result of -998 is passed over without throwing; every other result goes
			// through ThrowIfError.
			if (error != -998)
				Error.ThrowIfError(error);
			GC.KeepAlive(this);
		}

		public unsafe PageLabelStyle GetPageLabelStyle(int page)
		{
			var ret = (PageLabelStyle)m_pDocument->GetPageLabelStyle((uint)page);
			GC.KeepAlive(this);
			return ret;
		}

		public unsafe bool RequiresPassword
		{
			get
			{
				var ret = m_pDocument->RequiresPassword();
				GC.KeepAlive(this);
				return ret != 0;
			}
		}

		public void SetPassword(string password)
		{
			// An empty string is accepted; only null is rejected before the engine is asked.
			if (password == null)
				throw new ArgumentNullException();

			Error.ThrowIfError(SetPasswordInternal(password));
			GC.KeepAlive(this);
		}

		public unsafe bool IsModified
		{
			get
			{
				// A null native document reads as not modified instead of throwing.
				int modified = m_pDocument != null && m_pDocument->IsDocumentModified() != 0 ? 1 : 0;
				GC.KeepAlive(this);
				return modified != 0;
			}
		}

		public unsafe bool IsSigned
		{
			get
			{
				int signedVal = m_pDocument != null && m_pDocument->IsSigned() != 0 ? 1 : 0;
				GC.KeepAlive(this);
				return signedVal != 0;
			}
		}

		public unsafe bool IsTagged
		{
			get
			{
				int taggedVal = m_pDocument != null && m_pDocument->IsTagged() != 0 ? 1 : 0;
				GC.KeepAlive(this);
				return taggedVal != 0;
			}
		}

		/// <summary>
		/// Set from within the assembly; read by Permissions, FullAccessPermissions and
		/// EffectivePermissions to choose masking.
		/// </summary>
		internal bool mContainsXFA = false;

		public bool ContainsXFA
		{
			get
			{
				return mContainsXFA;
			}
		}

		public unsafe bool HasAnyIdsMarkedAsQuickSign
		{
			get
			{
				int quickSignVal = m_pDocument != null && m_pDocument->HasAnyIdsMarkedAsQuickSign() != 0 ? 1 : 0;
				GC.KeepAlive(this);
				return quickSignVal != 0;
			}
		}

		/// <summary>
		/// Both the explicit and the finalizer paths end in DisposeInternal, whatever the disposing
		/// flag; Release does the same.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			DisposeInternal();
		}

		~Document()
		{
			Dispose(false);
		}
		public void Dispose()
		{
			Dispose(true);
			// Explicit disposal already ran the cleanup, so the finalizer is removed from the
			// queue.
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}

		public Task SaveOptimizedAsync(string path, CancellationToken cancellationToken, IProgress<float> progress)
		{
			// Saves with default compression options and false for the second argument.
			CompressionOptions options = new CompressionOptions();
			return SaveOptimizedAsync(path, false, options, cancellationToken, progress);
		}
	}
}
