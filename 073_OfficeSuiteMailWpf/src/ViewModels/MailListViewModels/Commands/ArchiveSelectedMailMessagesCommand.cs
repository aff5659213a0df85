/*
 * Defines the command that moves the selected mail messages to the archive. Execute first expands
 * selected groups and selects their items, so the base move command sees every message; then the
 * per-account action moves them to the archive. The command is disabled when the selection gives
 * nothing usable, and in folders flagged as archived or drafts.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    public class ArchiveSelectedMailMessagesCommand : MoveMailMessagesCommand
    {
        /// <summary>
        /// Captured once at construction, so a later change to the folder's options does not reach
        /// this command.
        /// </summary>
        private readonly FolderOptions folderOptions;
        public ArchiveSelectedMailMessagesCommand(FolderOptions folderOptions, IAccountItemCollection<MailMessageSummaryViewModel> mailMessages, SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger) : base(mailMessages, messagesSelectionInfo, application, logger)
        {
            this.folderOptions = folderOptions;
        }

        protected override bool CanExecute(object parameter)
        {
            // && binds before ||, so the selection test reads as (one non-group item is selected)
            // or (the selection is not single-selection). In either case, archive and drafts
            // folders disable the command.
            return (SelectionInfo?.SelectedItem != null && !SelectionInfo.SelectedItem.IsGroup || !SelectionInfo.IsSingleSelection)
                && !folderOptions.HasFlag(FolderOptions.Archived)
                && !folderOptions.HasFlag(FolderOptions.Drafts);
        }

        protected override void Execute(object parameter)
        {
            // These two calls must run before base.Execute, because the base reads the selection
            // they fill.
            SelectionInfo.ExpandSelectedGroups();
            SelectionInfo.SelectGroupItems();
            base.Execute(parameter);
        }

        protected override Task MailMessageListActionAsync(Organizer.Common.Data.Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
        {
            // The move is synchronous and a completed task is returned, so nothing runs after the
            // move call.
            MoveMailMessagesToArchive(account, messages);
            return Task.CompletedTask;
        }
    }
}
