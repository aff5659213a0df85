/*
 * Shared base for the comment editors: a templated control with a text box and an
 * EditingButtonsControl whose post and discard buttons run PostCommand and DiscardCommand.
 * OnApplyTemplate locates the enclosing thread and ThreadedCommentsControl. It wraps both commands
 * so that running either one also clears the parent's CurrentlyEditedComment, and it attaches
 * keyboard handling: Ctrl+Enter posts, and Escape discards or moves focus to the enclosing list
 * item. Id, both commands and AutoFocus inherit down the element tree, so they can be set once on
 * an ancestor.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Controls;

using MiraLor;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using System.Windows.Automation.Peers;

namespace OfficeSuite.Wpf.Controls.Comments
{
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_EditingButtons", Type = typeof(EditingButtonsControl))]
    public abstract class EditCommentControlBase : Control
    {
        public static readonly DependencyProperty IdProperty;
        public static readonly DependencyProperty PostCommandProperty;
        public static readonly DependencyProperty DiscardCommandProperty;
        public static readonly DependencyProperty AutoFocusProperty;


        protected EditingButtonsControl editingButtons;

        static EditCommentControlBase()
        {
            // Id defaults to -1. Subclasses compare it with the editing and thread ids held by the
            // parent control.
            IdProperty =
                DependencyProperty.Register("Id", typeof(int), typeof(EditCommentControlBase),
                    new FrameworkPropertyMetadata(-1,
                        FrameworkPropertyMetadataOptions.Inherits));

            PostCommandProperty =
                DependencyProperty.Register("PostCommand", typeof(ICommand), typeof(EditCommentControlBase),
                    new FrameworkPropertyMetadata(null,
                        FrameworkPropertyMetadataOptions.Inherits));

            DiscardCommandProperty =
                DependencyProperty.Register("DiscardCommand", typeof(ICommand), typeof(EditCommentControlBase),
                    new FrameworkPropertyMetadata(null,
                        FrameworkPropertyMetadataOptions.Inherits));

            // AutoFocus defaults to true; EditCommentControl only focuses its text box while it
            // holds.
            AutoFocusProperty =
                DependencyProperty.Register("AutoFocus", typeof(bool), typeof(EditCommentControlBase),
                    new FrameworkPropertyMetadata(true,
                        FrameworkPropertyMetadataOptions.Inherits));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditCommentControlBase), new FrameworkPropertyMetadata(typeof(EditCommentControlBase)));
        }

        /// <summary>
        /// Returns an AutomatableContainerPeer only when AutomatableContainers.Enabled is on;
        /// otherwise the standard peer for a Control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // PONE-27878 - When automatable containers are enabled, we create automatable containers for tabs and rows in comments manager.
            if (!AutomatableContainers.Enabled)
            {
                return base.OnCreateAutomationPeer();
            }

            return new AutomatableContainerPeer(this);
        }

        public int Id
        {
            get => (int)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        public ICommand PostCommand
        {
            get => (ICommand)GetValue(PostCommandProperty);
            set => SetValue(PostCommandProperty, value);
        }

        public ICommand DiscardCommand
        {
            get => (ICommand)GetValue(DiscardCommandProperty);
            set => SetValue(DiscardCommandProperty, value);
        }

        public bool AutoFocus
        {
            get => (bool)GetValue(AutoFocusProperty);
            set => SetValue(AutoFocusProperty, value);
        }

        /// <summary>
        /// These three are set in OnApplyTemplate and are null before then. OnKeyDown and the
        /// wrapped commands use ThreadedComments without a null check, so editors rely on having
        /// that ancestor.
        /// </summary>
        public ThreadedCommentsControl ThreadedComments { get; private set; }
        public CommentThreadControl Thread { get; private set; }
        public TextBox CommentTextBox { get; private set; }

        ICommand insertAccentCommand = null;

        private ICommand InsertAccentCommand
        {
            get
            {
                return insertAccentCommand ?? (insertAccentCommand = new DelegateCommand(InsertTextAtSelectionOfCommentTextBox));
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Thread = this.FindParent<CommentThreadControl>();
            ThreadedComments = this.FindParent<ThreadedCommentsControl>();

            CommentTextBox = (TextBox)GetTemplateChild("PART_TextBox");
            editingButtons = (EditingButtonsControl)GetTemplateChild("PART_EditingButtons");
            // The commands are read once here, so a PostCommand or DiscardCommand set after the
            // template is applied does not reach the buttons.
            editingButtons.SetPostCommand(StopEditingCommentAfterCommand(this.PostCommand));
            editingButtons.SetDiscardCommand(StopEditingCommentAfterCommand(this.DiscardCommand));

            // KeyDown on the whole control receives keys bubbling up from the text box; keys
            // already handled below are ignored in OnKeyDown.
            KeyDown += OnKeyDown;
            CommentTextBox.PreviewGotKeyboardFocus += OnTbPreviewGotKeyboardFocus;
        }

        private void OnTbPreviewGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        /// <summary>
        /// Draws attention to an edit in progress: scrolls it into view, focuses the text box and
        /// briefly flashes the buttons' hint.
        /// </summary>
        public virtual void FocusAndHighlightCommentTextBox()
        {
            BringIntoView();
            CommentTextBox?.Focus();
            editingButtons?.HighlightHint();
        }

        protected void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            // Ctrl+Enter posts only when the command can run; otherwise the key is left unhandled.
            if (e.Key == Key.Enter && e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control))
            {
                if (PostCommand?.CanExecute(null) ?? false)
                {
                    PostCommand?.Execute(null);

                    // PostCommand will add the comment, along with updating ThreadedCommentVM.
                    // So, it is possible that an unclosed comment is left over. So, we close it here.
                    ThreadedComments.CurrentlyEditedComment = null;
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape)
            {
                // Escape is always marked handled. It runs DiscardCommand with this control as
                // parameter when that is allowed; otherwise it only moves keyboard focus to the
                // nearest ListBoxItem ancestor.
                if (DiscardCommand?.CanExecute(this) ?? false)
                {
                    DiscardCommand.Execute(this);
                }
                else
                {
                    // MS-16031: Set focus to parent
                    Keyboard.Focus(this.ParentOfType<ListBoxItem>());
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Wraps a command so that a button click runs it and then clears the parent's current
        /// edit. CanExecute passes straight through, and a null command gives a button that can
        /// never execute.
        /// </summary>
        ICommand StopEditingCommentAfterCommand(ICommand command)
        {
            return new DelegateCommand(param =>
                {
                    command?.Execute(param);
                    ThreadedComments.CurrentlyEditedComment = null;
                },
                param => command?.CanExecute(param) ?? false);
        }

        void InsertTextAtSelectionOfCommentTextBox(object param)
        {
            CommentTextBox.ReplaceTextAtSelection(param.ToString());
        }
    }
}
