/*
 * Forwards a routed command that reaches the associated element to another command. On attach it
 * adds a CommandBinding for RoutedCommand to the element, so CanExecute and Executed requests
 * routed through that element arrive in HandleCanExecute and HandleExecuted. These pass the
 * request to Command. When Command is itself a RoutedCommand, they use the routed overloads with
 * CommandTarget; otherwise they use the plain ICommand methods. Detaching removes the binding
 * again.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace GalreRex.Mail.Wpf.Behaviors
{
    public class RoutedCommandBehavior : Behavior<FrameworkElement>, ICommandSource
    {
        #region Dependency Properties

        /// <summary>
        /// The routed command being intercepted. It is read once in OnAttached, so changing it
        /// afterwards does not rebind.
        /// </summary>
        public static readonly DependencyProperty RoutedCommandProperty =
            DependencyProperty.Register("RoutedCommand", typeof(RoutedCommand), typeof(RoutedCommandBehavior));

        public RoutedCommand RoutedCommand
        {
            get => (RoutedCommand) GetValue(RoutedCommandProperty);
            set => SetValue(RoutedCommandProperty, value);
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(RoutedCommandBehavior));

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// When non-null, it takes precedence over the parameter carried by the routed event.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(RoutedCommandBehavior));

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Used only when Command is a RoutedCommand, as the element the forwarded command is
        /// raised on.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register("CommandTarget", typeof(IInputElement), typeof(RoutedCommandBehavior));

        public IInputElement CommandTarget
        {
            get => (IInputElement) GetValue(CommandTargetProperty);
            set => SetValue(CommandTargetProperty, value);
        }

        #endregion

        #region Behavior<FrameworkElement> Overrides

        protected override void OnAttached()
        {
            if (AssociatedObject != null && !AssociatedObject.CommandBindings.Contains(_commandBinding))
            {
                // Kept in a field so OnDetaching removes exactly this entry and no other binding
                // on the element.
                _commandBinding = new CommandBinding(RoutedCommand, HandleExecuted, HandleCanExecute);
                AssociatedObject.CommandBindings.Add(_commandBinding);
            }

        }

        protected override void OnDetaching()
        {
            if (AssociatedObject != null && _commandBinding != null && AssociatedObject.CommandBindings.Contains(_commandBinding))
            {
                AssociatedObject.CommandBindings.Remove(_commandBinding);
            }
            _commandBinding = null;
        }

        #endregion

        private CommandBinding _commandBinding;

        private void HandleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With no Command set, the routed command reports itself disabled to any source bound
            // to it.
            if (Command == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // Example: with CommandParameter null and a source sending "Reply", "Reply" is
                // forwarded. With CommandParameter set to 5, 5 is forwarded whatever the source
                // sent.
                var parameter = CommandParameter ?? e.Parameter;
                if (Command is RoutedCommand command)
                {
                    e.CanExecute = command.CanExecute(parameter, CommandTarget);
                }
                else
                {
                    e.CanExecute = Command.CanExecute(parameter);
                }
            }
        }

        private void HandleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With no Command, the event is left unhandled and keeps routing toward ancestors.
            if (Command != null)
            {
                var parameter = CommandParameter ?? e.Parameter;
                if (Command is RoutedCommand command)
                {
                    command.Execute(parameter, CommandTarget);
                }
                else
                {
                    Command.Execute(parameter);
                }
                // Marking the event handled stops it here, so no outer binding for the same routed
                // command runs as well.
                e.Handled = true;
            }
        }
    }
}
