/*
 * Synchronization-completed arguments extended with the account that was synchronized.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactsSynchronizationCompletedAction : SynchronizationCompletedEventArgs
{
    public Account Account { get; set; }
}
