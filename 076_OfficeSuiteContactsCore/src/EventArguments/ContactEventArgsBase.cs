/*
 * Base arguments for contact events. ComponentId, ContactId and FolderId read through Contact, so
 * Contact must be set before they are read.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Contacts.Core.EventArguments;

public class ContactEventArgsBase : EventArgs
{
    public Account Account { get; set; }

    public Contact Contact { get; set; }

    public string ComponentId =>
        Contact.ComponentIdentifier;

    public ulong ContactId =>
        Contact.Id;

    public ulong FolderId =>
        Contact.FolderId;
}
