/*
 * Editor for an existing comment that restores focus and selection whenever its text box becomes
 * visible, or loads while already visible. UpdateFocusAndSelection carries over the selection of
 * the comment that the parent control records as currently edited, but only when the parent's
 * editing id equals this Id. It then registers itself as the current edit and focuses the box if
 * AutoFocus is set.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Controls;

namespace OfficeSuite.Wpf.Controls.Comments
{
    public class EditCommentControl : EditCommentControlBase
    {
        static EditCommentControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditCommentControl), new FrameworkPropertyMetadata(typeof(EditCommentControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Both hooks are needed: IsVisibleChanged covers a box shown later, and Loaded covers
            // one that is already visible when it loads.
            CommentTextBox.IsVisibleChanged += TextBox_IsVisibleChanged;
            CommentTextBox.Loaded += CommentTextBox_Loaded;
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool visible && visible)
            {
                UpdateFocusAndSelection();
            }
        }

        private void CommentTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVisible)
            {
                UpdateFocusAndSelection();
            }
        }

        void UpdateFocusAndSelection(object sender = null, RoutedEventArgs e = null)
        {
            var start = 0;
            // With no carried-over selection these defaults, start 0 and length int.MaxValue,
            // select the whole text.
            var length = int.MaxValue;
            // Update the TextBox's selection, if needed.
            if (ThreadedComments.CurrentlyEditedComment != null && ThreadedComments.EditingCommentId == Id &&
                ThreadedComments.CurrentlyEditedComment.CommentTextBox != null)
            {
                start = ThreadedComments.CurrentlyEditedComment.CommentTextBox.SelectionStart;
                length = ThreadedComments.CurrentlyEditedComment.CommentTextBox.SelectionLength;
            }

            // Must come after the selection is read, because it replaces the recorded comment
            // whose text box supplied that selection.
            ThreadedComments.CurrentlyEditedComment = this;

            if (AutoFocus)
            {
                CommentTextBox.Focus();
            }

            CommentTextBox.Select(start, length);
        }
    }
}
