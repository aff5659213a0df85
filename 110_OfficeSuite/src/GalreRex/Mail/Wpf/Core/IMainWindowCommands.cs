/*
 * Main window composite commands that extend the shared HTML set. They cover search and focus,
 * message and folder actions, bulk operations, sorting and filtering, online or offline state,
 * account deletion and window closing.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IMainWindowCommands : IHtmlCommands
    {
        CompositeCommand FocusSearch { get; }
        CompositeCommand Search { get; }
        CompositeCommand NewMail { get; }
        CompositeCommand NewFolder { get; }
        CompositeCommand RenameFolder { get; }
        /// <summary>
        /// Delete and PermanentDelete are distinct commands; IUserSettings holds a flag for
        /// skipping the confirmation of a permanent delete.
        /// </summary>
        CompositeCommand Delete { get; }
        CompositeCommand PermanentDelete { get; }
        CompositeCommand Archive { get; }
        CompositeCommand Send { get; }
        CompositeCommand Reply { get; }
        CompositeCommand ReplyAll { get; }
        CompositeCommand Forward { get; }
        CompositeCommand Edit { get; }
        CompositeCommand CopyMessages { get; }
        CompositeCommand PasteMessages { get; }
        CompositeCommand MoveTo { get; }
        CompositeCommand MoveToJunk { get; }
        CompositeCommand MoveToInbox { get; }
        CompositeCommand ToggleRead { get; }
        CompositeCommand ToggleFlag { get; }
        CompositeCommand SelectPrevMail { get; }
        CompositeCommand SelectNextMail { get; }
        CompositeCommand ToggleOnlineOffline { get; }
        /// <summary>
        /// DeleteAll, ArchiveAll and MarkReadAll sit beside the single-item Delete, Archive and
        /// ToggleRead commands.
        /// </summary>
        CompositeCommand DeleteAll { get; }
        CompositeCommand ArchiveAll { get; }
        CompositeCommand MarkReadAll { get; }
        /// <summary>
        /// Sort and SortDirection are separate commands, so the sort key and the sort direction are
        /// changed independently.
        /// </summary>
        CompositeCommand Sort { get; }
        CompositeCommand Filter { get; }
        CompositeCommand Save { get; }
        CompositeCommand SortDirection { get; }
        CompositeCommand DeleteAccount { get; }
        CompositeCommand ShowStatuses { get; }
        CompositeCommand WindowClosing { get; }
    }
}
