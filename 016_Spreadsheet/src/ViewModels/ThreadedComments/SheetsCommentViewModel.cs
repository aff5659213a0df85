/*
 * Wraps one ThreadedCommentUI reply as a CommentViewModel inside a thread. It takes the author's
 * display name, the text and the timestamp from the data, and keeps the data for lookups such as
 * SheetsCommentThreadViewModel.FindReply.
 */
using ExcelLibInterop;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using Prism.Commands;
using Spreadsheet;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.ThreadedComments;
using System;

using OfficeResources = OfficeSuite.Localization.Resources.OfficeStrings;

namespace Spreadsheet.ViewModels.ThreadedComments
{
    public class SheetsCommentViewModel : CommentViewModel
    {
        readonly ThreadedCommentUI _commentData;

        public SheetsCommentViewModel(SheetsThreadedCommentsViewModel threadedCommentsViewModel, ThreadedCommentUI commentData, int id, CommentThreadViewModel parent)
            : base(threadedCommentsViewModel, threadedCommentsViewModel.GetAuthorDisplayName(commentData.authorId), commentData.text, id, commentData.datetime, parent)
        {
            Parent = parent;
            _commentData = commentData;
        }

        public ThreadedCommentUI CommentData { get { return _commentData; } }

        public bool ShowDateString
        {
            get
            {
                // Unlike the thread head, no id check is made here: any reply whose timestamp is
                // not DateTime.MinValue shows its date.
                return !(CommentData == null || _commentData.datetime.Equals(DateTime.MinValue));
            }
        }

        public bool ShowReplies
        {
            get => CommentData != null;
        }

    }
}
