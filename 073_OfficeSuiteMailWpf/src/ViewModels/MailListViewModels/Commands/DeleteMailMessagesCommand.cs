/*
 * Defines the command that deletes the selected messages, the non-permanent counterpart of
 * DeletePernamentMailMessagesCommand. Execute widens the selection to whole groups, starts the
 * deletion as a progress-tracked operation and returns at once. The per-account action calls
 * DeleteMailMessagesAsync with its permanent flag set to false.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Threading;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    public class DeleteMailMessagesCommand : DeleteMailMessagesCommandBase
    {
        /// <summary>
        /// Passed to TaskProgress.Track so the delete operation can show its progress UI.
        /// </summary>
        private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        public DeleteMailMessagesCommand(IMailMessageSource mailMessages, VirtualItemSelection messagesSelectionInfo, IApplication application, ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest) : base(mailMessages, messagesSelectionInfo, application, logger)
        {
            this.showProgressInteractionRequest = showProgressInteractionRequest;
        }

        protected override void Execute(object parameter)
        {
            // The expansion and selection of groups must come before the selection is read.
            Selection.ExpandSelectedGroups();
            Selection.SelectGroupItems();
            // The tracked task is not awaited. Forget receives the logger, and Execute returns
            // before any message is deleted.
            TaskProgress.Track((progressReportObserver, cancellationToken) => ExecuteWithProgressReportingAsync(parameter, progressReportObserver, cancellationToken, true),
                AsyncOperationType.DeleteMessages, showProgressInteractionRequest).Forget(logger);
        }


        protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            // This false is the only difference from the permanent command's action, which passes
            // true.
            return DeleteMailMessagesAsync(account, messages, false, progressReportObserver, cancellationToken);
        }
    }
}
