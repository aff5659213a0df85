/*
 * A copy command for a view that implements ISupportCopy. It is enabled either by the HasSelection
 * flag set by its owner or by a non-empty string parameter.
 */
using System;
using System.Windows.Input;
using OfficeSuite.Mail.Cef.Interfaces;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class CopyCommand : ICommand
    {
        private readonly ISupportCopy htmlView;

        internal bool HasSelection { get; set; }

        public CopyCommand(ISupportCopy htmlView)
        {
            this.htmlView = htmlView;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // A null parameter falls back to HasSelection. A non-string parameter counts as empty
            // and disables the command.
            if(parameter == null)
            {
                return HasSelection;
            }

            return !string.IsNullOrEmpty(parameter as string);
        }

        public void Execute(object parameter)
        {
            // The parameter is not passed on; the view copies from its own state.
            htmlView.ExecuteCopy();
        }

        internal void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
