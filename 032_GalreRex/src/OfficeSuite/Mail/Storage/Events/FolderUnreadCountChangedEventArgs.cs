namespace OfficeSuite.Mail.Storage.Events;

/// <summary>
/// How many unread messages each folder gained (positive) or lost (negative) in one write.
/// </summary>
public class FolderUnreadCountChangedEventArgs(IReadOnlyDictionary<ulong, long> folderUnreadCountChanges) : EventArgs
{
    public IReadOnlyDictionary<ulong, long> FolderUnreadCountChanges { get; } = folderUnreadCountChanges;
}
