/*
 * Tells whether a contact list item id refers to a contact or a group.
 */
namespace OfficeSuite.Contacts.Core.Enums;

public enum ContactListItemIdType
{
    Contact,
    Group
}
