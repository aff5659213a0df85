/*
 * Triggers outbox sending for a single message selected in an Outbox folder view. Execute starts
 * SendOutboxMessageAsync without waiting for it, passing the logger to Forget. That method
 * resolves the item's mail account, calls DeleteFailedOutboxMessage with the item's storage id and
 * then awaits SendOutboxMessages.
 */
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using Prism.Commands;
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MailMessageSendCommand : DelegateCommandBase
	{
		private readonly FolderOptions folderOptions;
		private readonly VirtualItemSelection selectionInfo;
		private readonly IApplication application;
		private readonly ILogger logger;

		public MailMessageSendCommand(
			FolderOptions folderOptions,
			VirtualItemSelection messagesSelectionInfo,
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
			// Requires exactly one selected item and a folder view whose options include Outbox.
			return selectionInfo.IsSingleSelection && folderOptions.HasFlag(FolderOptions.Outbox);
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

		private async Task SendOutboxMessageAsync(VirtualItem message)
		{
			// An item whose account cannot be resolved is skipped without error and nothing is
			// sent.
			if (this.application.GetAccount<IMailAccount>(message.ListItemId.Account) is { } mailAccount)
			{
				mailAccount.MailMessages.DeleteFailedOutboxMessage((ulong)message.ListItemId.Id);
				await mailAccount.SendOutboxMessages();
			}
		}
	}
}
