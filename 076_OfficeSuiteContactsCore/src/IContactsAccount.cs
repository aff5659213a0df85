/*
 * Extends the shared account contract with contacts events, the services that read and change
 * contacts, groups, folders and emails, a command executor, settings and a vCard deserializer.
 * Callers subscribe to the events to hear about created, updated and deleted contacts and groups,
 * and about sync and indexing progress. They reach the data through the service properties rather
 * than through the account itself.
 */
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Contacts.Core;

public interface IContactsAccount : IAccount
{
    event EventHandler<ContactCreatedEventArgs> ContactCreated;
    event EventHandler<ContactUpdatedEventArgs> ContactUpdated;
    event EventHandler<ContactDeletedEventArgs> ContactDeleted;

    event EventHandler<GroupCreatedEventArgs> GroupCreated;
    event EventHandler<GroupUpdatedEventArgs> GroupUpdated;
    event EventHandler<GroupDeletedEventArgs> GroupDeleted;

    event EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted;
    event EventHandler<ContactIndexedEventArgs> ContactIndexed;
    event EventHandler<FolderSynchronizationCompleted> FolderSynchronizationCompleted;

    bool NeedsOAuthMigration { get; }

    IContactsService Contacts { get; }
    IGroupsDataService Groups { get; }
    IContactsEmailService ContactsEmails { get; }
    IContactsFolderDataService Folders { get; }
    IEmailContactService EmailContacts { get; }
    IContactsCommandsExecutor Commands { get; }
    IContactsAccountSettings Settings { get; }
    IContactsDeserializer ContactsDeserializer { get; }

    ContactsAccountType ContactsAccountType { get; }
    bool CanManipulateFolders { get; }

    string UserName { get; }

    /// <summary>
    /// Takes the new user name and password together and returns nothing, so callers get no success
    /// flag from this call.
    /// </summary>
    void UpdateCredentials(string newUserName, string newPassword);

    Task OpenFolder(ulong folderId, CancellationToken cancellationToken = default);
}
