using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MarkAsReadUnreadCommand : MailMessagesFlagCommandBase
	{
		protected readonly bool flagAll;
		protected readonly FlagOperation operation;

		public MarkAsReadUnreadCommand(
			IAccountItemCollection<MailMessageSummaryViewModel> mailMessages,
			SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
			bool flagAll,
			FlagOperation operation,
			IApplication application,
			ILogger logger)
			: base(messagesSelectionInfo, application, logger)
		{
			this.flagAll = flagAll;
			this.operation = operation;
			MailMessages = mailMessages;
		}

		protected IAccountItemCollection<MailMessageSummaryViewModel> MailMessages { get; }

		protected override bool CanExecute(object parameter)
		{
			var result = false;

			if (!flagAll)
			{
				if (SelectionInfo.IsSingleSelection && !SelectionInfo.HasSelectedGroups)
				{
					if (!SelectionInfo.SelectedItem.IsGroup)
					{
						result = (operation == FlagOperation.RemoveFlags && !SelectionInfo.SelectedItem.Unread)
						         || (operation == FlagOperation.AddFlags && SelectionInfo.SelectedItem.Unread);
					}
					else
					{
						result = true;
					}
				}
				else
				{
					result = SelectionInfo.HasSelectedItems;
				}
			}
			else
			{
				result = SelectionInfo.HasSelectedItems;
			}

			return result;
		}

		protected override void Execute(object parameter)
		{
			IEnumerable<IGrouping<Account, MailMessageSummaryViewModel>> accountGroups = null;

			if (flagAll)
			{
				accountGroups = MailMessages.GroupBy(m => m.Account);
			}
			else
			{
				SelectionInfo.ExpandSelectedGroups();
				SelectionInfo.SelectGroupItems();
				accountGroups = SelectionInfo.MailMessageGroups;
			}

			// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
			// Therefore, the Task is "fire and forget".
#pragma warning disable 4014

			foreach (var accountGroup in accountGroups)
			{
				MailMessageListActionAsync(accountGroup.Key, accountGroup, null).Forget(logger);
			}
#pragma warning restore 4014
		}

		protected override async Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
		{
			await ModifySeenFlag(account, operation, messages);

			RaiseCanExecuteChanged();
		}
	}
}
