/*
 * Command that can always execute and forwards Execute to the wrapped view's select-all.
 * CanExecuteChanged is declared but never raised, so bound controls stay enabled.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace OfficeSuite.Mail.Cef.Commands
{
    public class SelectAllCommand : ICommand
    {
        readonly OfficeSuite.Mail.Cef.Interfaces.ISupportSelectAll htmlView;

        public SelectAllCommand(OfficeSuite.Mail.Cef.Interfaces.ISupportSelectAll htmlView)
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
            htmlView.ExecuteSelectAll();
        }
    }
}
