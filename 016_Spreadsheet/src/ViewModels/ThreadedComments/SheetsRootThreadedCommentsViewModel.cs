/*
 * Keeps one ThreadedCommentsControl per sheet for the comments side bar, plus floating popup
 * controls, all in one dictionary keyed by sheet name or by one of two bracketed keys. Global
 * spreadsheet events drive it once AttachToEvents has been called: sheet switches, renames,
 * deletions, selection changes, comment changes and application-close requests keep the stored
 * controls and their models in step. A floating control's entry moves between "[floatingComment]"
 * and "[editedFloatingComment]" as its model enters and leaves edit mode. An unfinished edit stays
 * parked after the popup closes and can be resumed or focused later. Most refreshes are queued on
 * the WPF dispatcher at DataBind priority. A small companion class pairs a temporary comment
 * thread with the comment data it was built from.
 */
using OfficeSuite.Wpf.Controls.Comments;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Spreadsheet.EventSources;
using ExcelLibInterop;
using Spreadsheet.Services;
using MiraLor;
using MiraLor.DialogServices;
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using MiraLor.Utils;
using Prism.Commands;
using Prism.Mvvm;
using Application = System.Windows.Application;

namespace Spreadsheet.ViewModels.ThreadedComments
{
    /// <summary>
    /// A DependencyObject, so the two current-control properties are dependency properties that WPF
    /// bindings can observe.
    /// </summary>
    public class SheetsRootThreadedCommentsViewModel : DependencyObject
    {
        /// <summary>
        /// Backs CurrentThreadedCommentControl, the control shown in the side bar for the active
        /// sheet.
        /// </summary>
        public static readonly DependencyProperty CurrentThreadedCommentControlProperty =

            DependencyProperty.Register("CurrentThreadedCommentControl", typeof(ThreadedCommentsControl), typeof(SheetsRootThreadedCommentsViewModel));
        /// <summary>
        /// Backs CurrentFloatingCommentControl, the popup control shown over a cell.
        /// </summary>
        public static readonly DependencyProperty CurrentFloatingCommentControlProperty =
            DependencyProperty.Register("CurrentFloatingCommentControl", typeof(ThreadedCommentsControl), typeof(SheetsRootThreadedCommentsViewModel));

        /// <summary>
        /// Sheet-name keys hold side-bar controls, and the two bracketed keys hold floating
        /// controls. OnSheetRenamed treats any key starting with "[" as a floating key.
        /// </summary>
        private Dictionary<string, ThreadedCommentsControl> _controls = new Dictionary<string, ThreadedCommentsControl>();
        /// <summary>
        /// Key of a floating control whose model is not editing.
        /// </summary>
        private const string _floatingComment = "[floatingComment]";
        /// <summary>
        /// Key of a floating control whose model is editing; this entry outlives the popup so the
        /// edit can be resumed.
        /// </summary>
        private const string _editedFloatingComment = "[editedFloatingComment]";

        public ThreadedCommentsControl CurrentThreadedCommentControl
        {
            get { return (ThreadedCommentsControl)GetValue(CurrentThreadedCommentControlProperty); }
            // ActiveModel is derived from the current control, so before SetValue it is the old
            // model and after it the new one. The old model stops handling events before the swap,
            // and the new one is wired and refreshed after it. Setting null just detaches the old
            // model.
            set
            {
                ActiveModel?.DettachFromEvents();
                SetValue(CurrentThreadedCommentControlProperty, value);
                ActiveModel?.AttachToEvents();
                ActiveModel?.UpdateUI();

            }
        }

		/// <summary>
		/// A plain setter with no event rewiring; CreateFloatingComment and RemoveFloatingControl
		/// wire the floating model themselves.
		/// </summary>
		public ThreadedCommentsControl CurrentFloatingCommentControl
		{
			get { return (ThreadedCommentsControl)GetValue(CurrentFloatingCommentControlProperty); }
			set { SetValue(CurrentFloatingCommentControlProperty, value); }
		}

		/// <summary>
		/// Null when there is no side-bar control or its DataContext is not a
		/// SheetsThreadedCommentsViewModel.
		/// </summary>
		public SheetsThreadedCommentsViewModel ActiveModel
        {
            get { return CurrentThreadedCommentControl?.DataContext as SheetsThreadedCommentsViewModel; }
        }

        public SheetsThreadedCommentsViewModel ActiveFloatingModel
        {
            get { return CurrentFloatingCommentControl?.DataContext as SheetsThreadedCommentsViewModel; }
        }

		/// <summary>
		/// Checks the two current models first, then every stored control, including side bars of
		/// sheets not on screen and a parked floating editor. A control with a null or foreign
		/// DataContext counts as not editing.
		/// </summary>
		public bool IsEditing()
		{
			if ((ActiveModel?.IsEditing() ?? false) || (ActiveFloatingModel?.IsEditing() ?? false))
			{
				return true;
			}
			else
			{
				foreach (ThreadedCommentsControl tcc in _controls.Values)
				{
					if ((tcc?.DataContext as SheetsThreadedCommentsViewModel)?.IsEditing() == true)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Both SelectionChanged and SelectionDidChange go to the same handler. Each call adds the
		/// handlers again, because C# events keep duplicate subscriptions, so pair every call with
		/// DettachFromEvents.
		/// </summary>
		public void AttachToEvents()
        {
            GlobalControlEvents.ActiveSheetChanged += OnActiveSheetChanged;
            GlobalControlEvents.SelectionChanged += OnSelectionChanged;
			GlobalControlEvents.SelectionDidChange += OnSelectionChanged;
			GlobalControlEvents.SheetRenamed += OnSheetRenamed;
            GlobalControlEvents.SheetDeleted += OnSheetDeleted;
            GlobalControlEvents.CommentChanged += OnCommentChanged;
            GlobalControlEvents.CanCloseApplication +=OnCanCloseApplication;
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
        }

        public void DettachFromEvents()
        {
            GlobalControlEvents.ActiveSheetChanged -= OnActiveSheetChanged;
			GlobalControlEvents.SelectionChanged -= OnSelectionChanged;
			GlobalControlEvents.SelectionDidChange -= OnSelectionChanged;
			GlobalControlEvents.SheetRenamed -= OnSheetRenamed;
            GlobalControlEvents.SheetDeleted -= OnSheetDeleted;
            GlobalControlEvents.CommentChanged -= OnCommentChanged;
            GlobalControlEvents.CanCloseApplication -= OnCanCloseApplication;
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
        }


        /// <summary>
        /// Subscribes to nothing; AttachToEvents must be called separately.
        /// </summary>
        public SheetsRootThreadedCommentsViewModel()
        {

        }



        /// <summary>
        /// Builds a floating model and control for a list of comments; a null list gives null. An
        /// empty list starts a new comment, so the control is stored under the edited key.
        /// Otherwise the thread is added and selected and the control is stored under the plain
        /// floating key. The indexer replaces any control already stored under that key.
        /// </summary>
        private ThreadedCommentsControl CreateFloatingThreadedComment(List<ThreadedCommentUI> comments)
        {
            if (comments == null) return null;

            var threadedCommentsViewModel = new SheetsThreadedCommentsViewModel(ViewModelsFactory.SheetsAuthorProvider,
                 ServiceLocator.Current.GetInstance<IDialogsService>(), this, true)
            {
                SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name
            };
            // Starts from an empty model so only the given comments appear.
            threadedCommentsViewModel.ClearThreads();
            threadedCommentsViewModel.DontChangeSelection = true;
            var key = _floatingComment;
            if (comments.Count == 0)
            {
                threadedCommentsViewModel.DoStartNewComment();
                key = _editedFloatingComment;
            }
            else
            {
                // The returned thread id is nullable and is passed to SelectComment unchanged.
                int? activeThread = threadedCommentsViewModel.AddThreadedComment(comments, -1);
                threadedCommentsViewModel.SelectComment(activeThread);
            }
            // The floating handler, unlike the side-bar one, moves this control's dictionary entry
            // when editing starts or stops.
            threadedCommentsViewModel.PropertyChanged += ChildFloatingModelProperttyChanged;
            threadedCommentsViewModel.AttachToEvents();

            ThreadedCommentsControl result = new ThreadedCommentsControl
            {
                DataContext = threadedCommentsViewModel,
                CommentThreadControlStyle = Application.Current.Resources["FloatingCommentThreadControlStyle"] as Style,
                Width = 300
            };
            // Example: no existing comments, so key is "[editedFloatingComment]" and the popup
            // opens straight into a new comment.
            _controls[key] = result;
            return result;
        }

        /// <summary>
        /// Editing means either an edited comment id or an edited thread id is set. Expects the
        /// control's DataContext to be a SheetsThreadedCommentsViewModel.
        /// </summary>
        private bool IsEditingFloatingCommment(ThreadedCommentsControl c)
        {
            var dataContext = (c as FrameworkElement).DataContext as SheetsThreadedCommentsViewModel;
            return dataContext.EditingCommentId.HasValue || dataContext.EditingThreadId.HasValue;
        }
        /// <summary>
        /// Closes the current popup. Its model is detached in both cases. A model that is not
        /// editing is also cut off from the control and its entry removed. An editing control keeps
        /// its data and its entry under the edited key, where CreateFloatingComment and
        /// RequestFocusEditedComment can find it.
        /// </summary>
        internal void RemoveFloatingControl()
        {
            if (CurrentFloatingCommentControl!=null)
            {
                var dataContext = (CurrentFloatingCommentControl as FrameworkElement).DataContext as SheetsThreadedCommentsViewModel;
                dataContext.DettachFromEvents();
                // This unhooks ChildFloatingModelProperttyChanged, the handler floating models are
                // hooked with.
                dataContext.PropertyChanged -= ChildFloatingModelProperttyChanged;
                dataContext.DettachFromEvents();

                // Skipping this branch while editing is what keeps the unfinished edit alive after
                // the popup closes.
                if (!IsEditingFloatingCommment(CurrentFloatingCommentControl))
                {
                    (CurrentFloatingCommentControl as FrameworkElement).DataContext = null;
                    _controls.Remove(_floatingComment);
                    CurrentFloatingCommentControl.RequestFocusEditedComment -= RequestFocusEditedComment;
                }
                CurrentFloatingCommentControl = null;
                // Refreshes every stored model, since the edit state shown in the side bars may
                // depend on the popup.
                DoUpdateAllUIs();

            }
           
        }
        /// <summary>
        /// Returns the parked editing popup, or null if none is stored.
        /// </summary>
        internal ThreadedCommentsControl GetEditedFloatingComment()
        {
            if (_controls.ContainsKey(_editedFloatingComment)) return _controls[_editedFloatingComment];
            return null;
        }

        /// <summary>
        /// Opens the popup for a cell. A parked editor with no cell address is discarded first if
        /// it belongs to the selected sheet. One for this same cell is rewired and reused. One for
        /// another cell stays parked while a new control is built.
        /// </summary>
        internal ThreadedCommentsControl CreateFloatingComment(CellAddress cell)
        {
            if (_controls.ContainsKey(_editedFloatingComment))
            {
                var viewModel = (_controls[_editedFloatingComment] as FrameworkElement).DataContext as SheetsThreadedCommentsViewModel;
                if (viewModel.CellAddress == null)
                {
                    DiscardFloatingEditorInSheet(ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name);
                }
                else if (viewModel.CellAddress.IsEqual(cell))
                {
                    viewModel.AttachToEvents();
                    viewModel.PropertyChanged += ChildFloatingModelProperttyChanged;
                    CurrentFloatingCommentControl = _controls[_editedFloatingComment];
                    // Removing before adding leaves exactly one subscription, however many times
                    // this control has been reused.
                    CurrentFloatingCommentControl.RequestFocusEditedComment -= RequestFocusEditedComment;
                    CurrentFloatingCommentControl.RequestFocusEditedComment += RequestFocusEditedComment;
                    return CurrentFloatingCommentControl;
                }
			}

			// A null result is treated like a cell without comments.
			List<ThreadedCommentUI> commentsToShow = ExcelLib.GetThreadedComment(cell, true);
			if (commentsToShow != null)
			{
				CurrentFloatingCommentControl = CreateFloatingThreadedComment(commentsToShow);
			}
			else
			{
				// Example: a cell with no comment gives an empty list, so the new popup starts a
				// fresh comment and is stored under the edited key.
				CurrentFloatingCommentControl = CreateFloatingThreadedComment(new List<ThreadedCommentUI>());
			}
			// Hooked on every newly built popup. RemoveFloatingControl unhooks it only on its
			// non-editing path.
			CurrentFloatingCommentControl.RequestFocusEditedComment += RequestFocusEditedComment;
			return CurrentFloatingCommentControl;
        }

        /// <summary>
        /// Returns the cached side-bar control for the selected sheet, or builds one holding every
        /// commented cell of that sheet. Needs a selected sheet, because a null key makes the
        /// Dictionary lookup throw.
        /// </summary>
        internal ThreadedCommentsControl EnsureSideBarControlForActiveSheet()
        {
            var selectedSheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name;

            if (_controls.ContainsKey(selectedSheetName)) return _controls[selectedSheetName];
            // Initialize the threaded comments control

            TableSelection selection = new TableSelection();
            int activeRow = 0;
            int activeColumn = 0;
            // If no selection is reported, the active cell stays at row 0, column 0.
            if (ExcelLib.baseView.getSelection(ref selection))
            {
                activeRow = selection.Active.Row;
                activeColumn = selection.Active.Col;
            }

            var threadedCommentsViewModel = new SheetsThreadedCommentsViewModel(ViewModelsFactory.SheetsAuthorProvider,
            ServiceLocator.Current.GetInstance<IDialogsService>(), this, false)
            {
                SheetName = ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name
            };
            // Side-bar models use ChildModelPropertyChanged; they are never moved between
            // dictionary keys.
            threadedCommentsViewModel.PropertyChanged += ChildModelPropertyChanged;


            int row = 0; int column = 0;
            int? active = null;
            // GetNextCellComment advances row and column by reference from 0,0 and returns false
            // when no commented cell remains.
            while (ExcelLib.GetNextCellComment(ref row, ref column, -1))
            {
                List<ThreadedCommentUI> commentsToShow = ExcelLib.GetThreadedComment(new CellAddress(row, column), true);
                if (commentsToShow != null)
                {
                    int thread = threadedCommentsViewModel.AddThreadedComment(commentsToShow, -1);
                    // Example: active cell at row 3, column 2 with a comment there, so that cell's
                    // thread becomes active. If no commented cell matches, SelectComment receives
                    // null.
                    if (activeRow == row && activeColumn == column)
                    {
                        active = thread;
                    }
                }

            }
            threadedCommentsViewModel.SelectComment(active);

            ThreadedCommentsControl commentsControl = new ThreadedCommentsControl { DataContext = threadedCommentsViewModel };
            // Add is safe here because the key was checked as absent above, in the same call.
            _controls.Add(selectedSheetName, commentsControl);

            commentsControl.RequestFocusEditedComment += RequestFocusEditedComment;

            return commentsControl;
        }
        /// <summary>
        /// Wraps a plain note as a one-comment thread for the cell. Null text becomes "", and a
        /// single leading newline is dropped: "\nHi" becomes "Hi", "\n\nHi" becomes "\nHi". The
        /// author name is resolved to an id through ExcelLib, and the time is the local current
        /// time.
        /// </summary>
        internal List<ThreadedCommentUI> NoteToComment(CellAddress cell, string author, string text)
        {
            List<ThreadedCommentUI> result = new List<ThreadedCommentUI>();
            ThreadedCommentUI threadedComment = new ThreadedCommentUI() { row = cell.Row, col = cell.Col };
            if (text == null) threadedComment.text = "";
            else if (text.StartsWith("\n")) threadedComment.text = text.Remove(0, 1);
            else threadedComment.text = text;
            threadedComment.authorId = ExcelLib.GetPersonGuid(author);
			threadedComment.datetime = DateTime.Now;
			result.Add(threadedComment);
            return result;
        }

        internal void CloseSideBarUI()
        {
            // "CommentsSideBar" is the same id used to test and show the side bar elsewhere in
            // this class.
            SideBarsService.DoCloseSideBar("CommentsSideBar");
        }

        internal void EnsureFloatingComment()
        { }


        /// <summary>
        /// Acts only if the parked editor belongs to the named sheet. It runs the model's discard
        /// command, detaches the model and drops the entry, so the edit cannot be resumed.
        /// </summary>
        private void DiscardFloatingEditorInSheet(string sheetName)
        {
            ThreadedCommentsControl control = null;
            if (_controls.ContainsKey(_editedFloatingComment))
            {
                control = _controls[_editedFloatingComment];
            }
            if (control!=null)
            {
                if ((control.DataContext as SheetsThreadedCommentsViewModel).SheetName == sheetName)
                {
                    (control.DataContext as SheetsThreadedCommentsViewModel).DiscardCommentEditCommand.Execute(_editedFloatingComment);
                    (control.DataContext as SheetsThreadedCommentsViewModel).DettachFromEvents();
                    _controls.Remove(_editedFloatingComment);
                }
            }
        }
        /// <summary>
        /// Drops the visible popup only if its model belongs to the named sheet. Clearing the
        /// property does no rewiring, so the model is detached here first.
        /// </summary>
        private void DiscardFloatingCommentInSheet(string sheetName)
        {
            if (CurrentFloatingCommentControl != null)
            {
                if ((CurrentFloatingCommentControl.DataContext as SheetsThreadedCommentsViewModel).SheetName == sheetName)
                {
                    (CurrentFloatingCommentControl.DataContext as SheetsThreadedCommentsViewModel).DettachFromEvents();
                    CurrentFloatingCommentControl = null;
                    _controls.Remove(_floatingComment);
                }

            }

        }

        /// <summary>
        /// Finds the deleted sheet as the first stored sheet key that no longer matches any sheet
        /// name, and removes only that one entry per event. After hiding popups, it discards any
        /// floating control left from that sheet.
        /// </summary>
        private void SyncOnSheetDeleted()
        {
            var allSheets = ExcelLib.GetSheetInfos();
            string sheetName = String.Empty;
            foreach ((var k, var v) in _controls)
            {
                if (k == _floatingComment || k == _editedFloatingComment) continue;
                if (allSheets.FindIndex(obj => obj.Name == k) < 0)
                {
                    sheetName = k;
                    ((v.DataContext) as SheetsThreadedCommentsViewModel).DettachFromEvents();
                    // Clearing through the setter detaches the model and leaves ActiveModel null.
                    if (v == CurrentThreadedCommentControl)
                    {
                        CurrentThreadedCommentControl = null;
                    }
                    _controls.Remove(k);
                    // The dictionary was just changed, so continuing the foreach would throw
                    // InvalidOperationException.
                    break;
                }
            }
            GlobalControlEvents.OnHideCommentPopupsRequested(this, EventArgs.Empty);
            DiscardFloatingEditorInSheet(sheetName);
            DiscardFloatingCommentInSheet(sheetName);
        }

        private void OnSheetDeleted(object sender, SheetDeletedEventArgs args)
        {
            SyncOnSheetDeleted();
        }

        /// <summary>
        /// e.Value is the renamed sheet's index in SheetNames; an out-of-range index is ignored.
        /// The stored key missing from the current names is taken as the old name and moved to the
        /// new one. Example: sheets "A","B" with "B" renamed to "C" give index 1, so "C" replaces
        /// "B".
        /// </summary>
        private void OnSheetRenamed(object sender, IntEventArgs e)
        {
            if (ViewModelsFactory.SheetsViewModel.SheetNames.Count == 0 || e.Value < 0
                                                                        || e.Value >= ViewModelsFactory.SheetsViewModel.SheetNames.Count)
                return;

            var allSheets = new List<string>();
            foreach (SheetTabItem item in ViewModelsFactory.SheetsViewModel.SheetNames)
            {
                allSheets.Add(item.Name);
            }

            var toReplace = allSheets[e.Value];

            foreach (var id in _controls.Keys)
            {
                // Skips the two floating keys, which are not sheet names.
                if (id.StartsWith("[")) continue;
                var index = allSheets.IndexOf(id);

                if (-1 == index)
                {
                    // ps the old name is not in the list of sheets so this
                    // is the entry we are searching for, so we rename it

                    var control = _controls[id];
                    _controls.Remove(id);
                    _controls[toReplace] = control;
                    var ptc = control.DataContext as SheetsThreadedCommentsViewModel;
                    ptc.SheetName = toReplace;
                    // Leaving right after changing the dictionary keeps the enumeration from
                    // continuing over a modified collection.
                    break;
                }
            }
            // Floating models store their sheet name themselves, so one that still names a
            // vanished sheet takes the new name too.
            if (_controls.ContainsKey(_editedFloatingComment))
            {
                var floatingViewModel=_controls[_editedFloatingComment].DataContext as SheetsThreadedCommentsViewModel;
                if (allSheets.IndexOf(floatingViewModel.SheetName)==-1)
                {
                    floatingViewModel.SheetName = toReplace;
                }
                
            }
            if (_controls.ContainsKey(_floatingComment))
            {
                var floatingViewModel = _controls[_floatingComment].DataContext as SheetsThreadedCommentsViewModel;
                if (allSheets.IndexOf(floatingViewModel.SheetName) == -1)
                {
                    floatingViewModel.SheetName = toReplace;
                }
            }
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            DoUpdateUI();
        }

        private void OnActiveSheetChanged(object sender, EventArgs args)
        {
            // Popups are hidden on every sheet switch, even when the side bar is closed.
            GlobalControlEvents.OnHideCommentPopupsRequested(this, EventArgs.Empty);
            // The open comments side bar follows the active sheet.
            if (SideBarsService.IsSideBarVisible("CommentsSideBar"))
            {
                CurrentThreadedCommentControl = EnsureSideBarControlForActiveSheet();
            }
        }

        /// <summary>
        /// Only the side-bar model follows the selection; the floating popup is left as it is.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            (CurrentThreadedCommentControl?.DataContext as SheetsThreadedCommentsViewModel)?.SelectActiveComment();
        }

        /// <summary>
        /// A floating model with zero threads hides popups at once. A null thread list compares
        /// unequal to 0 and hides nothing. The side-bar refresh is queued rather than run inline.
        /// </summary>
        void DoUpdateUI()
        {
            if (ActiveFloatingModel?.Threads?.Count == 0)
            {
                GlobalControlEvents.OnHideCommentPopupsRequested(this, EventArgs.Empty);
            }
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                ActiveModel?.UpdateUI();
            }));
        }

        /// <summary>
        /// Refreshes the models of all stored controls, including other sheets and a parked editor.
        /// The dictionary is read when the queued action runs, not when it is queued.
        /// </summary>
        void DoUpdateAllUIs()
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() => {
                foreach (var value in _controls.Values)
				{
					SheetsThreadedCommentsViewModel viewModel = (value)?.DataContext as SheetsThreadedCommentsViewModel;
                    if (viewModel!=null)
                    {
                        viewModel.UpdateUI();
                    }
                }
            }));
        }

        /// <summary>
        /// These five notifications all lead to the same DoUpdateUI refresh, whatever the change
        /// was.
        /// </summary>
        internal void OnCommentInserted(SheetsThreadedCommentsViewModel sheetsThreadedCommentsViewModel)
        {
            DoUpdateUI();
        }

        internal void OnReplyInserted(SheetsThreadedCommentsViewModel sheetsThreadedCommentsViewModel)
        {
            DoUpdateUI();
        }

        internal void OnCommentEditCommited(SheetsThreadedCommentsViewModel sheetsThreadedCommentsViewModel)
        {
            DoUpdateUI();
        }

        internal void OnCommentEditDiscarded(SheetsThreadedCommentsViewModel sheetsThreadedCommentsViewModel)
        {
            DoUpdateUI();
        }

        internal void OnCommentDeleted(SheetsThreadedCommentsViewModel sheetsThreadedCommentsViewModel)
        {
            DoUpdateUI();
        }


        /// <summary>
        /// A side-bar model entering or leaving edit mode refreshes every stored model, not only
        /// its own.
        /// </summary>
        private void ChildModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "EditingCommentId" || e.PropertyName == "EditingThreadId")
            {
                DoUpdateAllUIs();
            }
        }


        /// <summary>
        /// Moves the floating control's entry when its model's edit state changes. Starting an edit
        /// moves it from the floating key to the edited key, and ending it moves it back.
        /// RemoveFloatingControl and CreateFloatingComment rely on this to tell a parked editor
        /// from a plain popup.
        /// </summary>
        private void ChildFloatingModelProperttyChanged(object sender, PropertyChangedEventArgs e)
        {
            var svm = sender as SheetsThreadedCommentsViewModel;
            if (e.PropertyName == "EditingCommentId" || e.PropertyName == "EditingThreadId")
            {
                if (svm.EditingThreadId.HasValue || svm.EditingCommentId.HasValue)
                {
                    if (_controls.ContainsKey(_floatingComment))
                    {
                        // The indexer replaces any editor already parked under the edited key.
                        _controls[_editedFloatingComment] = _controls[_floatingComment];
                        _controls.Remove(_floatingComment);
                    }
                }
                else
                {
                    if (_controls.ContainsKey(_editedFloatingComment))
                    {
                        _controls[_floatingComment] = _controls[_editedFloatingComment];
                        _controls.Remove(_editedFloatingComment);


                    }
                }
                DoUpdateAllUIs();
            }
        }

        /// <summary>
        /// Brings the user back to the first stored control whose model is editing. e.Value reports
        /// whether one was found. A side-bar edit switches to that sheet and focuses the comment. A
        /// floating edit switches sheet, goes to its cell and asks for re-editing.
        /// </summary>
        internal void RequestFocusEditedComment(object sender, BoolResultEventArgs e)
        {
            e.Value = false;
            foreach ((var k, var v) in _controls)
            {
                if ((v.DataContext as SheetsThreadedCommentsViewModel) is SheetsThreadedCommentsViewModel svm && svm.IsEditing())
                {
                    if (k != _editedFloatingComment)
                    {
                        // For side-bar entries the key is the sheet name.
                        ViewModelsFactory.SheetsViewModel.ChangeSelectedSheet(k);
                        // Queued at ContextIdle so the sheet switch has been processed before the
                        // side bar is shown and focused.
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
						{
							SideBarsService.ShowSideBar("CommentsSideBar", SideBarPosition.Right, this);
							// While the focus call runs, this handler is unhooked, so any
							// RequestFocusEditedComment the control raises does not come back
							// here.
							v.RequestFocusEditedComment -= RequestFocusEditedComment;
							v.FocusAndHighlightCurrentlyEditedComment();
							v.RequestFocusEditedComment += RequestFocusEditedComment;
						}));
                        e.Value = true;
                        return;
                    }
                    else
                    {
                        ViewModelsFactory.SheetsViewModel.ChangeSelectedSheet((v.DataContext as SheetsThreadedCommentsViewModel).SheetName);
                        // Moves the sheet selection to the parked editor's cell before the re-edit
                        // request is raised.
                        ExcelLib.Goto(new ExcelRange(svm.CellAddress).Address);
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
						{
							GlobalControlEvents.OnReeditCommentRequested(this, EventArgs.Empty);
						}));
						e.Value = true;
                        return;
                    }

                }
			}
        }

        /// <summary>
        /// Dereferences ActiveModel directly, so a side-bar control must be current. It marks any
        /// open popup as editing, then focuses whichever control is now editing.
        /// </summary>
        internal void NewReply()
        {
            this.ActiveModel.NewReply();
            if (CurrentFloatingCommentControl != null) CurrentFloatingCommentControl.IsEditingComment = true;
            RequestFocusEditedComment(this, new BoolResultEventArgs());
		}

        /// <summary>
        /// e.Value true means closing is still allowed; the user is asked only when some edit is
        /// open. No allows the close and discards the side-bar edit if there is one, otherwise the
        /// floating one. Yes or Cancel blocks the close and returns focus to the edit.
        /// </summary>
        private void OnCanCloseApplication(object sender, BooleanEventArgs e)
        {

            if (e.Value && IsEditing())
            {
                var res = GaldeTix.Show(OfficeStrings.ThreadedComments_ResumeDiscardMessage, EldaNix.ApplicationName,
                       GaldeTixButton.YesNoCancel, GaldeTixImage.Question,
                       "ResumeDiscardDialog");

				e.Value = res == GaldeTixResult.No;
				if (e.Value)
				{
					if (ActiveModel?.IsEditing()==true)
					{
						ActiveModel.DiscardCommentEditCommand.Execute(this);
					}
					else
					{
						ActiveFloatingModel?.DiscardCommentEditCommand?.Execute(this);
					}
				}
				else
				{
					RequestFocusEditedComment(this, new BoolResultEventArgs());
				}
			}

		}

		/// <summary>
		/// Only a null event argument while an edit is open does anything. It discards the side-bar
		/// edit if one exists, otherwise the floating one.
		/// </summary>
		private void OnCommentChanged(object sender, CommentChangedEventArgs e)
        {
            if (e == null && IsEditing())
            {
                if (ActiveModel?.IsEditing()==true)
                {
                    ActiveModel.DiscardCommentEditCommand.Execute(this);
                }
                else
                {
                    ActiveFloatingModel?.DiscardCommentEditCommand?.Execute(this);
                }
            }
        }

        
    }

    /// <summary>
    /// Pairs a temporary comment thread with the comment data it was created from. Cell is not set
    /// by the constructor and must be assigned separately.
    /// </summary>
    public class SheetsTempCommentThreadViewModel : TempCommentThreadViewModel
    {
        /// <summary>
        /// Stored as given and exposed read-only through CommentData.
        /// </summary>
        private ThreadedCommentUI _commentData;

        public SheetsTempCommentThreadViewModel(ThreadedCommentsViewModel threadedCommentsViewModel, ThreadedCommentUI commentData) : base(threadedCommentsViewModel)
        {
            _commentData = commentData;
		}

        public ThreadedCommentUI CommentData
        {
            get { return _commentData; }
        }

        public CellAddress Cell { get; set; }
    }


}
