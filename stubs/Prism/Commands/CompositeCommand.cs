// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// A command made of registered commands: it may run when all of them may, and running it runs
    /// each of them.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();

        public event EventHandler CanExecuteChanged;

        public IList<ICommand> RegisteredCommands
        {
            get
            {
                lock (registeredCommands)
                {
                    return registeredCommands.ToList();
                }
            }
        }

        public virtual void RegisterCommand(ICommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }
            if (command == this)
            {
                throw new ArgumentException("A CompositeCommand cannot register itself.");
            }
            lock (registeredCommands)
            {
                if (registeredCommands.Contains(command))
                {
                    throw new InvalidOperationException("The command is already registered.");
                }
                registeredCommands.Add(command);
            }
            command.CanExecuteChanged += OnRegisteredCommandCanExecuteChanged;
            OnCanExecuteChanged();
        }

        public virtual void UnregisterCommand(ICommand command)
        {
            bool removed;
            lock (registeredCommands)
            {
                removed = registeredCommands.Remove(command);
            }
            if (removed)
            {
                command.CanExecuteChanged -= OnRegisteredCommandCanExecuteChanged;
                OnCanExecuteChanged();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = RegisteredCommands;
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in RegisteredCommands)
            {
                command.Execute(parameter);
            }
        }

        protected virtual void OnCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnRegisteredCommandCanExecuteChanged(object sender, EventArgs e)
        {
            OnCanExecuteChanged();
        }
    }
}
