/*
 * Event arguments stamped with the local time at which they were constructed.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactsOperationSuccessfullyExecutedEventArgs : EventArgs
{
    public DateTime TimeOfExecution { get; } = DateTime.Now;
}
