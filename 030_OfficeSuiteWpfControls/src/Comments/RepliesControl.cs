/*
 * Shows a thread's replies, either all of them or only a trailing subset with a "view more" link
 * that states how many are hidden. HiddenNumberOfReplies drives the link text, and once the link
 * is loaded a count of zero or less turns ShowAllReplies on. Clicking the link selects the thread
 * and shows all replies, and TryToHideExtraReplies folds them back when some are hidden.
 * FocusFirst lets the enclosing thread move keyboard focus into the first reply.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows.Automation.Peers;

namespace OfficeSuite.Wpf.Controls.Comments
{
    [TemplatePart(Name = "PART_ViewMoreReplies", Type = typeof(ImageHyperlinkButton))]
    [TemplatePart(Name = "PART_Replies", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_LastXReplies", Type = typeof(ItemsControl))]
    public class RepliesControl : Control
    {
        static RepliesControl()
        {
            // Defaults to 0; each change goes through HiddenNumberOfRepliesChanged.
            HiddenNumberOfRepliesProperty = DependencyProperty.Register(@"HiddenNumberOfReplies", typeof(int),
                typeof(RepliesControl),
                new PropertyMetadata(0, HiddenNumberOfRepliesChanged));
            // Defaults to false. The code sets it true on a link click or when nothing is hidden,
            // and false again in TryToHideExtraReplies.
            ShowAllRepliesProperty = DependencyProperty.Register(@"ShowAllReplies", typeof(bool),
                typeof(RepliesControl),
                new PropertyMetadata(false));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RepliesControl), new FrameworkPropertyMetadata(typeof(RepliesControl)));
        }

        public int HiddenNumberOfReplies
        {
            get => (int)GetValue(HiddenNumberOfRepliesProperty);
            set => SetValue(HiddenNumberOfRepliesProperty, value);
        }

        public bool ShowAllReplies
        {
            get => (bool)GetValue(ShowAllRepliesProperty);
            set => SetValue(ShowAllRepliesProperty, value);
        }

        public ThreadedCommentsControl ThreadedComments { get; set; }
        public CommentThreadControl Thread { get; set; }

        ImageHyperlinkButton viewMoreRepliesHyperlinkButton;
        ItemsControl repliesControl;
        ItemsControl lastXRepliesControl;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Thread = this.FindParent<CommentThreadControl>();
            ThreadedComments = this.FindParent<ThreadedCommentsControl>();

            viewMoreRepliesHyperlinkButton = (ImageHyperlinkButton)GetTemplateChild("PART_ViewMoreReplies");
            viewMoreRepliesHyperlinkButton.Click += ViewMoreRepliesHyperlinkButton_Click;
            // The Loaded handler replays the change callback, since a count set before the link
            // loaded was skipped.
            viewMoreRepliesHyperlinkButton.Loaded += ViewMoreRepliesHyperlinkButton_Loaded;

            repliesControl = (ItemsControl)GetTemplateChild("PART_Replies");
            lastXRepliesControl = (ItemsControl)GetTemplateChild("PART_LastXReplies");
        }

        /// <summary>
        /// Folds back only when some replies are actually hidden; with zero hidden, ShowAllReplies
        /// is left as it is.
        /// </summary>
        public void TryToHideExtraReplies()
        {
            if (HiddenNumberOfReplies > 0)
            {
                ShowAllReplies = false;
            }
        }

        private static void HiddenNumberOfRepliesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e = default(DependencyPropertyChangedEventArgs))
        {
            if (d is RepliesControl replies)
            {
                // Nothing happens before the link has loaded. Otherwise the link text is the
                // localized format filled with the new count, e.g. 3 gives the "view more" text
                // for 3 replies.
                if (replies.viewMoreRepliesHyperlinkButton?.IsLoaded ?? false)
                {
                    ((ContentControl)replies.viewMoreRepliesHyperlinkButton).Content =
                        string.Format(SharedStrings.ThreadedComments_ViewXMoreReplies, e.NewValue);

                    // A count of zero or less means nothing is hidden, so all replies are shown; a
                    // positive count leaves ShowAllReplies unchanged.
                    if (replies.HiddenNumberOfReplies <= 0)
                    {
                        replies.ShowAllReplies = true;
                    }
                }
            }
        }

        private void ViewMoreRepliesHyperlinkButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Builds a change event with a null old value and the current count as new value, so
            // the callback sees the present state.
            HiddenNumberOfRepliesChanged(this, new DependencyPropertyChangedEventArgs(HiddenNumberOfRepliesProperty, null, HiddenNumberOfReplies));
        }

        /// <summary>
        /// Uses the link's own DataContext (sender) to select the thread and skips selection if
        /// that isn't a CommentViewModel; all replies are shown either way.
        /// </summary>
        private void ViewMoreRepliesHyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement visualSource)
            {
                if (visualSource.DataContext is CommentViewModel cVM)
                {
                    cVM.ThreadedCommentsVM.SelectComment(cVM.ThreadId);
                }
            }

            ShowAllReplies = true;
        }

        #region PONE-6637 Translate app: Keyboard accessibility - comment /reviewing thread

        public static readonly DependencyProperty HiddenNumberOfRepliesProperty;
        public static readonly DependencyProperty ShowAllRepliesProperty;

        /// <summary>
        /// Focuses the container of the first item in the full reply list. It does nothing when the
        /// list is empty or when that container hasn't been generated, since ContainerFromItem then
        /// returns null.
        /// </summary>
        internal void FocusFirst()
        {
            if (repliesControl.Items.Count > 0)
            {
                (repliesControl.ItemContainerGenerator
                    .ContainerFromItem(repliesControl.Items[0]) as FrameworkElement)?.Focus();
            }
        }

        #endregion
    }
}
