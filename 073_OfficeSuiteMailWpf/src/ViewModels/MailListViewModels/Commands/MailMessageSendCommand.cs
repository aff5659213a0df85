using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Storage.Data;
using Prism.Commands;
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MailMessageSendCommand : DelegateCommandBase
	{
		private readonly FolderOptions folderOptions;
		private readonly SelectionInfoBase<MailMessageSummaryViewModel> selectionInfo;
		private readonly IApplication application;
		private readonly ILogger logger;

		public MailMessageSendCommand(
			FolderOptions folderOptions,
			SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo,
			IApplication application,
			ILogger logger)
		{
			this.folderOptions = folderOptions;
			selectionInfo = messagesSelectionInfo;
			this.application = application;
			this.logger = logger;
		}

		protected override bool CanExecute(object parameter)
		{
			return selectionInfo.IsSingleSelection && folderOptions.HasFlag(FolderOptions.IsOutbox);
		}

		protected override void Execute(object parameter)
		{
			if (selectionInfo?.SelectedItem != null)
			{
				var message = selectionInfo.SelectedItem;
#pragma warning disable 4014
				SendOutboxMessageAsync(message).Forget(logger);
#pragma warning restore 4014
			}
		}

		private async Task SendOutboxMessageAsync(MailMessageSummaryViewModel message)
		{
			if (this.application.GetAccount<IMailAccount>(message.Account) is { } mailAccount)
			{
				mailAccount.MailMessages.DeleteFailedOutboxMessage(message.Id);
				await mailAccount.SendOutboxMessages();
			}
		}
	}
}
