using System;
using Prism.Commands;

namespace MiraLor
{
    /// <summary>
    /// A command whose delegate takes the command parameter as T (a colour item, a chart element, a flag); it can
    /// always run. A parameter that is not a T reaches the delegate as default(T).
    /// </summary>
    public class TypedDelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> execute;

        public TypedDelegateCommand(Action<T> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        protected override void Execute(object parameter) => execute(parameter is T value ? value : default(T));

        protected override bool CanExecute(object parameter) => true;
    }
}
