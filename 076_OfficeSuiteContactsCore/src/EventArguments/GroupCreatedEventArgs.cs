/*
 * Marker event arguments raised after a contact group is created.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class GroupCreatedEventArgs : GroupEventArgsBase
{
}
