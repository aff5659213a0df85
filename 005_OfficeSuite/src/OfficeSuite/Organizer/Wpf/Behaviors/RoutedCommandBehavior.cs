/*
 * Hooks a RoutedCommand on the attached element to a separate ICommand, so that the routed
 * command, when it reaches this element, is answered by that command. Attaching adds a
 * CommandBinding whose CanExecute and Executed handlers forward to Command, passing a parameter
 * and, for routed commands, CommandTarget. Detaching removes the binding again. With no Command
 * set, the routed command reports that it cannot execute.
 */
using Microsoft.Xaml.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    public class RoutedCommandBehavior : Behavior<FrameworkElement>, ICommandSource
    {
        public static readonly DependencyProperty RoutedCommandProperty =
             DependencyProperty.Register("RoutedCommand", typeof(RoutedCommand), typeof(RoutedCommandBehavior));

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RoutedCommandBehavior));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RoutedCommandBehavior));

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RoutedCommandBehavior));

        /// <summary>
        /// The binding added in OnAttached, kept so that OnDetaching removes exactly this instance.
        /// </summary>
        private CommandBinding _commandBinding;

        public RoutedCommand RoutedCommand { get => (RoutedCommand)GetValue(RoutedCommandProperty); set => SetValue(RoutedCommandProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public IInputElement CommandTarget { get => (IInputElement)GetValue(CommandTargetProperty); set => SetValue(CommandTargetProperty, value); }

        protected override void OnAttached()
        {
            if (AssociatedObject != null)
            {
                if (!AssociatedObject.CommandBindings.Contains(_commandBinding))
                {
                    // RoutedCommand is read only once here, so setting it after attaching does not
                    // change the binding.
                    _commandBinding = new CommandBinding(RoutedCommand, HandleExecuted, HandleCanExecute);
                    AssociatedObject.CommandBindings.Add(_commandBinding);
                }
            }
        }

        protected override void OnDetaching()
        {

            if (AssociatedObject != null && _commandBinding != null)
            {
                if (AssociatedObject.CommandBindings.Contains(_commandBinding))
                {
                    AssociatedObject.CommandBindings.Remove(_commandBinding);
                }
            }

            // Cleared so that a later attach creates a fresh binding.
            _commandBinding = null;
        }

        private void HandleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Command == null)
            {
                e.CanExecute = false;
                return;
            }

            // The behavior's own parameter wins over the one the routed command was invoked with:
            // CommandParameter "x" with e.Parameter "y" gives "x", and a null CommandParameter
            // gives "y".
            object parameter = CommandParameter ?? e.Parameter;

            // A routed Command is raised from CommandTarget; any other command is called directly.
            var routedCommand = Command as RoutedCommand;
            if (routedCommand != null)
                e.CanExecute = routedCommand.CanExecute(parameter, CommandTarget);
            else
                e.CanExecute = Command.CanExecute(parameter);
        }

        private void HandleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (Command == null)
            {
                return;
            }

            object parameter = CommandParameter ?? e.Parameter;

            var routedCommand = Command as RoutedCommand;

            if (routedCommand != null)
                routedCommand.Execute(parameter, CommandTarget);
            else
                Command.Execute(parameter);

            // Marking the event handled stops it from routing further, so bindings for the same
            // command higher up the tree do not also run.
            e.Handled = true;
        }

    }
}
