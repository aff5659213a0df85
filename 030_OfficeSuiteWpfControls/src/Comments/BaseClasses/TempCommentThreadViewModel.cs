/*
 * A placeholder thread for composing a new comment, created with id -1, the current author, empty
 * text and the current time. On submit it inserts a new comment through the owner's insert
 * command.
 */
using System;
using System.Windows.Threading;

namespace OfficeSuite.Wpf.Controls.Comments.BaseClasses
{
    public class TempCommentThreadViewModel : CommentThreadViewModel
    {
        public override string AutomationId { get; } = "TemporaryComment";

        public TempCommentThreadViewModel(ThreadedCommentsViewModel threadedCommentsViewModel) : base(threadedCommentsViewModel, threadedCommentsViewModel.CurrentAuthorName, string.Empty, -1, DateTime.Now)
        {
            IsNewlyAddedThread = true;
        }

        protected override void SubmitCommentEditImpl(object param)
        {
            var addCommentParam = new InsertCommentCommandParameter(Text);

            // The owner's CanExecute rejects blank text, so submitting an empty draft does
            // nothing.
            if (ThreadedCommentsVM.InsertCommentCommand?.CanExecute(addCommentParam) == true)
            {
                ThreadedCommentsVM.InsertCommentCommand?.Execute(addCommentParam);
            }
        }
    }
}
