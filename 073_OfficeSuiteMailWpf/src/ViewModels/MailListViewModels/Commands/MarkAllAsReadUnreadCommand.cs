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
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MarkAllAsReadUnreadCommand : MarkAsReadUnreadCommand
	{
		private readonly FolderOptions folderOptions;

		public MarkAllAsReadUnreadCommand(
			FolderOptions folderOptions,
			IAccountItemCollection<MailMessageSummaryViewModel> mailMessages,
			SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
			IApplication application,
			ILogger logger)
			: base(mailMessages, messagesSelectionInfo, true, FlagOperation.AddFlags, application, logger)
		{
			this.folderOptions = folderOptions;
		}

		protected override bool CanExecute(object parameter)
		{
			return !folderOptions.HasFlag(FolderOptions.IsOutbox);
		}

		protected override void Execute(object parameter)
		{
			IEnumerable<System.Linq.IGrouping<Account, MailMessageSummaryViewModel>> accountGroups = null;

			SelectionInfo.ExpandSelectedGroups();
			if (flagAll)
			{
				accountGroups = MailMessages.GroupBy(m => m.Account);
			}
			else
			{
				accountGroups = SelectionInfo.MailMessageGroups;
			}

			// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
			// Therefore, the Task is "fire and forget".
#pragma warning disable 4014
			ExecuteAsync(accountGroups).Forget(logger);
#pragma warning restore 4014
		}

		private async Task ExecuteAsync(IEnumerable<System.Linq.IGrouping<Account, MailMessageSummaryViewModel>> accountGroups)
		{
			var accountTasks = new List<Task>();
			foreach (var accountGroup in accountGroups)
			{
				accountTasks.Add(ModifySeenFlag(accountGroup.Key, operation, accountGroup));
			}

			RaiseCanExecuteChanged();

			await Task.WhenAll(accountTasks);
		}
	}
}
