/*
 * Plain data objects passed as parameters to comment commands, each carrying the comment text,
 * plus the target comment id for edits or the parent comment id for replies.
 */
namespace OfficeSuite.Wpf.Controls.Comments
{
    public class InsertCommentCommandParameter
    {
        public InsertCommentCommandParameter(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
    }

    public class EditCommentCommandParameter
    {
        public EditCommentCommandParameter(int commentId, string text)
        {
            CommentId = commentId;
            Text = text;
        }

        public int CommentId { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// Passes the text to the insert parameter's constructor, so a reply can be handled anywhere an
    /// insert parameter is expected, with ParentId added.
    /// </summary>
    public class InsertReplyCommandParameter : InsertCommentCommandParameter
    {
        public InsertReplyCommandParameter(string text, int parentId) : base(text)
        {
            ParentId = parentId;
        }

        public int ParentId { get; set; }
    }
}
