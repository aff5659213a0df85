/*
 * Command that can never execute and does nothing if executed anyway.
 */
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	internal class DisabledCommand : DelegateCommandBase
	{
		protected override bool CanExecute(object parameter)
		{
			return false;
		}

		protected override void Execute(object parameter)
		{
		}
	}
}
