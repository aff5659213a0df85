/*
 * Hosts the threaded-comments list in WPF and exposes its templates, styles, commands and editing
 * state as dependency properties for the hosting view to bind. Two-way bound ids
 * (SelectedThreadId, EditingCommentId, EditingThreadId, StartEditReplayThreadId) connect the
 * control to its view model. Assigning CurrentlyEditedComment sets the editing ids, their change
 * callbacks set IsEditingComment, and that callback scrolls, refreshes watermarks and starts any
 * pending reply edit. Expand/collapse-all walks the CommentThreadControl descendants and keeps
 * CanCollapseAll in step with their IsExpanded state. Focus requests go first to
 * RequestFocusEditedComment handlers and fall back to the control itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MiraLor;
using MiraLor.Utils;
using OfficeSuite.Wpf.Controls.Comments.BaseClasses;
using Telerik.Windows.Controls;

namespace OfficeSuite.Wpf.Controls.Comments
{
    /// <summary>
    /// Interaction logic for ThreadedCommentsControl.xaml
    /// </summary>
    public partial class ThreadedCommentsControl : UserControl
    {
        /// <summary>
        /// The template defaults are looked up in Application.Current's resources once, when the
        /// static fields initialize, so those keys must already be loaded by then or FindResource
        /// throws.
        /// </summary>
        public static readonly DependencyProperty CollapsedThreadContentTemplateProperty = DependencyProperty.Register(
            nameof(CollapsedThreadContentTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("CollapsedThreadContentTemplate")));

        public static readonly DependencyProperty ExpandedThreadContentTemplateProperty = DependencyProperty.Register(
            nameof(ExpandedThreadContentTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("ExpandedThreadContentTemplate")));

        public static readonly DependencyProperty ReplyTemplateProperty = DependencyProperty.Register(
            nameof(ReplyTemplate),
            typeof(DataTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("ReplyTemplate")));

        public static readonly DependencyProperty NewReplyTemplateProperty = DependencyProperty.Register(
            nameof(NewReplyTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("NewReplyTemplate")));

        public static readonly DependencyProperty EditCommentTemplateProperty = DependencyProperty.Register(
            nameof(EditCommentTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("EditCommentTemplate")));

        public static readonly DependencyProperty EditingButtonsTemplateProperty = DependencyProperty.Register(
            nameof(EditingButtonsTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("EditingButtonsTemplate")));

        public static readonly DependencyProperty MissingContentTemplateProperty = DependencyProperty.Register(
            nameof(MissingContentTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("MissingContentTemplate")));

        /// <summary>
        /// Command properties start empty; the host supplies the commands.
        /// </summary>
        public static readonly DependencyProperty InsertCommentCommandProperty = DependencyProperty.Register(
            nameof(InsertCommentCommand),
            typeof(ICommand),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata());

        /// <summary>
        /// Changes run OnIsEditingCommentChanged, which scrolls, updates watermarks and picks up a
        /// pending reply edit.
        /// </summary>
        public static readonly DependencyProperty IsEditingCommentProperty = DependencyProperty.Register(
            nameof(IsEditingComment),
            typeof(bool),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(false, OnIsEditingCommentChanged));

        /// <summary>
        /// Binds two-way by default so the view model and the control share the selection.
        /// </summary>
        public static readonly DependencyProperty SelectedThreadIdProperty = DependencyProperty.Register(
            nameof(SelectedThreadId),
            typeof(int?),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Each change recomputes IsEditingComment from whether the new value is null.
        /// </summary>
        public static readonly DependencyProperty EditingCommentIdProperty = DependencyProperty.Register(
            nameof(EditingCommentId),
            typeof(int?),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditingCommentIdChanged));

        /// <summary>
        /// Each change recomputes IsEditingComment from whether the new value is null.
        /// </summary>
        public static readonly DependencyProperty EditingThreadIdProperty = DependencyProperty.Register(
            nameof(EditingThreadId),
            typeof(int?),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditingThreadIdChanged));

        public static readonly DependencyProperty AddTemporaryThreadCommandProperty = DependencyProperty.Register(
            nameof(AddTemporaryThreadCommand),
            typeof(ICommand),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata());

        public static readonly DependencyProperty InsertReplyCommandProperty = DependencyProperty.Register(
            nameof(InsertReplyCommand),
            typeof(ICommand),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata());

        public static readonly DependencyProperty RepliesTemplateProperty = DependencyProperty.Register(
            nameof(RepliesTemplate),
            typeof(ControlTemplate),
            typeof(ThreadedCommentsControl),
            new PropertyMetadata(Application.Current.FindResource("RepliesTemplate")));

        /// <summary>
        /// Consumed and reset to null by OnIsEditingCommentChanged once a matching new-reply
        /// control is found.
        /// </summary>
        public static readonly DependencyProperty StartEditReplayThreadIdProperty = DependencyProperty.Register(
            nameof(StartEditReplayThreadId),
            typeof(int?),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Default style resolved from application resources at type initialization, like the
        /// templates.
        /// </summary>
        public static readonly DependencyProperty CommentThreadControlStyleProperty = DependencyProperty.Register(
            nameof(CommentThreadControlStyle),
            typeof(Style),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(Application.Current.FindResource("DefaultCommentThreadControlStyle")));

        /// <summary>
        /// Default style resolved from application resources at type initialization, like the
        /// templates.
        /// </summary>
        public static readonly DependencyProperty AdditionalControlsStyleProperty = DependencyProperty.Register(
            nameof(AdditionalControlsStyle),
            typeof(Style),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(Application.Current.FindResource("DefaultAdditionalControlsStyle")));

        /// <summary>
        /// True means the next ExpandCollapseAllCommand collapses; false means it expands.
        /// </summary>
        public static readonly DependencyProperty CanCollapseAllProperty = DependencyProperty.Register(
            nameof(CanCollapseAll),
            typeof(bool),
            typeof(ThreadedCommentsControl),
            new FrameworkPropertyMetadata(true));

        /// <summary>
        /// The property to customize CollapsedThreadContentTemplate by the user.
        /// </summary>
        public ControlTemplate CollapsedThreadContentTemplate
        {
            get => (ControlTemplate)GetValue(CollapsedThreadContentTemplateProperty);
            set => SetValue(CollapsedThreadContentTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize ExpandedThreadContentTemplate by the user.
        /// </summary>
        public ControlTemplate ExpandedThreadContentTemplate
        {
            get => (ControlTemplate)GetValue(ExpandedThreadContentTemplateProperty);
            set => SetValue(ExpandedThreadContentTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize ReplyTemplate by the user.
        /// </summary>
        public DataTemplate ReplyTemplate
        {
            get => (DataTemplate)GetValue(ReplyTemplateProperty);
            set => SetValue(ReplyTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize NewReplyTemplate by the user.
        /// </summary>
        public ControlTemplate NewReplyTemplate
        {
            get => (ControlTemplate)GetValue(NewReplyTemplateProperty);
            set => SetValue(NewReplyTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize EditCommentTemplate by the user.
        /// </summary>
        public ControlTemplate EditCommentTemplate
        {
            get => (ControlTemplate)GetValue(EditCommentTemplateProperty);
            set => SetValue(EditCommentTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize EditingButtonsTemplate by the user.
        /// </summary>
        public ControlTemplate EditingButtonsTemplate
        {
            get => (ControlTemplate)GetValue(EditingButtonsTemplateProperty);
            set => SetValue(EditingButtonsTemplateProperty, value);
        }

        /// <summary>
        /// The property to customize MissingContentTemplate by the user.
        /// </summary>
        public ControlTemplate MissingContentTemplate
        {
            get => (ControlTemplate)GetValue(MissingContentTemplateProperty);
            set => SetValue(MissingContentTemplateProperty, value);
        }

        /// <summary>
        /// The command that should be executed when the user wants to insert a new comment.
        /// </summary>
        public ICommand? InsertCommentCommand
        {
            get => (ICommand?)GetValue(InsertCommentCommandProperty);
            set => SetValue(InsertCommentCommandProperty, value);
        }

        /// <summary>
        /// The command that should be executed when a thread was removed for the view and the insert buttons were clicked.
        /// </summary>
        public ICommand? AddTemporaryThreadCommand
        {
            get => (ICommand?)GetValue(AddTemporaryThreadCommandProperty);
            set => SetValue(AddTemporaryThreadCommandProperty, value);
        }

        /// <summary>
        /// The command that should be executed when the user wants to insert a new reply to a comment.
        /// </summary>
        public ICommand? InsertReplyCommand
        {
            get => (ICommand?)GetValue(InsertReplyCommandProperty);
            set => SetValue(InsertReplyCommandProperty, value);
        }

        /// <summary>
        /// The property to customize RepliesTemplate by the user.
        /// </summary>
        public ControlTemplate RepliesTemplate
        {
            get => (ControlTemplate)GetValue(RepliesTemplateProperty);
            set => SetValue(RepliesTemplateProperty, value);
        }

        /// <summary>
        /// Indicates whether there is an ongoing editing sesion for display purposes in bindings with property triggers.
        /// </summary>
        public bool IsEditingComment
        {
            get => (bool)GetValue(IsEditingCommentProperty);
            set => SetValue(IsEditingCommentProperty, value);
        }

        /// <summary>
        /// The id of the comment that is currently displayed in the thread.
        /// </summary>
        public int? SelectedThreadId
        {
            get => (int?)GetValue(SelectedThreadIdProperty);
            set => SetValue(SelectedThreadIdProperty, value);
        }

        /// <summary>
        /// The id of the comment that is currently edited.
        /// </summary>
        public int? EditingCommentId
        {
            get => (int?)GetValue(EditingCommentIdProperty);
            set => SetValue(EditingCommentIdProperty, value);
        }

        /// <summary>
        /// The id of the comment thread of the reply that is currently edited.
        /// </summary>
        public int? EditingThreadId
        {
            get => (int?)GetValue(EditingThreadIdProperty);
            set => SetValue(EditingThreadIdProperty, value);
        }

        /// <summary>
        /// The id of the thread whose new reply should start being edited.
        /// </summary>
        public int? StartEditReplayThreadId
        {
            get => (int?)GetValue(StartEditReplayThreadIdProperty);
            set => SetValue(StartEditReplayThreadIdProperty, value);
        }

        /// <summary>
        /// Style for the thread controls, defaulting to the DefaultCommentThreadControlStyle
        /// resource.
        /// </summary>
        public Style CommentThreadControlStyle
        {
            get => (Style)GetValue(CommentThreadControlStyleProperty);
            set => SetValue(CommentThreadControlStyleProperty, value);
        }

        /// <summary>
        /// Style for additional controls, defaulting to the DefaultAdditionalControlsStyle
        /// resource.
        /// </summary>
        public Style AdditionalControlsStyle
        {
            get => (Style)GetValue(AdditionalControlsStyleProperty);
            set => SetValue(AdditionalControlsStyleProperty, value);
        }

        /// <summary>
        /// Kept in step with the threads by DoExpandCollapsAll and OnExpandCollapseStateChanged.
        /// </summary>
        public bool CanCollapseAll
        {
            get => (bool)GetValue(CanCollapseAllProperty);
            set => SetValue(CanCollapseAllProperty, value);
        }

        public ThreadedCommentsControl()
        {
            InitializeComponent();
            // Marks mouse-down events as handled at this control.
            MouseDown += ThreadedCommentsControl_MouseDown;
        }

        /// <summary>
        /// A handler that sets Value to true takes over focusing; otherwise
        /// FocusAndHighlightCurrentlyEditedComment focuses the editor itself.
        /// </summary>
        public event EventHandler<BoolResultEventArgs>? RequestFocusEditedComment;

        /// <summary>
        /// Backing field; the setter also updates the editing ids.
        /// </summary>
        private EditCommentControlBase? currentlyEditedComment;
        /// <summary>
        /// Assigning a new-reply control sets EditingThreadId and assigning an edit control sets
        /// EditingCommentId, clearing the other id first. Null clears both.
        /// </summary>
        public EditCommentControlBase? CurrentlyEditedComment
        {
            get => currentlyEditedComment;
            set
            {
                currentlyEditedComment = value;
                if (value is NewReplyControl newReplyControl)
                {
                    // Clearing the other id first means switching from editing a comment to a new
                    // reply sets IsEditingComment to false and then back to true, ending true.
                    // SetCurrentValue changes the value without replacing existing bindings.
                    this.SetCurrentValue(EditingCommentIdProperty, null);
                    this.SetCurrentValue(EditingThreadIdProperty, newReplyControl.Id);
                }
                else if (value is EditCommentControl editCommentControl)
                {
                    this.SetCurrentValue(EditingThreadIdProperty, null);
                    this.SetCurrentValue(EditingCommentIdProperty, editCommentControl.Id);
                }
                else if (value is null)
                {
                    this.SetCurrentValue(EditingThreadIdProperty, null);
                    this.SetCurrentValue(EditingCommentIdProperty, null);
                }
            }
        }
        /// <summary>
        /// Builds a new command on each read; the direction comes from CanCollapseAll at execute
        /// time.
        /// </summary>
        public ICommand ExpandCollapseAllCommand => new DelegateCommand(obj =>
        {
            DoExpandCollapsAll(CanCollapseAll);
        });

        public virtual void FocusAndHighlightCurrentlyEditedComment()
        {
            // Handlers are asked first; the control scrolls and focuses only when none reports it
            // handled.
            bool handled = OnRequestFocusEditedComment();
            if (!handled)
            {
                this.BringIntoView();
                CurrentlyEditedComment?.FocusAndHighlightCommentTextBox();
            }
        }

        public void DiscardCurrentlyEditedComment()
        {
            // Executes the editor's discard only when a current editor and its command exist and
            // the command allows it.
            if (CurrentlyEditedComment?.DiscardCommand?.CanExecute(null) == true)
            {
                CurrentlyEditedComment?.DiscardCommand?.Execute(null);
            }
        }

        private static void OnIsEditingCommentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThreadedCommentsControl threadedCommentsControl)
            {
                // Only a change to true scrolls the control into view; watermarks and the pending
                // edit are handled on every change.
                if (e.NewValue is bool isEditingComment && isEditingComment)
                {
                    threadedCommentsControl.BringIntoView();
                }

                threadedCommentsControl.UpdateNewReplyControlsWatermarks();

                // A pending StartEditReplayThreadId waits for an editing change; the first
                // NewReplyControl whose ThreadId matches becomes the current editor, gets focus,
                // and the pending id is cleared. If none matches, the id stays pending for the
                // next change.
                if (threadedCommentsControl.StartEditReplayThreadId is not null)
                {
                    var newReplyControls = threadedCommentsControl.ChildrenOfType<NewReplyControl>();

                    foreach (var newReplyControl in newReplyControls)
                    {
                        if (threadedCommentsControl.StartEditReplayThreadId.Equals(newReplyControl.ThreadId))
                        {
                            // Setting the current editor here writes EditingThreadId, which can
                            // re-enter these callbacks before the pending id is cleared.
                            threadedCommentsControl.CurrentlyEditedComment = newReplyControl;
                            newReplyControl.FocusAndHighlightCommentTextBox();
                            threadedCommentsControl.StartEditReplayThreadId = null;
                            break;
                        }
                    }
                }
            }

        }

        private static void OnEditingCommentIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThreadedCommentsControl threadedCommentsControl)
            {
                // E.g. EditingCommentId becoming 5 sets IsEditingComment true; becoming null sets
                // it false even if the other id is still set.
                threadedCommentsControl.SetCurrentValue(IsEditingCommentProperty, e.NewValue != null);
            }
        }
        private static void OnEditingThreadIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ThreadedCommentsControl threadedCommentsControl)
            {
                // Mirrors OnEditingCommentIdChanged for the thread id: a non-null value means
                // editing.
                threadedCommentsControl.SetCurrentValue(IsEditingCommentProperty, e.NewValue != null);
            }
        }
        private void UpdateNewReplyControlsWatermarks()
        {
            // Covers every NewReplyControl found among the descendants, not only the one being
            // edited.
            var newReplyControls = this?.ChildrenOfType<NewReplyControl>();
            foreach (var newReplyControl in newReplyControls)
            {
                newReplyControl?.UpdateWatermark();
            }
        }

        private void ThreadsListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls only to the first newly selected item; clearing the selection scrolls
            // nothing.
            if (e.AddedItems.Count > 0)
            {
                xThreadsListbox.ScrollIntoView(e.AddedItems[0]);
            }
        }

        /// <summary>
        /// collapse true sets every thread's IsExpanded to false and CanCollapseAll to false, so
        /// the next call expands all threads.
        /// </summary>
        private void DoExpandCollapsAll(bool collapse)
        {
            var threadControls = this?.ChildrenOfType<CommentThreadControl>();
            foreach (var threadControl in threadControls)
            {
                threadControl.IsExpanded = !collapse;
            }
            CanCollapseAll = !collapse;
        }

        /// <summary>
        /// Recomputes CanCollapseAll from the threads: true as soon as one is expanded, false when
        /// none are, including when there are no threads.
        /// </summary>
        internal void OnExpandCollapseStateChanged()
        {
            var threadControls = this?.ChildrenOfType<CommentThreadControl>();
            foreach (var threadControl in threadControls)
            {
                if (threadControl.IsExpanded)
                {
                    CanCollapseAll = true;
                    return;
                }
            }
            CanCollapseAll = false;
        }

        private bool OnRequestFocusEditedComment()
        {
            var eventArgs = new BoolResultEventArgs();
            RequestFocusEditedComment?.Invoke(this, eventArgs);
            // Returns whatever Value the handlers leave; with no handler it is the args' initial
            // value.
            return eventArgs.Value;
        }

        private void ThreadedCommentsControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks every mouse down here as handled, so it stops bubbling to ancestor elements.
            e.Handled = true;
        }
    }
}
