using System.Collections.Generic;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	/// <summary>
	/// Represents any command that acts on a list of MailMessages (flag, move, delete, ...)
	/// </summary>
	public abstract class MailListCommandBase : DelegateCommandBase
	{
		protected readonly ILogger logger;

		public MailListCommandBase(ILogger logger, SelectionInfoBase<MailMessageSummaryViewModel> selectionInfo)
		{
			IsActive = true;
			this.logger = logger;
			SelectionInfo = selectionInfo;
		}
		
		protected override void Execute(object parameter)
		{
			SelectionInfo.ExpandSelectedGroups();

			if (!(parameter is MailMessageSummaryViewModel mailMessage) ||
			    (mailMessage != null && SelectionInfo.Contains(mailMessage)))
			{
				foreach (var accountGroup in SelectionInfo.MailMessageGroups)
				{
					// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
					// Therefore, the Task is "fire and forget".
					// The reason for which we need this behavior, at least for now, is that we need to save the local changes so that they are displayed until the server sync operation completes.
					// Otherwise, if we awaited the Task, we would have shown the messages from the server (without our local modifications) since they are already sorted.
#pragma warning disable 4014
					MailMessageListActionAsync(accountGroup.Key, accountGroup, parameter).Forget(logger);
#pragma warning restore 4014
				}
			}
			else
			{
				// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
				// Therefore, the Task is "fire and forget".
				// The reason is explained above.
#pragma warning disable 4014
				MailMessageListActionAsync(mailMessage.Account, new[] { mailMessage }, parameter).Forget(logger);
#pragma warning restore 4014
			}
		}

		protected SelectionInfoBase<MailMessageSummaryViewModel> SelectionInfo { get; }

		protected abstract Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter);
	}
}
