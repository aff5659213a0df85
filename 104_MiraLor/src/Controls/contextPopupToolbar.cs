/*
 * A content control that sends routed commands raised inside it to DefaultCommandTarget. While
 * loaded, it registers CanExecute and Executed handlers on itself. Each handler re-invokes the
 * RoutedCommand on the target and marks the event handled, so the original route goes no further.
 * Events that are already handled, or that carry commands which are not RoutedCommands, pass
 * through untouched.
 */
using System.Windows;
using System.Windows.Input;

using System.Windows.Controls;

namespace MiraLor.Controls
{
    public class ContextPopupToolbar : ContentControl
    {
        static ContextPopupToolbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextPopupToolbar), 
                new FrameworkPropertyMetadata(typeof(ContextPopupToolbar)));
        }

        public ContextPopupToolbar()
        {
            // Hooking on Loaded and unhooking on Unloaded means the command handlers exist only
            // while the control is in the visual tree.
            Loaded +=new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
        }

        public FrameworkElement DefaultCommandTarget
        {
            get;
            set;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            CommandManager.AddCanExecuteHandler(this, CanExecuteToDefaultTarget);
            CommandManager.AddExecutedHandler(this, ExecuteToDefaultTarget);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            CommandManager.RemoveCanExecuteHandler(this, CanExecuteToDefaultTarget);
            CommandManager.RemoveExecutedHandler(this, ExecuteToDefaultTarget);
        }

        private void ExecuteToDefaultTarget(object sender, ExecutedRoutedEventArgs e)
        {
            if (!e.Handled)
            {
                var command = e.Command as RoutedCommand;
                if (command != null && (DefaultCommandTarget != null || !IsKeyboardFocusWithin))
                {
                    // When DefaultCommandTarget is null, WPF routes the command from the element
                    // with keyboard focus; focus inside this toolbar would route it back here, so
                    // then the command is left to bubble as usual.
                    command.Execute(e.Parameter, DefaultCommandTarget);
                    e.Handled = true;
                }
            }
        }

        private void CanExecuteToDefaultTarget(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!e.Handled)
            {
                var command = e.Command as RoutedCommand;
                if (command != null && (DefaultCommandTarget != null || !IsKeyboardFocusWithin))
                {
                    // The enabled state of the toolbar's command sources follows what the target
                    // reports for the same command and parameter.
                    e.CanExecute = command.CanExecute(e.Parameter, DefaultCommandTarget);
                    e.Handled = true;
                }
            }
        }
    }
}
