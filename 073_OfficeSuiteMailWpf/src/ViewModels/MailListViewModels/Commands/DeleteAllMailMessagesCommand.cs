/*
 * Defines the command that deletes every message in the list, not just the selection. It is
 * enabled whenever the collection holds at least one message. Its action passes the command
 * parameter on as a bool.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.Storage.Services;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Extensions;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Utilities;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    public class DeleteAllMailMessagesCommand : DeleteMailMessagesCommandBase
    {
        /// <summary>
        /// Kept only for counting in CanExecute. The action uses its own messages parameter, which
        /// hides this field.
        /// </summary>
        private readonly IAccountItemCollection<MailMessageSummaryViewModel> messages;
        public DeleteAllMailMessagesCommand(IAccountItemCollection<MailMessageSummaryViewModel> messages, SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger) : base(messages, messagesSelectionInfo, application, logger)
        {
            this.messages = messages;
        }
        protected override bool CanExecute(object parameter)
        {
            // Selection is ignored here: an empty list is the only case that disables the command.
            return messages.Count > 0;
        }

        protected override Task MailMessageListActionAsync(Organizer.Common.Data.Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
        {
            // The parameter must be a boxed bool; null or any other type makes the unboxing cast
            // throw.
            DeleteAllMailMessages(account, messages, (bool)parameter);
            return Task.CompletedTask;
        }
    }
}
