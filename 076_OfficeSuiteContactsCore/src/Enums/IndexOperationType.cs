/*
 * Lists the kinds of index operation: whole insert or delete, a change to one group or contact
 * field, and insert or delete of one entry in a contact's list fields.
 */
namespace OfficeSuite.Contacts.Core.Enums;

public enum IndexOperationType
{
    Insert = 0,
    Delete = 1,
    GroupName = 2,
    ContactFirstName = 3,
    ContactLastName = 4,
    ContactFullName = 5,
    ContactCompany = 6,
    ContactDepartment = 7,
    ContactJobTitle = 8,
    ContactPersonalTitle = 9,
    ContactNickName = 10,
    ContactEmail = 11,
    ContactInstantMessenger = 12,
    ContactAddress = 13,
    ContactPhone = 14,
    ContactWebPage = 15,
    /// <summary>
    /// Values 16 to 20 and 21 to 25 are Insert and Delete variants for the same five list kinds
    /// that 11 to 15 mark as changed: email, instant messenger, address, phone and web page.
    /// </summary>
    InsertContactEmail = 16,
    InsertContactInstantMessenger = 17,
    InsertContactAddress = 18,
    InsertContactPhone = 19,
    InsertContactWebPage = 20,
    DeleteContactEmail = 21,
    DeleteContactInstantMessenger = 22,
    DeleteContactAddress = 23,
    DeleteContactPhone = 24,
    DeleteContactWebPage = 25
}
