using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    /// <summary>
    /// Deletes the selected messages without deleting them permanently. Selected groups count as
    /// all of their messages.
    /// </summary>
    public class DeleteMailMessagesCommand : DeleteMailMessagesCommandBase
    {
        public DeleteMailMessagesCommand(IAccountItemCollection<MailMessageSummaryViewModel> mailMessages, SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger) : base(mailMessages, messagesSelectionInfo, application, logger)
        {

        }

        protected override void Execute(object parameter)
        {
            // The expansion and selection of groups must come before base.Execute, which reads the
            // selection.
            SelectionInfo.ExpandSelectedGroups();
            SelectionInfo.SelectGroupItems();
            base.Execute(parameter);
        }


        protected override Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
        {
            // false marks this delete as not permanent, unlike DeletePernamentMailMessagesCommand.
            DeleteAllMailMessages(account, messages, false);
            return Task.CompletedTask;
        }
    }
}
