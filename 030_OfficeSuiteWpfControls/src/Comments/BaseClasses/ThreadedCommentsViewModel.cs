/*
 * An abstract owner of all comment threads. It tracks which comment and thread are being edited,
 * which thread is selected, and an optional temporary thread for a new comment. Comment view
 * models read EditingCommentId, EditingThreadId and IsEditingComment, and call back into
 * DeleteComment and the commands. The editing setters call NotifyIsEditingChanged on both the
 * previous and the new target. Selection is held both as a thread id and as a list index, and each
 * setter updates the other. A one-minute dispatcher timer raises UpdateCommentTime. Subclasses
 * supply reply insertion and the can-execute checks for discard and for adding a temporary thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using QuareFen.Wpf.Controls;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using Prism.Commands;
using System.Windows.Threading;

namespace OfficeSuite.Wpf.Controls.Comments.BaseClasses
{
    public abstract class ThreadedCommentsViewModel : MiraLor.ViewModelBase
    {
        /// <summary>
        /// Created on the constructing thread's dispatcher and enabled at once, so it ticks only
        /// while that dispatcher runs.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer()
        {
            Interval = TimeSpan.FromMinutes(1),
            IsEnabled = true
        };
        private int? editingCommentId;
        private int? editingThreadId;
        private ObservableCollection<CommentThreadViewModel> threads;
        private int? selectedThreadId;
        /// <summary>
        /// Only stored here, cleared by StopEditComments and raised for bindings.
        /// </summary>
        private int? startEditReplayThreadId;
        /// <summary>
        /// -1 means no thread is selected.
        /// </summary>
        private int selectedThreadIndex = -1;
        /// <summary>
        /// Non-null only from AddTemporaryThreadImpl until RemoveTempThread runs.
        /// </summary>
        protected TempCommentThreadViewModel tempThread;

        private ICommand insertCommentCommand;
        private ICommand submitCommentEditCommand;
        private ICommand discardCommentEditCommand;
        private ICommand insertReplyCommand;
        private ICommand addTemporaryThreadCommand;
        private ICommand nextCommentCommand;
        private ICommand previousCommentCommand;

        public event Action UpdateCommentTime;
        public event NotifyCollectionChangedEventHandler ThreadsChanged;

        public ThreadedCommentsViewModel(MiraLor.ICurrentAuthorProvider currentAuthorProvider, MiraLor.DialogServices.IMessageBoxDialogService dialogService)
        {
            // Assigned through the setter so the CollectionChanged handler gets attached.
            Threads = new ObservableCollection<CommentThreadViewModel>();
            CurrentAuthorProvider = currentAuthorProvider;
            DialogService = dialogService;

            // Each tick fans out to every comment currently subscribed.
            timer.Tick += (s, e) =>
            {
                UpdateCommentTime?.Invoke();
            };
        }
        public ICommand InsertCommentCommand => insertCommentCommand ?? (insertCommentCommand =
            new MiraLor.DelegateCommand(InsertCommentImpl, CanInsertCommentImpl));

        public ICommand SubmitCommentEditCommand => submitCommentEditCommand ?? (submitCommentEditCommand =
                    new MiraLor.DelegateCommand(SubmitCommentEditCommandWrapper, CanSubmitCommentEditImpl));

        public ICommand DiscardCommentEditCommand => discardCommentEditCommand ?? (discardCommentEditCommand =
            new MiraLor.DelegateCommand(DiscardCommentEditImpl, CanDiscardCommentEditImpl));

        public ICommand InsertReplyCommand => insertReplyCommand ?? (insertReplyCommand =
                    new MiraLor.DelegateCommand(InsertReplyImpl, CanInsertReplyImpl));

        public ICommand AddTemporaryThreadCommand => addTemporaryThreadCommand ?? (addTemporaryThreadCommand =
                    new MiraLor.DelegateCommand(AddTemporaryThreadImpl, CanAddTemporaryThreadImpl));

        public ICommand NextCommentCommand => nextCommentCommand ?? (nextCommentCommand =
                    new MiraLor.DelegateCommand(_ =>
                    {
                        // Wraps from the last thread to the first; from -1 it goes to index 0.
                        // Does nothing on an empty list.
                        if (Threads.Count == 0)
                        {
                            return;
                        }

                        SelectedThreadIndex = (SelectedThreadIndex + 1) % Threads.Count;
                    }));

        public ICommand PreviousCommentCommand => previousCommentCommand ?? (previousCommentCommand =
                    new MiraLor.DelegateCommand(_ =>
                    {
                        // From -1 this goes to the last thread. Example: with 3 threads at index
                        // 0, (3 + 0 - 1) % 3 = 2, which wraps to the end. On an empty list, -1
                        // stays -1.
                        if (SelectedThreadIndex < 0)
                        {
                            SelectedThreadIndex = Threads.Count - 1;
                        }
                        else
                        {
                            SelectedThreadIndex = (Threads.Count + SelectedThreadIndex - 1) % Threads.Count;
                        }
                    }));
        public ObservableCollection<CommentThreadViewModel> Threads
        {
            get => threads;
            protected set
            {
                // The subscription moves from the old collection to the new one, so only the
                // current collection drives HasComments and the selection fixes.
                if (threads == value)
                {
                    return;
                }

                if (threads != null)
                {
                    threads.CollectionChanged -= OnThreadsCollectionChanged;
                }

                threads = value;

                if (threads != null)
                {
                    threads.CollectionChanged += OnThreadsCollectionChanged;
                }

                NotifyPropertyChanged(nameof(Threads));
                NotifyPropertyChanged(nameof(HasComments));
            }
        }

        /// <summary>
        /// With a null Threads this compares null &gt; 0, which is false.
        /// </summary>
        public bool HasComments => Threads?.Count() > 0;
        public int? EditingCommentId
        {
            get => editingCommentId;
            set
            {
                if (editingCommentId == value)
                {
                    return;
                }

                editingCommentId = value;

                // The previously edited comment is notified before EditingComment is replaced, so
                // it stops showing as edited.
                EditingComment?.NotifyIsEditingChanged();

                // Both threads and replies are searched. An id that is not found, including null,
                // clears both the editing comment and the editing thread.
                if (TryFindComment(value, out CommentViewModel comment))
                {
                    EditingComment = comment;
                    // For a reply this is its parent thread's id; a comment without a parent uses
                    // its own id. This assignment runs the EditingThreadId setter and its
                    // notifications.
                    EditingThreadId = comment?.Parent?.Id ?? comment?.Id;

                    comment.NotifyIsEditingChanged();
                }
                else
                {
                    EditingComment = null;
                    EditingThreadId = null;
                }

                NotifyPropertyChanged(nameof(EditingCommentId));
                NotifyPropertyChanged(nameof(IsEditingComment));
            }
        }

        public int? EditingThreadId
        {
            get => editingThreadId;
            set
            {
                if (editingThreadId == value)
                {
                    return;
                }

                editingThreadId = value;

                EditingThread?.NotifyIsEditingChanged();

                // The as cast leaves EditingThread null when the id belongs to a reply, though the
                // reply is still notified.
                if (TryFindComment(value, out CommentViewModel comment))
                {
                    EditingThread = comment as CommentThreadViewModel;

                    comment.NotifyIsEditingChanged();
                }
                else
                {
                    EditingThread = null;
                }

                NotifyPropertyChanged(nameof(EditingThreadId));
                NotifyPropertyChanged(nameof(IsEditingComment));
            }
        }

        public int? StartEditReplayThreadId
        {
            get => startEditReplayThreadId;
            set
            {
                SetProperty(ref startEditReplayThreadId, value);
            }
        }

        public int? SelectedThreadId
        {
            get => selectedThreadId;
            set
            {
                // On change, the index moves only if a thread with this id exists.
                SetProperty(ref selectedThreadId, value, UpdateSelectedThreadIndexFromSelectedCommentId);
            }
        }

        public int SelectedThreadIndex
        {
            get => selectedThreadIndex;
            set
            {
                // The value must be -1 or a valid index into Threads, otherwise the lookup throws.
                // The matching id is pushed to SelectedThreadId, then only the thread at value is
                // flagged as selected; -1 clears every flag.
                SetProperty(ref selectedThreadIndex, value, () =>
                {
                    SelectComment(value < 0 ? null : Threads[value].Id);
                    for (int i = 0, count = threads.Count; i < count; i++)
                    {
                        Threads[i].IsSelected = i == value;
                    }
                });
            }
        }

        public CommentThreadViewModel SelectedThread => SelectedThreadIndex < 0 ? null : Threads[SelectedThreadIndex];
        public string CurrentAuthorName => CurrentAuthorProvider.CurrentAuthor.Name;

        public virtual bool IsEditingComment => EditingCommentId != null || EditingThreadId != null;

        public MiraLor.DialogServices.IMessageBoxDialogService DialogService { get; set; }
        protected MiraLor.ICurrentAuthorProvider CurrentAuthorProvider { get; set; }
        protected CommentViewModel EditingComment { get; set; }
        protected CommentThreadViewModel EditingThread { get; set; }
        /// <summary>
        /// Clearing EditingCommentId also clears EditingThreadId through its setter when it had a
        /// value. The explicit reset covers a thread id that was set while the comment id was
        /// already null.
        /// </summary>
        public void StopEditComments()
        {
            //disable old thread replays and comments
            StartEditReplayThreadId = null;
            EditingCommentId = null;
            EditingThreadId = null;
        }

        public virtual void EditComment(int id)
        {
            EditingCommentId = id;
        }

        /// <summary>
        /// A null id also resets the index to -1, because the id setter's callback finds no thread
        /// for null.
        /// </summary>
        public virtual void SelectComment(int? id)
        {
            SelectedThreadId = id;

            if (id == null)
            {
                SelectedThreadIndex = -1;
            }
        }

        /// <summary>
        /// Accepts either a thread id or a reply id and selects the thread that contains it. An
        /// unknown id is ignored.
        /// </summary>
        public void SelectCommentThread(int? id)
        {
            if (TryFindComment(id, out CommentViewModel comment))
            {
                if (comment is CommentThreadViewModel)
                {
                    SelectComment(id);
                }
                else
                {
                    SelectComment(comment.ThreadId);
                }
            }
        }

        /// <summary>
        /// A matching top-level thread is removed together with its replies; otherwise the id is
        /// removed from every thread's replies. Removing a thread triggers
        /// OnThreadsCollectionChanged, which recomputes the selected index.
        /// </summary>
        public virtual void DeleteComment(int id)
        {
            CommentThreadViewModel thread = Threads.FirstOrDefault(thread => thread.Id == id);

            if (thread != null)
            {
                _ = Threads.Remove(thread);
                return;
            }
            else
            {
                foreach (CommentThreadViewModel eachThread in Threads)
                {
                    eachThread.Replies.RemoveAll(reply => reply.Id == id);
                }
            }
        }

        public void StopEditCommentsAndDeselect()
        {
            StopEditComments();
            SelectComment(null);
        }

        /// <summary>
        /// Removes the temporary thread and ends editing; no comment is added at this level.
        /// </summary>
        protected virtual void InsertCommentImpl(object param)
        {
            RemoveTempThread();

            StopEditComments();
        }

        protected virtual bool CanInsertCommentImpl(object param)
        {
            return param is InsertCommentCommandParameter insertCommentParam &&
                   !string.IsNullOrWhiteSpace(insertCommentParam.Text);
        }

        protected virtual void SubmitCommentEditCommandWrapper(object param)
        {
            // If the text is unchanged or the id is unknown, editing simply ends without a submit.
            if (param is EditCommentCommandParameter editCommentParam &&
                TryFindComment(editCommentParam.CommentId, out CommentViewModel comment) &&
                comment.IsChanged)
            {
                SubmitCommentEditImpl(param);
            }
            else
            {
                StopEditComments();
            }
        }

        protected virtual void SubmitCommentEditImpl(object param)
        {
            // Uses EditingComment, set when EditingCommentId was last assigned, not the id carried
            // in param.
            EditingComment.SubmitEdit();

            StopEditComments();
        }

        protected virtual bool CanSubmitCommentEditImpl(object param)
        {
            return param is EditCommentCommandParameter editCommentParam &&
                           !string.IsNullOrWhiteSpace(editCommentParam.Text);
        }

        protected virtual void DiscardCommentEditImpl(object param)
        {
            // The text is restored before the state is cleared, because StopEditComments drops the
            // EditingComment reference.
            EditingComment?.DiscardEdit();
            StopEditComments();
            RemoveTempThread();
        }

        protected virtual bool CanInsertReplyImpl(object param)
        {
            return param is InsertReplyCommandParameter insertReplyParam &&
                   !string.IsNullOrWhiteSpace(insertReplyParam.Text);
        }

        /// <summary>
        /// The temporary thread goes to the top, index 0 is selected, and its id -1 is marked as
        /// editing.
        /// </summary>
        protected virtual void AddTemporaryThreadImpl(object param)
        {
            tempThread = new TempCommentThreadViewModel(this);

            Threads.Insert(0, tempThread);
            SelectedThreadIndex = 0;

            EditComment(tempThread.Id);
        }

        /// <summary>
        /// Threads are checked in order, each followed by its replies, and the first match wins. A
        /// null id finds nothing.
        /// </summary>
        protected bool TryFindComment(int? id, out CommentViewModel commentViewModel)
        {
            commentViewModel = null;

            if (id == null)
            {
                return false;
            }

            foreach (CommentThreadViewModel thread in Threads)
            {
                if (thread.Id == id)
                {
                    commentViewModel = thread;
                    return true;
                }

                foreach (CommentViewModel reply in thread.Replies)
                {
                    if (reply.Id == id)
                    {
                        commentViewModel = reply;
                        return true;
                    }
                }
            }

            return false;
        }

        protected abstract bool CanDiscardCommentEditImpl(object param);
        protected abstract void InsertReplyImpl(object param);

        protected virtual void UpdateSelectedThreadIndexFromSelectedCommentId()
        {
            CommentThreadViewModel thread = Threads.FirstOrDefault(thread => thread.Id == SelectedThreadId);

            if (thread != null)
            {
                SelectedThreadIndex = Threads.IndexOf(thread);
            }
        }

        /// <summary>
        /// Subclasses decide when a new temporary thread may be added.
        /// </summary>
        protected abstract bool CanAddTemporaryThreadImpl(object param);

        private void OnThreadsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(HasComments));

            // Removals shift positions, so the index is recomputed from SelectedThreadId. Example:
            // with A, B, C and C selected at 2, removing A moves C to index 1. If the selected
            // thread itself was removed, the index becomes -1.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                CommentThreadViewModel selected = Threads.FirstOrDefault(thread => thread.Id == SelectedThreadId);
                SelectedThreadIndex = selected == null ? -1 : Threads.IndexOf(selected);
            }

            // The event is forwarded after the internal updates, so outside listeners see the
            // current HasComments and selection.
            ThreadsChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Does nothing when there is no temporary thread. The field is cleared so a later call
        /// will not remove it again.
        /// </summary>
        private void RemoveTempThread()
        {
            if (tempThread != null)
            {
                _ = Threads.Remove(tempThread);
                tempThread = null;
            }
        }

        public bool ShowAddComment => true;
    }
}
