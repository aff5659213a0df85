using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Threading;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	/// <summary>
	/// Marks the focused message read, as the viewer does when it shows an unread message; nothing else selected.
	/// </summary>
	public class MarkSelectedMessageAsReadCommand : MailMessagesFlagCommandBase
	{
		public MarkSelectedMessageAsReadCommand(IMailMessageSource mailItemsSource, VirtualItemSelection selection, IApplication application, ILogger logger)
			: base(mailItemsSource, selection, application, logger)
		{
		}

		protected override bool CanExecute(object parameter)
		{
			return Selection.IsSingleSelection && !Selection.SelectedItem.IsGroup() && Selection.SelectedItem.Data is MailListItemViewModel { Unread: true };
		}

		protected override void Execute(object parameter)
		{
			if (CanExecute(parameter))
			{
				var selectedItem = Selection.SelectedItem;
				MailMessageListActionAsync(selectedItem.ListItemId.Account, new[] { selectedItem }, parameter, null, CancellationToken.None).Forget(logger);
			}
		}

		protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			return ModifySeenFlag(account, FlagOperation.Set, messages, progressReportObserver, cancellationToken);
		}
	}
}
