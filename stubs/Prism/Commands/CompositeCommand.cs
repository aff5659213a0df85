// Stand-in for Prism (Prism.Core), which no registry serves here: only the members the suite calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// A command made of registered commands: it may run when all of them may, and running it runs
    /// each of them. One built to monitor command activity counts, of the registered commands that
    /// are IActiveAware, only those whose IsActive is true, and tells of a change of their IsActive.
    /// </summary>
    public class CompositeCommand : ICommand
    {
        private readonly List<ICommand> registeredCommands = new List<ICommand>();
        private readonly bool monitorCommandActivity;

        public CompositeCommand()
        {
        }

        public CompositeCommand(bool monitorCommandActivity)
        {
            this.monitorCommandActivity = monitorCommandActivity;
        }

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
            if (monitorCommandActivity && command is IActiveAware activeAware)
            {
                activeAware.IsActiveChanged += OnRegisteredCommandCanExecuteChanged;
            }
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
                if (monitorCommandActivity && command is IActiveAware activeAware)
                {
                    activeAware.IsActiveChanged -= OnRegisteredCommandCanExecuteChanged;
                }
                OnCanExecuteChanged();
            }
        }

        public virtual bool CanExecute(object parameter)
        {
            var commands = RegisteredCommands.Where(ShouldExecute).ToList();
            return commands.Count > 0 && commands.All(c => c.CanExecute(parameter));
        }

        public virtual void Execute(object parameter)
        {
            foreach (var command in RegisteredCommands.Where(ShouldExecute))
            {
                command.Execute(parameter);
            }
        }

        /// <summary>
        /// Whether the command takes part in CanExecute and Execute: every one, unless this
        /// composite monitors activity and the command is an inactive IActiveAware.
        /// </summary>
        private bool ShouldExecute(ICommand command)
        {
            return !monitorCommandActivity || !(command is IActiveAware activeAware) || activeAware.IsActive;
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
