/*
 * Marker event arguments raised after a contact is created.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactCreatedEventArgs : ContactEventArgsBase
{
}
