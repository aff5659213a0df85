/*
 * Base for commands that change flags on mail messages, one account at a time. ModifySeenFlag
 * first updates the Unread state of the list's view models so the change shows at once. It then
 * calls ModifyMailMessageFlags, which fetches the messages' summaries from the account's storage
 * and applies the flag operation through the account, reporting progress around that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using MailMessageFlags = OfficeSuite.Mail.Common.Enums.MailMessageFlags;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class MailMessagesFlagCommandBase : MailListCommandBase
	{
		protected readonly IApplication application;

		public MailMessagesFlagCommandBase(IMailMessageSource mailItemsSource, VirtualItemSelection messagesSelectionInfo, IApplication application, ILogger logger)
			: base(logger, messagesSelectionInfo)
		{
			this.application = application;
			MailItemsSource = mailItemsSource;
		}

		protected IMailMessageSource MailItemsSource { get; }

		protected async Task ModifySeenFlag(Account account, FlagOperation operation, IEnumerable<VirtualItem> mailMessages, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
		{
			if (mailMessages.Any())
			{
				// Set marks each item read (Unread false); any other operation marks it unread.
				// Items whose data is not a MailListItemViewModel get no immediate update but are
				// still passed on to the storage change below.
				foreach (var mailMessage in mailMessages.Select(m => m.Data).OfType<MailListItemViewModel>())
				{
					mailMessage.Unread = operation != FlagOperation.Set;
				}

				await ModifyMailMessageFlags(account, operation, mailMessages, MailMessageFlags.Seen, progressReportObserver, cancellationToken);
			}
		}

		protected async Task ModifyMailMessageFlags(
			Account account,
			FlagOperation op,
			IEnumerable<VirtualItem> mailMessageSummaryViewModels,
			MailMessageFlags flags,
			IProgressReportObserver progressReportObserver,
			CancellationToken cancellationToken)
		{
			// An empty sequence returns without logging or touching progress. An account that
			// cannot be resolved is logged but reports no progress.
			if (mailMessageSummaryViewModels.Any())
			{
				logger.Log(LogType.Info, $"ModifyMailMessageFlags: executing {op} operation for {flags} flags...");

				if (application.GetAccount<Mail.Core.IMailAccount>(account) is { } mailAccount)
				{
					var messageIds = mailMessageSummaryViewModels.Select(m => (ulong)m.ListItemId.Id).ToList();
					progressReportObserver?.IncreaseTotal(messageIds.Count);
					await mailAccount.ModifyFlags(mailAccount.MailMessages.GetMailMessageSummariesLight(messageIds), flags, op);
					progressReportObserver?.IncreaseProgress(messageIds.Count);
				}
			}
		}
	}
}
