// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>A command whose Execute and CanExecute are given by a derived class.</summary>
    public abstract class DelegateCommandBase : ICommand, IActiveAware
    {
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;
        private bool isActive;

        public event EventHandler CanExecuteChanged;

        public event EventHandler IsActiveChanged;

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>Raises CanExecuteChanged on the context the command was created on, if any.</summary>
        protected virtual void OnCanExecuteChanged()
        {
            var handler = CanExecuteChanged;
            if (handler == null)
            {
                return;
            }
            if (synchronizationContext != null && synchronizationContext != SynchronizationContext.Current)
            {
                synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute(parameter);
        }

        protected abstract void Execute(object parameter);

        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the property that the expression reads changes; every
        /// object along the chain (a.B.C) is watched, and a replaced link is watched anew.
        /// </summary>
        protected internal void ObservesPropertyInternal<T>(Expression<Func<T>> propertyExpression)
        {
            var names = new System.Collections.Generic.List<string>();
            var expression = propertyExpression.Body;
            while (expression is MemberExpression member && member.Member is PropertyInfo)
            {
                names.Insert(0, member.Member.Name);
                expression = member.Expression;
            }
            if (names.Count == 0)
            {
                throw new ArgumentException("The expression must read a property.", nameof(propertyExpression));
            }
            var root = expression == null ? null : Expression.Lambda(expression).Compile().DynamicInvoke();
            new PropertyLink(names, 0, RaiseCanExecuteChanged).Watch(root);
        }

        private sealed class PropertyLink
        {
            private readonly System.Collections.Generic.List<string> names;
            private readonly int index;
            private readonly Action onChanged;
            private readonly PropertyLink next;
            private INotifyPropertyChanged owner;

            public PropertyLink(System.Collections.Generic.List<string> names, int index, Action onChanged)
            {
                this.names = names;
                this.index = index;
                this.onChanged = onChanged;
                next = index + 1 < names.Count ? new PropertyLink(names, index + 1, onChanged) : null;
            }

            public void Watch(object value)
            {
                if (owner != null)
                {
                    owner.PropertyChanged -= OnPropertyChanged;
                }
                owner = value as INotifyPropertyChanged;
                if (owner != null)
                {
                    owner.PropertyChanged += OnPropertyChanged;
                }
                next?.Watch(Current());
            }

            private object Current()
            {
                return owner?.GetType().GetProperty(names[index])?.GetValue(owner);
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == names[index])
                {
                    next?.Watch(Current());
                    onChanged();
                }
            }
        }
    }
}
