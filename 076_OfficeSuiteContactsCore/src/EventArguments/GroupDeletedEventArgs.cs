/*
 * Marker event arguments raised after a contact group is deleted.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class GroupDeletedEventArgs : GroupEventArgsBase
{
}
