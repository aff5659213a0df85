/*
 * Renders one comment thread as a templated control that can be expanded, collapsed and selected,
 * and handles its keyboard navigation. OnApplyTemplate does several things. It pulls the named
 * template parts and finds the enclosing ThreadedCommentsControl and ListBoxItem. It then wires
 * events: the collapse toggle notifies the parent comments control, mouse presses in the replies
 * select the thread through the clicked comment's view model, and arrow keys move focus between
 * the list item, the thread's header content and the replies. Deselecting the thread asks its
 * RepliesControl to hide extra replies again, which relies on the template having been applied
 * first.
 */
using QuareFen.Wpf.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using TextBox = System.Windows.Controls.TextBox;

namespace OfficeSuite.Wpf.Controls.Comments
{
    /// <summary>
    /// Each part is cast straight from GetTemplateChild in OnApplyTemplate. The toggle button and
    /// replies parts are used at once, so a template lacking them throws there.
    /// </summary>
    [TemplatePart(Name = "PART_CollapseButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_CollapsedContent", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_ExpandedContent", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Replies", Type = typeof(RepliesControl))]
    [TemplatePart(Name = "PART_NewReply", Type = typeof(NewReplyControl))]
    [TemplatePart(Name = "PART_BackgroundPanel", Type = typeof(Panel))]
    public class CommentThreadControl : Control
    {
        public CommentThreadControl()
        {
        }

        static CommentThreadControl()
        {
            // IsExpanded defaults to true and binds two-way by default, so a binding to a
            // view-model property receives the changes made by the Left and Right keys.
            IsExpandedProperty = DependencyProperty.Register(@"IsExpanded", typeof(bool),
                typeof(CommentThreadControl),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
            // IsSelected defaults to false; only a real change reaches OnSelectedChanged.
            IsSelectedProperty = DependencyProperty.Register(@"IsSelected", typeof(bool), typeof(CommentThreadControl),
                new PropertyMetadata(false, OnSelectedChanged));
                DefaultStyleKeyProperty.OverrideMetadata(typeof(CommentThreadControl), new FrameworkPropertyMetadata(typeof(CommentThreadControl)));
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public static readonly DependencyProperty IsExpandedProperty;
        public static readonly DependencyProperty IsSelectedProperty;

        /// <summary>
        /// Set in OnApplyTemplate and left null when the control has no ThreadedCommentsControl
        /// ancestor, which is why the toggle handler uses a null-conditional call.
        /// </summary>
        public ThreadedCommentsControl ThreadedComments { get; set; }

        ToggleButton collapseToggleButton;
        ContentControl collapsedContentControl;
        ContentControl expandedContentControl;
        RepliesControl repliesControl;
        NewReplyControl newReplyControl;
        Panel backgroundPanel;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ThreadedComments = this.FindParent<ThreadedCommentsControl>();

            collapseToggleButton = (ToggleButton)GetTemplateChild("PART_CollapseButton");
            // After each click the parent comments control is told that a thread's expand state
            // changed.
            collapseToggleButton.Click += delegate
            {
                ThreadedComments?.OnExpandCollapseStateChanged();
            };

            newReplyControl = (NewReplyControl)GetTemplateChild("PART_NewReply");
            backgroundPanel = (Panel)GetTemplateChild("PART_BackgroundPanel");

            expandedContentControl = (ContentControl)GetTemplateChild("PART_ExpandedContent");
            collapsedContentControl = (ContentControl)GetTemplateChild("PART_CollapsedContent");

            repliesControl = (RepliesControl)GetTemplateChild("PART_Replies");
            // PreviewMouseDown tunnels, so the thread gets selected before any reply inside
            // handles the press.
            repliesControl.PreviewMouseDown += SelectThread;
            // KeyDown bubbles up from the replies, where OnKeyDown turns Up on a focused reply
            // item into focus on the thread header.
            repliesControl.KeyDown += OnKeyDown;

            // The thread-level key handler sits on the enclosing list item rather than on this
            // control, so it also sees keys pressed while the item itself has focus. Without a
            // ListBoxItem ancestor, that navigation is inactive.
            var listBoxItem = this.FindParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                listBoxItem.PreviewKeyDown += OnPreviewKeyDown;
            }
        }

        /// <summary>
        /// Reacts only to deselection: when IsSelected becomes false, the replies fold back if some
        /// were hidden. Becoming selected does nothing here.
        /// </summary>
        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommentThreadControl commentThread)
            {
                if (e.NewValue is bool value)
                {
                    if (!value)
                    {
                        commentThread.repliesControl.TryToHideExtraReplies();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the DataContext of the element actually pressed (OriginalSource). Only presses on
        /// elements bound to a CommentViewModel select the thread, by its ThreadId; other presses
        /// do nothing.
        /// </summary>
        private void SelectThread(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement visualSource)
            {
                if (visualSource.DataContext is CommentViewModel cVM)
                {
                    cVM.ThreadedCommentsVM.SelectComment(cVM.ThreadId);
                }
            }
        }

        /// <summary>
        /// Acts only when the list item itself has keyboard focus, or when the key came from the
        /// expanded or collapsed header content. Left collapses the thread and returns focus to the
        /// list item, Right expands it, and Down/Up from the header go into the replies or back to
        /// the list item.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (((e.OriginalSource as ListBoxItem)?.IsKeyboardFocused ?? false) ||
                e.OriginalSource == expandedContentControl ||
                e.OriginalSource == collapsedContentControl)
            {
                switch (e.Key)
                {
                    case Key.Left:
                        {
                            IsExpanded = false;
                            this.FindParent<ListBoxItem>()?.Focus();
                            e.Handled = true;

                            break;
                        }
                    case Key.Right:
                        {

                            // wasExpanded is captured before IsExpanded is set. So on a collapsed
                            // thread a first Right only expands it, and a second Right moves focus
                            // into the now-visible expanded content.
                            var wasExpanded = IsExpanded;
                            IsExpanded = true;
                            // not IsExpanded - do not move focus
                            // Already IsExpanded - move focus to expandedControl
                            if (expandedContentControl.IsVisible)
                            {
                                if (wasExpanded)
                                {
                                    expandedContentControl.Focus();
                                }
                            }
                            else
                            {
                                collapsedContentControl.Focus();
                            }

                            e.Handled = true;

                            break;
                        }
                    default:
                        {
                            // Up and Down are handled only from the header content, not from the
                            // focused list item, so on the list item they stay unhandled and the
                            // ListBox keeps its usual item-to-item navigation.
                            if (e.OriginalSource == expandedContentControl ||
                                e.OriginalSource == collapsedContentControl)
                            {

                                switch (e.Key)
                                {
                                    case Key.Down:
                                        {
                                            // Moves into the first reply's container. With no
                                            // replies nothing gets focus, yet the key is still
                                            // marked handled.
                                            repliesControl.FocusFirst();
                                            e.Handled = true;

                                            break;
                                        }
                                    case Key.Up:
                                        {
                                            this.FindParent<ListBoxItem>()?.Focus();
                                            e.Handled = true;

                                            break;
                                        }
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// For Up pressed on any focused ListBoxItem inside the replies, focus goes back to
        /// whichever thread header part is visible, expanded or collapsed.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.OriginalSource as ListBoxItem)?.IsKeyboardFocused ?? false)
            {
                switch (e.Key)
                {
                    case Key.Up:
                        {
                            if (expandedContentControl.IsVisible)
                            {
                                expandedContentControl.Focus();
                            }
                            else
                            {
                                collapsedContentControl.Focus();
                            }

                            e.Handled = true;

                            break;
                        }
                }
            }
        }
    }
}
