/*
 * Deletes every message in the current mail list as one tracked background operation. CanExecute
 * looks only at the message source's count and ignores the selection. Execute starts the base
 * class's progress-reporting pipeline as a DeleteMessages operation, and
 * MailMessageListActionAsync passes an account and its items to DeleteMailMessagesAsync together
 * with the command parameter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Threading;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2
{
    public class DeleteAllMailMessagesCommand : DeleteMailMessagesCommandBase
    {
        /// <summary>
        /// Kept so CanExecute can read the source's message count.
        /// </summary>
        private readonly IMailMessageSource mailMessageProvider;
        private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        public DeleteAllMailMessagesCommand(IMailMessageSource mailMessageProvider, VirtualItemSelection selection, Organizer.Core.IApplication application, OfficeSuite.Framework.ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(mailMessageProvider, selection, application, logger)
        {
            this.mailMessageProvider = mailMessageProvider;
            this.showProgressInteractionRequest = showProgressInteractionRequest;
        }

        protected override bool CanExecute(object parameter)
        {
            // An empty source (Count 0) disables the command; one or more messages enable it,
            // whatever is selected.
            return mailMessageProvider.Count > 0;
        }

        protected override void Execute(object? parameter)
        {
            TaskProgress.Track((progressReportObserver, progressReportCancellationToken) => ExecuteWithProgressReportingAsync(parameter, progressReportObserver, progressReportCancellationToken, true),
                AsyncOperationType.DeleteMessages, showProgressInteractionRequest).Forget(logger);
        }

        protected override Task MailMessageListActionAsync(Account account, IEnumerable<VirtualItem> items, object? parameter, IProgressReportObserver? progressReportObserver, CancellationToken cancellationToken)
        {
            // The command parameter must be a boxed bool: a null parameter or one of another type
            // fails at this cast.
            return DeleteMailMessagesAsync(account, items, (bool)parameter, progressReportObserver, cancellationToken);
        }
    }
}
