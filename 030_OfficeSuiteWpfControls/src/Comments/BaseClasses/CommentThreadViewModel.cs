/*
 * Models a top-level comment thread: the root comment plus its replies, a draft reply text, and
 * expand, selection and missing-content flags for the view. The replies collection's change events
 * feed a set of derived count properties, so bindings update when replies are added or removed.
 * Inserting a reply forwards the draft text and this thread's id to the parent
 * ThreadedCommentsViewModel's InsertReplyCommand, then clears the draft. Edit, discard and delete
 * overrides add thread-level steps around the base comment behaviour.
 */
using MiraLor;
using MiraLor.Utils;
using QuareFen.Localization.Resources;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace OfficeSuite.Wpf.Controls.Comments.BaseClasses
{
    public class CommentThreadViewModel : CommentViewModel
    {
        private bool isSelected;
        private bool hasMissingContent;
        private bool isNewlyAddedThread;
        private ICommand? insertReplyCommand;

        /// <summary>
        /// The initializer's collection is subscribed in the constructor; later replacements go
        /// through the Replies setter.
        /// </summary>
        private ObservableCollection<CommentViewModel> replies = new ObservableCollection<CommentViewModel>();
        private string replyText = string.Empty;
        private bool isExpanded = true;
        /// <summary>
        /// How many of the newest replies are shown; starts at DefaultShowLastXReplies (1).
        /// </summary>
        private int showLastXReplies = DefaultShowLastXReplies;

        public CommentThreadViewModel(ThreadedCommentsViewModel threadedCommentsViewModel, string author, string text, int id, DateTime dateTime)
          : base(threadedCommentsViewModel, author, text, id, dateTime, null)
        {
            replies.CollectionChanged += NotifyNumberOfRepliesChanged;
        }

        public ICommand InsertReplyCommand =>
            insertReplyCommand ??= new DelegateCommand(InsertReplyImpl, CanInsertReplyImpl);

        public static int DefaultShowLastXReplies => 1;

        public int ShowLastXReplies
        {
            // The change is raised for ShowLastXReplies, LastXReplies and HiddenNumberOfReplies.
            get => showLastXReplies; set => SetProperty(ref showLastXReplies, value, () => { NotifyPropertyChanged(nameof(LastXReplies)); NotifyPropertyChanged(nameof(HiddenNumberOfReplies)); });
        }

        /// <summary>
        /// With 5 replies and ShowLastXReplies 1, this is 4.
        /// </summary>
        public int HiddenNumberOfReplies => NumberOfReplies - ShowLastXReplies;
        /// <summary>
        /// With 5 replies and ShowLastXReplies 1, Skip(4) yields only the newest reply.
        /// </summary>
        public IEnumerable<CommentViewModel> LastXReplies => Replies.Skip(NumberOfReplies - ShowLastXReplies);

        public ObservableCollection<CommentViewModel> Replies
        {
            get => replies;
            protected set
            {
                // Same instance: returning here avoids subscribing the handler a second time.
                if (replies == value)
                    return;

                if (replies != null)
                {
                    // Unhooks the old collection so its later changes no longer raise this
                    // thread's count notifications.
                    replies.CollectionChanged -= NotifyNumberOfRepliesChanged;
                }

                replies = value;

                if (replies != null)
                {
                    // The collection created by the field initializer is hooked up in the constructor.
                    replies.CollectionChanged += NotifyNumberOfRepliesChanged;
                }

                NotifyPropertyChanged(nameof(Replies));
                // The whole collection changed, so every count-derived property is re-raised.
                NotifyReplyCountChanged();
            }
        }

        public bool HasReplies => NumberOfReplies > 0;
        public int NumberOfReplies => Replies.Count();

        public string NumberOfRepliesDisplayString
        {
            get
            {
                var replyCount = Replies.Count();
                if (replyCount == 0)
                {
                    return string.Empty;
                }
                // E.g. three replies display as "+3"; zero replies display nothing.
                return string.Format("+{0}", replyCount);
            }
        }

        public bool IsSelected { get => isSelected; set => SetProperty(ref isSelected, value); }
        public bool IsExpanded { get => isExpanded; set => SetProperty(ref isExpanded, value); }
        public bool HasMissingContent { get => hasMissingContent; set => SetProperty(ref hasMissingContent, value); }
        /// <summary>
        /// Asks WPF's CommandManager to re-query commands, since whether a reply can be inserted
        /// depends on this text.
        /// </summary>
        public string ReplyText { get => replyText; set => SetProperty(ref replyText, value, CommandManager.InvalidateRequerySuggested); }
        public bool IsNewlyAddedThread { get => isNewlyAddedThread; set => SetProperty(ref isNewlyAddedThread, value); }

        public bool ReplyHasText => !string.IsNullOrWhiteSpace(ReplyText);

        /// <summary>
        /// A thread counts as being edited when its own id equals the parent's EditingThreadId.
        /// </summary>
        public override bool IsEditingCurrentThread => Id == ThreadedCommentsVM.EditingThreadId;
        /// <summary>
        /// A thread is its own thread, so its thread id is its comment id.
        /// </summary>
        public override int ThreadId => Id;

        protected virtual void InsertReplyImpl(object param)
        {
            // Sends the text and this thread's id; the draft is cleared only after Execute
            // returns.
            ThreadedCommentsVM.InsertReplyCommand?.Execute(new InsertReplyCommandParameter(ReplyText, Id));
            ReplyText = string.Empty;
        }

        protected virtual bool CanInsertReplyImpl(object param)
        {
            // False when the text is empty or whitespace, when the parent has no
            // InsertReplyCommand, or when that command refuses.
            return ReplyHasText && ThreadedCommentsVM.InsertReplyCommand?.CanExecute(new InsertReplyCommandParameter(ReplyText, Id)) == true;
        }

        protected override void StartEditCommentImpl(object param)
        {
            // Expands the thread before the base edit starts.
            IsExpanded = true;
            base.StartEditCommentImpl(param);
        }

        protected override void DiscardCommentEditImpl(object param)
        {
            base.DiscardCommentEditImpl(param);
            // Discarding also drops any unsent reply draft.
            ReplyText = string.Empty;
        }

        protected override void DeleteCommentCommandWrapper(object param)
        {
            // Only a thread with replies asks for confirmation; answering No leaves the thread in
            // place.
            if (HasReplies)
            {
                if (ThreadedCommentsVM.DialogService.ShowMessageBox(SharedStrings.ThreadedComments_DeleteConversation_Message, SharedStrings.ThreadedComments_DeleteConversation_Title, GaldeTixButton.YesNo, GaldeTixImage.Warning) == GaldeTixResult.Yes)
                {
                    DeleteCommentImpl(param);
                }
            }
            else
            {
                DeleteCommentImpl(param);
            }
        }

        #region Helpers
        private void NotifyNumberOfRepliesChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Replace and Move keep the count, so only Add, Remove and Reset refresh it.
            if (e.Action.In(System.Collections.Specialized.NotifyCollectionChangedAction.Add, System.Collections.Specialized.NotifyCollectionChangedAction.Remove, System.Collections.Specialized.NotifyCollectionChangedAction.Reset))
            {
                NotifyReplyCountChanged();
            }
        }

        private void NotifyReplyCountChanged()
        {
            NotifyPropertyChanged(nameof(NumberOfReplies));
            NotifyPropertyChanged(nameof(HiddenNumberOfReplies));
            NotifyPropertyChanged(nameof(NumberOfRepliesDisplayString));
            NotifyPropertyChanged(nameof(HasReplies));
            NotifyPropertyChanged(nameof(LastXReplies));
        }
        #endregion
    }
}
