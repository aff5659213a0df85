using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// The mail messages dragged onto a folder node, with that node.
    /// </summary>
    public sealed class MailMessagesDropContext(AccountItemNode node, MailItemsInfo mailItemsInfo) : IDropContext
    {
        public object DropData { get; } = mailItemsInfo;

        public AccountItemNode Node { get; } = node;
    }
}
