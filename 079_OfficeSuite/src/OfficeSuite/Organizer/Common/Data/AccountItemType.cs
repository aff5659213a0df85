/*
 * Kinds of item an account holds: mail, calendar or contacts.
 */
namespace OfficeSuite.Organizer.Common.Data;

public enum AccountItemType
{
    Mail,
    Calendar,
    Contacts
}
