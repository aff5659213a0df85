/*
 * An always-enabled command that ignores its parameter and calls ExecutePrint on the view.
 * CanExecuteChanged is declared but never raised here, since availability never changes.
 */
using System;
using OfficeSuite.Mail.Cef.Interfaces;
using System.Windows.Input;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class PrintCommand : ICommand
    {
        private readonly ISupportPrint htmlView;

        public PrintCommand(ISupportPrint htmlView)
        {
            this.htmlView = htmlView;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            htmlView.ExecutePrint();
        }
    }
}
