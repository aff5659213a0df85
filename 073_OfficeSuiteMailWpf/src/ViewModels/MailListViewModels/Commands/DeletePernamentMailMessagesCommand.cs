using MiraLor;
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Services;
using OfficeSuite.Mail.Wpf.Utils;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    /// <summary>
    /// Deletes the selected messages permanently, including every message inside a selected group.
    /// </summary>
    public class DeletePernamentMailMessagesCommand : DeleteMailMessagesCommandBase
    {

        public DeletePernamentMailMessagesCommand(IAccountItemCollection<MailMessageSummaryViewModel> mailMessages, SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger) : base(mailMessages, messagesSelectionInfo, application, logger)
        {
        }

        protected override bool CanExecute(object parameter)
        {
            // Also enabled when a message is passed in directly, for example from a context menu,
            // even if nothing is selected.
            return SelectionInfo.HasSelectedMailMessages || parameter is MailMessageSummaryViewModel;
        }

        protected override void Execute(object parameter)
        {
            // Group items are selected first so that base.Execute sees the full set of messages.
            SelectionInfo.ExpandSelectedGroups();
            SelectionInfo.SelectGroupItems();
            base.Execute(parameter);
        }

        protected override Task MailMessageListActionAsync(Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
        {
            // true requests permanent deletion for each account's messages.
            DeleteAllMailMessages(account, messages, true);
            return Task.CompletedTask;
        }
    }
}
