/*
 * Update event that also carries the contact as it was before the change.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactUpdatedEventArgs : ContactEventArgsBase
{
    public Contact OriginalContact { get; set; }
}
