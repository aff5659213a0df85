/*
 * Toggles the flagged state of the selected mail messages. Execute expands selected groups,
 * selects their items, and picks Set or Unset from the clicked message or else the first selected
 * one. That choice is kept in a field that MailMessageListActionAsync later reads, and
 * SetUnsetFlagAsync updates the view models before sending the flag change.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands
{
    public class SetUnsetMailMessagesFlagCommand : MailMessagesFlagCommandBase
    {
        private FlagOperation operation;

        public SetUnsetMailMessagesFlagCommand(SelectionInfoBase<MailMessageSummaryViewModel> messagesSelectionInfo, IApplication application, ILogger logger)
            : base(messagesSelectionInfo, application, logger)
        {
        }

        protected override bool CanExecute(object parameter)
        {
            return SelectionInfo.HasSelectedMailMessages;
        }

        protected override void Execute(object parameter)
        {
            SelectionInfo.ExpandSelectedGroups();
            SelectionInfo.SelectGroupItems();

            // The parameter is the message the user clicked, if any; otherwise the first selected
            // message decides the operation.
            var clickedMessage = parameter as MailMessageSummaryViewModel;
            var message = clickedMessage ?? SelectionInfo.MailMessages.FirstOrDefault();
            if (message != null)
            {
                // A flagged reference message means Unset for the whole selection, an unflagged
                // one means Set.
                operation = message.Flagged ? FlagOperation.Unset : FlagOperation.Set;
                base.Execute(parameter);
            }
        }

        protected override async Task MailMessageListActionAsync(Organizer.Common.Data.Account account, IEnumerable<MailMessageSummaryViewModel> messages, object parameter)
        {
            await SetUnsetFlagAsync(account, messages, operation);
        }

        private async Task SetUnsetFlagAsync(Organizer.Common.Data.Account account, IEnumerable<MailMessageSummaryViewModel> messages, FlagOperation operation)
        {
            if (SelectionInfo.HasSelectedMailMessages)
            {
                // A lone message is flipped directly and sent with the stored operation.
                if (messages.HasSingle())
                {
                    var message = messages.First();
                    message.Flagged = !message.Flagged;
                    await ModifyMailMessageFlags(account, operation, new[] { message }, MailMessageFlags.Flagged);
                }
                else if (messages.Any())
                {
                    // The key matches operation == Unset, so Unset picks the flagged messages and
                    // Set the unflagged ones. With three selected, two flagged and Unset chosen,
                    // only those two are changed.
                    var messageGroup = messages.GroupBy(m => m.Flagged)
                                               .FirstOrDefault(g => g.Key == (operation == FlagOperation.Unset));
                    if (messageGroup == null)
                    {
                        // No message needs changing, so no flag change is sent.
                        return;
                    }

                    foreach (var message in messageGroup)
                    {
                        message.Flagged = !messageGroup.Key;
                    }

                    await ModifyMailMessageFlags(account, operation, messageGroup, MailMessageFlags.Flagged);
                }
            }
        }
    }
}
