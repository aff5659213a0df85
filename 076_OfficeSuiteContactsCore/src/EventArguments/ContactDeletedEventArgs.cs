/*
 * Marker event arguments raised after a contact is deleted.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactDeletedEventArgs : ContactEventArgsBase
{
}
