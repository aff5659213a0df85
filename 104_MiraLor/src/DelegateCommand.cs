using System;
using System.Linq.Expressions;
using Prism.Commands;

namespace MiraLor
{
    /// <summary>
    /// A command that runs a delegate, with or without the command parameter, and asks a predicate
    /// whether it may run. Code in the MiraLor namespaces finds it before Prism's DelegateCommand, so
    /// it takes that one's forms too.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action<object> execute;
        private Func<object, bool> canExecute;

        public DelegateCommand(Action execute)
            : this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            this.execute = _ => execute();
            this.canExecute = canExecute == null ? null : _ => canExecute();
        }

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public void Execute() => Execute(null);

        public bool CanExecute() => CanExecute(null);

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>The property read by the expression becomes the can-execute predicate, and is observed.</summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            Func<bool> predicate = canExecuteExpression.Compile();
            canExecute = _ => predicate();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }

        protected override void Execute(object parameter) => execute(parameter);

        protected override bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);
    }
}
