/*
 * Extends the shared application contract with the contact and group create, update and delete
 * events that an account also exposes, plus events for finished contacts sync and folder sync, so
 * that subscribers can listen at application level.
 */
using System;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Contacts.Core;

public interface IContactsApplication : IApplication
{
    event EventHandler<ContactCreatedEventArgs> ContactCreated;
    event EventHandler<ContactUpdatedEventArgs> ContactUpdated;
    event EventHandler<ContactDeletedEventArgs> ContactDeleted;

    event EventHandler<GroupCreatedEventArgs> GroupCreated;
    event EventHandler<GroupUpdatedEventArgs> GroupUpdated;
    event EventHandler<GroupDeletedEventArgs> GroupDeleted;

    event EventHandler<ContactsSynchronizationCompletedAction> ContactsSynchronizationCompleted;
    event EventHandler<AccountFolderSynchronizationCompletedEventArgs> ContactsFolderSynchronizationCompleted;
}
