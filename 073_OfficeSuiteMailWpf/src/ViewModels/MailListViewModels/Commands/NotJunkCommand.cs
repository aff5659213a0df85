/*
 * Moves messages out of junk folders back to the inbox. It reuses the Execute of the inbox command
 * but overrides the per-account action with MoveMailMessagesFromJunkToInbox. CanExecute enables it
 * in a Junk folder view for any selection, and elsewhere only for a single selected message whose
 * own folder has the Junk attribute.
 */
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
using FolderOptions = OfficeSuite.Organizer.Wpf.Core.FolderOptions;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class NotJunkCommand : MoveMailMessagesToInboxCommand
	{
		private readonly FolderOptions folderOptions;

		public NotJunkCommand(
			FolderOptions folderOptions,
			IMailMessageSource mailMessages,
			VirtualItemSelection messagesSelectionInfo,
			IApplication application,
			ILogger logger,
			ShowProgressInteractionRequest showProgressInteractionRequest)
			: base(mailMessages, messagesSelectionInfo, application, logger, showProgressInteractionRequest)
		{
			this.folderOptions = folderOptions;
		}

		protected override bool CanExecute(object parameter)
		{
			var result = false;
			if (base.CanExecute(parameter))
			{
				// In a Junk folder view any non-empty selection is accepted; the move itself still
				// skips messages that are not in a junk folder.
				if (folderOptions.HasFlag(FolderOptions.Junk))
				{
					result = true;
				}
				else if (Selection.IsSingleSelection && Selection.SelectedItem.Data is MailListItemViewModel message
					&& application.GetAccount<Mail.Core.IMailAccount>(message.AccountItem.Account)?.Folders.GetFolder(message.FolderId) is { } folder)
				{
					// Reached only for a single selected message whose account and folder resolve.
					// Outside a Junk view, a multiple selection or anything unresolved leaves
					// result false.
					result = folder.FolderAttributes.HasFlag(Mail.Common.Enums.MailFolderAttributes.Junk);
				}
			}

			return result;
		}

		protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			return MoveMailMessagesFromJunkToInbox(account, messages, progressReportObserver, cancellationToken);
		}
	}
}
