using System;
using System.Windows;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Runs a command that a control was handed, whatever its kind: a routed command on the element that has
    /// keyboard focus (where a key gesture would run it), any other command directly; either only when it can
    /// execute. A routed command runs on the registered window when no element has the focus.
    /// </summary>
    public static class DelegateAndRoutedCommandsManager
    {
        private static WeakReference<Window> registeredWindow = new WeakReference<Window>(null);

        /// <summary>The window that takes a routed command when no element has the keyboard focus.</summary>
        public static void RegisterWindow(Window window)
        {
            registeredWindow.SetTarget(window);
        }

        public static void CallExecute(ICommand command, object parameter = null)
        {
            if (command is RoutedCommand routedCommand)
            {
                IInputElement target = Keyboard.FocusedElement ?? (registeredWindow.TryGetTarget(out Window window) ? window : null);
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
