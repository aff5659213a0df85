/*
 * Reports the finished sync of one folder by component id, with an optional sync date.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactsSynchronizationCompletedEventArgs : EventArgs
{
    public string ComponentId { get; set; }

    public ulong FolderId { get; set; }

    public DateTime? SyncDate { get; set; }
}
