using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Runs a command that a control was handed, whatever its kind: a routed command on the element that has
    /// keyboard focus (where a key gesture would run it), any other command directly; either only when it can
    /// execute.
    /// </summary>
    public static class DelegateAndRoutedCommandsManager
    {
        public static void CallExecute(ICommand command, object parameter = null)
        {
            if (command is RoutedCommand routedCommand)
            {
                IInputElement target = Keyboard.FocusedElement;
                if (routedCommand.CanExecute(parameter, target))
                {
                    routedCommand.Execute(parameter, target);
                }
            }
            else if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
    }
}
