/*
 * Defines the command that deletes messages permanently. Execute expands and selects group items,
 * then runs the deletion under TaskProgress.Track as a DeleteMessages operation without waiting
 * for it. The per-account action calls DeleteMailMessagesAsync with the permanent flag set to
 * true. The command can act on the current selection or on a single VirtualItem given as the
 * parameter.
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
    public class DeletePernamentMailMessagesCommand : DeleteMailMessagesCommandBase
    {
        private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        public DeletePernamentMailMessagesCommand(IMailMessageSource mailMessages, VirtualItemSelection messagesSelectionInfo, IApplication application, ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest) : base(mailMessages, messagesSelectionInfo, application, logger)
        {
            this.showProgressInteractionRequest = showProgressInteractionRequest;
        }

        protected override bool CanExecute(object parameter)
        {
            // A VirtualItem passed as the parameter enables the command even when nothing is
            // selected; any other parameter needs a selection.
            return Selection.HasSelectedItems || parameter is VirtualItem;
        }

        protected override void Execute(object parameter)
        {
            // Group items are selected first so that the whole set of messages is read.
            Selection.ExpandSelectedGroups();
            Selection.SelectGroupItems();
            // Execute returns as soon as tracking starts. Progress and cancellation reach the
            // deletion through the observer and the token.
            TaskProgress.Track((progressReportObserver, cancellationToken) => ExecuteWithProgressReportingAsync(parameter, progressReportObserver, cancellationToken, true),
                AsyncOperationType.DeleteMessages, showProgressInteractionRequest).Forget(logger);
        }

        protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> messages, object parameter, IProgressReportObserver progressReportObserver, CancellationToken cancellationToken)
        {
            // true selects permanent deletion; DeleteMailMessagesCommand passes false here.
            return DeleteMailMessagesAsync(account, messages, true, progressReportObserver, cancellationToken);
        }
    }
}
