using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	public abstract class MailMessagesFlagCommandBase : MailListCommandBase
	{
		protected readonly IApplication application;

		public MailMessagesFlagCommandBase(SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger)
			: base(logger, messagesSelectionInfo)
		{
			this.application = application;
		}

		protected async Task ModifySeenFlag(Account account, FlagOperation operation, IEnumerable<MailMessageSummaryViewModel> mailMessages)
		{
			if (mailMessages.Any())
			{
				foreach (var mailMessage in mailMessages)
				{
					mailMessage.Unread = operation != FlagOperation.AddFlags;
				}

				await ModifyMailMessageFlags(account, operation, mailMessages, MailMessageFlags.Seen);
			}
		}

		protected async Task ModifyMailMessageFlags(
			Account account,
			FlagOperation op,
			IEnumerable<MailMessageSummaryViewModel> mailMessageSummaryViewModels,
			MailMessageFlags flags)
		{
			if (mailMessageSummaryViewModels.Any())
			{
				logger.Log(LogType.Info, $"ModifyMailMessageFlags: executing {op} operation for {flags} flags...");

				if (application.GetAccount<Core.IMailAccount>(account) is { } mailAccount)
				{
					if (op == FlagOperation.AddFlags)
					{
						await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
					}
					else
					{
						await mailAccount.ModifyFlags(mailMessageSummaryViewModels, flags, op);
					}
				}
			}
		}
	}
}
