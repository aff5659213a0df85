using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MoveMailMessagesToInboxCommand : MoveMailMessagesCommand
	{
		public MoveMailMessagesToInboxCommand(
			IAccountItemCollection<MailMessageSummaryViewModel> mailMessages,
			SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
			IApplication application,
			ILogger logger)
			: base(mailMessages, messagesSelectionInfo, application, logger)
		{
		}

		protected override bool CanExecute(object parameter)
		{
			return SelectionInfo.HasSelectedMailMessages;
		}

		protected override Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
		{
			MoveMailMessagesToInbox(account, messages);
			return Task.CompletedTask;
		}
	}
}
