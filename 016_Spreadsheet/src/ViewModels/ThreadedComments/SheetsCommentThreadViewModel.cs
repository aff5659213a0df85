/*
 * Builds the view model of one threaded comment on a cell, using the first ThreadedCommentUI as
 * the thread head and the rest as reply view models. Author names come from
 * SheetsThreadedCommentsViewModel.GetAuthorDisplayName. The cell comes from the head's row and
 * column, and AdditionalInfo holds that cell's address text. A second constructor makes a thread
 * with no backing data, for which dates and replies are hidden.
 */
using ExcelLibInterop;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using System;
using System.Collections.Generic;

namespace Spreadsheet.ViewModels.ThreadedComments
{
    public class SheetsCommentThreadViewModel : CommentThreadViewModel
    {
        /// <summary>
        /// Head comment data. It is null when the thread comes from the constructor without data,
        /// which is why the Show* properties check CommentData first.
        /// </summary>
        readonly ThreadedCommentUI _commentData;

        internal Guid Guid
        {
            get => this._commentData.id;
        }

        public CellAddress Cell { get; set; }

        /// <summary>
        /// comments must hold at least one entry, because index 0 is read for the base call; an
        /// empty list throws ArgumentOutOfRangeException.
        /// </summary>
        public SheetsCommentThreadViewModel(SheetsThreadedCommentsViewModel threadedCommentsViewModel,
                                            int id,
                                            List<ThreadedCommentUI> comments) :
            base(threadedCommentsViewModel, threadedCommentsViewModel.GetAuthorDisplayName(comments[0].authorId), comments[0].text, id, comments[0].datetime)
        {
            _commentData = comments[0];
            Cell = new CellAddress(_commentData.row, _commentData.col);
            AdditionalInfo = new ExcelRange(Cell).Address;

            // Replies start at index 1 and get ids that follow the thread's. For example, id 10
            // with three comments gives replies with ids 11 and 12.
            for (int i = 1; i < comments.Count; i++)
            {
                this.Replies.Add(new SheetsCommentViewModel(threadedCommentsViewModel, comments[i], id + i, this));
            }
        }

        /// <summary>
        /// Thread with no ThreadedCommentUI behind it. default(DateTime) equals DateTime.MinValue,
        /// and CommentData stays null.
        /// </summary>
        public SheetsCommentThreadViewModel(ThreadedCommentsViewModel threadedCommentsViewModel, CellAddress cell, string author, string text, int id)
            : base(threadedCommentsViewModel, author, text, id, default(DateTime))
        {
            Cell = cell;
            AdditionalInfo = new ExcelRange(Cell).Address;
        }

        public ThreadedCommentUI CommentData { get { return _commentData; } }

        public bool ShowDateString
        {
            get
            {
                // A date is shown only for threads that have data, a non-empty id and a timestamp
                // other than DateTime.MinValue.
                if (CommentData != null)
                {
                    if (!_commentData.id.Equals(Guid.Empty))
                    {
                        return !(_commentData.datetime.Equals(DateTime.MinValue));
                    }
                }
                return false;
            }
        }

        public bool ShowReplies
        {
            get => CommentData != null;
        }

        public SheetsCommentViewModel FindReply(ThreadedCommentUI data)
        {
            if (data != null)
            {
                // Only SheetsCommentViewModel replies are compared, by CommentData.id, and the
                // first match wins. Null data or no match returns null.
                foreach (CommentViewModel commentViewModel in Replies)
                {
                    SheetsCommentViewModel findCommentViewModel = commentViewModel as SheetsCommentViewModel;
                    if (findCommentViewModel != null
                        && findCommentViewModel.CommentData.id == data.id)
                    {
                        return findCommentViewModel;
                    }
                }
            }
            return null;
        }
    }
}
