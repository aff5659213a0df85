/*
 * Shows where the current comment stands among all comments in a text block from the markup. One
 * callback rebuilds the text from both values whenever either the current index or the total
 * changes, so the order in which the two are set does not affect the result.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Wpf.Controls.Comments
{
    public partial class CommentsNavigationControl
    {
        /// <summary>
        /// Defaults to null, which the callback treats as no current comment.
        /// </summary>
        public static readonly DependencyProperty CurrentCommentProperty =
            DependencyProperty.Register("CurrentComment", typeof(int?), typeof(CommentsNavigationControl),
                new PropertyMetadata(null, OnCommentsChanged));

        public static readonly DependencyProperty TotalCommentsProperty =
            DependencyProperty.Register("TotalComments", typeof(int), typeof(CommentsNavigationControl),
                new PropertyMetadata(0, OnCommentsChanged));

        public CommentsNavigationControl()
        {
            InitializeComponent();
        }

        public int? CurrentComment
        {
            get => (int?)GetValue(CurrentCommentProperty);
            set => SetValue(CurrentCommentProperty, value);
        }

        public int TotalComments
        {
            get => (int)GetValue(TotalCommentsProperty);
            set => SetValue(TotalCommentsProperty, value);
        }

        private static void OnCommentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommentsNavigationControl thisControl)
            {
                // A null CurrentComment makes this lifted comparison false, as do zero and
                // negative values, so only the total is shown. Example: CurrentComment 3 and
                // TotalComments 7 give "3/7"; CurrentComment null and TotalComments 7 give "7".
                if (thisControl.CurrentComment > 0)
                {
                    thisControl.xSelectedCommentTextBlock.Text = $"{thisControl.CurrentComment}/{thisControl.TotalComments}";
                }
                else
                {
                    thisControl.xSelectedCommentTextBlock.Text = thisControl.TotalComments.ToString();
                }
            }
        }
    }
}
