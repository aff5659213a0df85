/*
 * Marks selected messages, or with flagAll every message in the list, as read or unread according
 * to the operation it was built with. Execute groups the target items by account and runs
 * MailMessageListActionAsync for each group in parallel under TaskProgress.Track, which supplies
 * the progress observer and cancellation token. Each action calls ModifySeenFlag and then raises
 * CanExecuteChanged, so the enabled state follows the new read state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Threading;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MarkAsReadUnreadCommand : MailMessagesFlagCommandBase
	{
		protected readonly bool flagAll;
		protected readonly FlagOperation operation;
		protected readonly ShowProgressInteractionRequest showProgressInteractionRequest;

		public MarkAsReadUnreadCommand(
			IMailMessageSource mailMessages,
			VirtualItemSelection messagesSelectionInfo,
			bool flagAll,
			FlagOperation operation,
			IApplication application,
			ILogger logger,
			ShowProgressInteractionRequest showProgressInteractionRequest)
			: base(mailMessages, messagesSelectionInfo, application, logger)
		{
			this.flagAll = flagAll;
			this.operation = operation;
			this.showProgressInteractionRequest = showProgressInteractionRequest;
		}

		protected IMailMessageSource MailMessages => MailItemsSource;

		protected override bool CanExecute(object parameter)
		{
			var result = false;

			if (!flagAll)
			{
				// With one non-group item selected, the command is enabled only when it would
				// change that item. For example, an unread item enables Set and disables Clear.
				if (Selection.IsSingleSelection && !Selection.HasSelectedGroups)
				{
					if (!Selection.SelectedItem.IsGroup())
					{
						var unread = (Selection.SelectedItem.Data as MailListItemViewModel)?.Unread == true;
						result = (operation == FlagOperation.Clear && !unread)
						         || (operation == FlagOperation.Set && unread);
					}
					else
					{
						// A single selected group is always allowed, since its read state is not
						// checked.
						result = true;
					}
				}
				else
				{
					result = Selection.HasSelectedItems;
				}
			}
			else
			{
				result = Selection.HasSelectedItems;
			}

			return result;
		}

		protected override void Execute(object parameter)
		{
			IEnumerable<IGrouping<Account, VirtualItem>> accountGroups = null;

			if (flagAll)
			{
				accountGroups = MailMessages.Where(m => !m.IsGroup()).GroupBy(m => m.ListItemId.Account);
			}
			else
			{
				// Groups are expanded and their items selected so the snapshot holds the messages
				// inside selected groups.
				Selection.ExpandSelectedGroups();
				Selection.SelectGroupItems();
				accountGroups = Selection.SelectedItemsSnapshot.SelectMany(g => g.Value).GroupBy(m => m.ListItemId.Account);
			}

			// Materialized once so the tracked lambda works on a fixed list of account groups.
			var groups = accountGroups.ToList();
			TaskProgress.Track((progressReportObserver, cancellationToken) =>
					Task.WhenAll(groups.Select(accountGroup => MailMessageListActionAsync(accountGroup.Key, accountGroup, null, progressReportObserver, cancellationToken))),
				AsyncOperationType.MarkAsReadUnread, showProgressInteractionRequest).Forget(logger);
		}

		protected override async Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			await ModifySeenFlag(account, operation, messages, progressReportObserver, cancellationToken);

			RaiseCanExecuteChanged();
		}
	}
}
