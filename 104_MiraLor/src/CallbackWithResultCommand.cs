using System;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// Handed to an operation as its command parameter: the operation reads its input from
    /// Parameter and, when it ends, executes this command with whether it succeeded, which runs the
    /// wrapped command (if any) with Parameter and then the callback with the result.
    /// </summary>
    public class CallbackWithResultCommand : ICommand
    {
        private readonly ICommand command;
        private readonly Action<bool> callback;

        public CallbackWithResultCommand(ICommand command, Action<bool> callback)
        {
            this.command = command;
            this.callback = callback;
        }

        public object Parameter { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { if (command != null) command.CanExecuteChanged += value; }
            remove { if (command != null) command.CanExecuteChanged -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return command?.CanExecute(Parameter) ?? true;
        }

        /// <summary>
        /// The parameter is the operation's result; anything but true counts as a failure.
        /// </summary>
        public void Execute(object parameter)
        {
            command?.Execute(Parameter);
            callback?.Invoke(parameter is bool succeeded && succeeded);
        }
    }
}
