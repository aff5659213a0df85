/*
 * Moves the selected messages, or a single item passed as the parameter, to each account's inbox.
 * Outboxes and the inbox itself are skipped as source folders. Execute runs the shared
 * ExecuteWithProgressReportingAsync under TaskProgress.Track with clearSelection true, so the
 * selection is cleared once all accounts finish. Each account's work is delegated to
 * MoveMailMessagesToInbox.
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

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public class MoveMailMessagesToInboxCommand : MoveMailMessagesCommand
	{
		private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

		public MoveMailMessagesToInboxCommand(
			IMailMessageSource mailMessages,
			VirtualItemSelection messagesSelectionInfo,
			IApplication application,
			ILogger logger,
			ShowProgressInteractionRequest showProgressInteractionRequest)
			: base(mailMessages, messagesSelectionInfo, application, logger)
		{
			this.showProgressInteractionRequest = showProgressInteractionRequest;
		}

		protected override bool CanExecute(object parameter)
		{
			// Needs a selection; unlike the delete base, an item passed as the parameter does not
			// enable the command on its own.
			return Selection.HasSelectedItems;
		}

		protected override void Execute(object parameter)
		{
			TaskProgress.Track((progressReportObserver, cancellationToken) => ExecuteWithProgressReportingAsync(parameter, progressReportObserver, cancellationToken, true),
				AsyncOperationType.MoveMessages, showProgressInteractionRequest).Forget(logger);
		}

		protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			return MoveMailMessagesToInbox(account, messages, progressReportObserver, cancellationToken);
		}
	}
}
