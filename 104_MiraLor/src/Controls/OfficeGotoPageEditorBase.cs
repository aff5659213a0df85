/*
 * Provides a text box that runs a command when Enter or Tab commits the typed text, then hides
 * itself and moves focus away. StartEditing fills, focuses and selects the box. The focus change
 * records the previously focused element in oldFocus, which later keys either restore or discard.
 * Enter and Tab commit through FinishEditing(true) and then move focus onward. Escape and losing
 * focus both collapse the box without running the command, so callers must call StartEditing again
 * before each edit.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using MiraLor.Utils;

namespace MiraLor.Controls
{
    public class OfficeGotoPageEditorBase : TextBox, ICommandSource
    {
        /// <summary>
        /// GoToPage is the default, so a box with no Command set still raises the page navigation
        /// command on commit.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(OfficeGotoPageEditorBase), new PropertyMetadata(NavigationCommands.GoToPage));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(OfficeGotoPageEditorBase), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(OfficeGotoPageEditorBase), new PropertyMetadata(null));

        /// <summary>
        /// Element focused before this box; kept until it is restored or editing ends, then cleared
        /// so the next edit records a new one.
        /// </summary>
        private IInputElement oldFocus;

        [Description("Command")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }

        [Description("CommandParameter")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public object CommandParameter
        {
            get
            {
                return (object)GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        [Description("CommandTarget")]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public IInputElement CommandTarget
        {
            get
            {
                return (IInputElement)GetValue(CommandTargetProperty);
            }
            set
            {
                SetValue(CommandTargetProperty, value);
            }
        }

        /// <summary>
        /// Focus raises OnGotKeyboardFocus, which stores the element being left. SelectAll makes
        /// the first keystroke replace the preset text.
        /// </summary>
        public virtual void StartEditing(string text)
        {
            Text = text;
            Focus();
            SelectAll();
        }

        /// <summary>
        /// With commit false nothing runs. A RoutedCommand with a CommandTarget is raised from that
        /// target; any other command uses the plain ICommand calls. In each branch CanExecute gates
        /// Execute, so a disabled command is skipped without error.
        /// </summary>
        protected void FinishEditing(bool commit)
        {
            if (commit)
            {
                if (Command != null)
                {
                    RoutedCommand command = Command as RoutedCommand;
                    if (command != null && CommandTarget != null)
                    {
                        if (command.CanExecute(CommandParameter, CommandTarget))
                        {
                            command.Execute(CommandParameter, CommandTarget);
                        }
                    }
                    else
                    {
                        if (Command.CanExecute(CommandParameter))
                        {
                            Command.Execute(CommandParameter);
                        }
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                // Tab always moves forward here, with or without Shift; only Enter looks at the
                // Shift key.
                case Key.Tab:
                    TraversalRequest tabTraversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
                    HandleEnterOrTabKeyPress(tabTraversalRequest);
                    // Marking the key handled keeps the TextBox and default keyboard navigation
                    // from also acting on it.
                    e.Handled = true;
                    break;
                case Key.Escape:
                    FinishEditing(false);
                    Visibility = Visibility.Collapsed;
                    RestoreFocus();
                    e.Handled = true;
                    break;
                case Key.Enter:
                    // Only Shift alone counts: Shift+Enter moves back, while Ctrl+Shift+Enter
                    // fails the equality test and moves forward.
                    TraversalRequest traversalRequest = e.KeyboardDevice.Modifiers == ModifierKeys.Shift
                        ? new TraversalRequest(FocusNavigationDirection.Previous)
                        : new TraversalRequest(FocusNavigationDirection.Next);
                    HandleEnterOrTabKeyPress(traversalRequest);
                    e.Handled = true;
                    break;
                default:
                    break;
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Runs on every keyboard focus arrival, but SaveFocus keeps only the first recorded
            // element.
            SaveFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Losing focus cancels: no command runs, the box hides and forgets the saved element.
            FinishEditing(false);
            Visibility = Visibility.Collapsed;
            oldFocus = null;
            base.OnLostFocus(e);
        }

        private void RestoreFocus()
        {
            if (oldFocus != null)
            {
                oldFocus.Focus();
                oldFocus = null;
            }
        }

        private void SaveFocus(KeyboardFocusChangedEventArgs e)
        {
            if (oldFocus == null)
            {
                // Skipping this box itself keeps RestoreFocus from targeting the editor it is
                // leaving.
                if(e.OldFocus != this)
                {
                    oldFocus = e.OldFocus;
                }
            }
        }

        private void SetExitFocus(TraversalRequest direction)
        {
            // Inside a FileMenuControl, focus moves onward in the traversal direction; elsewhere
            // it returns to the saved element.
            FileMenuControl fmc = this.Parent<FileMenuControl>();
            if (fmc != null)
            {
                // Cleared first so the saved element is not restored after the traversal has
                // already moved focus.
                oldFocus = null;
                // Invoke waits for the delegate, so the move finishes before
                // HandleEnterOrTabKeyPress collapses the box. Background priority lets
                // higher-priority queued work run first.
                EldaNix.CurrentObdeTix.Dispatcher.Invoke(new System.Action(() =>
                {
                    // Focus moves from whatever holds keyboard focus when the delegate runs; a
                    // null or non-UIElement focus leaves focus where it is.
                    if (Keyboard.FocusedElement is UIElement element)
                    {
                        element.MoveFocus(direction);
                    }
                }), DispatcherPriority.Background);
            }
            else
            {
                RestoreFocus();
            }
        }

        private void HandleEnterOrTabKeyPress(TraversalRequest direction)
        {
            // The command runs first, while the box is still visible and focused; then focus
            // moves, and the box collapses last.
            FinishEditing(true);
            SetExitFocus(direction);
            Visibility = Visibility.Collapsed;
        }
    }
}
