/*
 * Contact indexer with asynchronous activate and deactivate, a synchronous wake-up call, and an
 * event raised when a contact is indexed.
 */
using System;
using System.Threading.Tasks;

using OfficeSuite.Contacts.Core.EventArguments;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsIndexer
{
    event EventHandler<ContactIndexedEventArgs> ContactIndexed;

    Task ActivateAsync();

    Task DeactivateAsync();

    void WakeUp();
}
