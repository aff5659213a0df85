using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
	/// <summary>
	/// Represents any command that acts on a list of MailMessages (flag, move, delete, ...)
	/// </summary>
	public abstract class MailListCommandBase : DelegateCommandBase
	{
		protected readonly ILogger logger;

		public MailListCommandBase(ILogger logger, VirtualItemSelection selection)
		{
			IsActive = true;
			this.logger = logger;
			Selection = selection;
		}
		
		protected override void Execute(object parameter)
		{
			Selection.ExpandSelectedGroups();

			// If the action will synchronize the folder with the server (write), then we don't need to block the foreground thread while waiting for the server sync operation to complete.
			// Therefore, the Task is "fire and forget".
			// The reason for which we need this behavior, at least for now, is that we need to save the local changes so that they are displayed until the server sync operation completes.
			// Otherwise, if we awaited the Task, we would have shown the messages from the server (without our local modifications) since they are already sorted.
			ExecuteWithProgressReportingAsync(parameter, null, CancellationToken.None, false).Forget(logger);
		}

		/// <summary>
		/// Runs the action once an account over the selection, or over the item given as the parameter when it is not
		/// selected; clearSelection empties the selection afterwards (its items have left the list).
		/// </summary>
		protected async Task ExecuteWithProgressReportingAsync(object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken, bool clearSelection)
		{
			IEnumerable<KeyValuePair<Account, VirtualItem[]>> accountGroups = Selection.SelectedItemsSnapshot;

			if (parameter is VirtualItem mailMessage && !accountGroups.Any(g => g.Value.Contains(mailMessage)))
			{
				accountGroups = new[] { new KeyValuePair<Account, VirtualItem[]>(mailMessage.ListItemId.Account, new[] { mailMessage }) };
			}

			await Task.WhenAll(accountGroups.Select(accountGroup => MailMessageListActionAsync(accountGroup.Key, accountGroup.Value, parameter, progressReportObserver, cancellationToken)));

			if (clearSelection)
			{
				Selection.Clear();
				Selection.NotifyForSelectionChanged();
			}
		}

		protected VirtualItemSelection Selection { get; }

		protected abstract Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken);
	}
}
