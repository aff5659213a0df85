/*
 * Implements IContactsIndexer with members that do nothing, so callers can activate, wake and
 * deactivate it while no indexing happens.
 */
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Services;

internal class NullContactsIndexer : IContactsIndexer
{
    public Task ActivateAsync()
    {
        return Task.CompletedTask;
    }

    public Task DeactivateAsync()
    {
        return Task.CompletedTask;
    }

    public void WakeUp()
    {
    }

    /// <summary>
    /// Nothing in this class raises this event.
    /// </summary>
    public event EventHandler<ContactIndexedEventArgs> ContactIndexed;
}
