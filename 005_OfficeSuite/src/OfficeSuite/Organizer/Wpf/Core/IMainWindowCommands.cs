/*
 * The main window's full set of commands, as Prism composite commands. It covers search, creating
 * mail and folders, renaming, deleting, moving, read and flag state, and selecting well-known
 * folders or the adjacent mail. It also covers sorting and filtering, calendar view ranges,
 * contact list actions and the window's lifecycle, plus one method to re-query paste availability.
 * Print, Undo and Redo come from IHtmlCommands. Each CompositeCommand runs every child command
 * registered with it and reports CanExecute as false while no child command is registered.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IMainWindowCommands : IHtmlCommands
{
    CompositeCommand FocusSearch { get; }

    CompositeCommand Search { get; }

    CompositeCommand NewMail { get; }

    CompositeCommand NewMailFolder { get; }

    CompositeCommand NewFolder { get; }

    CompositeCommand NewCalendarFolder { get; }

    CompositeCommand NewContactsFolder { get; }

    CompositeCommand RenameMailFolder { get; }

    CompositeCommand RenameCalendarFolder { get; }

    CompositeCommand RenameContactsFolder { get; }

    CompositeCommand SyncMail { get; }

    /// <summary>
    /// Delete and DeleteFolder are separate commands, as are PermanentDelete and
    /// PermanentDeleteFolder, so item handlers and folder handlers register independently.
    /// </summary>
    CompositeCommand Delete { get; }

    CompositeCommand DeleteFolder { get; }

    CompositeCommand PermanentDelete { get; }

    CompositeCommand PermanentDeleteFolder { get; }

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

    CompositeCommand MoveJunkToInbox { get; }

    /// <summary>
    /// There is one Select command for each of Inbox, Outbox, Sent, Trash and Drafts; Junk and
    /// Archive have none here.
    /// </summary>
    CompositeCommand SelectInboxFolder { get; }

    CompositeCommand SelectOutboxFolder { get; }

    CompositeCommand SelectSentFolder { get; }

    CompositeCommand SelectTrashFolder { get; }

    CompositeCommand SelectDraftsFolder { get; }

    CompositeCommand MoveToInbox { get; }

    CompositeCommand ToggleRead { get; }

    CompositeCommand MarkAsRead { get; }

    CompositeCommand MarkAsUnread { get; }

    CompositeCommand ToggleFlag { get; }

    CompositeCommand OpenLink { get; }

    CompositeCommand TranslateEmail { get; }

    CompositeCommand SelectPrevMail { get; }

    CompositeCommand SelectNextMail { get; }

    CompositeCommand ToggleOnlineOffline { get; }

    CompositeCommand DeleteAll { get; }

    CompositeCommand ArchiveAll { get; }
    
    CompositeCommand MarkReadAll { get; }

    CompositeCommand Sort { get; }

    CompositeCommand Filter { get; }

    CompositeCommand Save { get; }

    CompositeCommand SortDirection { get; }

    CompositeCommand DeleteAccount { get; }

    CompositeCommand WindowClosing { get; }

    /// <summary>
    /// Six calendar range commands follow: today, next seven days, day, work week, week and month.
    /// </summary>
    CompositeCommand SetTodayView { get; }

    CompositeCommand SetNextSevenDaysView { get; }

    CompositeCommand SetDayView { get; }

    CompositeCommand SetWorkWeekView { get; }

    CompositeCommand SetWeekView { get; }

    CompositeCommand SetMonthView { get; }

    CompositeCommand SaveItems { get; }

    CompositeCommand ShowHelp { get; }

    CompositeCommand OpenFolderAndSelectMessage { get; }

    CompositeCommand ShowLoginWindow { get; }

    CompositeCommand SelectPrevContactItem { get; }

    CompositeCommand SelectNextContactItem { get; }

    CompositeCommand OpenSelectedContactItem { get; }

    CompositeCommand CreateMessageWithSelectedContactItems { get; }

    CompositeCommand CreateMeetingWithSelectedContactItems { get; }

    CompositeCommand DeleteSelectedContactItems { get; }

    CompositeCommand MeetNowCommand { get; }

    CompositeCommand GoToDateOneDayViewCommand { get; }

    /// <summary>
    /// The only member that is not a get-only CompositeCommand property.
    /// </summary>
    void RaisePasteCommandCanExecuteChanged();
}
