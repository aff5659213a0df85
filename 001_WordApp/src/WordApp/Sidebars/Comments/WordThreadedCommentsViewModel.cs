using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MiraLor;
using MiraLor.DialogServices;
using OfficeSuite.Wpf.Controls.Comments;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using quarefen.wordbe;

namespace WordApp.Sidebars.Comments
{
    /// <summary>
    /// The comments of a word document, as the comments side bar shows them: a new comment is added to
    /// the document by its editor (the engine's EditorView, at the selection) and becomes a thread at
    /// the top, a reply is added to its thread, each under the current author with the id the engine
    /// gives it; an edited comment is written to it and a deleted one leaves it too. An opened document's comments are
    /// read from it.
    /// </summary>
    public class WordThreadedCommentsViewModel : ThreadedCommentsViewModel
    {
        private readonly WordDocumentViewModel document;

        public WordThreadedCommentsViewModel(WordDocumentViewModel document, IMessageBoxDialogService dialogService)
            : base(document, dialogService)
        {
            this.document = document;
        }

        /// <summary>
        /// The document's comments as the engine's editor reads them when the document opens (its threads in the
        /// document's order, each reply under the thread it answers); none without an editor (no document).
        /// </summary>
        public void LoadComments(EditorView editor)
        {
            StopEditComments();
            tempThread = null;
            var threads = new ObservableCollection<CommentThreadViewModel>();
            int count = editor?.getCommentsCount() ?? 0;
            var replies = new List<int>();
            for (int i = 0; i < count; i++)
            {
                if (editor.getCommentParentId(i) < 0)
                    threads.Add(new CommentThreadViewModel(this, editor.getCommentAuthor(i), editor.getCommentText(i), editor.getCommentId(i), CommentTime(editor, i)));
                else
                    replies.Add(i);
            }
            foreach (int i in replies)
            {
                CommentThreadViewModel thread = threads.FirstOrDefault(t => t.Id == editor.getCommentParentId(i));
                thread?.Replies.Add(new CommentViewModel(this, editor.getCommentAuthor(i), editor.getCommentText(i), editor.getCommentId(i), CommentTime(editor, i), thread));
            }
            Threads = threads;
        }

        public override void DeleteComment(int id)
        {
            document.ActiveEditingViewModel.Change(editor => editor.deleteComment(id));
            base.DeleteComment(id);
        }

        protected override void InsertCommentImpl(object param)
        {
            base.InsertCommentImpl(param);
            string text = ((InsertCommentCommandParameter)param).Text;
            int? id = null;
            document.ActiveEditingViewModel.Change(editor => id = editor.insertComment(CurrentAuthorName, text));
            if (id != null)
            {
                CommentThreadViewModel thread = new CommentThreadViewModel(this, CurrentAuthorName, text, id.Value, DateTime.Now);
                Threads.Insert(0, thread);
                SelectComment(thread.Id);
            }
        }

        protected override void InsertReplyImpl(object param)
        {
            InsertReplyCommandParameter reply = (InsertReplyCommandParameter)param;
            CommentThreadViewModel thread = Threads.FirstOrDefault(t => t.Id == reply.ParentId);
            int? id = null;
            if (thread != null)
            {
                document.ActiveEditingViewModel.Change(editor => id = editor.insertCommentReply(thread.Id, CurrentAuthorName, reply.Text));
            }
            if (id != null)
            {
                thread.Replies.Add(new CommentViewModel(this, CurrentAuthorName, reply.Text, id.Value, DateTime.Now, thread));
            }
        }

        /// <summary>An edited comment's text is written to the document by its editor.</summary>
        protected override void SubmitCommentEditImpl(object param)
        {
            base.SubmitCommentEditImpl(param);
            if (param is EditCommentCommandParameter edit)
            {
                document.ActiveEditingViewModel.Change(editor => editor.setCommentText(edit.CommentId, edit.Text));
            }
        }

        /// <summary>
        /// A new comment (the side bar's New Comment as well as the window's comment command, which asks it first)
        /// asks the "Threaded Comment" lock: a free user meets the locked-feature dialog.
        /// </summary>
        protected override void AddTemporaryThreadImpl(object param)
        {
            if (!EldaNix.Current.FeatureIsLocked("Threaded Comment"))
            {
                base.AddTemporaryThreadImpl(param);
            }
        }

        protected override bool CanDiscardCommentEditImpl(object param) => IsEditingComment;

        private static DateTime CommentTime(EditorView editor, int index) => DateTimeOffset.FromUnixTimeSeconds(editor.getCommentTime(index)).LocalDateTime;

        protected override bool CanAddTemporaryThreadImpl(object param) => tempThread == null && !IsEditingComment;
    }
}
