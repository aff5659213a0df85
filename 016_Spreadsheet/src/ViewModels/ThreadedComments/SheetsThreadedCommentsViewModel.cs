/*
 * Mirrors a spreadsheet's threaded comments, kept by ExcelLib, into the Threads list, and writes
 * user actions back to the library. Each command (new, reply, edit, discard, delete) finds its
 * cell from the comment's CommentData or from the active selection. It then calls ExcelLib and
 * finally reports to the parent root view model. While attached, a CommentChanged event with null
 * args rebuilds Threads from the library. The rebuild keeps each thread's expanded state and the
 * selection, matched by Guid. _internalIDs supplies the thread and comment ids and is reset
 * whenever the threads are cleared. DontChangeSelection stops a selection set by code from moving
 * the sheet's cursor.
 */
using ExcelLibInterop;
using MiraLor;
using MiraLor.DialogServices;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Wpf.Controls.Comments;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using Spreadsheet.EventSources;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Spreadsheet.ViewModels.ThreadedComments
{
	public class SheetsThreadedCommentsViewModel
			: ThreadedCommentsViewModel
	{
		/// <summary>
		/// Told after every command and asked whether editing is in progress.
		/// </summary>
		private SheetsRootThreadedCommentsViewModel _parent;
		/// <summary>
		/// Running id counter; AddThreadedComment reserves one id per comment in a thread.
		/// </summary>
		private int _internalIDs = 0;
		private readonly bool _singleCommentView; // only one comment shows (the comment of the cell the user is editing)

		public SheetsThreadedCommentsViewModel(ICurrentAuthorProvider currentAuthorProvider, IMessageBoxDialogService dialogService, SheetsRootThreadedCommentsViewModel pp, bool singleCommentView)
				: base(currentAuthorProvider, dialogService)
		{
			_parent = pp;
			_singleCommentView = singleCommentView;
		}

		public bool SingleCommentView
		{
			get { return _singleCommentView; }
		}

		public bool ShowAddComment
		{
			get { return !_singleCommentView; }
		}

		/// <summary>
		/// Id of first comment or -1 if no comments. We use to set the focus to it.
		/// </summary>
		public int FirstId
		{
			get
			{
				if (Threads.Count > 0)
				{
					return Threads[0].Id;
				}
				return -1;
			}
		}

		/// <summary>
		/// Set while code changes the selection, so UpdateSelectedThreadIndexFromSelectedCommentId
		/// does not jump to the comment's cell.
		/// </summary>
		public bool DontChangeSelection { get; internal set; }

		public string SheetName { get; internal set; }

		public bool IsFocused { get; internal set; }

		#region Events
		/// <summary>
		/// Pair with DettachFromEvents; until then this instance keeps handling CommentChanged.
		/// </summary>
		public void AttachToEvents()
		{
			GlobalControlEvents.CommentChanged += OnCommentChanged;
		}

		public void DettachFromEvents()
		{
			GlobalControlEvents.CommentChanged -= OnCommentChanged;
		}

		#endregion

		#region UI Bindings

		/// <summary>
		/// Resets ids to start again at 1. A non-empty list is replaced by a new empty collection;
		/// an already empty one is kept.
		/// </summary>
		public void ClearThreads()
		{
			_internalIDs = 0;
			if (Threads != null && Threads.Count > 0)
			{
				Threads = new System.Collections.ObjectModel.ObservableCollection<CommentThreadViewModel>();
			}
		}

		public override bool IsEditingComment
		{
			// Defers to the parent, while IsEditing below reports this instance's own base state.
			get { return _parent.IsEditing(); }
		}

		protected override bool CanAddTemporaryThreadImpl(object param)
		{
			// Returns false while editing, or when the active cell already has a plain or threaded
			// comment. If the selection can't be read, those cell checks are skipped and the
			// library decides.
			if (IsEditingComment)
			{
				return false;
			}

			TableSelection sel = new();
			if (ExcelLib.baseView.getSelection(ref sel))
			{
				if (ExcelLib.GetComment(sel.Active, out _, out _))
				{
					return false;
				}

				if (ExcelLib.GetThreadedComment(sel.Active, false) != null)
				{
					return false;
				}
			}

			return ExcelLib.CanSetComment();
		}

		protected override bool CanDiscardCommentEditImpl(object param)
		{
			return false;
		}

		protected override bool CanInsertReplyImpl(object param)
		{
			return true;
		}

		public string GetAuthorDisplayName(Guid id)
		{
			if (CurrentAuthorProvider is SheetsAuthorProvider sap)
			{
				return sap.GetAuthorDisplayName(id);
			}
			// Returned when the author provider is not a SheetsAuthorProvider.
			return "???";
		}

		protected override void InsertCommentImpl(object param)
		{
			// The target cell is taken from the editing comment's data, checking comment types
			// before thread types, and falls back to the active cell. It is found before the base
			// call runs.
			CellAddress address = null;
			ThreadedCommentUI data = null;

			if (EditingComment is SheetsCommentViewModel editingSCVM)
			{
				data = editingSCVM.CommentData;
			}
			else if (EditingComment is SheetsCommentThreadViewModel editingSCTVM)
			{
				data = editingSCTVM.CommentData;
			}
			else if (EditingComment is SheetsTempCommentThreadViewModel editingSTCTVM)
			{
				data = editingSTCTVM.CommentData;
			}
			else if (EditingThread is SheetsCommentThreadViewModel editingThreadSCTVM)
			{
				data = editingThreadSCTVM.CommentData;
			}
			else if (EditingThread is SheetsTempCommentThreadViewModel editingThreadSTCTVM)
			{
				data = editingThreadSTCTVM.CommentData;
			}

			if (data != null)
			{
				address = new CellAddress(data.row, data.col);
			}
			else
			{
				TableSelection sel = new();
				if (ExcelLib.baseView.getSelection(ref sel))
				{
					address = sel.Active;
				}
			}

			base.InsertCommentImpl(param);

			if (address != null)
			{
				if (param is InsertCommentCommandParameter icp)
				{
					string name = CurrentAuthorProvider.CurrentAuthor.Name;
					ExcelLib.AddThreadedComment(address, icp.Text, name);

					// Only when no thread is shown yet is the new library thread read back and
					// added to the list.
					if (Threads.Count == 0)
					{
						List<ThreadedCommentUI> threadedComment = ExcelLib.GetThreadedComment(address, false);
						AddThreadedComment(threadedComment);
					}
				}
			}

			// The parent is told even when no cell was found and nothing was stored.
			_parent.OnCommentInserted(this);
		}

		/// <summary>A reply (the side bar's and the floating comment's) asks the "Threaded Comment" lock first.</summary>
		protected override void InsertReplyImpl(object param)
		{
			// A locked feature returns before OnReplyInserted, so the parent hears nothing.
			if (EldaNix.Current.FeatureIsLocked("Threaded Comment"))
			{
				return;
			}

			// A reply is stored only when its parent is a sheet comment or thread carrying
			// CommentData; for any other parent type the library is not called.
			if (param is InsertReplyCommandParameter rcp &&
					TryFindComment(rcp.ParentId, out CommentViewModel parentComment))
			{
				ThreadedCommentUI data = null;

				if (parentComment is SheetsCommentViewModel scvm)
				{
					data = scvm.CommentData;
				}
				else if (parentComment is SheetsCommentThreadViewModel sctvm)
				{
					data = sctvm.CommentData;
				}

				if (data != null)
				{
					ExcelLib.AddThreadedCommentReply(new CellAddress(data.row, data.col), rcp.Text, CurrentAuthorProvider.CurrentAuthor.Name);
				}
			}

			_parent.OnReplyInserted(this);
		}

		protected override void SubmitCommentEditImpl(object param)
		{
			// The base edit runs first. A thread with a Cell is written with SetComment; otherwise
			// the comment's CommentData is used to update or add a threaded comment.
			base.SubmitCommentEditImpl(param);

			if (param is EditCommentCommandParameter ecp &&
					TryFindComment(ecp.CommentId, out CommentViewModel comment))
			{
				ThreadedCommentUI data = null;
				CellAddress cell = null;

				if (comment is SheetsCommentViewModel scvm)
				{
					data = scvm.CommentData;
				}
				else if (comment is SheetsCommentThreadViewModel sctvm)
				{
					cell = sctvm.Cell;
					if (cell == null)
					{
						data = sctvm.CommentData;
					}
				}

				if (cell != null)
				{
					string text = ecp.Text;
					string name = CurrentAuthorProvider.CurrentAuthor.Name;

					//preserve formatting for non threaded comment
					if (ExcelLib.GetThreadedComment(cell, false) == null)
					{
						if (!string.IsNullOrEmpty(text) && !text.StartsWith("\n"))
						{
							//prepend new line sp it is shown below author name
							text = "\n" + text;
						}

						if (!string.IsNullOrEmpty(name) && !name.EndsWith(":"))
						{
							//append colon after author name
							name += ":";
						}
					}

					ExcelLib.SetComment(cell, text, name);
				}
				else if (data != null)
				{
					bool add = true;
					// The library changes text by position, so the index is found by matching the
					// comment id, and the view model's text is updated to match.
					List<ThreadedCommentUI> threadedComments = ExcelLib.GetThreadedComment(new CellAddress(data.row, data.col), false);
					if (threadedComments != null)
					{
						for (int i = 0; i < threadedComments.Count; i++)
						{
							if (threadedComments[i].id.Equals(data.id))
							{
								ExcelLib.ChangeThreadedCommentText(new CellAddress(data.row, data.col), i, ecp.Text);
								add = false;
								data.text = ecp.Text;
								break;
							}
						}
					}

					// No matching id (or no list at this cell) means the text is stored as a new
					// threaded comment by the current author.
					if (add)
					{
						ExcelLib.AddThreadedComment(new CellAddress(data.row, data.col), ecp.Text, CurrentAuthorProvider.CurrentAuthor.Name);
					}
				}
			}

			_parent.OnCommentEditCommited(this);
		}

		/// <summary>
		/// Linear search by cell; the index counts every entry in Threads, and -1 means no match.
		/// </summary>
		protected int FindCommentThread(int row, int col)
		{
			int i = 0;
			foreach (CommentThreadViewModel item in Threads)
			{
				if (item is SheetsCommentThreadViewModel th &&
						th.CommentData.row == row &&
						th.CommentData.col == col)
				{
					return i;
				}
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Null for null data or when no thread sits at that cell.
		/// </summary>
		protected SheetsCommentThreadViewModel FindCommentThread(ThreadedCommentUI data)
		{
			if (data != null)
			{
				int n = FindCommentThread(data.row, data.col);
				if (n >= 0)
				{
					if (Threads[n] is SheetsCommentThreadViewModel th)
					{
						return th;
					}
				}
			}
			return null;
		}

		public void DoStartNewComment()
		{
			// The argument is not read by AddTemporaryThreadImpl.
			AddTemporaryThreadImpl(this);
		}

		/// <summary>
		/// A new comment (the side bar's New Comment as well as the window's comment commands, which ask it first)
		/// asks the "Threaded Comment" lock: a free user meets the locked-feature dialog.
		/// </summary>
		protected override void AddTemporaryThreadImpl(object param)
		{
			if (EldaNix.Current.FeatureIsLocked("Threaded Comment"))
			{
				return;
			}

			// By default the new thread goes at the end. If the library finds a later commented
			// cell, the thread goes at that cell's index instead, keeping sheet order: with the
			// active cell at B2 and the next comment at D5 held at index 3, it is inserted at 3.
			ThreadedCommentUI data = new();
			int n = Threads.Count;

			TableSelection sel = new();
			if (ExcelLib.baseView.getSelection(ref sel))
			{
				int row = sel.Active.Row;
				int col = sel.Active.Col;
				data.row = row;
				data.col = col;
				if (ExcelLib.GetNextCellThreadedComment(ref row, ref col))
				{
					// The next threaded comment found is on the active cell itself.
					if (row == data.row && col == data.col)
					{
						//there is already a comment here, exit
						return;
					}

					//insert index
					n = FindCommentThread(row, col);
				}
			}

			var addres = new CellAddress(data.row, data.col);
			// The library's id for the temporary comment; DiscardCommentEditImpl removes it by
			// this id.
			data.id = ExcelLib.AddTempThreadedComment(addres, CurrentAuthorProvider.CurrentAuthor.Name);

			var newThread = new SheetsTempCommentThreadViewModel(this, data);
			_ = this.tempThread = newThread;
			newThread.Cell = addres;

			// FindCommentThread returns -1 when the next cell's thread is not listed, which
			// becomes 0 here.
			n = Math.Max(0, n);
			Threads.Insert(n, tempThread);
			SelectedThreadIndex = n;
			EditComment(tempThread.Id);
		}

		protected override void UpdateSelectedThreadIndexFromSelectedCommentId()
		{
			base.UpdateSelectedThreadIndexFromSelectedCommentId();

			// After the base sets the index, the sheet moves to the selected thread's cell, unless
			// a selection set by code is in progress.
			if (SelectedThreadId.HasValue && 0 <= SelectedThreadIndex &&
				SelectedThreadIndex < Threads.Count && !DontChangeSelection)
			{
				if (Threads[SelectedThreadIndex] is SheetsCommentThreadViewModel sctvm)
				{
					ExcelLib.Goto(new ExcelRange(new CellAddress(sctvm.CommentData.row, sctvm.CommentData.col)).Address);
				}
			}
		}

		public int GetNextInternalID()
		{
			// Pre-increment, so the first id after a reset is 1.
			return ++_internalIDs;
		}

		public int AddThreadedComment(List<ThreadedCommentUI> comments, int index = -1)
		{
			SheetsCommentThreadViewModel data = null;
			if (comments != null)
			{
				// The thread takes the next id, and then Count - 1 more are reserved. For example,
				// with the counter at 4 and three comments, the thread gets 5 and the counter ends
				// at 7. Threads are appended, and -1 is returned when comments is null.
				data = new SheetsCommentThreadViewModel(this, GetNextInternalID(), comments);
				_internalIDs += comments.Count - 1;
				Threads.Add(data);
			}

			if (data != null)
			{
				return data.Id;
			}

			return -1;
		}

		private void ShowAllReplies(CommentThreadViewModel thread)
		{
			if (thread != null)
			{
				// Expands the given thread to show all its replies and sets every other thread
				// back to the default reply count.
				thread.IsExpanded = true;
				thread.ShowLastXReplies = thread.Replies.Count;

				foreach (CommentThreadViewModel ctvm in Threads)
				{
					if (ctvm != thread)
					{
						ctvm.ShowLastXReplies = CommentThreadViewModel.DefaultShowLastXReplies;
					}
				}
			}
		}

		internal SheetsCommentThreadViewModel SelectActiveComment()
		{
			SheetsCommentThreadViewModel selectedComment = null;
			TableSelection sel = new();
			int? found = null;
			if (ExcelLibInterop.ExcelLib.baseView.getSelection(ref sel))
			{
				int row = sel.Active.Row;
				int col = sel.Active.Col;
				int commentRow = row;
				// The search starts one column left of the active cell, so a comment on the active
				// cell itself can be found. Only a result equal to the active cell is selected;
				// anything else clears the selection.
				int commentCol = col - 1;
				DontChangeSelection = true;
				if (ExcelLibInterop.ExcelLib.GetNextCellComment(ref commentRow, ref commentCol))
				{
					if (row == commentRow && col == commentCol)
					{
						foreach (CommentThreadViewModel th in Threads)
						{
							if (th is SheetsCommentThreadViewModel sh &&
									sh.CommentData != null &&
									sh.CommentData.row == commentRow &&
									sh.CommentData.col == commentCol)
							{
								found = sh.Id;
								selectedComment = sh;
								// Already selected: the thread is returned without selecting it
								// again.
								if (SelectedThreadId == found)
								{
									break;
								}
								SelectComment(found);
								break;
							}
						}
					}
					else
					{
						SelectComment(null);
					}
				}
				else
				{
					SelectComment(null);
				}
			}
			// Reset on every path, including when the selection can't be read.
			DontChangeSelection = false;
			return selectedComment;
		}

		private List<ThreadedCommentUI> GetLibraryComment(int row, int col)
		{
			var address = new CellAddress(row, col);
			return ExcelLib.GetThreadedComment(address, true);
		}

		private List<List<ThreadedCommentUI>> GetAllLibraryComments(int row, int col)
		{
			var comments = new List<List<ThreadedCommentUI>>();
			// GetNextCellComment moves row and col on each step. Each cell's thread list that is
			// not null is collected, until the library reports no more cells.
			while (ExcelLib.GetNextCellComment(ref row, ref col))
			{
				List<ThreadedCommentUI> item = GetLibraryComment(row, col);
				if (item != null)
				{
					comments.Add(item);
				}
			}
			return comments;
		}

		internal CellAddress CellAddress
		{
			get
			{
				// Taken from the first thread's Cell; null when the list is empty or the first
				// entry is another type.
				if (Threads == null || Threads.Count == 0)
				{
					return null;
				}

				if (Threads[0] is SheetsCommentThreadViewModel sctvm)
				{
					return sctvm.Cell;
				}

				if (Threads[0] is SheetsTempCommentThreadViewModel stctvm)
				{
					return stctvm.Cell;
				}

				return null;
			}
		}

		private void OnCommentChanged(object sender, CommentChangedEventArgs args)
		{
			// Only null args trigger work: a full rebuild from the library. Non-null args are
			// ignored.
			if (args == null)
			{
				var expanded = new Dictionary<Guid, bool>();

				if (Threads != null)
				{
					foreach (var item in Threads)
					{
						if (item is SheetsCommentThreadViewModel sctvm)
						{
							expanded[sctvm.Guid] = item.IsExpanded;
						}
					}
				}

				Guid selGuid = (SelectedThread as SheetsCommentThreadViewModel)?.Guid ?? new Guid();
				int selectedReplies = SelectedThread?.ShowLastXReplies ?? CommentThreadViewModel.DefaultShowLastXReplies;

				int row = 0;
				int col = 0;

				// Single view refreshes only the cell of its one thread. With zero threads or more
				// than one, nothing is refreshed.
				if (SingleCommentView)
				{
					if (Threads.Count == 1)
					{
						//the data of the current comment
						if (Threads[0] is SheetsCommentThreadViewModel th)
						{
							row = th.CommentData.row;
							col = th.CommentData.col;
						}
					}
					else if (Threads.Count > 1)
					{
						// the above shoud not hapen, while editing a cell the app shold not show other comments
						return;
					}
					else if (Threads.Count == 0)
					{
						// no comments arrived, nothing to refresh
						return;
					}
				}

				List<List<ThreadedCommentUI>> comments = new List<List<ThreadedCommentUI>>();
				if (SingleCommentView)
				{
					// The cell no longer has a comment, so the view empties and the parent is told
					// it was deleted.
					if (GetLibraryComment(row, col) == null)
					{
						ClearThreads();
						_parent.OnCommentDeleted(this);
						return;
					}
					comments.Add(GetLibraryComment(row, col));
				}
				else
				{
					// row and col are still 0 here, so the walk starts at the sheet's first cell.
					comments = GetAllLibraryComments(row, col);
				}

				int? selectedIndex = null;

				ClearThreads();
				foreach (List<ThreadedCommentUI> cc in comments)
				{
					int uiIndex = AddThreadedComment(cc);
					// AddThreadedComment appends, so the last entry is the thread just added.
					SheetsCommentThreadViewModel addedCTVM = (Threads[Threads.Count - 1] as SheetsCommentThreadViewModel);
					if (expanded.ContainsKey(addedCTVM.Guid))
					{
						addedCTVM.IsExpanded = expanded[addedCTVM.Guid];
					}

					if (addedCTVM.Guid.Equals(selGuid))
					{
						selectedIndex = uiIndex;
					}
				}

				// The old selection is restored under DontChangeSelection so the sheet cursor
				// stays put, and its reply count is put back.
				if (selectedIndex.HasValue)
				{
					DontChangeSelection = true;
					SelectComment(selectedIndex.Value);
					SelectedThread.ShowLastXReplies = selectedReplies;
					DontChangeSelection = false;
				}
			}
		}

		protected override void DiscardCommentEditImpl(object param)
		{
			// A reply that is last in its thread is removed after the base discard, but only if it
			// has no text. A temporary thread's library comment is removed by id before the base
			// discard.
			bool removeFromThread = false;
			if (TryFindComment(EditingCommentId, out CommentViewModel comment))
			{
				if (comment.Parent != null)
				{
					if (comment.Parent.Replies.Count > 0)
					{
						if (comment == comment.Parent.Replies[comment.Parent.Replies.Count - 1])
						{
							removeFromThread = true;
						}
					}
				}
				else if (comment is SheetsTempCommentThreadViewModel th)
				{
					ExcelLib.RemoveTempThreadedComment(th.CommentData.id);
				}
			}

			base.DiscardCommentEditImpl(param);

			if (removeFromThread && !comment.HasText)
			{
				comment.Parent.Replies.Remove(comment);
			}

			_parent.OnCommentEditDiscarded(this);
		}

		public override void DeleteComment(int id)
		{
			// The comment's position in its cell's library list is found by id. If the library
			// returns no list, index 0 is deleted. The base delete runs only when CommentData was
			// found, but the parent is always told.
			if (TryFindComment(id, out CommentViewModel comment))
			{
				ThreadedCommentUI data = null;

				if (comment is SheetsCommentThreadViewModel sctvm)
				{
					data = sctvm.CommentData;
				}
				else if (comment is SheetsCommentViewModel scvm)
				{
					data = scvm.CommentData;
				}

				if (data != null)
				{
					CellAddress address = new CellAddress(data.row, data.col);
					List<ThreadedCommentUI> comments = ExcelLib.GetThreadedComment(address, false);
					if (comments == null)
					{
						ExcelLib.DeleteThreadedComment(address, 0);
					}
					else
					{
						for (int i = 0; i < comments.Count; i++)
						{
							if (comments[i].id.Equals(data.id))
							{
								ExcelLib.DeleteThreadedComment(address, i);
								break;
							}
						}
					}

					base.DeleteComment(id);
				}
			}

			_parent.OnCommentDeleted(this);
		}

		public void NewReply()
		{
			// Stops current editing, then marks the selected thread for a new reply, raises the
			// change for the binding, and makes it the editing thread.
			if (SelectedThread is SheetsCommentThreadViewModel comment)
			{
				StopEditCommentsAndDeselect();
				StartEditReplayThreadId = comment.ThreadId;
				SelectCommentThread(comment.ThreadId);
				NotifyPropertyChanged("StartEditReplayThreadId");
				EditingThreadId = comment.ThreadId;
			}
		}

		/// <summary>
		/// this function is called after the sheet is raplased with another one.
		/// ther is no need to hold the BINDING or uI pointer anymore.
		/// </summary>
		public void CloseUI()
		{
		}

		internal bool IsEditing()
		{
			// This instance's own editing state, unlike the overridden IsEditingComment, which
			// asks the parent.
			return base.IsEditingComment;
		}

		internal void UpdateUI()
		{
			// Makes bindings read IsEditingComment again, since its value comes from the parent.
			NotifyPropertyChanged("IsEditingComment");
		}
		#endregion
	}

}
