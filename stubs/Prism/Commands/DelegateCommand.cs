// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.Linq.Expressions;

namespace Prism.Commands
{
    /// <summary>A command that runs a delegate and asks a predicate whether it may run.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action executeMethod;
        private Func<bool> canExecuteMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute()
        {
            executeMethod();
        }

        public bool CanExecute()
        {
            return canExecuteMethod();
        }

        protected override void Execute(object parameter)
        {
            Execute();
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute();
        }

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        /// <summary>The property read by the expression becomes the can-execute predicate, and is observed.</summary>
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            canExecuteMethod = canExecuteExpression.Compile();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }

    /// <summary>A command that runs a delegate with a typed parameter and asks a predicate whether it may run.</summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> executeMethod;
        private Func<T, bool> canExecuteMethod;

        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, _ => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            this.canExecuteMethod = canExecuteMethod ?? throw new ArgumentNullException(nameof(canExecuteMethod));
        }

        public void Execute(T parameter)
        {
            executeMethod(parameter);
        }

        public bool CanExecute(T parameter)
        {
            return canExecuteMethod(parameter);
        }

        protected override void Execute(object parameter)
        {
            Execute((T)parameter);
        }

        protected override bool CanExecute(object parameter)
        {
            return CanExecute((T)parameter);
        }

        public DelegateCommand<T> ObservesProperty<TType>(Expression<Func<TType>> propertyExpression)
        {
            ObservesPropertyInternal(propertyExpression);
            return this;
        }

        public DelegateCommand<T> ObservesCanExecute(Expression<Func<bool>> canExecuteExpression)
        {
            var canExecute = canExecuteExpression.Compile();
            canExecuteMethod = _ => canExecute();
            ObservesPropertyInternal(canExecuteExpression);
            return this;
        }
    }
}
