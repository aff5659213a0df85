/*
 * Describes a contact dataset change by type, with the current contact and, where supplied, its
 * earlier state.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactEventArgs : EventArgs
{
    public DatasetArgsType Type { get; set; }

    public Contact Contact { get; set; }

    public Contact OriginalContact { get; set; }
}
