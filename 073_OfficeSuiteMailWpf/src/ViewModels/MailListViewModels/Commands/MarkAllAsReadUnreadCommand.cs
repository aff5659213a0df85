/*
 * Marks every message in the list source as read, whatever is selected. The base constructor is
 * given flagAll true and FlagOperation.Set. Execute groups the list's non-group items by account,
 * and ExecuteAsync starts one ModifySeenFlag per account in parallel. It passes no progress
 * observer and a default cancellation token, instead of going through TaskProgress like the base
 * command.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MarkAllAsReadUnreadCommand : MarkAsReadUnreadCommand
	{
		private readonly FolderOptions folderOptions;

		public MarkAllAsReadUnreadCommand(
			FolderOptions folderOptions,
			IMailMessageSource mailMessages,
			VirtualItemSelection messagesSelectionInfo,
			IApplication application,
			ILogger logger,
			ShowProgressInteractionRequest showProgressInteractionRequest)
			: base(mailMessages, messagesSelectionInfo, true, FlagOperation.Set, application, logger, showProgressInteractionRequest)
		{
			this.folderOptions = folderOptions;
		}

		protected override bool CanExecute(object parameter)
		{
			// Enabled in any folder view except Outbox, regardless of the selection.
			return !folderOptions.HasFlag(FolderOptions.Outbox);
		}

		protected override void Execute(object parameter)
		{
			IEnumerable<System.Linq.IGrouping<Account, VirtualItem>> accountGroups = null;

			Selection.ExpandSelectedGroups();
			if (flagAll)
			{
				accountGroups = MailMessages.Where(m => !m.IsGroup()).GroupBy(m => m.ListItemId.Account);
			}
			else
			{
				accountGroups = Selection.SelectedItemsSnapshot.SelectMany(g => g.Value).GroupBy(m => m.ListItemId.Account);
			}

			// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
			// Therefore, the Task is "fire and forget".
			ExecuteAsync(accountGroups.ToList()).Forget(logger);
		}

		/// <summary>
		/// Receives the grouping already turned into a list by Execute, so the set of accounts and
		/// messages is fixed before any work starts.
		/// </summary>
		private async Task ExecuteAsync(IEnumerable<System.Linq.IGrouping<Account, VirtualItem>> accountGroups)
		{
			var accountTasks = new List<Task>();
			foreach (var accountGroup in accountGroups)
			{
				accountTasks.Add(ModifySeenFlag(accountGroup.Key, operation, accountGroup, null, default));
			}

			// Raised once all per-account tasks have started, before they finish. By then the view
			// models' Unread values are already updated, because ModifySeenFlag sets them before
			// its first await.
			RaiseCanExecuteChanged();

			await Task.WhenAll(accountTasks);
		}
	}
}
