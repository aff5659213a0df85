/*
 * Classifies a virtual list item: level zero means group, and an id type equal to the contact enum
 * value means contact; the two tests are independent.
 */
using OfficeSuite.Organizer.Wpf.DataVirtualization;

namespace OfficeSuite.Contacts.Wpf.Extensions;

internal static class VirtualItemExtensions
{
    public static bool IsGroup(this VirtualItem virtualItem)
    {
        return virtualItem.Level == 0;
    }

    public static bool IsContact(this VirtualItem virtualItem)
    {
        return virtualItem.ListItemId.Type == (int)OfficeSuite.Contacts.Core.Enums.ContactListItemIdType.Contact;
    }
}
