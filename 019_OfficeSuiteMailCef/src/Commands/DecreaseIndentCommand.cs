/*
 * An always-enabled command that ignores its parameter and calls DecreaseIndent on the editor
 * given at construction.
 */
using System;
using System.Windows.Input;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class DecreaseIndentCommand : ICommand
    {
        private readonly HtmlEditor htmlEditor;
        /// <summary>
        /// Handlers are discarded on subscription, so no requery can be triggered, and CanExecute
        /// never changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }
        public DecreaseIndentCommand(HtmlEditor htmlEditor)
        {
            this.htmlEditor = htmlEditor;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            htmlEditor.DecreaseIndent();
        }
    }
}
