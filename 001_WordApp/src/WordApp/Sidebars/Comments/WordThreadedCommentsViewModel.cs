using System;
using System.Linq;
using MiraLor;
using MiraLor.DialogServices;
using OfficeSuite.Wpf.Controls.Comments;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;

namespace WordApp.Sidebars.Comments
{
    /// <summary>
    /// The comments of a word document, as the comments side bar shows them: a new comment becomes a
    /// thread at the top, a reply is added to its thread, each under the current author with the
    /// next free id.
    /// </summary>
    public class WordThreadedCommentsViewModel : ThreadedCommentsViewModel
    {
        private int lastId;

        public WordThreadedCommentsViewModel(ICurrentAuthorProvider currentAuthorProvider, IMessageBoxDialogService dialogService)
            : base(currentAuthorProvider, dialogService)
        {
        }

        protected override void InsertCommentImpl(object param)
        {
            base.InsertCommentImpl(param);
            CommentThreadViewModel thread = new CommentThreadViewModel(this, CurrentAuthorName, ((InsertCommentCommandParameter)param).Text, ++lastId, DateTime.Now);
            Threads.Insert(0, thread);
            SelectComment(thread.Id);
        }

        protected override void InsertReplyImpl(object param)
        {
            InsertReplyCommandParameter reply = (InsertReplyCommandParameter)param;
            CommentThreadViewModel thread = Threads.FirstOrDefault(t => t.Id == reply.ParentId);
            thread?.Replies.Add(new CommentViewModel(this, CurrentAuthorName, reply.Text, ++lastId, DateTime.Now, thread));
        }

        protected override bool CanDiscardCommentEditImpl(object param) => IsEditingComment;

        protected override bool CanAddTemporaryThreadImpl(object param) => tempThread == null && !IsEditingComment;
    }
}
