using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// The main window's commands, one composite command each, which the layouts' views register
/// their own commands with. The window holds it as its "WindowCommands" resource.
/// </summary>
public class MainWindowCommands : IMainWindowCommands
{
    /// <summary>
    /// Monitors its commands' activity: of the list's, the reading pane's and the calendar's print, only the
    /// active ones run.
    /// </summary>
    public CompositeCommand Print { get; } = new CompositeCommand(true);

    public CompositeCommand Undo { get; } = new CompositeCommand();

    public CompositeCommand Redo { get; } = new CompositeCommand();

    public CompositeCommand FocusSearch { get; } = new CompositeCommand();

    public CompositeCommand Search { get; } = new CompositeCommand();

    public CompositeCommand NewMail { get; } = new CompositeCommand();

    public CompositeCommand NewMailFolder { get; } = new CompositeCommand();

    public CompositeCommand NewFolder { get; } = new CompositeCommand();

    public CompositeCommand NewCalendarFolder { get; } = new CompositeCommand();

    public CompositeCommand NewContactsFolder { get; } = new CompositeCommand();

    public CompositeCommand RenameMailFolder { get; } = new CompositeCommand();

    public CompositeCommand RenameCalendarFolder { get; } = new CompositeCommand();

    public CompositeCommand RenameContactsFolder { get; } = new CompositeCommand();

    public CompositeCommand SyncMail { get; } = new CompositeCommand();

    public CompositeCommand Delete { get; } = new CompositeCommand();

    public CompositeCommand DeleteFolder { get; } = new CompositeCommand();

    public CompositeCommand PermanentDelete { get; } = new CompositeCommand();

    public CompositeCommand PermanentDeleteFolder { get; } = new CompositeCommand();

    public CompositeCommand Archive { get; } = new CompositeCommand();

    public CompositeCommand Send { get; } = new CompositeCommand();

    public CompositeCommand Reply { get; } = new CompositeCommand();

    public CompositeCommand ReplyAll { get; } = new CompositeCommand();

    public CompositeCommand Forward { get; } = new CompositeCommand();

    public CompositeCommand Edit { get; } = new CompositeCommand();

    public CompositeCommand CopyMessages { get; } = new CompositeCommand();

    public CompositeCommand PasteMessages { get; } = new CompositeCommand();

    public CompositeCommand MoveTo { get; } = new CompositeCommand();

    public CompositeCommand MoveToJunk { get; } = new CompositeCommand();

    public CompositeCommand MoveJunkToInbox { get; } = new CompositeCommand();

    public CompositeCommand SelectInboxFolder { get; } = new CompositeCommand();

    public CompositeCommand SelectOutboxFolder { get; } = new CompositeCommand();

    public CompositeCommand SelectSentFolder { get; } = new CompositeCommand();

    public CompositeCommand SelectTrashFolder { get; } = new CompositeCommand();

    public CompositeCommand SelectDraftsFolder { get; } = new CompositeCommand();

    public CompositeCommand MoveToInbox { get; } = new CompositeCommand();

    public CompositeCommand ToggleRead { get; } = new CompositeCommand();

    public CompositeCommand MarkAsRead { get; } = new CompositeCommand();

    public CompositeCommand MarkAsUnread { get; } = new CompositeCommand();

    public CompositeCommand ToggleFlag { get; } = new CompositeCommand();

    public CompositeCommand OpenLink { get; } = new CompositeCommand();

    public CompositeCommand TranslateEmail { get; } = new CompositeCommand();

    public CompositeCommand SelectPrevMail { get; } = new CompositeCommand();

    public CompositeCommand SelectNextMail { get; } = new CompositeCommand();

    public CompositeCommand ToggleOnlineOffline { get; } = new CompositeCommand();

    public CompositeCommand DeleteAll { get; } = new CompositeCommand();

    public CompositeCommand ArchiveAll { get; } = new CompositeCommand();

    public CompositeCommand MarkReadAll { get; } = new CompositeCommand();

    public CompositeCommand Sort { get; } = new CompositeCommand();

    public CompositeCommand Filter { get; } = new CompositeCommand();

    public CompositeCommand Save { get; } = new CompositeCommand();

    public CompositeCommand SortDirection { get; } = new CompositeCommand();

    public CompositeCommand DeleteAccount { get; } = new CompositeCommand();

    public CompositeCommand WindowClosing { get; } = new CompositeCommand();

    public CompositeCommand SetTodayView { get; } = new CompositeCommand();

    public CompositeCommand SetNextSevenDaysView { get; } = new CompositeCommand();

    public CompositeCommand SetDayView { get; } = new CompositeCommand();

    public CompositeCommand SetWorkWeekView { get; } = new CompositeCommand();

    public CompositeCommand SetWeekView { get; } = new CompositeCommand();

    public CompositeCommand SetMonthView { get; } = new CompositeCommand();

    public CompositeCommand SaveItems { get; } = new CompositeCommand();

    public CompositeCommand ShowHelp { get; } = new CompositeCommand();

    public CompositeCommand OpenFolderAndSelectMessage { get; } = new CompositeCommand();

    public CompositeCommand ShowLoginWindow { get; } = new CompositeCommand();

    public CompositeCommand SelectPrevContactItem { get; } = new CompositeCommand();

    public CompositeCommand SelectNextContactItem { get; } = new CompositeCommand();

    public CompositeCommand OpenSelectedContactItem { get; } = new CompositeCommand();

    public CompositeCommand CreateMessageWithSelectedContactItems { get; } = new CompositeCommand();

    public CompositeCommand CreateMeetingWithSelectedContactItems { get; } = new CompositeCommand();

    public CompositeCommand DeleteSelectedContactItems { get; } = new CompositeCommand();

    public CompositeCommand MeetNowCommand { get; } = new CompositeCommand();

    public CompositeCommand GoToDateOneDayViewCommand { get; } = new CompositeCommand();

    public void RaisePasteCommandCanExecuteChanged()
    {
        foreach (var command in PasteMessages.RegisteredCommands)
        {
            (command as DelegateCommandBase)?.RaiseCanExecuteChanged();
        }
    }
}
