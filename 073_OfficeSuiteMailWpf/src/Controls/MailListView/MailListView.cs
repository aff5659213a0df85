/*
 * Turns the list's current selection into flat MailMessagesInfo records, one for each selected
 * message across all selection groups, copying its account, message and folder ids and folder
 * flags.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView;

public class MailListView : OrganizerListView<MailMessageSummaryViewModel>
{
    public IEnumerable<MailMessagesInfo> GetSelectedMessagesInfo()
    {
        var listItems = new List<MailMessagesInfo>();
        // With no selection info, the method returns an empty list, never null.
        if (SelectionInfo != null)
        {
            foreach (var grouping in SelectionInfo.MailMessageGroups)
            {
                foreach (var item in grouping)
                {
                    var mailMessageInfo = new MailMessagesInfo
                    {
                        AccountId = item.Account.Id, MessageId = item.Id, FolderId = item.FolderId,
                        FolderFlags = item.FolderFlags
                    };
                    listItems.Add(mailMessageInfo);
                }
            }
        }

        return listItems;
    }
}
