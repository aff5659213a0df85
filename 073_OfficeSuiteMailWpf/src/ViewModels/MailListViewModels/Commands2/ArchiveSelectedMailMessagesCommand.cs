/*
 * Archives the messages chosen in a mail list by sending them through the move pipeline of its
 * base command. CanExecute checks the selection and the folder's options. Execute first widens any
 * selected groups to the messages inside them, then starts a tracked MoveMessages operation
 * through the base command's progress-reporting method. MailMessageListActionAsync is the hook
 * that receives an account and its messages and passes them to MoveMailMessagesToArchive.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.Threading;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands2
{
    public class ArchiveSelectedMailMessagesCommand : MoveMailMessagesCommand
    {
        /// <summary>
        /// Options of the folder the list shows, fixed when the command is built; CanExecute reads
        /// its Drafts flag.
        /// </summary>
        private readonly FolderOptions folderOptions;
        /// <summary>
        /// Handed to TaskProgress.Track so the archive operation can show its progress.
        /// </summary>
        private readonly ShowProgressInteractionRequest showProgressInteractionRequest;

        public ArchiveSelectedMailMessagesCommand(FolderOptions folderOptions, IMailMessageSource mailMessageProvider, VirtualItemSelection selection, Organizer.Core.IApplication application, OfficeSuite.Framework.ILogger logger, ShowProgressInteractionRequest showProgressInteractionRequest)
            : base(mailMessageProvider, selection, application, logger)
        {
            this.folderOptions = folderOptions;
            this.showProgressInteractionRequest = showProgressInteractionRequest;
        }

        protected override bool CanExecute(object parameter)
        {
            // With no selection object or no selected item, the command stays disabled.
            if (Selection?.SelectedItem is not null)
            {
                // A single selected group header is refused; a group passes only as part of a
                // multi-item selection, and any selected non-group item passes.
                if (Selection.SelectedItem.IsGroup() is false || Selection.IsSingleSelection is false)
                {
                    // Archiving is not offered from draft folders.
                    return folderOptions.HasFlag(FolderOptions.Drafts) is false;
                }
            }

            return false;
        }

        protected override void Execute(object? parameter)
        {
            // Expanding and selecting group items comes first, so the selection holds the group's
            // messages before the tracked operation reads it.
            Selection.ExpandSelectedGroups();
            Selection.SelectGroupItems();
            // Execute returns at once; the returned task is not awaited but handed to Forget with
            // the logger.
            TaskProgress.Track((progressReportObserver, progressReportCancellationToken) => ExecuteWithProgressReportingAsync(parameter, progressReportObserver, progressReportCancellationToken, true),
                AsyncOperationType.MoveMessages, showProgressInteractionRequest).Forget(logger);
        }

        protected override Task MailMessageListActionAsync(OfficeSuite.Organizer.Common.Data.Account account, IEnumerable<VirtualItem> messages, object? parameter, OfficeSuite.Organizer.Core.Tasks.IProgressReportObserver? progressReportObserver, CancellationToken cancellationToken)
        {
            return MoveMailMessagesToArchive(account, messages, progressReportObserver, cancellationToken);
        }
    }
}
