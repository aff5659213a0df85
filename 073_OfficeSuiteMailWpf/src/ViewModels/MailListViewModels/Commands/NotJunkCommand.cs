using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class NotJunkCommand : MoveMailMessagesToInboxCommand
	{
		private readonly FolderOptions folderOptions;

		public NotJunkCommand(
			FolderOptions folderOptions,
			IAccountItemCollection<MailMessageSummaryViewModel> mailMessages,
			SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
			IApplication application,
			ILogger logger)
			: base(mailMessages, messagesSelectionInfo, application, logger)
		{
			this.folderOptions = folderOptions;
		}

		protected override bool CanExecute(object parameter)
		{
			var result = false;
			if (base.CanExecute(parameter))
			{
				if (folderOptions.HasFlag(FolderOptions.IsJunk))
				{
					result = true;
				}
				else if (SelectionInfo.IsSingleSelection)
				{
					result = SelectionInfo.SelectedItem.FolderAttributes.HasFlag(Mail.Common.Enums.MailFolderAttributes.IncludedInInboxUngroupedFolders);
				}
			}

			return result;
		}

		protected override Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
		{
			MoveMailMessagesFromJunkToInbox(account, messages);
			return Task.CompletedTask;
		}
	}
}
