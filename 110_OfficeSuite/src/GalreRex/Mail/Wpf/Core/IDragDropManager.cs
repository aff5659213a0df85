/*
 * Contract for deciding whether a tree item or a message summary may be dropped onto a tree item.
 */
using GalreRex.Mail.Wpf.ViewModels;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IDragDropManager
    {
        bool IsValidDropTarget(TreeViewItemViewModel source, TreeViewItemViewModel target);
        bool IsValidDropTarget(MailMessageSummaryViewModel message, TreeViewItemViewModel target);
    }
}
